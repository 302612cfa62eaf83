/*
 * Dragon-specific operations each fetch a state component from the owner's component cache, fill
 * in its parameters and then switch the owner's state, so the state can read those values in
 * OnEnter. DragonOperator filters incoming operations before the base operator sees them.
 */
using UnityEngine;

public class DragonTailAttackOperation : Operation {
	public CharacterBase[] Targets;

	public override void Execute(Operator opr)
	{
		// Assumes the operator is a CharacterOperator; any other type makes this cast throw.
		CharacterBase owner = ((CharacterOperator)opr).Owner;

		var tailAttackState = owner.ComponentCache.GetComponent<DragonTailAttackState>(enforceExisting: true);
		tailAttackState.Targets = this.Targets;

		owner.State.Change(Logic_Character_State.STATE.DRAGON_TAIL_ATTACK);
	}
}

public class DragonFireBallOperation : Operation {
	public int RandomSeed;

	public override void Execute(Operator opr)
	{
		CharacterBase owner = ((CharacterOperator)opr).Owner;

		var flyingFireBallState = owner.ComponentCache.GetComponent<DragonFlyingFireBallState>(enforceExisting: true);
		flyingFireBallState.RandomSeed = RandomSeed;

		owner.State.Change(Logic_Character_State.STATE.DRAGON_FLYING_FIRE_BALL);
	}
}

public class DragonMeteorOperation : Operation {
	public int RandomSeed;
	public Vector3[] MeteorPositions;

	public override void Execute(Operator opr)
	{
		CharacterBase owner = ((CharacterOperator)opr).Owner;

		// The meteor attack takes two steps: the dragon flies up first, and DragonFlyingUpState
		// switches to DRAGON_METEOR after the climb.
		var flyingUpState = owner.ComponentCache.GetComponent<DragonFlyingUpState>(enforceExisting: true);
		flyingUpState.NextState = Logic_Character_State.STATE.DRAGON_METEOR;

		var meteorState = owner.ComponentCache.GetComponent<DragonMeteorState>(enforceExisting: true);
		meteorState.RandomSeed = RandomSeed;
		meteorState.MeteorPositions = MeteorPositions;

		owner.State.Change(Logic_Character_State.STATE.DRAGON_FLYING_UP);
	}
}

public class DragonFlyingDownOperation : Operation {
	public DragonFlyingDownOperation()
	{
	}

	public override void Execute(Operator opr)
	{
		CharacterBase owner = ((CharacterOperator)opr).Owner;

		// The dragon lands back into WAIT, with FinishTurn set.
		var flyingDownState = owner.ComponentCache.GetComponent<DragonFlyingDownState>(enforceExisting: true);
		flyingDownState.NextState = Logic_Character_State.STATE.WAIT;
		flyingDownState.FinishTurn = true;

		owner.State.Change(Logic_Character_State.STATE.DRAGON_FLYING_DOWN);
	}
}

public class DragonOperator : CharacterOperator {

	public Dragon Owner { get { return (Dragon)base.Owner; } }

	protected override bool ExecuteOperation(Operation operation)
	{
		// 空中なら当たり判定を出していないので, ダメージを受けなくする //
		if(operation is DirectDamageOperation && Owner.IsFlying) {
			return true;
		}

		return base.ExecuteOperation(operation);
	}

}
