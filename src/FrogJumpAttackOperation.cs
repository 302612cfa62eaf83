/*
 * Stores the target on FrogJumpAttackState, then switches to FROG_JUMP_ATTACK so the state has the
 * target when it runs.
 */
using UnityEngine;

public class FrogJumpAttackOperation : Operation
{
    public CharacterBase Target;

    /// <summary>
    /// Execution
    /// </summary>
    public override void Execute(Operator opr)
    {
        var owner = (Frog)((CharacterOperator)opr).Owner;
        var state = owner.GetComponent<FrogJumpAttackState>();
        state.Target = this.Target;
        owner.State.Change(Logic_Character_State.STATE.FROG_JUMP_ATTACK);
    }
}
