/*
 * Performs the stone attack. On entry it ends the wait effects and range circles and plays
 * stone_attack. Two waits then run side by side. When the SMASH_ATTACK-tagged state begins, a
 * swing effect appears 1.5 units ahead 0.15 seconds later and the stones drop. When that state
 * reaches 80 percent, the golem returns to WAIT and ends its turn.
 */
using UnityEngine;

/// <summary>
/// ゴーレム石投げアタック
/// </summary>
public class GolemSmashAttackState : StateWithSession
{
    FanArea _fanArea;
    public Vector3[] StonePositions { get; set; }
    public Golem Owner { get { return (Golem)base.Owner; } }
	public override void OnEnter ()
	{
        Owner.Effect.StoneAttackWaitEffect.End();
        Owner.Effect.StoneAttackWaitMojiEffect.End();
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SmashStart"), false);
        Owner.CacheAnimator.Play(AnimatorHashes.GetHash("stone_attack"));
        // The circles are removed now, but StartAttack reads the stored landing points rather than
        // the circles, so the stones still land there.
        Owner.AbortStoneAttack();
        var wait = this.WaitUntil(() => Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0).tagHash == AnimatorHashes.GetHash("SMASH_ATTACK"));
        InvokeAfterCoroutineWithinSession(wait, () =>
        {
            UnityUtils.InvokeAfterSeconds(this, 0.15f, () =>
            {
                var position = Owner.Move.MoveDir * 1.5f + Owner.CacheTrans.position;
                Owner.Effect.ActivateEffect(Owner.Effect.Parameter.Golem_Stone_Swing, position, false);
                Owner.StartAttack();
            });
        });
        var finishWait = this.WaitUntil(() =>
        {
            var info = Owner.CacheAnimator.GetCurrentAnimatorStateInfo(0);
            return (info.tagHash == AnimatorHashes.GetHash("SMASH_ATTACK") && info.normalizedTime >= 0.8f);
        });
        InvokeAfterCoroutineWithinSession(finishWait, () =>
        {
            Owner.State.Change(Logic_Character_State.STATE.WAIT);
            Owner.Operator.ExecuteOperations(new FinishTurnOperation());
        });
	}
	
	public override void OnExit ()
	{
        base.OnExit ();
	}
	
	
}
