/*
 * Carries the target and range flag that PlantOperator copies into State_Plant_SkillAttack.
 */
using UnityEngine;

/// <summary>
/// プラントのスキル攻撃命令
/// </summary>
public class PlantSkillAttackOperation : Operation
{
	public CharacterBase NearestTarget;
	public bool InRange;
}
