/*
 * Extends AttackSkillData with an effect level and an attack radius.
 */
using UnityEngine;

[System.Serializable]
public class GloveSkillData: AttackSkillData
{

    public int EffectLevel;
	public float AttackRadius;
	
}
