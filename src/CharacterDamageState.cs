/*
 * Damage state for a character. On entry it freezes the rigidbody, restarts the damage animation
 * and may start knockback. It then waits, within the session, for an animator tag before switching
 * to DIE or back to the previous state. The knockback parameter is set before entry and cleared on
 * exit.
 */
using System;
using UnityEngine;

public class CharacterDamageState : StateWithSession, ICharacterDamageState
{
	KnockBackParameter _knockBackParameter;

	public KnockBackParameter KnockBackParameter {
		get { return _knockBackParameter; }
		set { _knockBackParameter = value; }
	}

	public override void OnEnter()
	{
		base.OnEnter();

		Owner.FreezeRigidbody();
		// Any running knockback is stopped before a new one may start.
		StageObjectUtils.StopKnockBack(Owner);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("NormalDamage"), true);
		Owner.CacheAnimator.Play(AnimatorHashes.GetHash("Damage"));
		// Deadのステートには入らない可能性があるので、Damageにいるうちにノックバックを設定しておく
		if (Owner.CanKnockBack && _knockBackParameter != null && _knockBackParameter.Duration >= Single.Epsilon) {
			StageObjectUtils.StartKnockBack(Owner, _knockBackParameter);
		}

		// ダメージ処理
		if (Owner.Status.HP <= 0) {
			// 死亡ハッシュ設定
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Dead"), true);

			// Waits for the DEAD tag with no timeout, then issues the DIE state operation.
			InvokeAfterCoroutineWithinSession(
				UnityUtils.WaitUntil(this, () => Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("DEAD")),
				() => {
					Owner.Operator.ExecuteOperations(new CharacterStateOperation { State = Logic_Character_State.STATE.DIE });
				});
		} else {
			// Waits up to 15 seconds for DAMAGE_WAIT; on timeout it logs a warning and forces
			// Idle.
			var waiting = UnityUtils.WaitUntilOrTimeout(
				this,
				() => Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("DAMAGE_WAIT"),
				15f,
				() => {
					Logging.GetLogger("root.character-damage-state").LogWarning("Waiting for DAMAGE_WAIT is timeout!");
					Owner.CacheAnimator.Play(AnimatorHashes.GetHash("Idle"));
				});
			InvokeAfterCoroutineWithinSession(waiting,
				() => {
					if (Owner.Status.HP <= 0) {
						// 二連撃などで HP がなくなることを想定して、もう一度 HP を確認する
						Owner.Operator.ExecuteOperations(new CharacterStateOperation { State = Logic_Character_State.STATE.DIE });
					} else {
						// 前のステートに戻る
						Owner.Operator.ExecuteOperations(new CharacterStateOperation { State = Owner.State.Prev });
					}
				});
		}
	}

	public override void OnExit()
	{
		// Cleared so the next entry does not reuse an old knockback.
		_knockBackParameter = null;
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("NormalDamage"), false);
		base.OnExit();
	}

	public void SetKnockBackParameter(KnockBackParameter parameter)
	{
		_knockBackParameter = parameter;
	}
}
