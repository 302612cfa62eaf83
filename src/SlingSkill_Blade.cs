/*
 * Throws a bouncing blade bullet along a BounceCurve whose length and peak height scale with sling
 * power. It deals splash damage either when the bullet first touches a valid target in flight or
 * when it lands. While the sling is ready, Update rebuilds the curve exposed as Curve every frame
 * and keeps the pulling effect attached to the user's hand. _shootingBullets counts bullets still
 * unresolved so that DontFinishSlingSkill can hold the skill open until they settle. Subclasses
 * override the hit effect, the damage step, the target test and the radii.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SlingSkill_Blade : SlingSkillBase {
    const float THROWING_TIME = 0.35f;
    const float MAX_HEIGHT = 1.5f;
    const float MIN_RANGE = 1f; // 最低距離
    const float MAX_RANGE = 12f;// 距離のしきい値
    const float TARGET_HEIGHT = 0.25f;
    protected virtual float BULLET_ATTACK_RADIUS { get { return 0.4f; } } // 弾のあたり判定
    protected virtual float SPLASH_ATTACK_RADIUS { get { return 2.5f; } } // スプラッシュ範囲

    BounceCurve _curve;
    Vector3 _lastTarget;

    /// <summary>
    /// Incremented for each launched bullet and decremented when it hits or lands; subclasses also
    /// count pending damage coroutines here.
    /// </summary>
    protected int _shootingBullets;

    public override SKILL_LAUNCH_TYPE LaunchType {
        get { return SKILL_LAUNCH_TYPE.CONTINUOUS; }
    }
    public override SKILL_EFFECT_TYPE EffectType {
        get { return SKILL_EFFECT_TYPE.DAMAGE; }
    }

    public override string EFFECT_WORLD_PATH{
        get{
            return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01";
        }
    }

	protected virtual string EFFECT_BULLET_PATH
	{
		get {
			return "Effects/bullet/new_bullet/bullet_01";
		}
	}

    public override ICurve Curve{
        get{ return _curve; }
    }

    public override bool DontFinishSlingSkill {
        // Keeps the skill from finishing while any bullet or damage sequence is still counted.
        get { return _shootingBullets>=1; }
    }

    public override void Pull() {
        if(IsReadyToShoot) {
            User.Effect.BladePulling.Begin();
            User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
        }
    }
    protected virtual void CreateHitGroundEffect(Vector3 hit_pos) {
            User.Effect.BladeBulletExplosionEffect(hit_pos);
            User.Sound.BladeSlingExplosionSound();
    }
    protected virtual void GiveDamage(IEnumerable<StageObjectBase> hitEnemies) {
        var dmg = Mathf.RoundToInt(GetAttackPower());
        foreach(var enemy in hitEnemies) {
            var damage = CreateSkillDamageOperation(enemy, dmg);
            enemy.Operator.ExecuteOperations(
                new Operation[] {
                  damage
                }
            );
        }
    }

    protected virtual bool JudgeTarget(StageObjectBase character) {
        return (character.IsEnemy && !character.IsDead);
    }

    protected virtual EffectBase CreateShootBall(Vector3 pos){
		return Singleton<EffectManager>.I.CreateEffect(EFFECT_BULLET_PATH,pos);
    }

    public override void Shoot(ICurve curve, int? randomSeed) {
        ++_shootingBullets;

        // Shoot expects a BounceCurve; any other curve type throws here.
        var bounce_curve = (BounceCurve)curve;
        // The bullet is spawned at the curve's start point, t = 0.
        var effect = CreateShootBall(bounce_curve.Evaluate(0));
        var bullet = effect.GetComponent<SlingSkillBullet>();
        var bullet_trans = bullet.transform;
        var hash = new Hashtable();
        hash["name"] = "shoot";
        hash["from"] = 0f;
        hash["to"] = 1f;
        // Including the bullet's object name in the id keeps the tweens of separate bullets apart.
        hash["id"] = "bullet" + bullet.gameObject.name;
        // The tween runs t linearly from 0 to 1 over 0.35 seconds, so t maps straight to position
        // on the curve.
        hash["time"] = THROWING_TIME;
        hash["onupdate"] = (System.Action<float>)((t) => {
            bullet_trans.position = bounce_curve.Evaluate(t);

            var range = new Sphere(bullet_trans.position, BULLET_ATTACK_RADIUS);
            var objs = StageObjectUtils.StageObjectsIntersectsWith(range).Where((obj)=>JudgeTarget(obj));

            // On the first in-flight contact, targets are gathered again with the larger splash
            // radius around the current t, and the tween is stopped so the landing branch does not
            // also run for this bullet.
            if(objs.Count() >0){
                objs = GetHitEnemies(bounce_curve, SPLASH_ATTACK_RADIUS, t);
                CreateHitGroundEffect(bullet_trans.position);
                // The check and null reset let whichever branch runs first destroy the effect only
                // once.
                if(effect){
                    Singleton<EffectManager>.I.DestroyEffect(effect);
                    effect = null;
                }
                GiveDamage(objs);
                --_shootingBullets;
                iTween.Stop(bullet.gameObject);
            }
        });
        hash["easetype"] = iTween.EaseType.linear;
        hash["oncomplete"] = (System.Action)(() => {
            // Landing uses the default t = 1, the end of the curve.
            var objs = GetHitEnemies(bounce_curve, SPLASH_ATTACK_RADIUS);
            CreateHitGroundEffect(bullet_trans.position);
            if(effect){
                Singleton<EffectManager>.I.DestroyEffect(effect);
                effect = null;
            }
            GiveDamage(objs);
            --_shootingBullets;
        });
        iTween.ValueTo(bullet.gameObject, hash);

        // Stored only for the gizmo drawn in OnDrawGizmos.
        _lastTarget = bounce_curve.Evaluate(1);
    }

    /// <summary>
    /// Returns a lazy query, so targets are actually found when GiveDamage enumerates it.
    /// </summary>
    IEnumerable<StageObjectBase> GetHitEnemies(BounceCurve bounce_curve,float radius, float t = 1) {
            var range = new Sphere(bounce_curve.Evaluate(t), radius);
            var objs = StageObjectUtils.StageObjectsIntersectsWith(range).Where((obj)=>JudgeTarget(obj));
            return objs;
    }

    public override void Cancel() {
        User.Effect.BladePulling.End();
    }

    public override void Finish() {
        Cancel();
    }
    void Update(){
        if(IsReadyToShoot) {
            var initial = User.WeaponControl.BulletFiringPoint + User.CacheTrans.forward * MIN_RANGE;
            // Example: with power 0.5 the target lies 12 × 0.5 = 6 units ahead of the firing point
            // at height 0.25, and the arc peak is 1.5 × 0.5 = 0.75, while the start always sits 1
            // unit ahead.
            var destination = User.WeaponControl.BulletFiringPoint + User.CacheTrans.forward * MAX_RANGE * User.Sling.Power;
            destination.y = TARGET_HEIGHT;
            _curve = new BounceCurve(initial, destination, MAX_HEIGHT * User.Sling.Power, 1, 0);
            User.Effect.BladePulling.Begin();
            User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
        } else {
            // Whenever the sling is not ready, the pulling effect is ended every frame.
            Cancel();
        }    
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        // Scaling Y by zero flattens the unit sphere into a disc with the splash radius at the
        // last target.
        Gizmos.matrix = Matrix4x4.TRS(_lastTarget, Quaternion.identity, new Vector3(SPLASH_ATTACK_RADIUS, 0, SPLASH_ATTACK_RADIUS));
        Gizmos.DrawWireSphere(Vector3.zero, 1);
    }
}
