/*
 * Changes only what Attack does in ChargeStateBase: it issues a SlimeAttackOperation for the given
 * target, which moves the slime into SlimeAttackState.
 */
using UnityEngine;

/// <summary>
/// スライムチャージ
/// </summary>
public class SlimeChargeState : ChargeStateBase
{
    protected override void Attack(CharacterBase target)
    {
        // ステートを攻撃へ
        Owner.Operator.ExecuteOperations(
            new Operation[]{
                new SlimeAttackOperation()
                {
                    AttackTarget = target
                }
            }
        );
    }
}
