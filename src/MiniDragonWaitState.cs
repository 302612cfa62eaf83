/*
 * Resets the player seeker's velocity and enables it while the dragon waits, and disables it again
 * when the wait ends.
 */
using UnityEngine;

[StationaryState()]
public class MiniDragonWaitState : State_Character_Wait
{
	public new MiniDragon Owner
	{
		get { return (MiniDragon)base.Owner; }
	}

	public override void OnEnter()
	{
		base.OnEnter();
		Owner.PlayerSeeker.ResetVelocity();
		Owner.PlayerSeeker.enabled = true;
	}

	public override void OnExit()
	{
		base.OnExit();
		Owner.PlayerSeeker.enabled = false;
	}
}
