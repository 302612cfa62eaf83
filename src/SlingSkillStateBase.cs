/*
 * Runs a player's sling skill as a rubber-pulling state. On entry it adds a component for the
 * class named by the weapon's first skill entry, deactivates the stage, may build the skill world
 * and switch the BGM, and opens the skill UI; on exit it undoes these and destroys that component.
 * Pull, release and cancel callbacks from the base state drive the skill's Pull, the shoot
 * operation and Cancel, while the trajectory drawer mirrors the skill's curve. The first pull of
 * an entry starts the FinishTimer coroutine, which ticks the subclass timer and then waits out
 * pulls and the skill's hold flag before asking the subclass to finish. _pulling and _finished are
 * shared by these callbacks and the coroutine.
 */
using System.Collections;
using System.Linq;
using UnityEngine;


/// <summary>
/// すべてのスリングスキルのステートの基底クラス
/// </summary>
public abstract class SlingSkillStateBase : State_Player_RubberPulling {
	/// <summary>
	/// Fetched lazily from the same GameObject on the first entry and reused afterwards; its Curve
	/// is cleared on release, cancel and exit.
	/// </summary>
	TrajectoryDrawer _trajectory;
	/// <summary>
	/// Component added to the owner's GameObject in OnEnter and destroyed in OnExit.
	/// </summary>
	SlingSkillBase _slingSkill;

	/// <summary>
	/// Cleared on entry and set by StartFinishTimer, so only the first pull of an entry starts the
	/// finish timer.
	/// </summary>
	bool _firstPulling;
	/// <summary>
	/// True from a pull until its release or cancel; Update refreshes the trajectory and animator
	/// only while it is set, and FinishTimer can wait on it.
	/// </summary>
	bool _pulling;
	/// <summary>
	/// Cleared after a successful entry and set in OnExit; once set, pulls are ignored and releases
	/// become cancels.
	/// </summary>
	bool _finished;

	/// <summary>
	/// Time of the last shot. Update shows the bowstring drawn again once RubberPullingTime has
	/// passed since it.
	/// </summary>
	float _lastReleaseTime;

	/// <summary>
	/// BGM to restore on exit; stays BGMClips.ERROR when this entry did not switch the music, and
	/// OnExit then leaves it alone.
	/// </summary>
	BGMClips _oldBgm;

	new public Player Owner {
		get { return (Player)base.Owner; }
	}

	/// <summary>
	/// True when no alive enemy remains; FinishTimer queries it every frame and OnRubberPull on
	/// each pull.
	/// </summary>
	protected bool IsDestroyedCompletely {
		get {
			var enemies = StageObjectManager.I.Characters.Enemies().Alive();
			return enemies.Any() == false;
		}
	}

	/// <summary>
	/// Delay in seconds after a shot before the bowstring is drawn again: 0.8 for gloves, 0.7 for
	/// hammers, 1 for any other weapon type.
	/// </summary>
	float RubberPullingTime {
		get {
			var weaponType = Owner.Parameter.WeaponParam.GetWeaponType();
			if (weaponType == WeaponParameter.TYPE.GLOVE) {
				return 0.8f;
			}
			if (weaponType == WeaponParameter.TYPE.HAMMER) {
				return 0.7f;
			}
			return 1f;
		}
	}

	/// <summary>
	/// Stops any running FinishTimer before restarting it, so only one instance runs; the
	/// name-based start and stop must use the same string.
	/// </summary>
	public void StartFinishTimer() {
		_firstPulling = true;

		StopFinishTimer();

		StartCoroutine("FinishTimer");
	}

	public void StopFinishTimer() {
		StopCoroutine("FinishTimer");
	}

	/// <summary>
	/// Makes a single TryFinish attempt; unlike FinishTimer it does not retry when TryFinish
	/// returns false.
	/// </summary>
	public void FinishImmidiately() {
		StopFinishTimer();
		TryFinish();
	}

	/// <summary>
	/// Hooks for FinishTimer: TickTimer advances the skill's time each frame, IsExpired ends the
	/// ticking phase, ContinueWhilePulling lets a pull delay the end, and a false TryFinish is
	/// retried next frame.
	/// </summary>
	protected abstract bool IsExpired { get; }
	protected abstract bool ContinueWhilePulling { get; }
	protected abstract void TickTimer();
	protected abstract bool TryFinish();

