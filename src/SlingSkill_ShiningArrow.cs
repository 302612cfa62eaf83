/*
 * Extends the blade skill with a one-second shot cooldown, an arrow-rain ground effect and
 * repeated hits. Shoot starts a coroutine that clears the pull flag for one second before the base
 * shot runs. The ground hit spawns the arrow effect and a coroutine that tears it down after 1.22
 * seconds. GiveDamage starts one coroutine per enemy that hits it eight times. Both coroutines
 * raise the inherited _shootingBullets counter for as long as they run.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル『シャイニングアロー』
/// </summary>
public class SlingSkill_ShiningArrow : SlingSkill_Blade
{
	EffectBase effect;
	private readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/Shining_arrow";

	public override string EFFECT_WORLD_PATH {
		get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; }
	}

	/// <summary>
	/// Reported through IsPullEnable; each shot clears it for one second.
	/// </summary>
	bool is_enable_shoot = true;
	public override bool IsPullEnable()
	{
		return is_enable_shoot;
	}

	protected override void LoadEffect()
	{
		Singleton<EffectManager>.I.LoadEffect (EFFECT_PATH, 5);
		base.LoadEffect ();
	}

	public override void Shoot(ICurve curve, int? randomSeed)
	{
		// Each shot starts its own cooldown coroutine; if two shots overlap, the first coroutine
		// to end sets the flag back to true.
		StartCoroutine(ShootLimitTIme());
		base.Shoot (curve, randomSeed);
	}

	private IEnumerator ShootLimitTIme()
	{
		is_enable_shoot = false;
		yield return new WaitForSeconds (1);
		is_enable_shoot = true;
	}

	protected override void CreateHitGroundEffect(Vector3 hit_pos)
	{
		_shootingBullets += 1;
		effect = Singleton<EffectManager>.I.CreateEffect (EFFECT_PATH, hit_pos);
		// The teardown coroutine runs on the User component, so it is tied to the user's lifetime
		// rather than to this skill's.
		User.StartCoroutine (ObserveEffect (effect));
	}

	protected override void GiveDamage(IEnumerable<StageObjectBase> hitEnemies)
	{
		foreach(var enemy in hitEnemies) {
			StartCoroutine(DamageImpl(enemy));
		}
	}

	private IEnumerator ObserveEffect(EffectBase targetEffect)
	{
		yield return new WaitForSeconds (1.22f);
		// The finally block lowers the counter even if stopping or destroying the effect throws.
		try{
			if(targetEffect){
				var root_Trans = targetEffect.transform.FindChild("arrowRain");
				if(root_Trans != null){
					// DontRequireReceiver keeps SendMessage from logging an error when nothing on
					// the object handles the message.
					root_Trans.gameObject.SendMessage("DestroyAllObject",SendMessageOptions.DontRequireReceiver);
				}
			}
			targetEffect.Stop();
			Singleton<EffectManager>.I.DestroyEffect (targetEffect);
		}finally{
			_shootingBullets -= 1;
		}
	}

	private IEnumerator DamageImpl(StageObjectBase enemy)
	{
		// The counter is raised before the first wait, so finishing stays blocked for the whole
		// hit sequence.
		_shootingBullets += 1;
		yield return new WaitForSeconds(0.02f);

		int attackPower = Mathf.RoundToInt(this.GetAttackPower());
		var damage = this.CreateSkillDamageOperation(enemy, attackPower);

		// Eight hits 0.15 seconds apart reuse one damage operation; the sound plays on every step,
		// but null or dead enemies take no damage.
		for(var i = 0; i < 8; ++i){

			Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackCut);

			if( enemy != null && !enemy.IsDead ){
				enemy.Operator.ExecuteOperations(damage);
			}
			yield return new WaitForSeconds(0.15f);
		}
		_shootingBullets -= 1;
	}

	void OnDestroy()
	{
		Debug.LogError ("destroying shining arrow");
		// Unloading is skipped when the EffectManager instance is null.
		if (Singleton<EffectManager>.I != null) {
			Singleton<EffectManager>.I.UnloadEffect (EFFECT_PATH , false);
		}
	}
}
