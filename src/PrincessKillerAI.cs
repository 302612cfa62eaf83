/*
 * Provides the MiniDragon's animation, effect, sound, state and status components. The effect
 * component creates four sessions, starts only the idle one, and retargets that effect's Chaser to
 * the dragon's transform. The breath effect is turned to face a given direction. The state
 * component registers the dragon's states and starts in MINI_DRAGON_ROAR, and the status component
 * adds the die effect after the base death handling.
 */
using System.Collections.Generic;

using UnityEngine;

public class Logic_MiniDragon_Animation : CharacterAnimation
{
}

public class Logic_MiniDragon_Effect : Logic_Character_Effect
{
    public MiniDragon Owner { get { return (MiniDragon)base.Owner; } }

    public override void Init(CharacterParameter parameter)
    {
        // The sessions are created after base.Init, and only the idle session is begun here.
        base.Init(parameter);

        IdleEffect = new EffectSession(this, Parameter.MiniDragon_Idle);
        ChargeTrailEffect = new EffectSession(this, Parameter.MiniDragon_ChargeTrail);
        BreathWaitEffect = new EffectSession(this, Parameter.MiniDragon_BreathWait);
        TailAttackTrailEffect = new EffectSession(this, Parameter.MiniDragon_TailAttackTrail);

        IdleEffect.Begin();

        // Retargets the Chaser component on the idle effect instance to the owner's transform.
        // This needs EffectInstance to exist, which is why the call comes after Begin.
        IdleEffect.EffectInstance.GetComponent<Chaser>().ChangeTarget(Owner.CacheTrans);
    }

    protected override IEnumerable<string> UniqueEffects
    {
        get
        {
            yield return Parameter.MiniDragon_Idle;
            yield return Parameter.MiniDragon_Charge;
            yield return Parameter.MiniDragon_ChargeTrail;
            yield return Parameter.MiniDragon_Breath;
            yield return Parameter.MiniDragon_BreathWait;
            yield return Parameter.MiniDragon_TailAttackTrail;
            yield return Parameter.MiniDragon_Damage;
            yield return Parameter.MiniDragon_Die;
        }
    }

    /// <summary>
    /// Overrides the default effect position with Owner.Leg's position, read on each access.
    /// </summary>
    protected override Vector3 DefaultEffectPosition
    {
        get
        {
            return Owner.Leg.position;
        }
    }

    public EffectSession         IdleEffect { get; private set; }
    public EffectSession         ChargeTrailEffect { get; private set; }
    public EffectSession         BreathWaitEffect { get; private set; }
    public EffectSession         TailAttackTrailEffect { get; private set; }

    /// <summary>
    /// Faces the effect along direction, then turns it by a further -90 degrees about Y. The Euler
    /// rotation sits on the left of the product, so it applies in world space after LookRotation.
    /// For example, direction (0,0,1) gives a yaw of -90 degrees.
    /// </summary>
    public void BreathEffect(Vector3 position, Vector3 direction)
    {
        var breath = ActivateEffect(Parameter.MiniDragon_Breath, position, true);
        breath.transform.rotation = Quaternion.Euler(0.0f, -90.0f, 0.0f) * Quaternion.LookRotation(direction);
    }

    public void DamageEffect()
    {
        ActivateEffectOneShot(Parameter.MiniDragon_Damage);
    }

    public void ChargeEffect(Vector3 position)
    {
        ActivateEffectOneShot(Parameter.MiniDragon_Charge, position);
    }

    /// <summary>
    /// Unlike the one-shot DamageEffect, this calls ActivateEffect with the owner's current
    /// position, in the same form as BreathEffect.
    /// </summary>
    public void DieEffect()
    {
        ActivateEffect(Parameter.MiniDragon_Die, Owner.CacheTrans.position, true);
    }

    /// <summary>
    /// Only the idle session is ended on disable; the null check covers OnDisable running before
    /// Init.
    /// </summary>
    void OnDisable()
    {
        if (IdleEffect != null)
            IdleEffect.End();
    }
}

public class Logic_MiniDragon_Sound : Logic_Character_Sound
{
    /// <summary>
    /// Supplies the MiniDragon sound names for the base class's idle, damage and die hooks.
    /// </summary>
    protected override string IdleSE { get { return Parameter.MiniDragon_Idle; } }
    protected override string DamageSE { get { return Parameter.MiniDragon_Damage; } }
    protected override string DieSE { get { return Parameter.MiniDragon_Die; } }

    public void BreathSE()
    {
        PlaySE(Parameter.MiniDragon_Breath);
    }

    public void TailAttackSE()
    {
        PlaySE(Parameter.MiniDragon_TailAttack);
    }
}

public class Logic_MiniDragon_State : Logic_Character_State
{
    /// <summary>
    /// WAIT and MINI_DRAGON_BREATH_WAIT both map to MiniDragonWaitState. The manager starts in
    /// MINI_DRAGON_ROAR rather than WAIT.
    /// </summary>
    public override void Init(CharacterParameter chara)
    {
        m_StateManager = new StateManager<STATE, CharacterBase>();
        m_StateManager.AddState(STATE.WAIT,         typeof(MiniDragonWaitState), Owner);
        m_StateManager.AddState(STATE.DAMAGE,       typeof(State_Character_Damage), Owner);
        m_StateManager.AddState(STATE.DIE,          typeof(MiniDragonDieState), Owner);
        m_StateManager.AddState(STATE.MINI_DRAGON_CHARGE_MOVE, typeof(MiniDragonChargeMoveState), Owner);
        m_StateManager.AddState(STATE.MINI_DRAGON_CHARGE_ATTACK, typeof(MiniDragonChargeAttackState), Owner);
        m_StateManager.AddState(STATE.MINI_DRAGON_BREATH_START, typeof(MiniDragonBreathStartState), Owner);
        m_StateManager.AddState(STATE.MINI_DRAGON_BREATH_WAIT, typeof(MiniDragonWaitState), Owner);
        m_StateManager.AddState(STATE.MINI_DRAGON_BREATH_ATTACK, typeof(MiniDragonBreathAttackState), Owner);
        m_StateManager.AddState(STATE.MINI_DRAGON_TAIL_ATTACK, typeof(MiniDragonTailAttackState), Owner);
        m_StateManager.AddState(STATE.MINI_DRAGON_ROAR, typeof(MiniDragonRoarState), Owner);

        m_StateManager.Change(STATE.MINI_DRAGON_ROAR);
    }
}

public class Logic_MiniDragon_Status : Logic_Monster_Status
{
    public new MiniDragon Owner
    { get { return (MiniDragon)base.Owner; } }

    /// <summary>
    /// Base death handling runs first, then the die effect at the dragon's position.
    /// </summary>
    protected override void Die()
    {
        base.Die();
        Owner.Effect.DieEffect();
    }
}
