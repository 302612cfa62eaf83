/*
 * Implements a thrown skill that, after landing, spawns a dragon effect and damages each enemy
 * passed to GiveDamage again and again over a few seconds. Shoot disables pulling and then runs
 * the base throw. CreateHitGroundEffect stores the spawned effect, and a coroutine started by
 * Shoot destroys it 3.8 seconds later before allowing pulling again. While pulling is disabled,
 * DontFinishSlingSkill keeps the skill from ending.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SlingSkill_Dragon : SlingSkill_ThrowObject
{
    public SlingSkill_Dragon()
    {
    }

    public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }

    //エフェクトパス
    protected override string EFFECT_PATH { get { return "Effects/Sling_Skill/prefab/skill_dragon"; } }

    protected override float SPLASH_ATTACK_RADIUS { get { return 4.5f; } }

    //効果エフェクトインスタンス
    const int ATTACK_NUM = 8;
    const float ATTACK_INTERVAL = 0.5f;
    EffectBase effect;

    bool is_shoot_enable = true;
    public override bool DontFinishSlingSkill { get { return !is_shoot_enable; } }
    public override bool IsPullEnable() { return is_shoot_enable; }

    public override void Shoot(ICurve curve, int? randomSeed)
    {
        is_shoot_enable = false;
        base.Shoot(curve, randomSeed);

        StartCoroutine(DestroyDragon());
    }

    /// <summary>
    /// Timed from Shoot, not from the landing, and pulling is re-enabled only after the stored
    /// effect has been destroyed.
    /// </summary>
    IEnumerator DestroyDragon()
    {
        yield return new WaitForSeconds(3.8f);
        Singleton<EffectManager>.I.DestroyEffect(effect);
        is_shoot_enable = true;
    }

    protected override void CreateHitGroundEffect(Vector3 hit_pos)
    {
        Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Skill_Dragon);
        effect = Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH, hit_pos);
    }

    protected override void GiveDamage(IEnumerable<StageObjectBase> hitEnemies)
    {
        foreach (var enemy in hitEnemies)
        {
            StartCoroutine(DamageImpl(enemy));
        }
    }

    /// <summary>
    /// Builds one damage operation, with the power rounded at the start, and reuses it for up to
    /// ATTACK_NUM hits spaced 0.5 s apart. With 8 hits, the last one lands 0.02 + 7 × 0.5 = 3.52 s
    /// after the call. The loop stops early once the enemy is null or dead.
    /// </summary>
    IEnumerator DamageImpl(StageObjectBase enemy)
    {
        yield return new WaitForSeconds(0.02f);
        //ダメージ付与
        var attackPower = Mathf.RoundToInt(GetAttackPower());
        Operation damage = CreateSkillDamageOperation(enemy, attackPower);

        for (int i = 0; i < ATTACK_NUM; ++i)
        {
            if(enemy == null || enemy.IsDead)
            {
                break;
            }
            
            enemy.Operator.ExecuteOperations(damage);
            yield return new WaitForSeconds(ATTACK_INTERVAL);
        }
    }
}
