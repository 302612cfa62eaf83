/*
 * Gives the attack target to the SlimeAttackState component and only then switches to ATTACK, so
 * the state already has its target in OnEnter. SlimeChargeState issues this operation.
 */
using UnityEngine;

/// <summary>
/// スライム攻撃命令
/// </summary>
public class SlimeAttackOperation : Operation
{
    public CharacterBase AttackTarget;

    public override void Execute(Operator opr)
    {
        var owner = ((CharacterOperator)opr).Owner;

        // ステートコンポーネントを探して突っ込んで
        var state = owner.GetComponent<SlimeAttackState>();
        state.SetAttackTarget(AttackTarget);
        
        // ステートを変更
        owner.State.Change(Logic_Character_State.STATE.ATTACK);
    }
}
