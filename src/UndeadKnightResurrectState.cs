/*
 * On entering, restores full HP, plays the resurrect effect, moves the core back into the body,
 * and plays the reversed death animation with the Dead flag cleared. Once the animator's state
 * carries the IDLE tag, and only within this session, it runs a plain state operation and then
 * finishes the turn.
 */
using UnityEngine;

public class UndeadKnightResurrectState : StateWithSession {
    public new UndeadKnight Owner {
        get { return (UndeadKnight) base.Owner; }
    }

    public override void OnEnter() {
        base.OnEnter();

        Owner.Status.PercentRecover(100f, true);
        Owner.Effect.RessurectEffect();
        Owner.Core.Conceal();

        Owner.CacheAnimator.Play(AnimatorHashes.GetHash("DeadReversed"), 0);
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Dead"), false);

        InvokeAfterCoroutineWithinSession(UnityUtils.WaitUntil(this, () => {
            return Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("IDLE");
        }), () => {
            Owner.Operator.ExecuteOperations(
                new CharacterStateOperation(),
                new FinishTurnOperation()
            );
        });
    }
}
