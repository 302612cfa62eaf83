/*
 * Operations that hand a payload to a golem state and then enter that state: a charge destination,
 * a charge target, or smash stone positions. Each one stores its payload on the state component
 * before changing state, so the state already holds it on entry.
 */
using UnityEngine;

public class GolemChargeMoveOperation : Operation
{
    public Vector3 TargetPoint;
    
    public override void Execute(Operator opr)
    {
        // Assumes the operator is a CharacterOperator; the cast throws otherwise.
        var owner = ((CharacterOperator)opr).Owner;
        var chargeMove = owner.ComponentCache.GetComponent<GolemChargeMoveState>(true);
        chargeMove.TargetPoint = TargetPoint;
        owner.State.Change(Logic_Character_State.STATE.GOLEM_CHARGE_MOVE);
    }
}

public class GolemChargeAttackOperation : Operation
{
    public CharacterBase AttackTarget;
    
    public override void Execute(Operator opr)
    {
        var owner = ((CharacterOperator)opr).Owner;
        var state = owner.ComponentCache.GetComponent<GolemChargeAttackState>(true);
        state.SetAttackTarget(AttackTarget);
        owner.State.Change(Logic_Character_State.STATE.GOLEM_CHARGE_ATTACK);
    }
}
public class GolemSmashWaitOperation : Operation
{
    public Vector3[] StonePositions;
    public override void Execute(Operator opr)
    {
        var owner = ((CharacterOperator)opr).Owner;
        var smashWait = owner.ComponentCache.GetComponent<GolemSmashWait>(true);
        smashWait.StonePositions = StonePositions;
        owner.State.Change(Logic_Character_State.STATE.GOLEM_SMASH_WAIT);
    }
}
