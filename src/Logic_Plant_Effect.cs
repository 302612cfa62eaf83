/*
 * Manages the plant's visual effects. Init creates sessions for the looping effects. Update keeps
 * the idle and mouth idle effects running every frame until the status reports the plant withered,
 * then ends them. The one-shot methods fire the wither, bite and spit-up text effects. Init must
 * run before Update sees a live status, since the sessions are created there.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Logic_Plant_Effect : Logic_Character_Effect
{
    public Plant Owner
    {
        get { return ( Plant )base.Owner; }
    }

    // 無効化されていないとき本体から出続けるエフェクト
    public EffectSession IdleEffect { get; private set; }

    // 無効化されていないとき、口元から出続けるエフェクト
    public EffectSession MouthIdleEffect { get; private set; }

    public EffectSession EatingMojiEffect { get; private set; }

    /// <summary>
    /// The six plant-specific effect paths, yielded in order each time the property is read.
    /// </summary>
    protected override IEnumerable< string > UniqueEffects
    {
        get
        {
            yield return Parameter.Plant_Idle;
            yield return Parameter.Plant_MouthIdle;
            yield return Parameter.Plant_Wither;
            yield return Parameter.Plant_EatMoji;
            yield return Parameter.Plant_EatingMoji;
            yield return Parameter.Plant_SpitUpMoji;
        }
    }

    public override void Init( CharacterParameter parameter )
    {
        base.Init( parameter );
        IdleEffect = new EffectSession( this, Parameter.Plant_Idle );
        MouthIdleEffect = new EffectSession( this, Parameter.Plant_MouthIdle );
        EatingMojiEffect = new EffectSession( this, Parameter.Plant_EatingMoji );
    }

    public YieldInstruction WitherEffect()
    {
        return ActivateEffectOneShot(
            Parameter.Plant_Wither
        );
    }

    public YieldInstruction EatMojiEffect()
    {
        return ActivateEffectOneShot(
            Parameter.Plant_EatMoji
        );
    }

    public YieldInstruction SpitUpMojiEffect()
    {
        return ActivateEffectOneShot(
            Parameter.Plant_SpitUpMoji
        );
    }

    //
    // Implementation of MonoBehaviour
    //

    private void Update()
    {
        // Waits until the owner and its status exist before touching the sessions.
        if ( Owner == null || Owner.Status == null )
        {
            return;
        }

        if ( Owner.Status.IsWithered )
        {
            IdleEffect.End();
            MouthIdleEffect.End();
        }
        else
        {
            IdleEffect.Begin();
            // The Chaser target is set only on frames where Begin returns true, not every frame.
            if ( MouthIdleEffect.Begin() )
            {
                MouthIdleEffect.EffectInstance
                    .GetComponent< Chaser >()
                    .Target = Owner.Head;
            }
        }
    }

    /// <summary>
    /// Hit effects caused by the plant use the bite text effect path, with the plant as attacker.
    /// </summary>
    public override HitEffectOperation CreateHitEffectParameter()
    {
        return new HitEffectOperation()
        {
            Attacker = Owner,
            EffectPath = Parameter.Plant_EatMoji,
        };
    }
}
