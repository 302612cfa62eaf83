/*
 * Extends AttackSkillData with an effect level and an attack width.
 */
using UnityEngine;

[System.Serializable]
public class LanceSkillData : AttackSkillData
{
    public int EffectLevel;
	public float AttackWidth;
}
