/*
 * Starts the breath charge: it sets BreathStart, begins the waiting effect and makes it follow the
 * mouth. After one second it moves to MINI_DRAGON_BREATH_WAIT and finishes the turn, so the AI
 * releases the breath on the dragon's next turn.
 */
using UnityEngine;

public class MiniDragonBreathStartState : State<CharacterBase>
{
	public new MiniDragon Owner
	{
		get { return (MiniDragon)base.Owner; }
	}

	public override void OnEnter()
	{
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("BreathStart"), true);
		Owner.Effect.BreathWaitEffect.Begin();
		UnityUtils.GetComponent<Chaser>(Owner.Effect.BreathWaitEffect.EffectInstance, true).ChangeTarget(Owner.Mouth);
	
		UnityUtils.InvokeAfterSeconds(this, 1, () => {
			Owner.State.Change(Logic_Character_State.STATE.MINI_DRAGON_BREATH_WAIT);
			Owner.Operator.ExecuteOperations(new FinishTurnOperation());
		});
	}
}
