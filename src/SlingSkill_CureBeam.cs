/*
 * Fires a healing missile straight ahead of the user at half its height, moving 14 units per
 * second for up to four seconds. BulletImpl advances the missile each frame. On the first
 * character other than the user that it touches, it calls back into Shoot's handler. That handler
 * spawns a ground effect and heals every living friend or enemy within 1.5 units by the skill rate
 * times maximum HP. Both effect paths are preloaded in Awake and unloaded in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class SlingSkill_CureBeam : SlingSkillBase {
    const float ROAD_TIME = 4.0f;
    const float BALL_RADIUS = 0.5f;
    const float SPLASH_HEAL_RADIUS = 1.5f;
    const float SPEED = 14f;

    readonly string LANCE_EFFECT_PATH = "Effects/Sling_Skill/prefab/CureMissileBase";
    readonly string CURE_EFFECT_PATH = "Effects/Sling_Skill/prefab/sacredGround_05";

    public override SKILL_LAUNCH_TYPE LaunchType {
        get { return SKILL_LAUNCH_TYPE.CONTINUOUS; }
    }

    public override SKILL_EFFECT_TYPE EffectType {
        get { return SKILL_EFFECT_TYPE.RECOVER; }
    }

    public override string EFFECT_WORLD_PATH{
        get{
            return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01";
        }
    }

    protected override void LoadEffect(){
        Singleton<EffectManager>.I.LoadEffect(LANCE_EFFECT_PATH, 5);
        Singleton<EffectManager>.I.LoadEffect(CURE_EFFECT_PATH, 5);
    }

    public override ICurve Curve { get { return null; } }

    public override bool DontFinishSlingSkill { get { return false; } }

    public override bool ShowEndPoint { get { return false; } }


    public override void Pull() {
         if(IsReadyToShoot) {
             User.Effect.BladePulling.Begin();
             User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
         } 
    }
    public override void Shoot(ICurve curve, int? randomSeed) {
        var effect = Singleton<EffectManager>.I.CreateEffect(LANCE_EFFECT_PATH);
        var bullet = effect.GetComponent<SlingSkillBullet>();
        var bullet_trans = bullet.transform;
        var dir = User.CacheTrans.forward;
        bullet_trans.position = User.CacheTrans.position;
        bullet_trans.SetY(User.MaxBound.y*0.5f);
        bullet_trans.localRotation = User.CacheTrans.localRotation;
        // 目の前目標地点取得
        bullet.StartCoroutine(
         BulletImpl(bullet_trans, dir, effect,(CharacterBase obj, Vector3 hit_pos ) => {
            // The heal effect is placed at ground level under the hit point, while the heal sphere
            // stays centred at the missile's height.
            var pos = new Vector3(hit_pos.x, 0, hit_pos.z);
            var healeffect = Singleton<EffectManager>.I.CreateEffect(CURE_EFFECT_PATH, pos);
            
            var range = new Sphere(hit_pos, SPLASH_HEAL_RADIUS);
            var objs = StageObjectUtils.StageObjectsIntersectsWith(range).Where(
                (o)=>(o.IsEnemy || o.IsFriend) && !o.IsDead
            );
            // Example: a rate of 0.2 heals a target with 1000 maximum HP by 200.
            var healrate = User.WeaponControl.Parameter.Skills[0].rate;
            foreach(var o in objs) {
                var chara = o.GetComponent<CharacterBase>();
                if(chara == null) {
                    continue;
                }
                var recOp = chara.CreateRecoverOperation(Mathf.RoundToInt(chara.Status.MaxHP * healrate));
                chara.Operator.ExecuteOperations(
                    new Operation[]{
                        recOp
                    }
                );
            }
            Singleton<EffectManager>.I.DestroyEffect(effect);
            effect=null;
            bullet.Clear();
        }));
        bullet.Clear();
    }

    IEnumerator BulletImpl(Transform trans, Vector3 dir, EffectBase effect, System.Action<CharacterBase, Vector3> OnHit) {
        float time = 0;
        while(time < ROAD_TIME) {
            time += Time.deltaTime;
            // At 60 fps each frame moves about 14 / 60 ≈ 0.23 units, so the missile covers up to
            // about 56 units in four seconds.
            trans.position += dir * Time.deltaTime * SPEED;            
            var sphere = new Sphere(trans.position, BALL_RADIUS);
            var hit_objects = StageObjectUtils.StageObjectsIntersectsWith(sphere).Where(
                    (o)=>{
                        var chara=o.GetComponent<CharacterBase>();
                        if(chara==null)
                            return false;
                        // Excludes the shooter so the missile does not burst on the user at
                        // launch.
                        if(chara.Id==User.Id)
                            return false;
                        // Dead characters still count as a contact here; only the heal step skips
                        // them.
                        return o.IsEnemy || o.IsFriend;
                    }
            );
            // 範囲内にはいったらエフェクト発動
            if(hit_objects.Count() >0){
                Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Cure);
                OnHit(hit_objects.First().GetComponent<CharacterBase>(), trans.position);
                // Break ends the flight, so only the first contact triggers a heal burst.
                break;
            }
            yield return null;
        }
        // Reached after both a hit and a timeout.
        if(effect!=null){
            Singleton<EffectManager>.I.DestroyEffect(effect);
        }
    }
    public override void Cancel() {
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

    void OnDestroy() {
        if(Singleton<EffectManager>.I!=null){
            Singleton<EffectManager>.I.UnloadEffect(LANCE_EFFECT_PATH, false);
            Singleton<EffectManager>.I.UnloadEffect(CURE_EFFECT_PATH, false);
        }
    }
}
