/*
 * A charge-style skill that sends a fire bird out from the user's position on each shot and
 * damages whatever the bird collides with. Pull and Update show the hand charging effect while the
 * skill is ready. Shoot spawns the bird and drives it with an iTween value tween; the tween's
 * updates unlock the next shot after INTERVAL_TIME and feed the charge gauge. shoot_num counts
 * birds still alive, and DontFinishSlingSkill keeps the skill open until every bird's tween has
 * completed.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using System;

public class SlingSkill_Firebird : SlingSkillBase
{
    readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/fire_bird";

    const float INTERVAL_TIME = 2.0f;
    const float ROAD_TIME = 3.7f;
    const float MAX_HEIGHT = 1.5f;
    const float MIN_RANGE = 1.0f;
    const float MAX_RANGE = 12.0f;
    const float TARGET_HEIGHT = 0.25f;
    //攻撃時の爆発半径
    const float SPLASH_ATTACK_RADIUS = 2.5f;
    //射出速度
    const float SPEED = 0f;

    private UnityEngine.Object bird_prefab;
    int shoot_num;
    /// <summary>
    /// True from a shot until its tween passes INTERVAL_TIME; IsPullEnable returns the negation of
    /// this flag.
    /// </summary>
    bool shoot_lock = false;

    public override SKILL_LAUNCH_TYPE LaunchType { get { return SKILL_LAUNCH_TYPE.CHARGE_WAIT; } }
    public override SKILL_EFFECT_TYPE EffectType { get { return SKILL_EFFECT_TYPE.DAMAGE; } }
    public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_fire_01"; } }
    protected virtual string EFFECT_BULLET_PATH { get { return "Effects/bullet/new_bullet/bullet_fire"; } }

    protected override void LoadEffect()
    {
        bird_prefab = UnityEngine.Resources.Load(EFFECT_PATH);
    }

    public override bool DontFinishSlingSkill { get { return shoot_num > 0; } }

    public override ICurve Curve { get { return null; } }
    public override bool ShowEndPoint { get { return false; } }

    public override void Pull()
    {
        if (!IsReadyToShoot)
            return;

		User.Effect.BladePulling.Begin();
        User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
    }

    public override bool IsPullEnable()
    {
        return !shoot_lock;
    }

    public override void Shoot(ICurve curve, int? randomSeed)
    {
        ++shoot_num;
        shoot_lock = true;

        Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Skill_Phenix_Fly);

        GameObject effect = Instantiate(bird_prefab) as GameObject;

        var bullet = effect.GetComponent<SlingSkillBullet>();

        // Each collision damages the hit object using the power rounded at that moment, then
        // clears the bullet. The spawned object itself is destroyed only in oncomplete.
        bullet.OnCollidedEvent = (obj) =>
                {
                    Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Skill_Phenix_Hit);
                    var attackPower = Mathf.RoundToInt(GetAttackPower());
                    StageObjectBase hitEnemy = obj;
                    Operation damage = CreateSkillDamageOperation(hitEnemy, attackPower);
                    hitEnemy.Operator.ExecuteOperations(damage);
                    bullet.Clear();
                };

        var bulletTransform = bullet.transform;
        var origin_pos = User.CacheTrans.position;
        // The bird starts at the user's ground position, with y set to 0, and takes the user's
        // rotation.
        origin_pos = new Vector3(origin_pos.x, 0, origin_pos.z);
        Vector3 dir_xz = User.CacheTrans.forward;

        bulletTransform.position = origin_pos;
        bulletTransform.localRotation = User.CacheTrans.localRotation;

		var args = new Hashtable ();
		args ["name"] = "shoot";
		args ["from"] = 0.0f;
		args ["to"] = ROAD_TIME;
		args ["time"] = ROAD_TIME;
		// The tween runs t linearly from 0 to ROAD_TIME over ROAD_TIME seconds, so t equals
		// elapsed seconds. Because SPEED is 0, the position stays at origin_pos. Pulling unlocks
		// once t reaches 2.0, and the gauge is fed t / 2.0, for example 0.5 at t = 1.
		args ["onupdate"] = (Action<float>)((t) =>
		{
            bulletTransform.position = origin_pos + dir_xz * t * SPEED;
            shoot_lock = t < INTERVAL_TIME;
            UpdateChargeGauge(t/INTERVAL_TIME);
        });
		args ["easetype"] = iTween.EaseType.linear;
		// Runs after 3.7 s and releases this bird's count and the lock, then destroys the spawned
		// object.
		args ["oncomplete"] = (Action)(() =>
		{
            --shoot_num;
            shoot_lock = false;
            Destroy(effect);
            bullet.Clear();
        });

        iTween.ValueTo(bullet.gameObject, args);
    }

    public override void Cancel()
    {
		User.Effect.BladePulling.End();
    }

    public override void Finish()
    {
        Cancel();
    }

    /// <summary>
    /// Restarts the pulling effect on every frame while the skill is ready and ends it otherwise,
    /// so the hand effect follows readiness even without a call to Pull.
    /// </summary>
    void Update()
    {
        if (IsReadyToShoot)
        {
            User.Effect.BladePulling.Begin();
            User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
        }
        else
        {
            Cancel();
        }
    }
}
