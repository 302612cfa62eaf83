/*
 * Shared tail attack sequence. On entry it freezes the rigidbody and pans the camera. After the
 * pan it frames the targets and the owner, starts the dolly and the TailAttack animation. At 20
 * percent through the TAIL_ATTACK-tagged animation it damages every target. When TAIL_ATTACK_WAIT
 * is reached it returns to the previous state and finishes the turn. Targets must be set before
 * entry.
 */
using UnityEngine;

public abstract class TailAttackStateBase : State<CharacterBase>
{
	private CharacterBase[] _targets;

	protected abstract int AttackPower { get; }

	public CharacterBase[] Targets
	{
		get { return _targets; }
		set { _targets = value; }
	}

	protected virtual float KnockBackSpeed
	{
		// With the default speed 0, subclasses that don't override it pass no knockback speed.
		get { return 0; }
	}

	protected virtual float KnockBackDuration
	{
		get { return 0.8f; }
	}

	public override void OnEnter()
	{
		Owner.FreezeRigidbody();

		// Pan the camera once, then start dollying.
		var panCam = Owner.CameraController.BattleCam.Pan(Owner.CacheTrans.forward * 50, 0.64f);
		UnityUtils.InvokeAfterCoroutine(this, panCam, () => {
			Owner.CameraController.UpdateCameraTargets(Targets);
			Owner.CameraController.AddTarget(Owner);
			Owner.CameraController.StartDolly();
			// The animation flag is set only after the pan, so the damage and end waits below
			// normally match after it.
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("TailAttack"), true);
			OnTailAttackStart();
		});

		var hipTurn = UnityUtils.WaitUntil(this, () => {
			var state = Owner.Animation.AnimatorStateInfo;
			return state.IsTag("TAIL_ATTACK") && state.normalizedTime >= 0.2f;
		});
		UnityUtils.InvokeAfterCoroutine(this, hipTurn, () => {
			// Reads _targets when the hit lands, so the array must be non-null by then.
			foreach (var target in _targets)
			{
				var damageOperation = Owner.CreateDamageOperation(target, AttackPower, null, KnockBackSpeed, KnockBackDuration);
				target.Operator.ExecuteOperations(damageOperation);
			}
		});

		var isAttackEnd = UnityUtils.WaitUntil(this, () => Owner.Animation.AnimatorStateInfo.IsTag("TAIL_ATTACK_WAIT"));
		UnityUtils.InvokeAfterCoroutine(this, isAttackEnd, () => {
			OnTailAttackEnd();
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("TailAttack"), false);
			// Returns to whatever state was active before the tail attack, not to WAIT.
			Owner.State.Change(Owner.State.Prev);
			Owner.Operator.ExecuteOperations(new FinishTurnOperation());
		});
	}

	public override void OnExit()
	{
		// Undoes the freeze and the dolly from OnEnter whenever the state exits.
		Owner.UnfreezeRigidbody();
		Owner.CameraController.StopDolly();
	}

	protected virtual void OnTailAttackStart()
	{
	}

	protected virtual void OnTailAttackEnd()
	{
	}
}
