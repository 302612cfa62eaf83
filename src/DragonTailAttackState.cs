/*
 * Configures the shared tail attack for the dragon. It uses entry 2 of AttackPowers (0 if missing)
 * and knockback at speed 10 for 0.8 s, and its start and end hooks do nothing.
 */
using UnityEngine;
using System.Linq;

public class DragonTailAttackState : TailAttackStateBase {
	public Dragon Owner {
		get { return (Dragon)base.Owner; }
	}

	protected override int AttackPower {
		get { return Owner.Parameter.AttackPowers.ElementAtOrDefault<int>(2); }
	}

	protected override float KnockBackSpeed {
		get { return 10.0f; }
	}

	protected override float KnockBackDuration {
		get { return 0.8f; }
	}

	protected override void OnTailAttackStart()
	{
	}

	protected override void OnTailAttackEnd()
	{
	}
}
