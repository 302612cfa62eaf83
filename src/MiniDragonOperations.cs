/*
 * Three operations, each of which fetches a mini dragon state component from the owner's cache,
 * copies its data into it and then changes to that state. The data is in place before the state
 * change.
 */
using UnityEngine;

public class MiniDragonChargeMoveOperation : Operation
{
	public Vector3 TargetPoint;

	public override void Execute(Operator opr)
	{
		// Assumes the operator is a CharacterOperator; the cast throws for any other kind.
		var owner = ((CharacterOperator)opr).Owner;
		var chargeMove = owner.ComponentCache.GetComponent<MiniDragonChargeMoveState>(true);
		chargeMove.TargetPoint = TargetPoint;
		owner.State.Change(Logic_Character_State.STATE.MINI_DRAGON_CHARGE_MOVE);
	}
}

public class MiniDragonChargeAttackOperation : Operation
{
	public CharacterBase AttackTarget;

	public override void Execute(Operator opr)
	{
		var owner = ((CharacterOperator)opr).Owner;
		var attack = owner.ComponentCache.GetComponent<MiniDragonChargeAttackState>(true);
		attack.SetAttackTarget(AttackTarget);
		owner.State.Change(Logic_Character_State.STATE.MINI_DRAGON_CHARGE_ATTACK);
	}
}

public class MiniDragonTailAttackOperation : Operation
{
	public CharacterBase[] Targets;

	public override void Execute(Operator opr)
	{
		var owner = ((CharacterOperator)opr).Owner;
		var tailAttack = owner.ComponentCache.GetComponent<MiniDragonTailAttackState>(true);
		// The array is handed over by reference to the tail attack state.
		tailAttack.Targets = Targets;
		owner.State.Change(Logic_Character_State.STATE.MINI_DRAGON_TAIL_ATTACK);
	}
}
