/*
 * Blade variant with a charge-wait launch: after each shot, pulling is disabled for one second
 * while the charge gauge refills. Its hit effect is cleared and destroyed 1.22 seconds after it
 * spawns. Each hit enemy receives the same damage operation up to eight times, 0.15 seconds apart.
 * Each of those hit sequences is counted in _shootingBullets, so the skill stays open until the
 * sequence finishes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ブレードスキル：フレイムヘッド用
/// </summary>
public class SlingSkill_BladeFireArrow : SlingSkill_Blade{
    EffectBase effect;

    readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/BladeFireArrow";

    bool is_enable_shoot = true;

    public override SKILL_LAUNCH_TYPE LaunchType {
        get { return SKILL_LAUNCH_TYPE.CHARGE_WAIT; }
    }
    public override SKILL_EFFECT_TYPE EffectType {
        get { return SKILL_EFFECT_TYPE.DAMAGE; }
    }

    public override string EFFECT_WORLD_PATH{
        get{
            return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01";
        }
    }

    public override bool IsPullEnable() {
        return is_enable_shoot;
    }

    protected override void LoadEffect() {
        // Preloads the hit effect; OnDestroy unloads the same path.
        Singleton<EffectManager>.I.LoadEffect(EFFECT_PATH, 5);
        base.LoadEffect();
    }
    public override void Shoot(ICurve curve, int? randomSeed) {
        // Starting the cooldown before the base shot makes IsPullEnable false from the moment of
        // firing.
        StartCoroutine(ShootLimitTIme());
        base.Shoot(curve, randomSeed);
    }

    /// <summary>
    /// 攻撃連打防止処理
    /// </summary>
    IEnumerator ShootLimitTIme() {
        is_enable_shoot = false;
        var time = 0.0f;
        while(time < 1.0f) {
            // The gauge follows elapsed time from 0 toward 1, for example 0.5 after half a second,
            // and the call below forces it full at the end.
            UpdateChargeGauge(time / 1.0f);
            time += Time.deltaTime;
            yield return null;
        }
        UpdateChargeGauge(1);
        is_enable_shoot = true;
    }

    /// <summary>
    /// Only the latest effect is kept in the field, so a newer hit replaces the reference;
    /// ObserveEffect keeps the one that was current when it started.
    /// </summary>
    protected override void CreateHitGroundEffect(Vector3 hit_pos) {
        effect = Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH,hit_pos);
        User.StartCoroutine(
            ObserveEffect()
        );
    }

    protected override void GiveDamage(System.Collections.Generic.IEnumerable<StageObjectBase> hitEnemies) {
        foreach(var enemy in hitEnemies) {
            StartCoroutine(DamageImpl(enemy));
        }
    }

    IEnumerator ObserveEffect() {
        //Destroy Effect procedure
        var target = effect;
        yield return new WaitForSeconds(1.22f);
        target.transform.FindChild("bladeRain").gameObject.SendMessage("DestroyAllObject", SendMessageOptions.DontRequireReceiver);
        target.Stop();
        Singleton<EffectManager>.I.DestroyEffect(target);
    }

    IEnumerator DamageImpl(StageObjectBase enemy) {
        ++_shootingBullets;
        yield return new WaitForSeconds(0.02f);
        // Damage is built once, so all eight hits against this enemy carry the same value.
        var dmg = Mathf.RoundToInt(GetAttackPower());
        var damage = CreateSkillDamageOperation(enemy,dmg);
        for(int i = 0; i < 8; ++i) {
            // Dead or missing enemies skip the remaining hits, but the loop still runs its full
            // time before the counter is released.
            if((enemy!=null)&&(!enemy.IsDead)){
                Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackCut);
                enemy.Operator.ExecuteOperations(
                new Operation[] {
                    damage    
                }
            );       
            }
            yield return new WaitForSeconds(0.15f);
        }
        --_shootingBullets;
    }

    void OnDestroy() {
        if(Singleton<EffectManager>.I!=null)
            Singleton<EffectManager>.I.UnloadEffect(EFFECT_PATH, false);
    }
}
