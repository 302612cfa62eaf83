/*
 * Stores the destination on SlimeChargeState before switching to CHARGE, so the state has it when
 * it enters. SlimeAI issues this operation with the next point on its path.
 */
using UnityEngine;

/// <summary>
/// スライムチャージ命令
/// </summary>
public class SlimeChargeOperation : Operation
{
    public Vector3 TargetPoint;

    public override void Execute(Operator opr)
    {
        var owner = ((CharacterOperator)opr).Owner;

        // ステートコンポーネントを突っ込んで
        var state = owner.GetComponent<SlimeChargeState>();
        state.TargetPoint = TargetPoint;

        // ステートを変更
        owner.State.Change(Logic_Character_State.STATE.CHARGE);
    }
}
