/*
 * Throws a lance gate through the shared throw-object flow and replaces its damage step with a
 * delayed three-hit sequence per enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlingSkill_Lancegate : SlingSkill_ThrowObject
{
	public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_lance_01"; } }
	protected override string EFFECT_PATH { get { return "Effects/Sling_Skill/prefab/Lance_gate"; } }

	/// <summary>
	/// Each enemy gets its own coroutine, so hits on different enemies overlap in time.
	/// </summary>
	protected override void GiveDamage(IEnumerable<StageObjectBase> hitEnemies)
	{
		foreach (var enemy in hitEnemies) {
			StartCoroutine (DamageImpl(enemy));
		}
	}

	/// <summary>
	/// After 0.02 seconds, deals the same damage operation three times, 0.5 seconds apart. The
	/// second and third hits are skipped once the enemy is null or dead; the first has no such
	/// check.
	/// </summary>
	IEnumerator DamageImpl(StageObjectBase enemy)
	{
		yield return new WaitForSeconds(0.02f);
		int attackPower = Mathf.RoundToInt( GetAttackPower() );
		var damage = CreateSkillDamageOperation(enemy, attackPower);

		// ダメージエフェクト再生
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackCut);
		enemy.Operator.ExecuteOperations(damage);
		yield return new WaitForSeconds(0.5f);

		// ダメージエフェクト再生
		if(enemy == null || enemy.IsDead) yield break;
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackCut);
		enemy.Operator.ExecuteOperations(damage);
		yield return new WaitForSeconds(0.5f);

		// ダメージエフェクト再生
		if(enemy == null || enemy.IsDead) yield break;
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackCut);
		enemy.Operator.ExecuteOperations(damage);
		yield return new WaitForSeconds(0.8f);
	}
}
