/*
 * Serializable skill data with an attack radius and an effect level that is set in the inspector,
 * defaults to 1 and is readable only through EffectLevel.
 */
using UnityEngine;

[System.Serializable]
public class BladeSkillData : AttackSkillData
{
	public float AttackRadius;
	[SerializeField] int m_EffectLevel = 1;
	
	/*==============================================
	  プロパティ
	  ==============================================*/
	
	public int EffectLevel
	{
		get
		{
			return m_EffectLevel;
		}
	}
	
}
