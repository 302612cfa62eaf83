/*
 * Serializable skill data with a bumper count and an effect level.
 */
using UnityEngine;

[System.Serializable]
public class BumperSkillData : SkillData
{
	public int BumperCount;
	public BUMPER_EFFECT_LEVEL EffectLevel;
}
