/*
 * Fires a shuriken straight along the user's forward direction on the ground plane, damaging
 * enemies it meets ahead of the launch point. Each projectile is a context in
 * TerminatableSlingSkill: a finalizer keyed by the bullet destroys the object, and it runs when
 * the tween completes or when Terminate aborts it. While any finalizer is registered,
 * IsReadyForFinish is false, so DontFinishSlingSkill keeps the sling skill open. With no
 * trajectory to show, Curve is null and the end point is hidden. Update keeps the blade pulling
 * effect on the primary hand while the sling is ready.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// スキル『手裏剣』
/// </summary>
public class SlingSkill_Shuriken : TerminatableSlingSkill
{
	private const float DURATION = 3;
	private const float SPEED = 15f;
	UnityEngine.Object shuriken_prefab;

	private readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/Shuriken_01";

	public override SKILL_LAUNCH_TYPE LaunchType {
		get { return SKILL_LAUNCH_TYPE.CONTINUOUS; }
	}
	
	public override SKILL_EFFECT_TYPE EffectType {
		get { return SKILL_EFFECT_TYPE.DAMAGE; }
	}

	public override string EFFECT_WORLD_PATH {
		get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; }
	}

	protected override void LoadEffect()
	{
		// The prefab is loaded straight from Resources and instantiated anew for every shot.
		shuriken_prefab=Resources.Load(EFFECT_PATH);
	}

	public override ICurve Curve {
		get { return null; }
	}

	/// <summary>
	/// True while any shuriken is still registered or a finish lock is held.
	/// </summary>
	public override bool DontFinishSlingSkill {
		get {
			// 発射のDelayを持たないためスリング発射中に次のコマンドが入力されないように
			return !IsReadyForFinish;
		}
	}

	public override bool ShowEndPoint {
		get { return false; }
	}

	public override void Pull()
	{
		if (IsReadyToShoot) {
			User.Effect.BladePulling.Begin();
			User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
		}
	}
	
	public override void Shoot(ICurve curve, int? randomSeed)
	{
		ShootShuriken(User.CacheTrans.forward);
	}

	protected void ShootShuriken(Vector3 dir)
	{
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Shuriken);
		var effect=Instantiate(shuriken_prefab) as GameObject;
		var bullet = effect.GetComponent<SlingSkillBullet>();
		var bulletTransform = bullet.transform;

		var origin_pos = User.CacheTrans.position;
		// The launch point is flattened to y 0, so the shuriken travels on the ground plane.
		origin_pos = new Vector3(origin_pos.x, 0, origin_pos.z);

		// set position
		bulletTransform.position = origin_pos;
		bulletTransform.localRotation = User.CacheTrans.localRotation;
		
		var logicalBullet = bullet;
		// Hits behind the launch point are ignored: with dir (0,0,1), a target at a smaller z
		// gives a negative dot product and returns early. A target exactly at the origin
		// normalizes to zero, gives 0, and is damaged.
		bullet.OnCollidedEvent = new Action<StageObjectBase>(obj =>
		{
			var target = obj.transform.position;
			target = new Vector3(target.x, 0, target.z);
			var tmp=(target-origin_pos).normalized;
			if(Vector3.Dot(dir,tmp)<0f)
			{
				return;
			}
			// damage
			int attackPower = Mathf.RoundToInt(this.GetAttackPower());
			var enemy = obj;
			var damage = this.CreateSkillDamageOperation(enemy, attackPower);
			enemy.Operator.ExecuteOperations(damage);
			bullet.Clear ();
		});

		// The value runs from 0 to DURATION over DURATION seconds on a linear ease, so t equals
		// the elapsed seconds; after 3 seconds the shuriken is 3 × 15 = 45 units out.
		var args = new Hashtable {
			{"name", "shoot"},
			{"from", 0f},
			{"to", DURATION},
			{"time", DURATION},
			{"onupdate", new Action<float>(t => bulletTransform.position = origin_pos + dir * t * SPEED)},
			{"easetype", iTween.EaseType.linear},
			{"oncomplete", GetCompleter(logicalBullet)},
		};
		
		// Registered before the tween starts. The completer calls it with aborted false; Terminate
		// calls it with true and also stops the named tween. In both cases the effect object is
		// destroyed.
		RegisterFinalizer(logicalBullet, aborted => {
			if (aborted) iTween.StopByName(bullet.gameObject, "shoot");
			Destroy(effect);
			bullet.Clear();
		});

		iTween.ValueTo(bullet.gameObject, args);
	}

	public override void Cancel()
	{
		User.Effect.BladePulling.End ();
	}
	
	public override void Finish()
	{
		Cancel ();
	}
	
	void Update()
	{
		// Begin is repeated every frame while ready; otherwise Cancel ends the effect.
		if (IsReadyToShoot) {
			// Effect
			User.Effect.BladePulling.Begin();
			User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
		} else {
			Cancel();
		}
	}
}
