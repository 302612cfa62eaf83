/*
 * Configures the shared tail attack for the mini dragon: attack power index 2 (0 if missing),
 * knockback speed 5 for 0.8 seconds, and a trail effect that follows the tail root from attack
 * start to attack end.
 */
using System.Linq;
using UnityEngine;

public class MiniDragonTailAttackState : TailAttackStateBase
{
	protected override int AttackPower
	{
		get { return Owner.Parameter.AttackPowers.ElementAtOrDefault(2); }
	}

	protected override float KnockBackSpeed
	{
		get { return 5; }
	}

	protected override float KnockBackDuration
	{
		get { return 0.8f; }
	}

	public new MiniDragon Owner
	{
		get { return (MiniDragon)base.Owner; }
	}

	protected override void OnTailAttackStart()
	{
		Owner.Effect.TailAttackTrailEffect.Begin();
		Owner.Effect.TailAttackTrailEffect.EffectInstance.GetComponent<Chaser>().ChangeTarget(Owner.TailRoot);
	}

	protected override void OnTailAttackEnd()
	{
		Owner.Effect.TailAttackTrailEffect.End();
	}
}
