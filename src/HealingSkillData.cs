/*
 * Serializable skill data that holds a healing percentage.
 */
using UnityEngine;

[System.Serializable]
public class HealingSkillData : SkillData
{
	public float HealingPercent;
}
