/*
 * Frog-specific hooks for the shared jump attack. They turn the animation toward the target, start
 * and end the jump animation, and play the drop effects and the hammer sound on each landing.
 */
using UnityEngine;

public class FrogJumpAttackState : State_Character_JumpAttack
{
    public Frog Owner { get { return (Frog)base.Owner; } }

    protected override int AttackNumber { get { return Frog.ATTACK_NUMBERS.JUMP_ATTACK; } }

    protected override float SecondJumpMinRange { get { return 5f; } }

    protected override void OnRotate()
    {
        Owner.Animation.RotateToward(Target.CacheTrans.position);
    }

    protected override void OnJump(int nth)
    {
        Owner.Animation.BeginJumpAttack();
    }

    protected override void OnDrop(int nth)
    {
        Owner.Animation.EndJumpAttack();

        // Effect

        Owner.Effect.ActivateEffect(Owner.Effect.Parameter.Frog_Drop, Owner.CacheTrans.position);
        Owner.Effect.ActivateEffect(Owner.Effect.Parameter.Frog_Jump_Moji, Owner.CacheTrans.position);

        // SE

        Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackHummer);
    }

    /// <summary>
    /// The frog is frozen before base.OnEnter, so the body is already frozen when the base jump
    /// logic starts. OnExit unfreezes it before the base exit runs.
    /// </summary>
    public override void OnEnter()
    {
        Owner.FreezeRigidbody();

        base.OnEnter();
    }

    public override void OnExit()
    {
        Owner.UnfreezeRigidbody();

        base.OnExit();
    }

    void Update()
    {

    }
}
