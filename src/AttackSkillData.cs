/*
 * Extends SkillData with an Attack value shared by the attack skill kinds.
 */
using UnityEngine;

public class AttackSkillData : SkillData 
{
	public float Attack;
}
