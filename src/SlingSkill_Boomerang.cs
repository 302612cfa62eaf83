/*
 * Launches a shuriken prefab that flies straight ahead of the user at ground level for three
 * seconds and damages each stage object it collides with. No curve or end point is shown.
 * shoot_num counts the shurikens in flight and keeps the skill from finishing until each one has
 * expired. Update and Pull keep the pulling effect attached to the user's hand while the sling is
 * ready.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// 手裏剣
/// </summary>
public class SlingSkill_Boomerang : SlingSkillBase
{
    const float DURATION = 3.0f;
    const float SPEED = 15.0f;

    UnityEngine.Object shuriken_prefab;

    readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/Boomerang";

    int shoot_num;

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


    protected override void LoadEffect(){
        // Runs from the base Awake through the LoadEffect hook; ShootShuriken instantiates this
        // prefab once per shot.
        shuriken_prefab = Resources.Load(EFFECT_PATH);
    }

    public override ICurve Curve { get { return null; } }

    public override bool DontFinishSlingSkill { get { return shoot_num>0; } }

    public override bool ShowEndPoint { get { return false; } }


    // 引く
    public override void Pull()
    {
         if(IsReadyToShoot) {
             User.Effect.BladePulling.Begin();
             User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
         } 
    }

    // 発射
    public override void Shoot(ICurve curve, int? randomSeed) {
        ShootShuriken(User.CacheTrans.forward);
    }

    protected void ShootShuriken(Vector3 dir) {
        Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Shuriken);
        ++shoot_num;
        var effect = Instantiate(shuriken_prefab) as GameObject;
        var bullet = effect.GetComponent<SlingSkillBullet>();
        bullet.OnCollidedEvent = (obj) => {
            // Attack power is recomputed on every collision, and the callback leaves the flight
            // tween running.
            var dmg = Mathf.RoundToInt(GetAttackPower());
            var target = obj;
            var damage = CreateSkillDamageOperation(target, dmg);
            target.Operator.ExecuteOperations(
                new Operation[] {
                  damage
                }
            );
            bullet.Clear();
        };
        var bullet_trans = bullet.transform;
        var origin_pos = User.CacheTrans.position;
        // Y is set to 0 so the shuriken travels along the ground plane.
        origin_pos = new Vector3(origin_pos.x, 0, origin_pos.z);
        bullet_trans.position = origin_pos;
        bullet_trans.localRotation = User.CacheTrans.localRotation;

        var hash = new Hashtable();
        hash["name"] = "shoot";
        hash["from"] = 0f;
        // The tween value is elapsed seconds from 0 to 3; for example, at t = 2 the shuriken is 2
        // × 15 = 30 units out, and it reaches 45 at the end.
        hash["to"] = DURATION;
        hash["time"] = DURATION;
        hash["onupdate"] = (System.Action<float>)((t) => {
            bullet_trans.position = origin_pos + dir * t * SPEED;
        });
        hash["easetype"] = iTween.EaseType.linear;
        hash["oncomplete"] = (System.Action)(() => {
            // Only expiry decrements shoot_num, so each shot holds DontFinishSlingSkill for its
            // full three seconds.
            --shoot_num;
            Destroy(effect);
            bullet.Clear();
        });
        iTween.ValueTo(bullet.gameObject, hash);
    }

    // 引き返し処理
    public override void Cancel()
    {
        User.Effect.BladePulling.End();
    }

    public override void Finish() {
        Cancel();
    }

    void Update() {
        if(IsReadyToShoot) {
            User.Effect.BladePulling.Begin();
            User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
        } else {
            Cancel();
        }
    }
}
