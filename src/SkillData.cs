/*
 * Base record for every skill entry. Its SkillLevel is the key that each SkillDatas lookup matches
 * against.
 */
using UnityEngine;

[System.Serializable]
public class SkillData
{

	/// <summary>
	/// This field is private and lacks SerializeField, so Unity does not save it, and the same
	/// holds for m_Name and m_Description. These values exist only once set through their
	/// properties at run time.
	/// </summary>
	string m_ClassName;
	/// <summary>
	/// This field is serialized and has no setter, so only inspector or asset data can set it.
	/// </summary>
	[SerializeField] ULT_LEVEL m_SkillLevel;
	[SerializeField] AURA_EFFECT_TYPE m_AuraEffectType;
	[SerializeField] CameraAnimeSceneData m_cameraAnimeSceneData;
	
	string m_Name;
	string m_Description;
	
	/*==============================================
	  プロパティ
	  ==============================================*/
 
	public string ClassName
	{
		get
		{
			return m_ClassName;
		}
		
		set
		{ 
			m_ClassName = value;
		}
	}
	 
	
	/// <summary>
	/// Each GetSkillData lookup compares this value with the requested level and takes the first
	/// match.
	/// </summary>
	public ULT_LEVEL SkillLevel
	{
		get
		{
			return m_SkillLevel;
		}
	} 
	
	public AURA_EFFECT_TYPE AuraEffectType
	{
		get
		{
			return m_AuraEffectType;
		}
	} 
	
	public CameraAnimeSceneData cameraAnimeSceneData
	{
		get
		{
			return m_cameraAnimeSceneData;
		}
		
		set
		{
			m_cameraAnimeSceneData = value;
		}
	} 

	public string Name
	{
		get
		{
			return m_Name;
		}
		
		set
		{ 
			m_Name = value;
		}
	}
	
	public string Description
	{
		get
		{
			return m_Description;
		}
		
		set
		{ 
			m_Description = value;
		}
	}
}
