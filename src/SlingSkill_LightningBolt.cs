/*
 * Turns each ground hit of the thrown object into four lightning strikes scattered around the
 * landing point. EffectImpl raises _shootingBullets for its whole run. Each strike hands a lazily
 * evaluated enemy query to GiveDamage, which applies the damage after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SlingSkill_LightningBolt : SlingSkill_ThrowObject
{
	const int COUNT = 4;

	public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }
	protected override string EFFECT_PATH { get { return "Effects/Sling_Skill/prefab/lightningBoltBase"; } }
	protected override float SPLASH_ATTACK_RADIUS { get { return 0.5f; } }

	protected override void CreateHitGroundEffect(Vector3 hit_pos)
	{
		StartCoroutine(EffectImpl (hit_pos));
	}

	IEnumerator EffectImpl(Vector3 hit_pos)
	{
		_shootingBullets += 1;

		for (int i = 0; i < COUNT; ++i)
		{
			Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.SKill_Lightning);
			var effect = Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH);

			// Each strike lands up to 1.5 units away on x and z. The effect keeps its own height,
			// while the 0.5 radius damage sphere sits at y = 0.
			Vector3 target_pos = hit_pos + new Vector3(Random.Range(-1.5f, 1.5f), 0, Random.Range(-1.5f, 1.5f));
			effect.CacheTrans.position = new Vector3(target_pos.x, effect.CacheTrans.position.y, target_pos.z);

			var sphere = new Sphere(new Vector3(target_pos.x, 0f, target_pos.z), SPLASH_ATTACK_RADIUS);
			var hitEnemies = StageObjectUtils.StageObjectsIntersectsWith(sphere).Where(obj => JudgeTarget(obj));
			GiveDamage (hitEnemies);

			yield return new WaitForSeconds(0.6f);
		}

		_shootingBullets -= 1;
	}

	protected override void GiveDamage(IEnumerable<StageObjectBase> hitEnemies)
	{
		StartCoroutine(DamageImpl(hitEnemies));
	}

	/// <summary>
	/// hitEnemies is a deferred Where query, so it is evaluated after the 0.3 second wait and hits
	/// whoever is inside the sphere at that time.
	/// </summary>
	IEnumerator DamageImpl(IEnumerable<StageObjectBase> hitEnemies)
	{
		yield return new WaitForSeconds(0.3f);
		int attackPower = Mathf.RoundToInt( GetAttackPower() );
		foreach(var enemy in hitEnemies)
		{
			var damage = CreateSkillDamageOperation(enemy, attackPower);
			enemy.Operator.ExecuteOperations(damage);
		}
	}
}
