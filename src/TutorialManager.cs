/*
 * Runs a scripted battle tutorial as a queue of TutorialParam steps. SetOpTutorialParam,
 * SetTutorialParams or SetHelp fills the queue and turns TutorialEnabled on. The battle flow then
 * calls IsAvailable with its state, which drops steps for phases already passed and checks the
 * head step's phase and state. StartTutorial suspends the battle and applies the head step as
 * talk, a help image, button blockers, arrows, attack or sling logic, or skill points. On success
 * the added components are removed, the head is dequeued and the saved state resumes, and the
 * tutorial disables itself once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// チュートリアルを担うコンポーネント
/// チュートリアルに関する処理の中継を行う
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
	/// <summary>
	/// Cleared when the queue runs out, in ReduceQueue or OnTutorialSucceeded; while true, both
	/// queue-loading methods return early so a running queue is not replaced.
	/// </summary>
	public bool TutorialEnabled { get; private set; }
	/// <summary>
	/// True from StartTutorial until OnTutorialSucceeded, so IsAvailable cannot start the same step
	/// twice.
	/// </summary>
	public bool IsRunning { get; private set; }

	public const int FIRST_BATTLE_TURN_NUM = 6; // 初戦で表示されるターン数

	#region Keys
	const string ATTACK_SUCCESS_KEY = "TUTORIAL_01_ATTACK_SUCCESS";
	const string ATTACK_FAILED_KEY = "TUTORIAL_01_ATTACK_FAILED";
	const string SKILL_SUCCESS_KEY = "TUTORIAL_02_SLING_SUCCESS";
	const string SKILL_ANNIHILATION_KEY = "TUTORIAL_01_FINISH";
	#endregion
	public Queue<TutorialParam> TutorialParams {
		get {
			return tutorialParams;
		}
		set {
			// Replaces the queue without changing TutorialEnabled.
			tutorialParams = value;
		}
	}

	// Helpボタンで表示される画像名
	public const string QuestHelpImg_Recovery		= "battle_help_00_00";
	public const string QuestHelpImg_Skill			= "battle_help_01_00";
	public const string QuestHelpImg_Combo			= "battle_help_02_00";
	public const string QuestHelpImg_BackAttack		= "battle_help_03_00";
	public const string QuestHelpImg_Change			= "battle_help_04_00";
	
	/// <summary>戦闘再開時のState</summary>
	BATTLE_STATE resumeState;

	/// <summary>TutorialObjectタグがついたオブジェクトを格納</summary>
	Dictionary<TutorialObjectTypes, GameObject> tutorialObjects = new Dictionary<TutorialObjectTypes, GameObject>();

	/// <summary>BattleManager</summary>
	BattleManager battleManager;

	/// <summary>TalkMenu</summary>
	Menu_TalkInGame talkMenu;

	/// <summary>現在対応しているチュートリアルパラメータのキュー</summary>
	Queue<TutorialParam> tutorialParams = new Queue<TutorialParam>();

	/// <summary>Inspector用</summary>
	[SerializeField]
	TutorialParam[] ForInspector;

	protected override void Initialize() {
	}

	/// <summary>
	/// IsAvailable and StartTutorial use battleManager, so they depend on this having run first.
	/// </summary>
	void Start() {
		talkMenu = GUIManager.GetMenu<Menu_TalkInGame> ();
		battleManager = BattleManager.I;
	}

	/// <summary>現在消化しているキューの取得</summary>
	public TutorialParam CurrentQueue {
		get {
			// Every read copies the queue into the Inspector array before returning the head, or
			// null when the queue is empty.
			ForInspector = tutorialParams.ToArray();
			return tutorialParams.FirstOrDefault();
		}
	}

	/// <summary>
	/// ゲーム開始時にチュートリアルを有効にし，
	/// 現在のシーンに合わせたチュートリアルを設定
	/// チュートリアルが終わると自動で無効化
	/// </summary>
	public void SetOpTutorialParam() {
		// Only the first battle loads the opening steps.
		if( TutorialEnabled ) return;

		TutorialParamIndex index = Resources.Load ("Data/TutorialParam/TutorialParamIndex") as TutorialParamIndex;

		bool isFirstBattle = DataTransferManager.I.IsFirstBattle;
		if( isFirstBattle ) {
			Debug.Log ("******************** Start Tutorial Opening ********************");
			TutorialEnabled = true;
			this.tutorialParams = new Queue<TutorialParam> (index.TutorialOpParams);
		}
	}

	/// <param name="tutorialFlag">チュートリアルを見た状態のbitフラグを渡す</param>
	public void SetTutorialParams(uint tutorialFlag) {
		if( TutorialEnabled ) return;

		BattleManager battleManager = BattleManager.I;
		// The queue is emptied even when the condition below fails, which leaves nothing to run.
		tutorialParams.Clear();

		TutorialParamIndex index = Resources.Load ("Data/TutorialParam/TutorialParamIndex") as TutorialParamIndex;
		TUTORIAL_FLAG flag = (TUTORIAL_FLAG)tutorialFlag;
		// The uint is read as TUTORIAL_FLAG bits; for example a flag of 0 has no QUEST bit, so
		// outside the first battle the quest steps load.
		if( !DataTransferManager.I.IsFirstBattle && ( flag & TUTORIAL_FLAG.QUEST) != TUTORIAL_FLAG.QUEST ) {
			Debug.Log ("******************** Start Tutorial Quest1 ********************");
			TutorialEnabled = true;
			this.tutorialParams = new Queue<TutorialParam> (index.TutorialQuest2Params);
		}
	}
	
	public void ResetCharacterATB() {
		Debug.LogWarning ("******************** Reset All Characters Speed ********************");
		// The character with Id 0 gets a SpeedCounter priority of 100; every other character has
		// its counter reset.
		foreach( CharacterBase character in StageObjectManager.I.Characters ) {
			int id = character.Id;
			if( id == 0 ) {
				character.SpeedCounter.Priority = 100;
			} else{
				character.SpeedCounter.Reset();
			}
		}
	}

	/// <summary>
	/// Checks run in order: enabled, not running, queue non-empty, then stale steps trimmed, phase
	/// match and state match. Only a true result should lead to StartTutorial.
	/// </summary>
	public bool IsAvailable( BATTLE_STATE state ) {
		if( !TutorialEnabled ) {
			Debug.Log ("Tutorial is Disable");
			return false;
		}
		if( IsRunning ) {
			Debug.Log ("TutorialManager is Running");
			return false;
		}
		if( !tutorialParams.Any() || CurrentQueue == null ) {
			Debug.Log ("TutorialParams is Empty");
			return false;
		}
		
		ReduceQueue();

		// ReduceQueue may have emptied the queue, so it is checked again.
		if( !tutorialParams.Any() || CurrentQueue == null ) {
			Debug.Log ("TutorialParams is Empty");
			return false;
		}

		// A negative targetPhaseID accepts any phase.
		if( CurrentQueue.targetPhaseID >= 0 && battleManager.CurrentPhaseId != CurrentQueue.targetPhaseID ) {
			Debug.Log ("Does not match PhaseID");
			return false;
		}

		// The state is compared by enum name, so a step whose target is "TURN_MAIN" matches only
		// BATTLE_STATE.TURN_MAIN.
		if( state.ToString() != CurrentQueue.targetBattleState ) {
			Debug.Log ("Does not match TargetState" +
			                 "\n BattleManager:" + state +
			                 " TargetState:" + CurrentQueue.targetBattleState);
			return false;
		}
		return true;
	}

	private void ReduceQueue() {
		if( CurrentQueue.targetPhaseID >= 0 ) {
			// Drops head steps whose phase has already passed. At phase 3 with steps for phases 1,
			// 2, 3, steps 1 and 2 are dequeued and the loop stops at 3; a negative phase also
			// stops it, and the null check stops it when the queue empties.
			while( CurrentQueue.targetPhaseID >= 0 && battleManager.CurrentPhaseId > CurrentQueue.targetPhaseID ) {
				tutorialParams.Dequeue();
				if(CurrentQueue == null) break;
			}
		}
		if( !tutorialParams.Any() ) TutorialEnabled = false;
	}


	public void StartTutorial(BATTLE_STATE resumeState) {
		// IsRunning and the resume state are set before suspending, so a later success knows which
		// state to return to.
		IsRunning = true;
		this.resumeState = resumeState;
		battleManager.State.Change( BATTLE_STATE.SUSPEND );
		DisposeCurrentQueue ();
	}

	public void Register(TutorialObjectTypes type, GameObject obj) {
		// Dictionary.Add throws if the same type is registered twice.
		tutorialObjects.Add (type, obj);
	}

	private void OnTutorialSucceeded() {
		Debug.Log ( "Tutorial Succeeded!");
		if( CurrentQueue.autoCloseTalk ) talkMenu.Close ("None");
		// Clean must run before Dequeue because it reads the head step's inputLockState.
		Clean (CurrentQueue);
		tutorialParams.Dequeue ();
		IsRunning = false;
		// The resume coroutine starts after Clean, whose StopAllCoroutines would otherwise cancel
		// it; it resumes only if the battle is still suspended.
		if ( Singleton<BattleManager>.I.State.CurrentStateNo == BATTLE_STATE.SUSPEND ) {
			StartCoroutine (ResumeBattleState ());
		}
		if( !tutorialParams.Any() ) TutorialEnabled = false;
	}

	private void RetryCurrentQueue() {
		Debug.Log ( "Tutorial Failed!!");
		if( CurrentQueue.autoCloseTalk ) talkMenu.Close ("None");
		Clean ( CurrentQueue );
		// The head is not dequeued, so the same step is applied again.
		StartTutorial (resumeState);
	}

	IEnumerator ResumeBattleState() {
		// Changing state is delayed to the end of the frame.
		yield return new WaitForEndOfFrame ();
		battleManager.ChangeState( resumeState );
	}

	void DisposeCurrentQueue() {
		TutorialParam param = CurrentQueue;
		if( param.needLockDrag ) {
			Singleton<InputManager>.I.InputLock.Lock (this);
		} else {
			Singleton<InputManager>.I.InputLock.Unlock (this);
		}
		// Help steps return here, skipping the target object, slot and skill point handling below.
		if( param.useHelpInGame ) {
			ApplyHelp (param);
			return;
		} else {
			// For Talk
			if ( param.talkKeyStrings.Any() ) {
				ApplyTalk(ToListStringsFromKeys(param.talkKeyStrings));
			} else if ( param.talkTextsStr.Any() ) {
				ApplyTalk(param.talkTextsStr);
			}
		}

		// For ActiveObject
		if (param.activeObject != TutorialObjectTypes.None) {
			// The target kind is chosen by enum name: names containing "Sprite" only get an arrow,
			// and names containing "Button" get a blocker that completes the step, plus an arrow
			// if instructButton is set.
			if (param.activeObject.ToString().Contains("Sprite")) {
				StartCoroutine (ApplyInstructionArrow (param.activeObject));
			}
			else if (param.activeObject.ToString().Contains("Button")) {
				StartCoroutine (ApplyInputBlocker(param.activeObject));

				if (param.instructButton) {
					StartCoroutine (ApplyInstructionArrow (param.activeObject));
				}
			}
		} else if(talkMenu.GetComponent<ButtonInputBlocker>() == null) {
			// With no target object, the talk menu gets a blocker.
			talkMenu.gameObject.AddComponent<ButtonInputBlocker> ();
		}

		// For Slot
		if( param.instructSkillPull ) {
			ApplySlingSkillTutorial(param);
		} else if( param.instructAttackMove ) {
			ApplyAttackTutorial(param);
		}

		// For Gift SkillPoints
		if ( param.giftSkillPoints > 0 ) {
			ApplyGiftSkillPoints( param.giftSkillPoints );
		}
	}

	/// <summary>
	/// 会話メッセージを適応
	/// </summary>
	void ApplyTalk(List<string> messages) {
		talkMenu.Open ("None");

		if ( CurrentQueue != null ) {
			SetTalkMenuType (CurrentQueue.talkMenuType);
			talkMenu.SetMessages (messages);
			talkMenu.Talk ();
		} else {
			SetTalkMenuType(TwoTypePositionOrientationHandler.Type.Main);

			talkMenu.OnForward = delegate ()
			{
				talkMenu.Close ("None");
			};
		}

		// Steps with no target and no action complete when the talk is forwarded, as do sprite
		// targets, which only show an arrow. Button and action steps complete through their own
		// callbacks.
		if ( CurrentQueue.activeObject == TutorialObjectTypes.None && !CurrentQueue.instructAttackMove && !CurrentQueue.instructSkillPull && !CurrentQueue.instructButton ) {
			talkMenu.OnForward = delegate ()
			{
				OnTutorialSucceeded ();
			};
		} else if(CurrentQueue.activeObject != TutorialObjectTypes.None && CurrentQueue.activeObject.ToString().Contains("Sprite")) {
			talkMenu.OnForward = delegate ()
			{
				OnTutorialSucceeded ();
			};
		}
	}

	IEnumerator ApplyInputBlocker(TutorialObjectTypes type) {
		while ( !tutorialObjects.ContainsKey(type)) yield return null;
		GameObject target = tutorialObjects [type];
		// The blocker is reused if one is present; its forward completes the step.
		if( !(bool)target.GetComponent<ButtonInputBlocker>() ) target.AddComponent<ButtonInputBlocker>();
		target.GetComponent<ButtonInputBlocker> ().OnForward = delegate() {
			OnTutorialSucceeded();
		};

		if ( CurrentQueue.needLockDrag ) {
			Singleton<InputManager>.I.InputLock.Lock (this);
		}
	}

	IEnumerator ApplyInstructionArrow(TutorialObjectTypes type) {
		
		// Waiting stops after about 5 seconds of accumulated frame time; if the target never
		// registers, no arrow is shown.
		float timeOut = 5;
		float progress = 0;

		while( !tutorialObjects.ContainsKey(type) ) {	// Dictionaryに登録されるまで待つ
			progress += Time.deltaTime;
			yield return null;
			if ( progress > timeOut ) break; // 時間がかかりすぎだったらループ抜ける
		}
		if ( tutorialObjects.ContainsKey(type)) {
			GameObject target = tutorialObjects [type];
			exSprite sprite = target.GetComponent<exSprite>();
			TutorialObject tutObj = target.GetComponent<TutorialObject>();
			if( !(bool)target.GetComponent<InstructionArrow>() ) target.AddComponent<InstructionArrow>();
			InstructionArrow arrow = target.GetComponent<InstructionArrow>();
			arrow.Initialize(sprite, tutObj.arrowType);
		}
	}

	/// <summary>
	/// 攻撃再現チュートリアルを行うコンポーネントを付与
	/// </summary>
	void ApplyAttackTutorial(TutorialParam param) {
		CharacterBase player = BattleManager.I.GetActivePlayer ();
		var logic = player.gameObject.AddComponent<Logic_Player_AttackTutorial> ();
		logic.AttackDirection = param.attackDirection;
		logic.Power = param.attackPower;
		logic.OnSuccess = delegate() { OnTutorialSucceeded(); };
		// A failed attack does nothing, so the step stays active until the attack succeeds.
		logic.OnFailed = delegate() { };
		// Moves the battle to TURN_MAIN so the player can act.
		Singleton<BattleManager> .I.ChangeState (BATTLE_STATE.TURN_MAIN);
	}
	
	/// <summary>
	/// 引っ張り発動再現チュートリアルを行うコンポーネントを付与
	/// </summary>
	void ApplySlingSkillTutorial(TutorialParam param) {
		CharacterBase player = BattleManager.I.GetActivePlayer ();
		var logic = player.gameObject.AddComponent<Logic_Player_SlingSkillTutorial> ();
		logic.AttackDirection = param.slingCamDirection;
		logic.Power = param.slingPullPower;
		logic.OnSuccess = delegate() { OnTutorialSucceeded(); };
		// Either outcome of the sling counts as success.
		logic.OnFailed = delegate() { OnTutorialSucceeded(); };
	}

	/// <summary>
	/// チュートリアルなどでスキルポイントを与える処理 
	/// </summary>
	void ApplyGiftSkillPoints(int sp) {
		// Only living players receive the points.
		foreach ( Player player in StageObjectUtils.Alive<Player>(StageObjectManager.I.Players) ) {
			player.Status.AddSkillPoint( sp );
		}
	}

	void Clean( TutorialParam param ) {
		// This also cancels coroutines still waiting for a target to register.
		StopAllCoroutines ();
		foreach (GameObject obj in tutorialObjects.Values) {
			// Removes blockers and arrows from every registered object, not only the current
			// target.
			obj.GetComponent<TutorialObject>().RemoveTutorialComponents();
		}
		foreach(CharacterBase chara in StageObjectManager.I.Characters) {
			if(chara.GetComponent<Logic_Player_AttackTutorial>()) {
				Destroy(chara.GetComponent<Logic_Player_AttackTutorial>());
			}
			if(chara.GetComponent<Logic_Player_SlingSkillTutorial>()) {
				Destroy(chara.GetComponent<Logic_Player_SlingSkillTutorial>());
			}
		}
		if ( talkMenu.gameObject.GetComponent<ButtonInputBlocker>() ) {
			Destroy( talkMenu.gameObject.GetComponent<ButtonInputBlocker>() );
		}
		// KEEP_LOCKED leaves input locked into the next step.
		if (param.inputLockState != TUTORIAL_PARAM_LOCK_STATE.KEEP_LOCKED) {
			Singleton<InputManager>.I.InputLock.Unlock (this);
		}
	}

	/// <summary>
	/// keysからstring Listを作る
	/// </summary>
	List<string> ToListStringsFromKeys(List<string> keys) {
		List<string> messages = new List<string> ();
		foreach( string key in keys ) {
			// Each key is resolved through GameString in order, so the message order follows the
			// key order.
			messages.Add(GameString.GetStringInGame(key));
		}
		return messages;
	}

	void SetTalkMenuType(TwoTypePositionOrientationHandler.Type type) {
		TwoTypePositionOrientationHandler tagert = talkMenu.GetComponentInChildren<TwoTypePositionOrientationHandler>();
		tagert.currentType = type;
		// Applying the current orientation again makes the talk menu use the new position type.
		OrientationManager.OrientationChange (OrientationManager.I.CurrentMode);
	}

	/// <summary>
	/// ヘルプ表示用チュートリアルパラメータを入れる
	/// </summary>
	public void SetHelp(int questId) {
		// Quest ids 0 to 4 map to help images, and any other id does nothing. Quest 0 targets the
		// current player, phase and TURN_MAIN; the others target phase 0 and TURN_SETUP. Unlike
		// the other loaders, this does not check TutorialEnabled before clearing the queue.
		string imgName = string.Empty;
		switch (questId) {
			case 0: imgName = QuestHelpImg_Recovery;	break;
			case 1: imgName = QuestHelpImg_Skill;		break;
			case 2: imgName = QuestHelpImg_Combo;		break;
			case 3: imgName = QuestHelpImg_BackAttack;	break;
			case 4: imgName = QuestHelpImg_Change;		break;
			default: return;
		}

		// ApplyHelp stores the image name as a key once the help is closed, so each help shows
		// only once; only the key's presence matters.
		if (PlayerPrefs.HasKey (imgName)) return;

		// チュートリアル時と通常時でパラメータを分ける
		if (questId == 0) {
			tutorialParams.Clear ();
			TutorialParam param = new TutorialParam ();
			param.targetCharaID = Singleton<BattleManager>.I.ActivePlayerId;
			param.targetPhaseID = Singleton<BattleManager>.I.CurrentPhaseId;
			param.autoCloseTalk = true;
			param.needLockCamera = true;
			param.inputLockState = TUTORIAL_PARAM_LOCK_STATE.LOCKED;
			param.targetBattleState = "TURN_MAIN";
			param.useHelpInGame = true;
			param.helpId = 0;
			param.helpKey = TutorialManager.QuestHelpImg_Recovery;
			tutorialParams.Enqueue (param);
			TutorialEnabled = true;
		} else {
			tutorialParams.Clear();
			TutorialParam param = new TutorialParam ();
			param.targetCharaID = 0;
			param.targetPhaseID = 0;
			param.autoCloseTalk = true;
			param.needLockCamera = true;
			param.inputLockState = TUTORIAL_PARAM_LOCK_STATE.LOCKED;
			param.targetBattleState = "TURN_SETUP";
			param.useHelpInGame = true;
			param.helpId = questId;
			param.helpKey = imgName;
			tutorialParams.Enqueue (param);
			TutorialEnabled = true;
		}
	}

	void ApplyHelp(TutorialParam param) {
		// For example, quest 2 opens "help/battle_help_02_00".
		string imgName = "help/" + param.helpKey;
		Menu_HelpInGame helpMenu = GUIManager.GetMenu<Menu_HelpInGame> ();
		helpMenu.OnForward = delegate() {
			// Completing the step first dequeues it and resumes the battle before the menu closes
			// and the seen key is stored.
			OnTutorialSucceeded();
			helpMenu.Close("None");
			GUIManager.I.DispBattleHelp (false, UICharaFace.FACE_TYPE.BORIS_NORMAL, -1, string.Empty, null, true);
			PlayerPrefs.SetString(param.helpKey, string.Empty);
		};
		helpMenu.Open (UICharaFace.FACE_TYPE.BORIS_NORMAL, param.helpId, imgName);
	}
}
