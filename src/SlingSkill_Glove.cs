/*
 * A continuous skill that throws three glove bullets per shot along a bounce curve toward a point
 * ahead of the user, damaging the object each bullet collides with. Update rebuilds the aiming
 * curve on every frame while the skill is ready and keeps a glove effect on the hand. Shoot
 * removes that hand effect and schedules the bullets 0.1 s apart. _shootingBullets rises for each
 * scheduled bullet and falls when the bullet collides or its tween completes; DontFinishSlingSkill
 * keeps the skill open while any bullets remain.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

public class SlingSkill_Glove : SlingSkillBase
{
    const float THROWING_TIME = 0.5f;

    const float MAX_RANGE = 15.0f;            // ボールの最大射程
    const float TARGET_HEIGHT = 0.25f;        // 目標座標の高さ
    const float RANDOM_ERROR = 1.0f;          // ランダムにずれ幅

    BounceCurve _curve;
    EffectBase _effectOnHand;
    int _shootingBullets;

    // Main

    public override SKILL_LAUNCH_TYPE LaunchType { get { return SKILL_LAUNCH_TYPE.CONTINUOUS; } }
    public override SKILL_EFFECT_TYPE EffectType { get { return SKILL_EFFECT_TYPE.DAMAGE; } }
    public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }

    public override ICurve Curve { get { return _curve; } }
    public override bool DontFinishSlingSkill { get { return _shootingBullets >= 1; } }

    public override void Pull()
    {
        if (!_effectOnHand)
        {
            _effectOnHand = User.Effect.ActivateGloveBulletEffect(Vector3.zero);
            _effectOnHand.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
        }
    }

    public override void Shoot(ICurve curve, int? randomSeed)
    {
        Cancel();

        const int num = 3;

        for (int i = 0; i < num; ++i)
        {
            // Counted before the delayed launch, so DontFinishSlingSkill already holds between
            // Shoot and the moment the bullet appears.
            _shootingBullets += 1;
            AIUtil.InvokeAfterSeconds(User, () =>
            {
                BounceCurve bounceCurve = (BounceCurve)curve;

                // When a seed is given, each bullet builds its own generator from that same seed,
                // so the random values are repeatable. Without a seed, the current tick count is
                // used instead.
                System.Random rng = new System.Random(randomSeed.HasValue ? randomSeed.Value : (int)System.DateTime.Now.Ticks);

                // Shifts the landing point by a random direction projected onto the horizontal
                // plane and scaled by RANDOM_ERROR, moving it at most 1 unit.
                bounceCurve.Point2 += Vector3Utils.ProjectOnPlane(AIUtil.onUnitSphere(rng), Vector3.up) * RANDOM_ERROR;

                EffectBase effect = User.Effect.ActivateGloveBulletEffect(bounceCurve.Evaluate(0.0f));
                var bullet = effect.GetComponent<SlingSkillBullet>();
                var bulletTransform = bullet.transform;
                effect.GetComponent<Chaser>().ChangeTarget(null);

				var args = new Hashtable();
				args["name"] = "shoot";
				args["from"] = 0.0f;
				args["to"] = 1.0f;
				args["time"] = THROWING_TIME;
				args["onupdate"] = (Action<float>)((t) =>
				{
					// On collision, the tween is stopped and the effect is deactivated before
					// damage is applied. A missing or dead target only skips the damage; the
					// bullet count has already been released.
					if (bullet.HasCollided)
					{
                        _shootingBullets -= 1;
						iTween.StopByName(bullet.gameObject, "shoot");
						User.Effect.DeactivateEffect(effect);

						var attackPower = Mathf.RoundToInt(GetAttackPower());
						var hitEnemy = bullet.CollidedStageObject;

                        if (hitEnemy == null || hitEnemy.IsDead)
                            return;

			            Operation damage = CreateSkillDamageOperation(hitEnemy, attackPower);
			            hitEnemy.Operator.ExecuteOperations(damage);
					}
                    else
                    {
                        bulletTransform.position = bounceCurve.Evaluate(t);
                    }
                });
				args["easetype"] = iTween.EaseType.easeOutQuad;
				// Reached when the tween runs to its end. Five explosion effects are scheduled 0.1
				// s apart at random points 0.5 units from the final bullet position.
				args["oncomplete"] = (Action)(() =>
				{
                    Vector3 pos = effect.transform.position;
                    const int count = 5;
                    for (int j = 0; j < count; ++j)
                    {
                        AIUtil.InvokeAfterSeconds(User, () =>
                        {
                            User.Effect.GloveBulletExplosionEffect(pos + AIUtil.onUnitSphere(rng) * 0.5f);
                        }, j * 0.1f);
                    }
                    User.Effect.DeactivateEffect(effect);
                    _shootingBullets -= 1;
				});
				iTween.ValueTo(bullet.gameObject, args);
            }, 0.1f * i);
        }
    }

    public override void Cancel()
    {
        if (_effectOnHand)
        {
            User.Effect.DeactivateEffect(_effectOnHand);
            _effectOnHand = null;
        }
    }

    public override void Finish()
    {
        Cancel();
    }

    void Update()
    {
        if (IsReadyToShoot)
        {
            var start = User.PrimaryHand.position;
            // The target distance scales with sling power: at Power 0.5 the end point lies 15 ×
            // 0.5 = 7.5 units ahead of the hand at height 0.25, and the curve height argument
            // becomes 0.75.
            var end = User.PrimaryHand.position + User.CacheTrans.forward * MAX_RANGE * User.Sling.Power;
            end.y = TARGET_HEIGHT;
            _curve = new BounceCurve(start, end, 1.5f * User.Sling.Power, 1, 0.0f);

            if (!_effectOnHand)
            {
                _effectOnHand = User.Effect.ActivateGloveBulletEffect(Vector3.zero);
				_effectOnHand.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
            }
        }
        else
        {
            Cancel();
        }
    }
}
