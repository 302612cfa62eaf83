/*
 * Adds a roar on top of the wait behaviour. Each frame, once the animator reaches a state tagged
 * ROAR_WAIT, it clears the Roar flag and returns to the previous state.
 */
using UnityEngine;

public class MiniDragonRoarState : State_Character_Wait
{
	public new MiniDragon Owner
	{
		get { return (MiniDragon)base.Owner; }
	}

	public override void OnEnter()
	{
		base.OnEnter();
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Roar"), true);
	}

	private void Update()
	{
		if (Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("ROAR_WAIT"))
		{
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Roar"), false);
			Owner.State.Change(Owner.State.Prev);
		}
	}
}
