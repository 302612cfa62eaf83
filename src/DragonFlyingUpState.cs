/*
 * Lifts the dragon into the air, then hands over to a configured follow-up state. Callers set
 * NextState, and optionally MaxHeight, FlyingUpSpeed and MoveVelocity, before changing to this
 * state. OnEnter starts a drift tween, the take-off animation and a per-frame climb. Finish runs
 * once the climb is complete and the animator shows FLYING_IDLE. OnExit restores the tunables to
 * their defaults, so each entry must set them again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

public class DragonFlyingUpState : State<CharacterBase> {
	private const float _defaultMaxHeight = 5.0f;
	private const float _defaultFlyingUpSpeed = 1.0f;
	/// <summary>
	/// Ease-out climb profile. Its x component is scaled by MaxHeight, so the dragon gains most of
	/// its height early and levels off at MaxHeight.
	/// </summary>
	private static readonly Vector3[] _flyingUpTweenPath = new Vector3[]{
		Vector3.one * 0.0f, Vector3.one * 0.5f, Vector3.one * 0.8f, Vector3.one * 0.9f, Vector3.one * 0.95f, Vector3.one * 1.0f
	};

	private float _flyingUpProgress;

	/// <summary>
	/// Consumed and reset to NONE by Finish. DragonMeteorOperation sets it to DRAGON_METEOR.
	/// </summary>
	public Logic_Character_State.STATE NextState = Logic_Character_State.STATE.NONE;
	public float MaxHeight = _defaultMaxHeight;
	public float FlyingUpSpeed = _defaultFlyingUpSpeed;
	public Vector3 MoveVelocity = Vector3.zero;

	public Dragon Owner {
		get { return (Dragon)base.Owner; }
	}

	public override void OnEnter()
	{
		// 上昇中 //
		this._flyingUpProgress = 0.0f;

		// 移動方向に飛ぶ //
		Owner.StopRigidbody();
		Owner.UnfreezeRigidbody();
		var knockBackParams = new Hashtable();
		knockBackParams["name"] = "knock_back";
		knockBackParams["from"] = 10.0f;
		knockBackParams["to"] = 0.0f;
		knockBackParams["time"] = 1.0f;
		knockBackParams["onupdate"] = (Action<float>) (currentSpeed => {
			// MoveVelocity gives only the direction. The default zero vector normalizes to zero,
			// so by default there is no drift.
			Owner.CacheRigidbody.velocity = MoveVelocity.normalized * currentSpeed;
		});
		knockBackParams["easetype"] = iTween.EaseType.easeInOutQuart;
		iTween.ValueTo(this.Owner.gameObject, knockBackParams);

		// 飛び始め離陸シーン //
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Fly"), true);
		this.InvokeAfterCoroutine(this.WaitUntil(() => {
			return Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("FLYING_FLAP");
		}), this.Shockwave);

		// 上昇 //
		this.InvokeWhile(() => {
			return this._flyingUpProgress < 1.0f;
		}, this.FlyUp);

		// 上昇終了待ち //
		this.InvokeAfterCoroutine(this.WaitUntil(() => {
			var aniInfo = Owner.Animation.AnimatorStateInfo;
			// Both conditions must hold, so the state waits for whichever finishes last: the climb
			// or the idle-flying animation.
			return this._flyingUpProgress >= 1.0f && aniInfo.tagHash == AnimatorHashes.GetHash("FLYING_IDLE");
		}), this.Finish);
		
		Owner.CameraController.AddTarget(Owner);
		Owner.CameraController.StartDolly();
	}

	public override void OnExit()
	{
		MaxHeight = _defaultMaxHeight;
		FlyingUpSpeed = _defaultFlyingUpSpeed;
		MoveVelocity = Vector3.zero;

		Owner.StopRigidbody();
		Owner.FreezeRigidbody();
		Owner.CameraController.StopDolly();
	}

	// 飛び始め時の衝撃 //
	private void Shockwave()
	{
		Owner.EffectPlayer.PlayEffectOneShot("SHOCKWAVE", Owner.CacheTrans.position.ProjectOnPlane(Vector3.up));

		var targets = StageObjectManager.I.NonReservePlayers.Alive();
		foreach(var player in targets) {
			// Every living player is knocked back at speed 5 for 2 s, without damage, when take-off starts.
			DirectDamageOperation attackOperation = Owner.CreateDirectDamageOperation(player, 0, knockBackSpeed: 5.0f, knockBackDuration: 2.0f);
			player.Operator.ExecuteOperations(attackOperation);
		}
	}

	// 上昇中 //
	private void FlyUp()
	{
		// For example, a FlyingUpSpeed of 2 finishes the climb in about 0.5 s. Clamping holds
		// progress at exactly 1.
		this._flyingUpProgress += (this.FlyingUpSpeed * Time.deltaTime);
		this._flyingUpProgress = Mathf.Clamp01(this._flyingUpProgress);

		Owner.CacheTrans.position = Owner.CacheTrans.position.YReplacedBy(iTween.PointOnPath(_flyingUpTweenPath, this._flyingUpProgress).x * this.MaxHeight);
	}

	private void Finish()
	{
		// Waits half a second before switching. A NONE NextState only logs an error and leaves the
		// dragon in this state.
		this.InvokeAfterSeconds(0.5f, () => {
			if (NextState == Logic_Character_State.STATE.NONE) {
				Debug.LogError("NextState is NONE.", this);
				return;
			}
			Owner.State.Change(NextState);
			NextState = Logic_Character_State.STATE.NONE;
		});
	}
}