	IEnumerator FinishTimer() {
		while (true) {
			TickTimer();
			// Checked after the tick, so the tick that uses up the time also ends this loop in the
			// same frame.
			if (IsExpired || IsDestroyedCompletely) {
				break;
			}
			yield return null;
		}
		while (_pulling && ContinueWhilePulling) {
			yield return null;
		}
		// A skill's hold flag delays the end, but this wait is dropped as soon as every enemy is
		// gone.
		while (_slingSkill.DontFinishSlingSkill && !IsDestroyedCompletely) {
			yield return null;
		}
		// With no enemy left the skill is told to terminate, and the next loop still waits until
		// its hold flag clears.
		if (IsDestroyedCompletely) {
			_slingSkill.Terminate();
		}
		while (_slingSkill.DontFinishSlingSkill) {
			yield return null;
		}
		while (!TryFinish()) {
			yield return null;
		}
	}

	/// <summary>
	/// The base entry runs first so the sling events are hooked; the input lock is keyed on this
	/// state and released in OnExit.
	/// </summary>
	public override void OnEnter() {
		base.OnEnter();
		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Lock(this);

		if (Owner.Parameter.WeaponParam.Skills == null
			|| Owner.Parameter.WeaponParam.Skills.Any() == false) {
			throw new System.InvalidOperationException(
				string.Format("The player `{0}' has no sling skill!", Owner));
		}

		// Lets the first pull of this entry start the finish timer.
		_firstPulling = false;
		GUIManager.GetMenu<Menu_TurnList>().Close("None");

		if (!_trajectory) {
			_trajectory = GetComponent<TrajectoryDrawer>();
		}
		// Trajectory preview of up to 15 white points spaced 1 unit apart.
		_trajectory.MaxPointCount = 15;
		_trajectory.DistanceBetweenPoints = 1f;
		_trajectory.SetColor(Color.white, Color.white);

		// Runs before any pull can start the timer, since the solo subclass ticks and tests
		// Status.SkillTime.
		Owner.Status.ConvertSkillPointToTime();

		GUIManager.GetMenu<Menu_FaceInGame>().EnableSlingMode(Owner);

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingWait"), true);
		// A right-handed weapon moves to the left mount for the sling pose and OnExit moves it
		// back; blades are also turned 180 degrees about X.
		if (Owner.PrimaryHand == Owner.RightHand) {
			Owner.WeaponControl.Weapon.transform.parent = Owner.CharacterGenerator.LeftWeaponNull;
			Owner.WeaponControl.Weapon.transform.ClearLocal();

			if (Owner.Parameter.WeaponParam.GetWeaponType() == WeaponParameter.TYPE.BLADE) {
				Owner.WeaponControl.Weapon.transform.localRotation = Quaternion.Euler(180f, 0f, 0f);
			}
		}

		// Only the first skill entry is used; its class name is resolved at runtime and added as a
		// component, so it must name a SlingSkillBase subclass.
		var slingSkillName = Owner.Parameter.WeaponParam.Skills[0].classname;
		System.Type type = TypeHelper.GetType(slingSkillName, false);
		// An unresolved class name is logged and the skill-end operation is issued immediately.
		if (type == null) {
			Debug.LogError(string.Format("The sling skill class `{0}' not found!", slingSkillName), this);
			Owner.Operator.ExecuteOperations(new PlayerSlingSkillEndOperation());
		}
		else {
			// 元のBGMの記憶
			_oldBgm = BGMClips.ERROR;

			_slingSkill = (SlingSkillBase)((Component)Owner).gameObject.AddComponent(type);
			_slingSkill.User = Owner;

			// The stage stays inactive for the whole skill and is reactivated in OnExit.
			Singleton<Stage>.I.SetActiveStage(false);

			// 全スリンガーソウルかどうかで演出を変える
			if (AllSlingSkillHelper.IsAllSlingSkillActive(Owner)) {
				// In the all-sling case only the host builds the world and switches the BGM; for
				// other players _oldBgm stays ERROR, so OnExit does not touch the music.
				if (Singleton<CoopManager>.I.IsHostPlayer(Owner.Id)) {
					_slingSkill.CreateWorld();

					// BGM
					_oldBgm = Singleton<Sounds>.I.CurrentBGMId;
					Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_DualSkill_DL);

					// ボイス
					Owner.Sound.PlayVoice(Singleton<Sounds>.I.VoiceParameter.start_dual_skill);

				}
			}
			else {
				// ボイス
				Owner.Sound.PlayVoice(Singleton<Sounds>.I.VoiceParameter.start_skill);

				// Outside the all-sling case the world is built and the skill BGM played whether
				// or not this player is host.
				_slingSkill.CreateWorld();

				// BGM
				_oldBgm = Singleton<Sounds>.I.CurrentBGMId;
				Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Skill_DL);
			}

