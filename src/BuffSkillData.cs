/*
 * Serializable skill data with a buff value, a turn count and an effect level.
 */
using UnityEngine;

[System.Serializable]
public class BuffSkillData : SkillData 
{
	public float BuffValue;
	public int Turns;
	public BUFF_EFFECT_LEVEL EffectLevel;
}
