using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Meteor storm: the blade strike followed by eight rapid hits on each enemy it struck.
/// </summary>
public class SlingSkill_MeteorStorm : SlingSkill_Blade
{
	readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/fire_Meteor_big";		// エフェクトのパス :Assets/Resources/以下
	/// <summary>
	/// Ground effect waiting to be claimed by the next damage coroutine; an unclaimed one is
	/// destroyed when a later ground hit replaces it.
	/// </summary>
	EffectBase effect;

	public override string EFFECT_WORLD_PATH{ get{ return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }		// 背景を入れ替えるならパスを　: Assets/Resouces/以下を指定

    protected override void LoadEffect()
	{
		Singleton<EffectManager>.I.LoadEffect(EFFECT_PATH, 5);		// エフェクトはアプリケーション起動中はキャッシュしておく
		base.LoadEffect();
	}

    protected override void CreateHitGroundEffect(Vector3 hit_pos)
    {
		StopAndDestroy(effect);
		effect = Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH, hit_pos);
    }

	/// <summary>
	/// Stops an effect and returns it to the pool; none does nothing.
	/// </summary>
	static void StopAndDestroy(EffectBase target)
	{
		if (target != null) {
			target.Stop();
			Singleton<EffectManager>.I.DestroyEffect(target);
		}
	}

    protected override void GiveDamage(IEnumerable<StageObjectBase> hitEnemies)
    {
		foreach (var enemy in hitEnemies) {
			StartCoroutine (DamageImpl(enemy));
		}
    }

    /// <summary>
    /// Eight hits 0.15 seconds apart after a 0.02 second delay, stopping once the enemy dies; every
    /// enemy's coroutine then destroys the effect it claimed, if any.
    /// </summary>
    IEnumerator DamageImpl(StageObjectBase enemy)
    {
		var ownEffect = effect;
		effect = null;
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Metor);
    	_shootingBullets += 1;

		yield return new WaitForSeconds(0.02f);
		int attackPower = Mathf.RoundToInt( GetAttackPower() );
		var damage = CreateSkillDamageOperation(enemy, attackPower);
		for (int i = 0; i < 8; ++i)
		{
			if(enemy == null || enemy.IsDead) break;

			// ダメージエフェクト再生
			enemy.Operator.ExecuteOperations(damage);
			yield return new WaitForSeconds(0.15f);
		}

		// エフェクト非表示
		StopAndDestroy(ownEffect);

    	_shootingBullets -= 1;
    }

    void OnDestroy()
	{
		if (Singleton<EffectManager>.I != null)
	    {
	        StopAndDestroy(effect);
	        effect = null;
	        Singleton<EffectManager>.I.UnloadEffect(EFFECT_PATH, false);
	    }
    }
}
