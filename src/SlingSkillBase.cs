/*
 * Abstract base for sling skills: subclasses declare launch type, effect type and flight curve,
 * and override the Pull, Shoot, Cancel and Finish hooks. Shared helpers compute the skill's attack
 * power from weapon attack, skill rate and buff. They also build damage operations that send stage
 * gimmicks through DamageUtils and other targets through the user's own damage path. Awake runs
 * LoadEffect so subclasses can preload assets, and CreateWorld and DestroyWorld manage one
 * background effect instance kept in a private field.
 */
using UnityEngine;

/// <summary>
/// スリングスキルの種の抽象クラス
/// </summary>
public abstract class SlingSkillBase : MonoBehaviour
{
    // スリングの強さが少しでもパワー閾値を超えていれば発射可能
    const float SLING_POWER_THRESHOLD = 0.25f;

    public Player User;

    // スキル発動と同時に生成するワールドのエフェクト
    GameObject world_effect;

    public abstract SKILL_LAUNCH_TYPE LaunchType { get; }
    public abstract SKILL_EFFECT_TYPE EffectType { get; }
    public abstract ICurve Curve { get; }
    
    public virtual string EFFECT_WORLD_PATH{ get{ return string.Empty; } }
    public virtual bool ShowEndPoint { get { return true; } }
    public virtual bool DontFinishSlingSkill { get { return false; } }

    public void UpdateChargeGauge(float normalizedTime) {
        // Only charge-type skills show the gauge; for other launch types the call does nothing.
        if(LaunchType == SKILL_LAUNCH_TYPE.CHARGE_BONUS || LaunchType == SKILL_LAUNCH_TYPE.CHARGE_WAIT) {
            GUIManager.GetMenu<Menu_SkillLaunchHelper>().SetChargeGauge(normalizedTime);
        }
    }

    /// <summary>
    /// 現在の状態で発射可能化
    /// </summary>
    public bool IsReadyToShoot {
        get {
            // Ready only while the animator sits in the SlingHold state and the pull reaches the
            // 0.25 threshold.
            return (User.Animation.AnimatorStateInfo.nameHash == AnimatorHashes.GetHash("Base Layer.SlingHold") && User.Sling.Power >= SLING_POWER_THRESHOLD);
        }
    }

    public virtual void Terminate(){}

    public virtual void Pull(){
        var traj= User.GetComponent<TrajectoryDrawer>();
        if(traj!=null)
            traj.SetColor(Color.white, Color.white);
    }

    /// <summary>
    /// スリングが使用可能かを確認する
    /// </summary>
    public virtual bool IsPullEnable() {
        return true;
    }

    /// <summary>
    /// 弾の発射
    /// </summary>
    public virtual void Shoot(ICurve curve, int? randomSeed){}

    /// <summary>
    /// スキルキャンセル時
    /// </summary>
    public virtual void Cancel(){}

    /// <summary>
    /// スキル終了後
    /// </summary>
    public virtual void Finish(){}

    /// <summary>
    /// エフェクトのロード
    /// </summary>
    protected virtual void LoadEffect(){}

    //ワールドのエフェクト
    public virtual void CreateWorld() {
        // Skills that keep the empty default path get no background effect.
        if(string.IsNullOrEmpty(EFFECT_WORLD_PATH)) {
            return;
        }
        // Each call overwrites world_effect, so DestroyWorld removes only the most recently
        // created instance.
        world_effect = Instantiate(Resources.Load(EFFECT_WORLD_PATH)) as GameObject;
    }

    public virtual void DestroyWorld() {
        if(world_effect != null) {
            Destroy(world_effect);
        }
    }

    protected float GetAttackPower() {
        float attackPower = User.WeaponControl.Parameter.AttackPower;
        attackPower *= (User.WeaponControl.Parameter.Skills[0].rate);
        // Example: attack 200, skill rate 1.5 and a buff of 20 give 200 × 1.5 × 120 / 100 = 360.
        attackPower *= (100.0f + (User.Buff.GetBuffValue(BUFF_TYPE.SLING_SKILL))) / 100.0f; 
        return attackPower;
    }

    protected Operation CreateSkillDamageOperation(StageObjectBase target, int attackPower) {
        // Gimmicks receive a damage value precomputed by DamageUtils; every other target gets an
        // attack flagged to skip critical and combo bonuses.
        if(target is StageGimmickBase) {
            int damage;
            var result = DamageUtils.CalculateDamage(User, target, attackPower);
            damage = result.Damage;
            return (target as StageGimmickBase).CreateaDamageOperation(User,damage);
        }
        return User.CreateDamageOperation(target,
            new AttackInfo() { 
                Attack = attackPower, 
                NoCritical = true,
                NoComboDamage=true,
            }, 
            DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE, 
            0.0f, 
            0.0f);
    }

    void Awake() {
        LoadEffect();
    }
}
