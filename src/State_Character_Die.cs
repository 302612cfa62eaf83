/*
 * On entry it freezes the character and plays the Dead animation, then hides the object once the
 * DEAD-tagged state reaches its end, but only within the same visit.
 */
using UnityEngine;

[StationaryState]
public class State_Character_Die : StateWithSession
{
	public override void OnEnter()
	{
		base.OnEnter();
		
		Owner.StopRigidbody();
		Owner.FreezeRigidbody();
		
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Dead"), true);
		Owner.CacheAnimator.Play(AnimatorHashes.GetHash("Dead"));

		InvokeAfterCoroutineWithinSession(
			UnityUtils.WaitUntil(this, () =>
			{
				var animatorStateInfo = Owner.Animation.AnimatorStateInfo;
				return animatorStateInfo.tagHash == AnimatorHashes.GetHash("DEAD") && animatorStateInfo.normalizedTime >= 1;
			}),
			() => gameObject.SetActive(false)
		);
	}

	public override void OnExit()
	{
		// Leaving hides the object at once. The base exit then ends the session, so the pending
		// hide callback is dropped.
		gameObject.SetActive(false);
		base.OnExit();
	}

	private void Start()
	{
		
	}
}
