/*
 * Plays a hit reaction. On entry it locks input for players, freezes the body, stops any running
 * knockback, raises NormalDamage and may start a new knockback. It then waits up to 15 s for the
 * DAMAGE_WAIT animation tag, forcing Idle on timeout. Afterwards it issues a DIE operation if HP
 * is 0 or below, otherwise it returns to the previous state. The knockback parameter must be set
 * before entry, and exit clears it.
 */
using UnityEngine;

public class State_Character_Damage : State<CharacterBase>, ICharacterDamageState
{
	private KnockBackParameter _knockBackParameter;


	public KnockBackParameter KnockBackParameter { get { return _knockBackParameter; } set { _knockBackParameter = value; } }




	public override void OnEnter()
	{

		if ( Owner.CharacterType == CHARA_TYPE.PLAYER)
		{
			Singleton<InputManager>.I.InputLock.Lock(this);
        }

		Owner.FreezeRigidbody();
		StageObjectUtils.StopKnockBack(Owner);

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("NormalDamage"), true);

		// float.Epsilon is the smallest positive float, so a zero duration skips the knockback.
		if (Owner.CanKnockBack && _knockBackParameter != null && _knockBackParameter.Duration >= float.Epsilon)
			StageObjectUtils.StartKnockBack(Owner, _knockBackParameter);

		YieldInstruction startTurnCoroutine = UnityUtils.WaitUntilOrTimeout(
			this
			, () => Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("DAMAGE_WAIT")
			, 15f
			, () => {
				Logging.GetLogger("root.logic-character-damage").LogWarning(
					"Waiting for DAMAGE_WAIT is timeout!");
				Owner.CacheAnimator.Play(AnimatorHashes.GetHash("Idle"));
			}
		);
        // Runs after either outcome of the wait, a match or a timeout.
        UnityUtils.InvokeAfterCoroutine(this, startTurnCoroutine, () =>
		{
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("NormalDamage"), false);

			if (Owner.Status.HP <= 0)
			{
				var operation = new CharacterStateOperation {State = Logic_Character_State.STATE.DIE};
				Owner.Operator.ExecuteOperations(operation);
			}
			else
			{
				Owner.State.Change(Owner.State.Prev);
			}
		});
	}

	public override void OnExit()
	{
		// The parameter serves a single entry; it must be set again before the next one.
		_knockBackParameter = null;

		if (Owner.CharacterType == CHARA_TYPE.PLAYER)
		{
			Singleton<InputManager>.I.InputLock.Unlock(this);
		}
	}

	#region ICharacterDamageState Members

	public void SetKnockBackParameter(KnockBackParameter parameter)
	{
		_knockBackParameter = parameter;
	}

	#endregion
}
