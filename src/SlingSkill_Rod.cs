/*
 * Throws a rod bullet along a bounce curve and, on a hit, sends a second bullet back to the user
 * that heals them. While the sling is ready, Update rebuilds the curve every frame from the firing
 * point, the facing and the sling power, and keeps the pulling effect attached to the primary
 * hand. Shoot tweens the bullet along the current curve and checks for a collision on every
 * update. A hit stops the tween, deals damage, launches the return bullet on a randomized Bezier
 * curve toward the hip, and schedules healing. A shot that ends without a hit plays the misfire
 * effect instead. _shootingBullets counts shots in flight and keeps the sling skill from finishing
 * while any remain.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class SlingSkill_Rod : SlingSkillBase
{
	#region Const

	private const float THROWING_TIME = 0.75f;

	private const float THROWING_TIME2 = 0.75f;

	private const float MAX_HEIGHT = 1f;

	// X軸方向の最短飛距離
	private const float MIN_RANGE = 1f;

	// X軸方向の最遠飛距離
	private const float MAX_RANGE = 8f;

	/// <summary>
	/// ターゲットに当たるまでの打ちあげる高さ
	/// </summary>
	private const float TARGET_HEIGHT = 0.25f;

	/// <summary>
	/// 着弾時にスプラッシュ攻撃を伴うので、その範囲.
	/// </summary>
	private const float SPLASH_ATTACK_RADIUS = 2.5f;

	#endregion

	private BounceCurve _curve;

	/// <summary>
	/// The number of shooting bullets.
	/// </summary>
	private int _shootingBullets = 0;
	
	public override SKILL_LAUNCH_TYPE LaunchType {
		get { return SKILL_LAUNCH_TYPE.CONTINUOUS; }
	}

	public override SKILL_EFFECT_TYPE EffectType {
		get { return SKILL_EFFECT_TYPE.DAMAGE; }
	}

	public override string EFFECT_WORLD_PATH {
		get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; }
	}

	public override ICurve Curve {
		get { return _curve; }
	}

	public override bool DontFinishSlingSkill {
		get {
			// Shoot raises the count, and the hit branch or the oncomplete handler lowers it, so
			// this stays true until each shot has resolved.
			return _shootingBullets >= 1;
		}
	}

	public override void Pull()
	{
		if (IsReadyToShoot) {
			User.Effect.RodPulling.Begin();
			User.Effect.RodPulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
		}
	}

	public override void Shoot(ICurve curve, int? randomSeed)
	{
		// Counted before the tween starts, so DontFinishSlingSkill is already true on the same
		// frame as the shot.
		_shootingBullets++;
		
		// Assumes the caller passes a BounceCurve such as the one Update builds; any other ICurve
		// type throws InvalidCastException here.
		var bezier = (BounceCurve)curve;
		var p0 = bezier.Evaluate(0f);
		var effect = User.Effect.ActivateRodDamageBulletEffect(p0);
		var bullet = effect.GetComponent<SlingSkillBullet>();

		var args = new Hashtable {
			{"name", "shoot"},
			{"from", 0f},
			{"to", 1f},
			{"time", THROWING_TIME},
			{"onupdate", new System.Action<float>(t =>  {
				// Runs on every tween step; stopping the named tween once the bullet reports a
				// collision keeps it from being moved further along the curve.
				if (bullet.HasCollided) {
					iTween.StopByName(bullet.gameObject, "shoot");
					
					User.Effect.RodBulletDamageEffect(bullet.CachedTransform.position);
					User.Effect.DeactivateEffect(effect);

					// damage
					int attackPower = Mathf.RoundToInt(this.GetAttackPower());
					// The damage operation is built for whatever stage object the bullet hit and
					// is executed on that object's own operator.
					var enemy = bullet.CollidedStageObject;
					var damage = this.CreateSkillDamageOperation(enemy, attackPower);
					enemy.Operator.ExecuteOperations(damage);

					// recovery
					// 帰りの文法制御
					var p3 = User.CacheTrans.right;
					var kaeri_cp4 = User.Hip.position;
					var kaeri_cp1 = bezier.Point2;

					// A supplied seed makes the random return path reproducible; without one, the
					// current tick count, cast to int, is used as the seed.
					var random = new System.Random(randomSeed.HasValue ? randomSeed.Value : (int)System.DateTime.Now.Ticks);
					
					// ほんとは分岐、合流しない2つの文法のほうがよかったのだろうけど、時間の都合でランダム分岐にした
					var kaeri_cp2 = Vector3.Lerp(kaeri_cp4, kaeri_cp1, 0.75f) + Vector3.up * random.NextFloat(0.5f, 2f) + p3 * random.NextFloat(-2f, 2f);
					// Each control point sits on the line from the hip (fraction 0) to the
					// outbound Point2 (fraction 1), at fractions 0.75 and 0.5 here, then is raised
					// 0.5 to 2 units and shifted up to 2 units left or right.
					var kaeri_cp3 = Vector3.Lerp(kaeri_cp4, kaeri_cp1, 0.5f) + Vector3.up * random.NextFloat(0.5f, 2f) + p3 * random.NextFloat(-2f, 2f);
					// TARGET_HEIGHT (0.25) is used here as the Lerp fraction, so this point lies a
					// quarter of the way from the hip toward Point2.
					var kaeri_cp5 = Vector3.Lerp(kaeri_cp4, kaeri_cp1, TARGET_HEIGHT) + Vector3.up * random.NextFloat(0.5f, 2f) + p3 * random.NextFloat(-2f, 2f);
					// A five-point curve that starts where the outbound Point2 lies and ends at
					// the hip, so the return bullet flies back to the user.
					var returnCurve = new BezierCurve(kaeri_cp1, kaeri_cp2, kaeri_cp3, kaeri_cp5, kaeri_cp4);
					
					// bullet
					var effect2 = User.Effect.ActivateRodRecoveryBulletEffect(p0);
					var bullet2Transform = effect2.transform;
					// The recovery effect is activated at p0 and then moved straight to the start
					// of the return curve, so it departs from there.
					bullet2Transform.position = returnCurve.Evaluate(0f);
					
					var args2 = new Hashtable {
						{"from", 0f},
						{"to", 1f},
						{"time", THROWING_TIME2},
						{"onupdate", new System.Action<float>(t2 =>  {
							bullet2Transform.position = returnCurve.Evaluate(t2);
						})},
						{"easetype", iTween.EaseType.easeOutQuad},
						{"oncomplete", new System.Action(() => {
							// The landing effect is placed at the bullet's final position with y
							// flattened to 0.
							User.Effect.RodBulletRecoveryEffect(bullet2Transform.position.YReplacedBy(0f));
							
							User.Effect.DeactivateEffect(effect2);
						})}
					};
					
					iTween.ValueTo(bullet2Transform.gameObject, args2);
					
					//HP回復
					var recoverPower = Mathf.Max(Mathf.RoundToInt(DamageUtils.CalculateDamage(User, enemy, attackPower).Damage * 50 / 100), 1);
					var recover = this.User.CreateRecoverOperation(recoverPower);
					
					// The heal is delayed by THROWING_TIME2, the same length as the return tween,
					// so it lands as the return bullet arrives.
					AIUtil.InvokeAfterSeconds(this, () => {
						User.Operator.ExecuteOperations(recover);
					}, THROWING_TIME2);
					
					// The count drops as soon as the hit is handled, so the skill can finish while
					// the return bullet and the delayed heal are still pending.
					_shootingBullets--;
				} else {
					// With no collision, the bullet follows the outbound curve at the eased
					// parameter t.
					bullet.CachedTransform.position = bezier.Evaluate(t);
				}
			})},
			{"easetype", iTween.EaseType.easeOutQuad},
			{"oncomplete", new System.Action(() => {
				// Reaching the end of the tween means the bullet never collided, so the miss is
				// shown at its last position.
				User.Effect.RodBulletMisfireEffect(bullet.CachedTransform.position);
				User.Effect.DeactivateEffect(effect);

				_shootingBullets--;
			})},
		};
		
		iTween.ValueTo(bullet.gameObject, args);
	}

	public override void Cancel()
	{
		// Finish, and Update when the sling is not ready, both end the pulling effect through this
		// method.
		User.Effect.RodPulling.End();
	}

	public override void Finish()
	{
		Cancel();
	}

	void Update()
	{
		// Called every frame; the trajectory is only rebuilt while ready, so the last curve is
		// kept otherwise.
		if (IsReadyToShoot) {
			// 弾道
			// 発射口
			var p0 = User.WeaponControl.BulletFiringPoint + User.CacheTrans.forward * MIN_RANGE;
			// 終着点
			var p3 = User.WeaponControl.BulletFiringPoint + User.CacheTrans.forward * MAX_RANGE * User.Sling.Power;
			// Y軸は固定
			p3.y = TARGET_HEIGHT;
			// The end point is MAX_RANGE scaled by sling power: a power of 0.5 puts it 4 units
			// ahead at y 0.25, with an apex height of 0.5.
			_curve = new BounceCurve(p0, p3, MAX_HEIGHT * User.Sling.Power);

			// Effect
			User.Effect.RodPulling.Begin();
			// Begin is called every frame while ready, as in Pull, so the pulling effect keeps
			// following the primary hand.
			User.Effect.RodPulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
		} else {
			Cancel();
		}
	}
}
