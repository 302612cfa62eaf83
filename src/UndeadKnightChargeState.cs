/*
 * Wraps ChargeStateBase with the IsMoving animator flag, which is raised after the base enter
 * logic and cleared before the base exit logic. A target that is reached is handed on in an
 * UndeadKnightAttackOperation.
 */
using UnityEngine;
/// <summary>
/// UndeadKnightチャージ
/// </summary>
public class UndeadKnightChargeState : ChargeStateBase
{
    public override void OnEnter()
    {
        base.OnEnter();

        // 移動アニメに入る
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), true);
    }

    public override void OnExit()
    {
        // 移動アニメから抜ける
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), false);
        
        base.OnExit();
    }

    protected override void Attack(CharacterBase target)
    {
        // ステートを攻撃へ
        Owner.Operator.ExecuteOperations(
            new Operation[]{
                new UndeadKnightAttackOperation()
                {
                    AttackTarget = target
                }
            }
        );
    }
}
