/*
 * Ends the breath waiting effect before the shared death handling runs.
 */
using UnityEngine;

public class MiniDragonDieState : State_Character_Die
{
	public new MiniDragon Owner
	{
		get { return (MiniDragon)base.Owner; }
	}

	public override void OnEnter()
	{
		Owner.Effect.BreathWaitEffect.End();

		base.OnEnter();
	}
}