			// スキル開始SE再生
			Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_SkillStart);

			_finished = false;


			//スキル発動者であり、プレイヤーサイドの場合、スキル発動 ヘルパーを表示
			if (Singleton<DataTransferManager>.I.CoopMode &&
				 Singleton<CoopManager>.I.IsControllablePlayer(Owner.Id)) {
				// The launch helper opens for the controllable player in co-op and in any
				// non-co-op play; its launch and effect types come from the skill component just
				// added.
				GUIManager.GetMenu<Menu_SkillLaunchHelper>().Open("None");

				var skill = ((Component)Owner).GetComponent<SlingSkillBase>();

				GUIManager.GetMenu<Menu_SkillLaunchHelper>().SetLaunchType(skill.LaunchType, skill.EffectType);
			}
			else if (!Singleton<DataTransferManager>.I.CoopMode) {
				GUIManager.GetMenu<Menu_SkillLaunchHelper>().Open("None");

				var skill = ((Component)Owner).GetComponent<SlingSkillBase>();

				GUIManager.GetMenu<Menu_SkillLaunchHelper>().SetLaunchType(skill.LaunchType, skill.EffectType);
			}
		}
	}

	/// <summary>
	/// The BGM is restored first, then the state is marked finished before the base exit cancels
	/// any pull.
	/// </summary>
	public override void OnExit() {
		// スキル前のBGMに戻す
		if (_oldBgm != BGMClips.ERROR) {
			Singleton<Sounds>.I.PlayBGM(_oldBgm);
		}

		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Unlock(this);
		// Set before the base exit so that the cancel it triggers, and any rubber release still
		// pending, see the state as finished.
		_finished = true;
		base.OnExit();
		StopFinishTimer();
		GUIManager.GetMenu<Menu_FaceInGame>().DisableSlingMode();
		GUIManager.GetMenu<Menu_SkillLaunchHelper>().Close("None");

		if (Owner.PrimaryHand == Owner.RightHand) {
			Owner.WeaponControl.Weapon.transform.parent = Owner.CharacterGenerator.RightWeaponNull;
			Owner.WeaponControl.Weapon.transform.ClearLocal();
		}
		// With a tutorial logic attached, the result is judged at exit: success if no alive enemy
		// remains, failure otherwise.
		if (Owner.ComponentCache.GetComponent<Logic_Player_SlingSkillTutorial>(false)) {
			var enemies = StageObjectManager.I.Characters.Enemies().Alive();
			if (enemies.Any() == false) {
				Owner.ComponentCache.GetComponent<Logic_Player_SlingSkillTutorial>(false).OnSuccess.Invoke();
			}
			else {
				Owner.ComponentCache.GetComponent<Logic_Player_SlingSkillTutorial>(false).OnFailed.Invoke();
			}
		}
		Owner.WeaponControl.IsDrawingBowstring = false;
		if (EffectPlayer) {
			// Released with an empty callback, so OnRubberRelease is not reached from here.
			EffectPlayer.Rubber.Release(delegate {
			});
			EffectPlayer.ArrowRenderer.Visible = false;
		}
		_trajectory.Curve = null;
		// DestroyWorld runs only while a skill component exists; the stage is reactivated either
		// way.
		if (_slingSkill) {
			_slingSkill.DestroyWorld();
		}
		Singleton<Stage>.I.SetActiveStage(true);
		Destroy(_slingSkill);
	}

	/// <summary>
	/// A pull is ignored once the state has finished, when the skill refuses pulls, or when time is
	/// up or no enemy is left.
	/// </summary>
	protected override void OnRubberPull() {

		// タイムアウトで終わったスキルの遅延チャージが終わった場合にスキルが再開される不具合を修正

		// 終了しているか判定
		if (_finished) {
			return;
		}

		// スキルが他者のため引けない
		if (!_slingSkill.IsPullEnable()) {
			return;
		}

		// 魔転しているor敵が全滅で引けない
		if (IsExpired || IsDestroyedCompletely) {
			return;
		}


		// Further PULL events during a pull do nothing, so Pull and the animator switch run once
		// per gesture.
		if (!_pulling) {
			if (!_firstPulling) {
				StartFinishTimer();
			}

			_pulling = true;

			Owner.WeaponControl.IsDrawingBowstring = true;
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingShot"), false);
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingPull"), true);

			_slingSkill.Pull();
			_trajectory.Curve = _slingSkill.Curve;
			_trajectory.ShowTrajectoryPoints = true;
			_trajectory.ShowEndPoint = _slingSkill.ShowEndPoint;
		}
	}

	/// <summary>
	/// Reached from the base after the rubber's release callback; a release after the state
	/// finished, or before the skill is ready, is handled as a cancel.
	/// </summary>
	protected override void OnRubberRelease() {
		_pulling = false;
		_trajectory.Curve = null;
		if (_finished) {
			OnRubberCancel();
			return;
		}
		if (_slingSkill.IsReadyToShoot) {

			if (!_finished) {

				var op = new PlayerSlingSkillShootOperation();
				var curve = _slingSkill.Curve;
				// Bounce curves copy their endpoints, height, bounce count, bounciness and a
				// random seed into the operation; any other curve sends the operation without
				// them.
				if (curve is BounceCurve) {
					var cbounce = (BounceCurve)curve;
					op.StartPoint = cbounce.Point1;
					op.EndPoint = cbounce.Point2;
					op.Height = cbounce.Height;
					op.BounceCount = cbounce.BounceCount;
					op.Bounciness = cbounce.Bounciness;
					op.RandomSeed = Owner.GetRandomSeed();
					Owner.Operator.ExecuteOperations(op);
				}
				else {
					Owner.Operator.ExecuteOperations(op);
				}
			}

			Owner.WeaponControl.IsDrawingBowstring = false;
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingPull"), false);
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingShot"), true);
			// Starts the RubberPullingTime delay that Update checks.
			_lastReleaseTime = Time.time;
		}
		else {
			OnRubberCancel();
		}
	}

	/// <summary>
	/// Also reached from releases that cannot shoot and from the base CancelRubberPulling on exit.
	/// </summary>
	protected override void OnRubberCancel() {
		_pulling = false;
		_trajectory.Curve = null;
		_slingSkill.Cancel();

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingPull"), false);
	}

	/// <summary>
	/// While pulling, the trajectory follows the skill's current curve every frame and SlingRate
	/// tracks the sling power.
	/// </summary>
	protected override void Update() {
		if (_pulling) {
			_trajectory.Curve = _slingSkill.Curve;
			_trajectory.ShowEndPoint = _slingSkill.ShowEndPoint;

			Owner.CacheAnimator.SetFloat(AnimatorHashes.GetHash("SlingRate"), Owner.Sling.Power);
		}
		// Example with a hammer: a shot at time 10 keeps the bowstring undrawn until 10.7. Before
		// any shot _lastReleaseTime is 0, so this holds from the start.
		if (Time.time - _lastReleaseTime >= RubberPullingTime) {
			Owner.WeaponControl.IsDrawingBowstring = true;
		}

		base.Update();
	}

	/// <summary>
	/// Editor gizmo: a red wire sphere of radius 1 at the owner while the skill holds its finish.
	/// </summary>
	void OnDrawGizmos() {
		if (_slingSkill) {
			Gizmos.color = Color.red;
			if (_slingSkill.DontFinishSlingSkill) {
				Gizmos.DrawWireSphere(Owner.CacheTrans.position, 1);
			}
		}
	}
}
