/*
 * Drives a slime's visual effects. Init runs the base setup and then starts an idle session that
 * keeps playing, with its path chosen from the owner's CHARA_TYPE, so a king and the normal slime
 * of the same colour share one idle effect. OnDisable ends that session. UniqueEffects lists the
 * paths this character adds to the base set. CreateHitEffectParameter builds the hit effect that
 * SlimeAttackState sends to the character it strikes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スライムのエフェクト
/// </summary>
public class Logic_Slime_Effect : Logic_Character_Effect
{
    /// <summary>
    /// アイドルエフェクト（本体にぶら下げるセッション式）
    /// </summary>
    public EffectSession IdleEffect { get; private set; }

    /// <summary>
    /// 走る
    /// </summary>
    public override string RunEffect { get { return Parameter.Slime_Run; } }

    /// <summary>
    /// ユニークなエフェクトの集まり
    /// </summary>
    protected override IEnumerable<string> UniqueEffects
    {
        // The last entry is the idle path for this owner's variant. For SLIME or KING_SLIME it
        // repeats Slime_Idle. For a type outside the switch in IdleEffectPath, enumeration throws
        // when it reaches that entry.
        get
        {
            yield return   Parameter.Slime_Idle;
            yield return   Parameter.Slime_Idle_Poison;
            yield return   Parameter.Slime_Hit;
            yield return   Parameter.Slime_Run;
            yield return   IdleEffectPath;
        }
    }

    /// <summary>
    /// Idleエフェクト
    /// </summary>
    public string IdleEffectPath
    {
        get
        {
            // Each king type maps to the same path as its base colour, and any unlisted type
            // throws InvalidOperationException.
            switch (Owner.Parameter.CharaType)
            {
                case CHARA_TYPE.KING_SLIME:
                case CHARA_TYPE.SLIME:
                    return Parameter.Slime_Idle;

                case CHARA_TYPE.GOLD_SLIME:
                case CHARA_TYPE.KING_GOLD_SLIME:
                    return Parameter.Slime_Idle_Gold;

                case CHARA_TYPE.SILVER_SLIME:
                case CHARA_TYPE.KING_SILVER_SLIME:
                    return Parameter.Slime_Idle_Silver;

                case CHARA_TYPE.POISON_SLIME:
                case CHARA_TYPE.KING_POISON_SLIME:
                    return Parameter.Slime_Idle_Poison;

                case CHARA_TYPE.RED_SLIME:
                    return Parameter.Slime_Idle_Red;

                case CHARA_TYPE.ORANGE_SLIME:
                    return Parameter.Slime_Idle_Orange;

                case CHARA_TYPE.YELLOW_SLIME:
                    return Parameter.Slime_Idle_Yellow;

                default:
                    throw new InvalidOperationException();
            }
        }
    }

    public override void Init(CharacterParameter parameter)
    {
        base.Init(parameter);

        // アイドルはずっと再生しておく
        IdleEffect = new EffectSession(this, IdleEffectPath);
        // The session is begun after base.Init and runs until OnDisable ends it.
        IdleEffect.Begin();
    }

    public override HitEffectOperation CreateHitEffectParameter()
    {
        HitEffectOperation result = new HitEffectOperation()
        {
            Attacker = Owner,
            EffectPath = Parameter.Slime_Hit
        };

        return result;
    }

    private void OnDisable()
    {
        // IdleEffect is only assigned in Init, so it is still null if the component is disabled
        // before Init has run.
        if(IdleEffect != null)
        {
            IdleEffect.End();
        }
    }
}
