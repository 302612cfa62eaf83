/*
 * Sets a move speed of 17 and turns the base class's Attack call into a charge attack operation
 * for that target.
 */
using UnityEngine;

public class MiniDragonChargeMoveState : ChargeStateBase
{
	private void Awake()
	{
		MoveSpeed = 17;
	}

	protected override void Attack(CharacterBase target)
	{
		var moveAndGo = new MiniDragonChargeAttackOperation { AttackTarget = target};
		Owner.Operator.ExecuteOperations(moveAndGo);
	}
}
