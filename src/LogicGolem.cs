/*
 * Implements the Golem's smash attack, damage handling and destroyable stones, plus its effect,
 * sound, state and status components. GolemSmashStartState sets the SmashStart animator flag,
 * plays the start animation and the wait effects, and waits for the animator to reach the
 * SMASH_WAIT tag. It then queues a GolemSmashWaitOperation carrying the stone positions, followed
 * by FinishTurnOperation. GolemSmashWait aborts any stone attack and shows the attack range at
 * those positions. State_Golem_Damage plays the damage animation unless the Golem is down, then
 * moves to DIE, to the previous state or to an unset state operation, depending on HP and the Down
 * flag. The animator bools SmashStart, NormalDamage and Down are shared across these states and
 * are set or cleared at specific steps.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Message;
using Object = UnityEngine.Object;

//****************************************************
// Golem Starts to SmashAttack and invoke Operator
//****************************************************
public class GolemSmashStartState : StateWithSession
{
    /// <summary>
    /// Narrows the base owner to Golem; the cast throws if this state is registered on a character
    /// that is not a Golem.
    /// </summary>
    public Golem Owner { get { return (Golem)base.Owner; } }

    public override void OnEnter()
    {
        // Set Animation Parameter
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SmashStart"), true);

        // play SmashInit Animation
        Owner.CacheAnimator.Play(AnimatorHashes.GetHash("stone_attack_start"));

        // play SmashInit Effect
        Owner.Effect.StoneAttackWaitEffect.Begin();
        Owner.Effect.StoneAttackWaitMojiEffect.Begin();

        // Wait State "SMASH_WAIT"
        YieldInstruction wait_start = UnityUtils.WaitUntilOrTimeout(this, () =>
        {
            AnimatorStateInfo state = Owner.Animation.AnimatorStateInfo;
            return state.tagHash == AnimatorHashes.GetHash("SMASH_WAIT") && state.normalizedTime >= 0.5f;
        }, 15.0f, () =>
        {
            Logging.GetLogger("root.golem-smash-start-state").LogWarning("Waiting for SMASH_WAIT is timeout!");
            Owner.CacheAnimator.Play(AnimatorHashes.GetHash("Idle"));
        });

        // Create and Put Smash Wait Operation
        GolemSmashWaitOperation smashWait = new GolemSmashWaitOperation()
        {
            StonePositions = Owner.GetStonePos(),
        };
        // The callback is tied to this state's session and runs after wait_start completes. The
        // smash-wait operation is queued ahead of FinishTurnOperation, so the waiting state is set
        // up before the turn is finished.
        InvokeAfterCoroutineWithinSession(wait_start, () =>
        {
            Owner.Operator.ExecuteOperations(smashWait);
            Owner.Operator.ExecuteOperations(new FinishTurnOperation());
        });
    }
}

//****************************************************
// Wait Smash Init and Call Command
//****************************************************
[StationaryState]
public class GolemSmashWait : State_Character_Wait
{
    public Golem Owner { get { return (Golem)base.Owner; } }
    /// <summary>
    /// Must be assigned before OnEnter, which passes it straight to AppearAttackRange.
    /// </summary>
    public Vector3[] StonePositions { get; set; }

    public override void OnEnter()
    {
        base.OnEnter();

        // Clears the flag that State_Golem_Damage sets while its damage animation plays, so it is
        // off while the Golem waits to smash.
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("NormalDamage"), false);

        // Any stone attack still in progress is aborted before the new attack range is shown at
        // StonePositions.
        Owner.AbortStoneAttack();
        Owner.AppearAttackRange(StonePositions);
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}

//****************************************************
// StoneGimmick
//****************************************************
public class GolemStone : StageGimmickBase
{
    public Golem Owner { get { return (Golem)base.Owner; } }

    public const float   RADIUS = 0.8f;
    const string         PREFAB_PATH = "Prefabs/Battle/Monster/Golem/GolemStone";

    /// <summary>
    /// Stored per stone and injected by GetStats, so each stone created with its own defense value
    /// reports that value.
    /// </summary>
    float _defense;

    /// <summary>
    /// Starts from the base stats and overrides only Defense with the value given to Create.
    /// </summary>
    public override BattleCharacterStats GetStats()
    {
        BattleCharacterStats ret = base.GetStats();
        ret.Defense = _defense;
        return ret;
    }

    protected override bool ShowHPRing { get { return true; } }
    public override bool CanKnockBack { get { return false; } }
    protected override bool IsDestroyable { get { return true; } }

    /// <summary>
    /// Loads the prefab from Resources on every call, instantiates it, calls Init with the owner,
    /// and sets HP and MaxHP to the same value (hp 300 starts the stone at 300/300). It then stores
    /// defense as a float, places the stone, gives it a random yaw and registers it with
    /// StageObjectManager.
    /// </summary>
    public static GolemStone Create(Golem owner, int hp, int defense, Vector3 position)
    {
        GameObject prefab = (GameObject)Resources.Load(PREFAB_PATH);
        GameObject objStone = (GameObject)GameObject.Instantiate(prefab);
        GolemStone ret = objStone.GetComponent<GolemStone>();
        ret.Init(owner);
        ret.MaxHP = hp;
        ret.HP = hp;
        ret._defense = defense;
        ret.CacheTrans.position = position;
        // Random.Range(0, 360) is the int overload, so the yaw is a whole degree from 0 to 359.
        ret.CacheTrans.rotation = Quaternion.Euler(0.0f, UnityEngine.Random.Range(0, 360), 0.0f);

        StageObjectManager.I.AddStageObject(ret);

        return ret;
    }

    /// <summary>
    /// Runs the base kill logic first, then unregisters the stone, undoing the registration made in
    /// Create.
    /// </summary>
    public override void Kill(CharacterBase attacker)
    {
        base.Kill(attacker);

        StageObjectManager.I.RemoveStageObject(this);
    }
}

//****************************************************
// Wait Dummy
//****************************************************
[StationaryState]
public class GolemWaitState : State_Character_Wait
{
    public Golem Owner { get { return (Golem)base.Owner; } }
    //-----------------------------------------------------

    public override void OnEnter()
    {
        // Both overrides only defer to State_Character_Wait; Logic_Golem_State registers this type
        // for STATE.WAIT.
        base.OnEnter();
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}

public class Logic_Golem_Animation : CharacterAnimation
{
}

public class Logic_Golem_Effect : Logic_Character_Effect
{
    /// <summary>
    /// The sessions are created after base.Init. Only the idle pair is begun here; the stone-attack
    /// wait pair is begun by GolemSmashStartState, and CoreEffect is created but not begun.
    /// </summary>
    public override void Init(CharacterParameter parameter)
    {
        base.Init(parameter);

        IdleEffect = new EffectSession(this, Parameter.Golem_Idle);
        IdleMojiEffect = new EffectSession(this, Parameter.Golem_IdleMoji);
        StoneAttackWaitEffect = new EffectSession(this, Parameter.Golem_StoneAttackWait);
        StoneAttackWaitMojiEffect = new EffectSession(this, Parameter.Golem_AttackWaitMoji);
        CoreEffect = new EffectSession(this, Parameter.Golem_Core);

        IdleEffect.Begin();
        IdleMojiEffect.Begin();
    }

    /// <summary>
    /// Names every Golem-specific effect, including ones no session here starts, such as
    /// Golem_Exhausted and the destruction-level effects.
    /// </summary>
    protected override IEnumerable<string> UniqueEffects
    {
        get
        {
            yield return Parameter.Golem_Idle;
            yield return Parameter.Golem_IdleMoji;
            yield return Parameter.Golem_StoneAttackWait;
            yield return Parameter.Golem_Exhausted;
            yield return Parameter.Golem_AttackWaitMoji;
            yield return Parameter.Golem_Stone_Attack;
            yield return Parameter.Golem_Stone_Disappear;
            yield return Parameter.Golem_Stone_Destroy;
            yield return Parameter.Golem_Stone_Indigator;
            yield return Parameter.Golem_Stone_Swing;
            yield return Parameter.Golem_Jump;
            yield return Parameter.Golem_DropMoji;
            yield return Parameter.Golem_DestructionLevel1;
            yield return Parameter.Golem_DestructionLevel2;
            yield return Parameter.Golem_Core;
            yield return Parameter.Golem_Attack;
            yield return Parameter.Golem_Die;
        }
    }

    /// <summary>
    /// The null checks cover OnDisable running before Init has created the sessions. Only the idle,
    /// idle text and core sessions are ended here.
    /// </summary>
    void OnDisable()
    {
        if (IdleEffect != null)
            IdleEffect.End();
        if (IdleMojiEffect != null)
            IdleMojiEffect.End();
        if (CoreEffect != null)
            CoreEffect.End();
    }

    /// <summary>
    /// Plays two one-shots at the same position: Golem_Stone_Attack and Golem_DropMoji.
    /// </summary>
    public void StoneDropEffect(Vector3 position)
    {
        ActivateEffectOneShot(Parameter.Golem_Stone_Attack, position);
        ActivateEffectOneShot(Parameter.Golem_DropMoji, position);
    }

    public void AttackEffect(Vector3 position)
    {
        ActivateEffectOneShot(Parameter.Golem_Attack, position);
    }

    /// <summary>
    /// Passes no position, unlike AttackEffect and StoneDropEffect.
    /// </summary>
    protected override void DieEffect()
    {
        ActivateEffectOneShot(Parameter.Golem_Die);
    }

    public EffectSession         IdleEffect { get; private set; }
    public EffectSession         IdleMojiEffect { get; private set; }

    public EffectSession         StoneAttackWaitEffect { get; private set; }
    public EffectSession         StoneAttackWaitMojiEffect { get; private set; }

    public EffectSession         CoreEffect { get; private set; }

}

public class Logic_Golem_Sound : Logic_Character_Sound
{
    /// <summary>
    /// AttackSound and StoneAttackSound both play Golem_StoneAttack.
    /// </summary>
    public void AttackSound()
    {
        PlaySE(Parameter.Golem_StoneAttack);
    }

    public void StoneAttackSound()
    {
        PlaySE(Parameter.Golem_StoneAttack);
    }

    public void DestroySound()
    {
        PlaySE(Parameter.Golem_Destroy);
    }

    public void DieSound()
    {
        PlaySE(Parameter.Golem_Die);
    }
}

public class Logic_Golem_State : Logic_Character_State
{
    /// <summary>
    /// Builds a fresh state manager, mapping each STATE to its class with the same owner. DIE uses
    /// the shared State_Character_Die, and damage uses the Golem-specific State_Golem_Damage.
    /// </summary>
    public override void Init(CharacterParameter chara)
    {
        m_StateManager = new StateManager<STATE, CharacterBase>();
        m_StateManager.AddState(STATE.WAIT, typeof(GolemWaitState), Owner);
        m_StateManager.AddState(STATE.DAMAGE, typeof(State_Golem_Damage), Owner);
        m_StateManager.AddState(STATE.DIE, typeof(State_Character_Die), Owner);
        m_StateManager.AddState(STATE.GOLEM_CHARGE_MOVE, typeof(GolemChargeMoveState), Owner);
        m_StateManager.AddState(STATE.GOLEM_CHARGE_ATTACK, typeof(GolemChargeAttackState), Owner);
        m_StateManager.AddState(STATE.GOLEM_SMASH_START, typeof(GolemSmashStartState), Owner);
        m_StateManager.AddState(STATE.GOLEM_SMASH_WAIT, typeof(GolemSmashWait), Owner);
        m_StateManager.AddState(STATE.GOLEM_SMASH_ATTACK, typeof(GolemSmashAttackState), Owner);

        // Change is called only after every state has been added, so WAIT is registered when it is
        // entered.
        m_StateManager.Change(STATE.WAIT);
    }
}

public class Logic_Golem_Status : Logic_Monster_Status
{
    public Golem Owner { get { return (Golem)base.Owner; } }

    /// <summary>
    /// The base death handling runs first, then the Golem's die sound.
    /// </summary>
    protected override void Die()
    {
        base.Die();
        Owner.Sound.DieSound();
    }
}

public class State_Golem_Damage : StateWithSession, ICharacterDamageState
{
    private KnockBackParameter _knockBackParameter;

    public Golem Owner { get { return (Golem)base.Owner; } }

    /// <summary>
    /// Set before the state is entered. OnEnter reads it to decide on knockback; null means no
    /// knockback.
    /// </summary>
    public KnockBackParameter KnockBackParameter
    {
        get
        {
            return this._knockBackParameter;
        }
        set
        {
            this._knockBackParameter = value;
        }
    }

    //-----------------------------------------------------
    public override void OnEnter()
    {
        base.OnEnter();

        // Stop Movement
        Owner.FreezeRigidbody();
        StageObjectUtils.StopKnockBack(Owner);

        // Knockback needs the owner to allow it, a non-null parameter and a positive Duration. The
        // >= float.Epsilon test rejects 0 and negative durations.
        if (Owner.CanKnockBack && this._knockBackParameter != null && this._knockBackParameter.Duration >= float.Epsilon)
        {
            StageObjectUtils.StartKnockBack(Owner, this._knockBackParameter);
        }

        // If the Golem is already down, the damage animation is skipped and the next state is
        // chosen at once.
        if (Owner.CacheAnimator.GetBool(AnimatorHashes.GetHash("Down")))
        {
            NextState();
        }
        else
        {
            // set param
            Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("NormalDamage"), true);
            // play attack animation
            Owner.CacheAnimator.Play(AnimatorHashes.GetHash("Damage"));

            // goto next state
            YieldInstruction update_state = UnityUtils.WaitUntilOrTimeout(this, () =>
            {
                return Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("DAMAGE_WAIT");
            }, 15.0f, () =>
            {
                Logging.GetLogger("root.state-golem-damage").LogWarning("Waiting for DAMAGE_WAIT is timeout!");
                Owner.CacheAnimator.Play(AnimatorHashes.GetHash("Idle"));
            });
            InvokeAfterCoroutineWithinSession(update_state, () =>
            {
                NextState();
            });
        }
    }

    /// <summary>
    /// Chooses the follow-up state. HP at or below 0 changes to DIE. If the Golem is not down, it
    /// returns to Owner.State.Prev, the state active before this one. Otherwise it queues a
    /// CharacterStateOperation with State left unset. For example, HP 0 always leads to DIE, even
    /// while the Golem is down.
    /// </summary>
    void NextState()
    {
        // set param
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("NormalDamage"), false);

        // HPが0以下なら死にます
        if (Owner.Status.HP <= 0)
        {
            // Clears the SmashStart flag set by GolemSmashStartState before the Golem dies.
            Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SmashStart"), false);
            Owner.Operator.ExecuteOperations(new CharacterStateOperation() { State = Logic_Character_State.STATE.DIE });
        }
        // 倒れてなければ 1つ前の状態へ遷移
        else if (!Owner.CacheAnimator.GetBool(AnimatorHashes.GetHash("Down")))
        {
            Owner.Operator.ExecuteOperations(new CharacterStateOperation() { State = Owner.State.Prev });
        }
        else
        {
            Owner.Operator.ExecuteOperations(new CharacterStateOperation());
        }
    }
}

/// <summary>
/// SetTarget does nothing here; subclasses override it to receive a target.
/// </summary>
public class SubState_Golem_Base : State<CharacterBase>
{
    public virtual void SetTarget(CharacterBase chara)
    {
    }
}
