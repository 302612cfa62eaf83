/*
 * Base for player states that react to the sling rubber. While active it listens to
 * Sling.RubberStateChanged and routes PULL, UPDATE, RELEASE and CANCEL to handlers that freeze the
 * body, turn the owner toward the shot direction and drive rubber effects and sounds, then call
 * the virtual pull, release and cancel hooks. A pull locks the face menu's input under this state,
 * and cancel and exit unlock it. Exit also unsubscribes and cancels any pull.
 */
using UnityEngine;
using System;

/// <summary>
/// ゴム紐を引く際のステートの基底クラス
/// </summary>
public abstract class State_Player_RubberPulling : State<CharacterBase> {
	public Sling Sling {
		get { return Owner.ComponentCache.GetComponent<Sling>(true); }
	}

	/// <summary>
	/// May be absent, so every use below is guarded by a test on it.
	/// </summary>
	public RubberEffectPlayer EffectPlayer {
		get { return Owner.ComponentCache.GetComponent<RubberEffectPlayer>(false); }
	}

	public override void OnEnter() {
		Singleton<InputManager>.I.HorizenDrag += CameraDrag;
		if (EffectPlayer) {
			EffectPlayer.GetLoopedEffect(RubberEffectID.IdleEffect).Begin();
		}
		Sling.RubberStateChanged += SlingRubberStateChanged;
	}

	public override void OnExit() {
		Singleton<InputManager>.I.HorizenDrag -= CameraDrag;
		Sling.RubberStateChanged -= SlingRubberStateChanged;

		// Subclasses get OnRubberCancel before the state is left.
		CancelRubberPulling();
		if (EffectPlayer) {
			EffectPlayer.GetLoopedEffect(RubberEffectID.IdleEffect).End();
			EffectPlayer.ArrowRenderer.Visible = false;
		}

		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Unlock(this);
	}

	protected virtual void OnRubberPull() {
	}

	protected virtual void OnRubberRelease() {
	}

	protected virtual void OnRubberCancel() {
	}

	protected void CancelRubberPulling() {
		if (EffectPlayer) {
			EffectPlayer.SlingEffect.Stop();
			EffectPlayer.SlingEffect.gameObject.SetActive(false);
			EffectPlayer.Rubber.Reset();
			EffectPlayer.ArrowRenderer.Visible = false;
		}
		OnRubberCancel();
	}

	void CameraDrag(InputManager.DRAG_STATE state, DragInfo info) {
		if (state == InputManager.DRAG_STATE.DRAGGING) {
			// カメラの回り込みによる引っ張り操作を無効にするため、回転はしない。
			// カメラの前後移動も行わない。
		}
	}

	/// <summary>
	/// Rubber states other than these four are ignored.
	/// </summary>
	void SlingRubberStateChanged(object sender, EventArgs e) {
		switch (Sling.RubberState) {
			case RUBBER_STATE.PULL:
				SlingRubberPull();
				break;
			case RUBBER_STATE.UPDATE:
				SlingRubberUpdate();
				break;
			case RUBBER_STATE.RELEASE:
				SlingRubberRelease();
				break;
			case RUBBER_STATE.CANCEL:
				SlingRubberCancel();
				break;
		}
	}

	void SlingRubberPull() {
		// The body stays frozen from pull until the release handler unfreezes it.
		Owner.FreezeRigidbody();
		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Lock(this);

		if (EffectPlayer) {
			// All SEs are stopped first so the pull sound plays alone.
			Singleton<Sounds>.I.StopAllSEs();
			Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_RubberPull);

			EffectPlayer.SlingEffect.gameObject.SetActive(true);
			EffectPlayer.SlingEffect.Play();
			EffectPlayer.Rubber.OnAppear();
			EffectPlayer.ArrowRenderer.Visible = true;
		}
		OnRubberPull();
	}

	protected virtual void Update() {
		// During UPDATE the owner is eased toward the shot direction by 10% of the remaining angle
		// each frame.
		if (Sling.RubberState == RUBBER_STATE.UPDATE){
			Owner.CacheTrans.rotation = Quaternion.Slerp(Owner.CacheTrans.rotation, Quaternion.LookRotation(Sling.ShotDirection), 0.1f);
		}
	}

	void SlingRubberUpdate() {
		Owner.Move.MoveDir = Sling.ShotDirection;
		// In co-op when it is not this client's turn the rotation is smoothed; otherwise it snaps
		// to the shot direction.
		if (Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsMyTurn()) {
			Owner.CacheTrans.rotation = Quaternion.Slerp(Owner.CacheTrans.rotation, Quaternion.LookRotation(Sling.ShotDirection), 0.1f);
		}
		else {
			Owner.CacheTrans.rotation = Quaternion.LookRotation(Sling.ShotDirection);
		}

		if (EffectPlayer) {
			EffectPlayer.Rubber.OnAppear();
			EffectPlayer.Rubber.SetPower(Sling.Power);
			// The emission rate grows with power: power 0.5 gives 1 + 50 = 51.
			EffectPlayer.SlingEffect.SetRateRatio(1f + Sling.Power * 100f);
		}
	}

	void SlingRubberRelease() {
		Owner.CacheTrans.rotation = Quaternion.LookRotation(Sling.ShotDirection);

		if (EffectPlayer) {
			EffectPlayer.ArrowRenderer.Visible = false;
			EffectPlayer.Rubber.OnRemove();
			// The unfreeze and OnRubberRelease wait for the rubber's release callback; without an
			// effect player they run at once.
			EffectPlayer.Rubber.Release(delegate {
				EffectPlayer.SlingEffect.Stop();
				Singleton<Sounds>.I.StopAllSEs();
				Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_RubberRelease);
				Owner.UnfreezeRigidbody();
				OnRubberRelease();
			});
		}
		else {
			Owner.UnfreezeRigidbody();
			OnRubberRelease();
		}
	}

	void SlingRubberCancel() {
		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Unlock(this);
		CancelRubberPulling();
	}
}
