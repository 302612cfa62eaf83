/*
 * Two operations that each pass a value to the matching state component on the character and then
 * switch to that state. The value is set before Change so it is in place when the state begins.
 * The operator must be a CharacterOperator, or the cast throws.
 */
using UnityEngine;

public class UndeadKnightChargeOperation : Operation {
    public Vector3 TargetPoint;

    public override void Execute (Operator opr) {
        var owner = ((CharacterOperator) opr).Owner;
        var state = owner.GetComponent<UndeadKnightChargeState>(true);
        state.TargetPoint = TargetPoint;
        owner.State.Change(global::Logic_Character_State.STATE.UNDEAD_KNIGHT_CHARGE);
    }
}

public class UndeadKnightAttackOperation : Operation {
    public CharacterBase AttackTarget;

    public override void Execute (Operator opr) {
        var owner = ((CharacterOperator) opr).Owner;
        var state = owner.GetComponent<UndeadKnightAttackState>(true);
        state.AttackTarget = AttackTarget;
        owner.State.Change(global::Logic_Character_State.STATE.UNDEAD_KNIGHT_ATTACK);
    }
}
