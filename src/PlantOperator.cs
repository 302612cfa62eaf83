/*
 * Extends the character operator with the plant's two operations. A skill attack loads its target
 * data into State_Plant_SkillAttack and switches to SKILL_ATTACK. A spit-up starts the plant's
 * spit coroutine on this operator. Operations that the base class handles never reach either
 * branch.
 */
using UnityEngine;

/// <summary>
/// プラント操作
/// </summary>
public class PlantOperator : CharacterOperator
{
	public new Plant Owner { get { return (Plant)base.Owner; } }
	
	/// <summary>
	/// 命令実行
	/// </summary>
	protected override bool ExecuteOperation(Operation operation)
	{
		if(base.ExecuteOperation(operation))
		{
			// 処理済み
			return true;
		}

		// スキル攻撃
		if(operation is PlantSkillAttackOperation)
		{
			SkillAttack((PlantSkillAttackOperation)operation);
			return true;
		}

		// 吐く
		if(operation is PlantSpitUpOperation)
		{
			SpitUp((PlantSpitUpOperation)operation);
			return true;
		}

		return false;
	}

	/// <summary>
	/// スキル攻撃
	/// </summary>
	private void SkillAttack(PlantSkillAttackOperation operation)
	{
		// スキル攻撃ステートの情報を設定
		var attackState = Owner.GetComponent<State_Plant_SkillAttack>();
		// The target and range must be written before the state change, because
		// State_Plant_SkillAttack reads them as soon as it enters.
		attackState.SetNearestTarget(operation.NearestTarget);
		attackState.SetInRange(operation.InRange);

		// スキル攻撃中に変更
		Owner.State.Change(Logic_Character_State.STATE.SKILL_ATTACK);
	}
	
	private void SpitUp(PlantSpitUpOperation operation)
	{
		StartCoroutine(Owner.SpitUpTargetThenFinishturn(operation.Point,operation.Damage));
	}
}
