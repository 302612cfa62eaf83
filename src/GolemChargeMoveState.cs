/*
 * Charge movement state with a speed of 15. Entering it plays the jump effect and sets Jump; the
 * Attack override clears Jump and hands the target to GolemChargeAttackOperation.
 */
using UnityEngine;

public class GolemChargeMoveState : ChargeStateBase
{
    protected override void Attack(CharacterBase target)
    {
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Jump"), false);
        var atk = new GolemChargeAttackOperation()
        {
            AttackTarget = target
        };
        Owner.Operator.ExecuteOperations(atk);
    }
    
    void Awake()
    {
        MoveSpeed = 15f;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        Owner.Effect.ActivateEffect(Owner.Effect.Parameter.Golem_Jump , Owner.CacheTrans.position, false);
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Jump"), true);
    }
    
    public override void OnExit()
    {
        base.OnExit();
        // Jump is also cleared here, so leaving without an attack does not keep the jump pose.
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Jump"), false);
    }
}
