/*
 * Serializable pair of a skill name and an info text, with a copy helper.
 */
using UnityEngine;

[System.Serializable]
public class SkillText 
{
	
	public enum Language
	{
		Japanese,
		English,
		Max
	}
	
	/// <summary>
	/// Both strings start empty rather than null, so readers get "" until the fields are set.
	/// </summary>
	[SerializeField] string m_name			= string.Empty;
	[SerializeField] string m_info			= string.Empty;
	
	/*==============================================
	  プロパティ
	  ==============================================*/
	
	public string name
	{
		get
		{
			return m_name;
		}
		set{ m_name = value; }
	}
	
	public string info
	{
		get
		{
			return m_info;
		}
		set{ m_info = value; }
	}
	
	public void CopyFrom( SkillText src )
	{
		// Reads through the source's properties, so a null src throws NullReferenceException.
		this.m_name		= src.name;
		this.m_info	= src.info;
	}
}
