/*
 * On entering, stops and freezes the rigidbody, sets the animator's Dead flag, and cross-fades to
 * Dead over 0.5 on layer 0.
 */
using UnityEngine;

[StationaryState]
public class UndeadKnightDieState : State<CharacterBase> {
    public UndeadKnightDieState() { }

    public override void OnEnter() {
        base.OnEnter();
        Owner.StopRigidbody();
        Owner.FreezeRigidbody();
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Dead"), true);
        Owner.CacheAnimator.CrossFade(AnimatorHashes.GetHash("Dead"), 0.5f, 0);
    }
}
