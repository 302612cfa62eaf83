/*
 * Ends a battle: OnEnter chooses a flow from the first-battle flag, the cleared flag, coop mode
 * and whether any player is alive, then runs the win, lose, retire or continue path. These paths
 * chain action dialogs whose forward and back callbacks call back into each other, and they call
 * the server for the quest result or for a gold-paid continue. A successful continue revives
 * players and resumes the turn. The other branches end in FadeOut, which after one second cleans
 * the scene and loads scene 0 or the UI scene built by GetSceneSetting. Fields carry the result,
 * talk event, friend, error flag and continue token between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class State_Battle_BattleEnd : State_Battle_Base {

    private const int NUM_OF_JUWEL_FOR_CONTINUE = 1;
    /// <summary>
    /// Time limit in seconds for a coop continue decision. The host countdown adds one per second
    /// up to this value, guests pass it as their sync timeout, and the multi continue dialog shows
    /// it.
    /// </summary>
    private const float continuation_timeout = 60f;
    /// <summary>
    /// Set true by error responses from the result or continue requests and false on success.
    /// ExitScene reads it to load scene 0 instead of the UI scene.
    /// </summary>
    private bool needMoveToOpening = false;
    /// <summary>
    /// Seconds the host has spent in the current countdown. GetContinueTimeoutSecond subtracts it
    /// so that a later sync only gets the time that is left.
    /// </summary>
    private int continuation_host_wait_count;
	/// <summary>
	/// Logo instances made by PlayLogoAnimation. They stay null until then and are checked by
	/// IsLogoPlaying and StopLogoAnimation.
	/// </summary>
	private GameObject clearAnim;
	private GameObject defeatAnim;
    
    public State_Battle_BattleEnd() {}
    
    /// <summary>
    /// Story number taken from the result. A nonzero value sends the next scene to the talk panel.
    /// OnEnter resets it to 0.
    /// </summary>
    private int m_TalkEventNo = 0;
    private int m_TalkEventAssetBundleVersion = 1;
    /// <summary>
    /// Set only when the result says the partner can be followed. When it is non-null after the
    /// result screen closes, the follow dialog is offered instead of an immediate fade.
    /// </summary>
    private MyModel friendModel = null;
    /// <summary>
    /// Stored on every result response, including error ones. GetSceneSetting reads its reward and
    /// panel fields on non-first battles, so a result must have arrived before the scene exits that
    /// way.
    /// </summary>
    private QuestResultModel m_QuestResult = null;
    /// <summary>
    /// Continue request token. It is kept across retries until a continue response arrives, so a
    /// repeated request sends the same token.
    /// </summary>
    private string m_ContinueRequestToken = string.Empty;

    public override void OnEnter() {

        friendModel = null;
        m_TalkEventNo = 0;
        m_QuestResult = null;
		
        // フェイスイン/インゲーム消し
		GUIManager.GetMenu<Menu_FaceInGame>().Close();
        // The upper and lower sling UI are hidden here. ProceedTurn turns only the lower one back
        // on, and only in coop.
        AllSlingUI.I.UpperUI.gameObject.SetActive(false);
        AllSlingUI.I.LowerUI.gameObject.SetActive(false);
        Menu_TalkInGame talkMenu = GUIManager.GetMenu<Menu_TalkInGame>();
        Menu_EmoteSelect emoteSelectMenu = GUIManager.GetMenu<Menu_EmoteSelect>();
        if (emoteSelectMenu.CurrentState == EX2D_GUIController.State.Opened) {
            emoteSelectMenu.Hide();
        }
        if (talkMenu.GetState() == EX2D_GUIController.State.Opened) {
            talkMenu.Close();
        }
        // Combo counters are hidden only for living friend-team player characters.
        foreach (CharacterBase ch in Singleton<BattleManager>.I.GetCharacters(GetCharactersPlayerType.Player, GetCharactersTeamType.Friend, GetCharactersLifeState.Alive)) {
            ch.UI.ComboUI.Hide();
        }

        // チュートリアル用のフラグチェック

        if (Singleton<DataTransferManager>.I.IsFirstBattle) {
            // The first battle skips the result request. It fades the BGM over 0.5 s and calls
            // FadeOut with loading tips suppressed; GetSceneSetting then routes to talk 0.
            Singleton<Sounds>.I.FadeOutBGM(0.5f, null, true);
            FadeOut(true);
        }
        // 勝敗判定
        else if (Singleton<SceneManager>.I.m_IsCleared) {
            // Before a clear, coop state is set to NONE. An action dialog that is opening or open
            // is closed so the result flow starts without it.
            if (Singleton<CoopManager>.I.IsCoop) {
                Singleton<CoopManager>.I.Change(COOP_STATE.NONE);
            }
            Menu_ActionDialog actionDialog = GUIManager.GetMenu<Menu_ActionDialog>();
            if (actionDialog.CurrentState == EX2D_GUIController.State.Opening ||
                actionDialog.CurrentState == EX2D_GUIController.State.Opened)
            {
                actionDialog.Close();
            }
            StartCoroutine(Win());
        } else if (Singleton<CoopManager>.I.IsCoop) {
            // 協力プレイ：死亡した場合
            if (!StageObjectUtils.Alive(StageObjectManager.I.Players).Any()) {
                // In coop with nobody alive, the host decides with its own continue dialog and
                // countdown, and the guest waits for the host's decision.
                if (Singleton<CoopManager>.I.IsHost()) {
                    ShowMyContinueDialog();
                } else {
                    WaitHostContinue();
                }
            } else {
                // If any player is still alive, the battle ended without a clear and without a
                // wipe, so the retire flow runs.
                StartCoroutine(Retire());
            }
        } else {
            // 死亡した場合
            if (!StageObjectUtils.Alive(StageObjectManager.I.Players).Any()) {
                StartCoroutine(Lose());
            } else {
                StartCoroutine(Retire());
            }
        }
    }
    
    /// <summary>
    /// Exchanges the continue decision with the partner. isMyContinue is true on the deciding side
    /// and false on the waiting side; isContinued is the decider's choice. The waiting side sets
    /// coop state to NONE until the outcome is known. The host stops its countdown. The packet
    /// builder writes this side's own choice into IsContinuedSuccess, and a received packet
    /// overwrites it with the partner's value. The completion callback branches on that value and
    /// on IsDisconnected, which only the last callback sets.
    /// </summary>
    private void SyncContinue(bool isMyContinue, bool isContinued = false) {
        if (!isMyContinue) {
            Singleton<CoopManager>.I.Change(COOP_STATE.NONE);
        }
        if (Singleton<CoopManager>.I.IsHost()) {
            StopCoroutine("CheckHostContinueTimeForMulti");
        }
        bool IsContinuedSuccess = false;
        bool IsDisconnected = false;
        var syncPointContinue = new SyncPoint<Coop_Model_Continue>();
        syncPointContinue.Start(
            () => { IsContinuedSuccess = isContinued; return CreateContinuePacket(isContinued); },
            (Coop_Model_Continue packet) => { IsContinuedSuccess = packet.isContinued; },
            () => {
                // Connected case: continuing revives everyone (the waiting side first restores
                // BATTLE state), and declining runs the coop retire. Disconnected case: the
                // websocket is closed and AI mode is set. The deciding side then applies its own
                // choice; the waiting side shows the timeout message and then the solo continue
                // dialog.
                ConfirmDialog.Close();
                if (!IsDisconnected) {
                    if (IsContinuedSuccess) {
                        if (!isMyContinue) {
                            Singleton<CoopManager>.I.Change(COOP_STATE.BATTLE);
                        }
                        ContinueSuccessCallbackForMulti();
                    } else {
                        StartCoroutine(RetireForMulti());
                    }
                } else {
                    Singleton<ValnetixWebSocket>.I.Close();
                    Singleton<CoopManager>.I.ChangeAIMode();
                    if (isMyContinue) {
                        if (IsContinuedSuccess) {
                            ContinueSuccessCallbackForMulti();
                        } else {
                            StartCoroutine(RetireForMulti());
                        }
                    } else {
                        ShowDialog(() => {
                            OpenContinueDialog();
                        }, null, null, GameString.GetString(Message.Common_msg.COOP_CONTINUE_TIMEOUT));
                    }
                }
            }, isMyContinue, GetContinueTimeoutSecond(),
            () => IsDisconnected = true
        );
    }
    
    /// <summary>
    /// True once the host count reaches continuation_timeout, that is, after 60 ticks.
    /// </summary>
    private bool continuation_host_timeout {
        get {
            if (continuation_host_wait_count < continuation_timeout) {
                return false;
            }else {
                return true;
            }
        }
    }
    
    /// <summary>
    /// Host countdown that ticks once per second for up to 60 ticks and resets the count at start.
    /// If CoopManager switches to AI during the wait, the solo continue dialog opens at once. On
    /// expiry the socket is closed, AI mode is set, and a timeout message leads to the continue
    /// dialog. It is started by name so that StopCoroutine with the same string can stop it.
    /// </summary>
    private IEnumerator CheckHostContinueTimeForMulti () {
        continuation_host_wait_count = 0;
        while (continuation_host_wait_count < continuation_timeout) {
            continuation_host_wait_count++;
            if (Singleton<CoopManager>.I.IsAI) {
                Debug.LogError("host continue partner disconnected websocket");
                OpenContinueDialog();
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
        Debug.LogError("elapse 60 second host continue timeout");
        Singleton<ValnetixWebSocket>.I.Close();
        Singleton<CoopManager>.I.ChangeAIMode();
        ShowDialog(() => {
            OpenContinueDialog();
        }, null, null, GameString.GetString(Message.Common_msg.MULTI_CONTINUE_TIMEOUT_BODY));
    }
    
    /// <summary>
    /// The host gets only the remaining time; after 25 ticks that is 60 − 25 = 35 seconds. Guests
    /// always get the full 60.
    /// </summary>
    private float GetContinueTimeoutSecond() {
        if (Singleton<CoopManager>.I.IsHost()) {
            return continuation_timeout - continuation_host_wait_count;
        }
        return continuation_timeout;
    }
    
    /// <summary>
    /// A guest shows the partner-waiting dialog with no button actions, then syncs as the waiting
    /// side with isContinued false until the host's packet sets the outcome.
    /// </summary>
    private void WaitHostContinue() {
        ConfirmDialog.OnOpenWithAction(null, null,
        GameString.GetString(Message.Common_msg.COOP_CONTINUE_PARTNER_HEAD),
        GameString.GetString(Message.Common_msg.COOP_CONTINUE_PARTNER_BODY));
        SyncContinue(false);
    }

    private Coop_Model_Continue CreateContinuePacket(bool isContinued) {
        return new Coop_Model_Continue {
            isContinued = isContinued
        };
    }

    /// <summary>
    /// The body text is formatted with 1 and the current gold, and in coop also with the timeout.
    /// OK asks the server to continue; coop then sends a positive decision to the partner, while
    /// solo revives directly. Cancel leads to the retire confirmation.
    /// </summary>
    private void ShowMyContinueDialog() {
        string desc;
        if (Singleton<CoopManager>.I.IsCoop) {
            desc = string.Format(GameString.GetString(Message.Common_msg.CONTINUE_MULTI_BODY),
                1, Owner.BattleData.PrevMyExt.myExt.gold, continuation_timeout);
        } else {
            desc = string.Format(GameString.GetString(Message.Common_msg.CONTINUE_BODY),
                1, Owner.BattleData.PrevMyExt.myExt.gold);
        }
        ShowDialog(
            () => { // press ok
                RequestContinueModel(() => {
                    if (Singleton<CoopManager>.I.IsCoop) {
                        SyncContinue(true, true);
                    } else {
                        ContinueSuccessCallback();
                    }
                });
            },
            () => { // press cancel
                ShowMyConfirmRetireDialog();
            },
            null,
            desc
        );
        // Stopping before starting keeps a single countdown. Since the coroutine resets its count,
        // every reopening of this dialog restarts the host's 60 seconds.
        if (Singleton<CoopManager>.I.IsCoop) {
            base.StopCoroutine("CheckHostContinueTimeForMulti");
            base.StartCoroutine("CheckHostContinueTimeForMulti");
        }
    }
    
    private void ShowMyConfirmRetireDialog() {
        // OK sends a negative decision as the deciding side. Cancel returns to the continue
        // dialog, which restarts the host countdown.
        ShowDialog(
            () => { // press ok
                SyncContinue(true);
            },
            () => { // press cancel
                ShowMyContinueDialog();
            },
            null,
            GameString.GetString(Message.Common_msg.CONTINUE_CHECK)
        );
    }

	// 勝利
	private IEnumerator Win() {
		// The result BGM starts, then one frame passes before the victory voice. The voice plays
		// only when the current player is of the friend type.
		Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Result_DL);
		yield return null;

		CharacterBase voice_chara = Owner.CurrentPlayer;
        if (voice_chara.PlayerType == PLAYER_TYPE.FRIEND) {
            (voice_chara as Player).Sound.PlayVoice(Singleton<Sounds>.I.VoiceParameter.victory);
        }

        // The callback runs only on a successful response. It stores the talk event, removes any
        // logo and opens the result UI. When that UI finishes, it offers the follow dialog if a
        // partner is followable, or fades out.
        RequestResultModel((QuestResultModel resultModel) => {
            if (resultModel != null) {
                m_TalkEventNo = resultModel.story;
				m_TalkEventAssetBundleVersion = resultModel.storyAssetVersion;
                StopLogoAnimation();

                Menu_ResultInGame resultInGameGUI = GUIManager.GetMenu<Menu_ResultInGame>();
                resultInGameGUI.Open();
                resultInGameGUI.Initialize(Owner.BattleData, resultModel, () => {
                    if (friendModel != null) {
                        OpenFollowDialog();
                    } else {
                        FadeOut();
                    }
                });
                Singleton<BattleManager>.I.EffectCamera.StartResultMove(Singleton<BattleManager>.I.CurrentCharacter.CacheTrans);
            }
        });

        // リザルト終了待ち
        var clip = SEParameter.GetClip(Singleton<Sounds>.I.SEParameter.Battle_QuestVictory);
        // The coroutine waits until the victory sound stops or has played for 5 seconds, whichever
        // comes first. The result request may still be pending at that point.
        while (Singleton<Sounds>.I.isPlaying(clip) && Singleton<Sounds>.I.GetTime(clip) < 5.0f) {
            yield return null;
        }
    }

    /// <summary>
    /// Solo defeat: the defeat logo plays out, then the continue dialog opens.
    /// </summary>
    private IEnumerator Lose()
    {
		PlayLogoAnimation();
		while (IsLogoPlaying()) {
			yield return null;
		}
		OpenContinueDialog();
    }

    /// <summary>
    /// Plays the logo, then opens the deciding side's continue dialog and also starts a
    /// waiting-side sync.
    /// </summary>
    private IEnumerator LoseForMulti()
    {
        PlayLogoAnimation();
        while (IsLogoPlaying()) {
            yield return null;
        }
        ShowMyContinueDialog();
        SyncContinue(false);
    }

    private IEnumerator Retire() {
        // After one frame the result is requested; on success any logo is removed and the scene
        // fades out.
        yield return null;
        RequestResultModel((QuestResultModel resultModel) => {
                StopLogoAnimation();
                FadeOut();
            });
    }
    
    /// <summary>
    /// Coop retire: after the logo, the socket closes and a leave message is shown, with different
    /// text for host and guest. OK requests the result and then fades out.
    /// </summary>
    private IEnumerator RetireForMulti() {
        PlayLogoAnimation();
        while (IsLogoPlaying()) {
            yield return null;
        }
        Singleton<ValnetixWebSocket>.I.Close();
        string body;
        if (Singleton<CoopManager>.I.IsHost()) {
            body = GameString.GetString(Message.Common_msg.COOP_LEAVE_BATTLE);
        } else {
            body = GameString.GetString(Message.Common_msg.COOP_LEAVE_BATTLE_GUEST);
        }
        ShowDialog(() => {
            RequestResultModel((QuestResultModel resultModel) => {
                StopLogoAnimation();
                FadeOut();
            });
        }, null, null, body);
    }

    /// <summary>
    /// ゲーム続行ダイアログを表示
    /// </summary>
    private void OpenContinueDialog()
    {
        // Solo continue choice. Forward tries to continue with gold, and back asks to confirm
        // quitting.
        ShowDialog(
			() => Continue(),
			() => OpenExitExeption(),
			null,
            string.Format(GameString.GetString(Message.Common_msg.CONTINUE_BODY), 1, Owner.BattleData.PrevMyExt.myExt.gold));
    }

    // ゴールド購入ダイアログを開く前に確認ダイアログをはさむ
    private void OpenPurchaseDialog()
    {
        // The shop's forward callback runs when the player comes back from the shop. It refreshes
        // gold from the cache when a copy is available, otherwise it keeps the old value. With
        // gold above 0 it returns to the matching continue dialog; with none it shows this prompt
        // again.
        Menu_ShopInGame shop = GUIManager.GetMenu<Menu_ShopInGame>();
        shop.onForward = () =>
             {
                 var myExt = GetCurrentMyExtForContinue();
                 if (myExt != null) {
                     Owner.BattleData.PrevMyExt.myExt = myExt;
                 }
                 if (Owner.BattleData.PrevMyExt.myExt.gold > 0) {
                     if (Singleton<CoopManager>.I.IsCoop) {
                         ShowMyContinueDialog();
                     } else {
                         OpenContinueDialog();
                     }
                 } else {
                     OpenPurchaseDialog();
                 }
             };

		// OK opens the shop panel. Cancel returns to the coop continue dialog or, in solo, to the
		// quit confirmation.
		ShowDialog(() => {
                   shop.OpenPanel();
               },
			() => {
                   if (Singleton<CoopManager>.I.IsCoop) {
                       ShowMyContinueDialog();
                   } else {
                    OpenExitExeption();
                   }
               },
			null,
            string.Format(GameString.GetString(Message.Common_msg.CONTINUE_PURCHASE_BODY), 1, 0));
	}

    /// <summary>
    /// ゲーム続行をやめて終了する場合に表示
    /// </summary>
    private void OpenExitExeption()
    {
        // Confirming the quit requests the result and fades out without the result screen. Going
        // back reopens the continue dialog if any gold is left, otherwise the purchase prompt.
        ShowDialog(() => {
                RequestResultModel((QuestResultModel resultModel) => {
                    FadeOut();
                });
            },
            () => {
                if (Owner.BattleData.PrevMyExt.myExt.gold > 0) {
                    OpenContinueDialog();
                } else {
                    OpenPurchaseDialog();
                }
            },
			null,
            GameString.GetString(Message.Common_msg.CONTINUE_CHECK));
    }

    /// <summary>
    /// friendModel must be non-null here; the caller checks it. Forward sends the follow request,
    /// and back fades out.
    /// </summary>
    private void OpenFollowDialog() {
        ShowDialog (() => {
                RequestFollowFriend();
            },
            () => {
                FadeOut();
            },
			null,
            string.Format(GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_CONF), friendModel.name));
    }

    /// <summary>
    /// Shown after a failed request. Forward gives up and fades out; with needMoveToOpening already
    /// true, this leads to scene 0. Back runs onBack, which the callers use to retry.
    /// </summary>
    private void OpenLostResultExeptionDialog(Action onBack) {
        ShowDialog(() => {
                FadeOut();
            },
			onBack,
			null,
            GameString.GetString(Message.Common_msg.NETWORK_ERROR_IMAGE));
    }

    /// <summary>
    /// ゲーム続行
    /// </summary>
    private void Continue()
    {
        // With less than RECOVER_GOLD_NUM gold, the purchase prompt opens. Otherwise the server
        // continue runs, and on success the characters are revived without a partner sync.
        if (Owner.BattleData.PrevMyExt.myExt.gold < MyExtModel.RECOVER_GOLD_NUM) {
            OpenPurchaseDialog();
        } else {
            RequestContinueModel(() => {
                    if (Singleton<CoopManager>.I.IsCoop) {
                        ContinueSuccessCallbackForMulti();
                    } else {
                        ContinueSuccessCallback();
                    }
                });
        }
    }

	/// <summary>
	/// 続行が成功したらコールバック
    /// パーティーを復活して、前回の行動を再開
	/// </summary>
	private void ContinueSuccessCallback() {
        // The party is revived before the turn resumes, so ProceedTurn's operation runs with
        // living players.
        ReviveMyCharacter();
        ProceedTurn();
        Singleton<Sounds>.I.FadeInBGM(Singleton<Sounds>.I.CurrentBGMId, 0.3f);
    }
    
    private void ContinueSuccessCallbackForMulti() {
        ReviveMyCharacter();
        ProceedTurn();
        Singleton<Sounds>.I.FadeInBGM(Singleton<Sounds>.I.CurrentBGMId, 0.3f);
    }
    
    /// <summary>
    /// Restores the in-game face UI and, in coop, the lower UI. It releases the input lock named
    /// LOCK_BETWEEN_PHASES, then has character 0's operator run FinishTurnOperation so battle play
    /// moves on.
    /// </summary>
    private void ProceedTurn() {
        GUIManager.GetMenu<Menu_FaceInGame>().ResetStatusRings();
        GUIManager.GetMenu<Menu_FaceInGame>().Open();
        if (Singleton<CoopManager>.I.IsCoop) {
            AllSlingUI.I.LowerUI.gameObject.SetActive(true);
        }
        Singleton<InputManager>.I.InputLock.Unlock("LOCK_BETWEEN_PHASES");
        StageObjectManager.I.GetCharacter(0).Operator.ExecuteOperations(new Operation[] { new FinishTurnOperation() });
    }
    
    private void ReviveMyCharacter() {
        // Players are revived first so that the Alive filter below includes them when speed
        // counters are reset. Non-reserve players then get priority 20.
        foreach (var ch in StageObjectManager.I.Players) {
            ch.Status.Revive();
        }
        Singleton<BattleManager>.I.CurrentDiePlayerList.Clear();
        Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Cure);
        foreach (var ch in StageObjectUtils.Alive(StageObjectManager.I.Characters)) {
            ch.SpeedCounter.Reset();
        }
        foreach (var ch in StageObjectManager.I.NonReservePlayers) {
            ch.SpeedCounter.Priority = 20;
        }
        GUIManager.GetMenu<Menu_FaceInGame>().ResetStatusRings();
    }
    
    /// <summary>
    /// Save data is cleared before the fade. The result UI stops taking input, and the camera
    /// crossfades to black over 1 second. Completion and the tips are scheduled by method name
    /// after 1 second, so those strings must match the method names.
    /// </summary>
    private void FadeOut(bool dontShowTips = false)
	{
        ClearBattleSaveData();
        GUIManager.GetMenu<Menu_ResultInGame>().ControllerEnabled = false;
        Singleton<BattleManager>.I.DoCrossFadeCamera(Singleton<BattleManager>.I.CurrentCamera, BattleManager.CAMERA.BLACK, 1.0f, 0.0f);
        Invoke("OnFadeOutComplete", 1f);
        if (!dontShowTips) {
            Invoke("ShowLoadingTips", 1f);
        }
    }
    
    private void OnFadeOutComplete() {
        // The battle scene is cleaned up before the scene change.
        CleanBattleScene();
        ExitScene();
    }

	/// <summary>
	/// 画面フェードして暗転が終わったらローディングチップスを表示する
	/// </summary>
	private void ShowLoadingTips()
	{
		// Shows the loading tips with the "CLEAR_QUEST" key once the screen is black.
		Singleton<GUIManager>.I.DispLoadingTips(true, "CLEAR_QUEST");
	}

	/// <summary>
	/// クエストクリア
	/// </summary>
	private void ExitScene()
	{
		// In coop the websocket closes before the scene change. After an error response, the
		// build's first scene (index 0) loads instead of the UI scene.
		if (Singleton<CoopManager>.I.IsCoop) {
            Singleton<ValnetixWebSocket>.I.Close();
        }
		if (needMoveToOpening) {
			Application.LoadLevel(0);
		} else {
            //戦闘からリザルトへ遷移
            Singleton<SceneManager>.I.Load(SceneManager.Scene.UIScene, GetSceneSetting());
        }
	}

	private SceneSettingModel GetSceneSetting() {
		// The first battle clears its flag and goes to talk 0 without reading the result.
		// Otherwise the next panel defaults to the quest panel, or home in coop. A nonzero talk
		// number overrides it with the talk panel. Without a talk, the home panel is chosen when
		// CheckTutorial is true for QUEST and false for EQUIP, or true for EQUIP and false for
		// GACHA. Example: story 12 in coop gives TALK with TalkNo 12.
		SceneSettingModel sceneSetting = new SceneSettingModel();
		if (Singleton<DataTransferManager>.I.IsFirstBattle) {
			Singleton<DataTransferManager>.I.IsFirstBattle = false;
            sceneSetting.NextPanel = SCENE_PANEL_NAME.TALK;
            sceneSetting.TalkNo = 0;
			return sceneSetting;
		}

		// シーンの設定
		sceneSetting.NextPanel = SCENE_PANEL_NAME.QUEST;
        if (Singleton<CoopManager>.I.IsCoop) {
            sceneSetting.NextPanel = SCENE_PANEL_NAME.HOME;
        }
		// クエストアイテム
        if (m_QuestResult.rewardItemAttributes == null) {
            sceneSetting.Reward = null;
        }
        else {
            sceneSetting.Reward = new RewardModel(m_QuestResult.rewardItemType, m_QuestResult.rewardItemAttributes);
        }
        sceneSetting.PreviousQuest = Owner.BattleData.QuestName;
		if (m_TalkEventNo != 0) {
			sceneSetting.NextPanel = SCENE_PANEL_NAME.TALK;
			sceneSetting.TalkNo = m_TalkEventNo;
			sceneSetting.TalkAssetBundleVersion = m_TalkEventAssetBundleVersion;
		}
		else if (Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.QUEST) && !Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.EQUIP)) {
			sceneSetting.NextPanel = SCENE_PANEL_NAME.HOME;
		}
		else if (Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.EQUIP) && !Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.GACHA)) {
			sceneSetting.NextPanel = SCENE_PANEL_NAME.HOME;
		}
		// The panel type is cast straight from the result's integer.
		sceneSetting.DispPanel = (DISP_PANEL_TYPE)m_QuestResult.dispPanel;
		return sceneSetting;
	}
	
	private void RequestResultModel(Action<QuestResultModel> success) {
        Singleton<GUIManager>.I.DispConnecting(true);

		// The payload is "clear" or "fail" followed by five achievement numbers in a fixed order,
		// for example "fail,12,3,4500,800,2". It is encrypted before posting.
		string clearStatus = Singleton<SceneManager>.I.m_IsCleared ? "clear" : "fail";
		string paramString = clearStatus + ","
							 + Owner.achievementParams.MaxComboNum + ","
							 + Owner.achievementParams.MaxComboLinkNum + ","
							 + Owner.achievementParams.MaxDamage + ","
							 + Owner.achievementParams.UserDamage + ","
							 + Owner.achievementParams.DualComboNum;
        Dictionary<string, string> postData = HTTP.MakePostParams2 (
                new string[]{ "resultParam", Singleton<HTTPRequest2>.I.encrypt (paramString), "token", Owner.BattleData.BattleToken, "ai", Singleton<CoopManager>.I.IsAI ? "1" : "0" });
        // Live coop (not AI) adds the websocket packet inspection, and any multi mode adds a tid
        // from Native.GetUUID.
        if (IsMulti() && !Singleton<CoopManager>.I.IsAI) {
            postData.Add("packets", Singleton<ValnetixWebSocket>.I.GeneratePacketInspection());
        }
        if (IsMulti()) {
            postData.Add("tid", Native.GetUUID());
        }
        Singleton<HTTPRequest2>.I.RequestAPI<QuestResultModel> (
			RequestUrlForResult,
            postData,
            (QuestResultModel result) => {
                // Battle save data is cleared and the result is stored on every response, before
                // the error code is checked.
                ClearBattleSaveData();
                Singleton<GUIManager>.I.DispConnecting(false);
                m_QuestResult = result;

                string message = string.Empty;
                var errorCode = result.GetErrorCode();
                switch (errorCode) {
                    case ErrorCode.NON_ERROR:
                        // A failed live-coop battle notifies the partner with a retire packet.
                        if (IsMulti() && !Singleton<CoopManager>.I.IsAI && clearStatus == "fail") {
                            Singleton<ValnetixWebSocket>.I.Send(new Coop_Model_Retire());
                        }
                        needMoveToOpening =  false;
                        if(result.reward.equipments != null)
                            Singleton<LocalCacheManager>.I.Equipments.get(m => {
                                m.equipments.AddRange(result.reward.equipments);
                                Singleton<LocalCacheManager>.I.Equipments.Update(m);
                            }, null);
                        if(result.reward.items != null)
                            Singleton<LocalCacheManager>.I.Items.get(m => {
                                // Reward items are merged by id: a cached id 5 with count 3 plus a
                                // reward id 5 with count 2 becomes 5. Ids not yet cached are
                                // appended.
                                foreach(var i in result.reward.items) {
                                    ItemModel storedItem = null;
                                    foreach(var item in m.items) {
                                        if (item.id == i.id) {
                                            item.count += i.count;
                                            storedItem = item;
                                            break;
                                        }
                                    }
                                    if (storedItem == null)
                                        m.items.Add(i);
                                }
                                Singleton<LocalCacheManager>.I.Items.Update(m);
                            }, null);
                        if(result.reward.recipe != null)
                            Singleton<LocalCacheManager>.I.Recipes.Clear();
                        // フレンドのフォローが可能か
                        if (result.canFollow) {
                            friendModel = result.partner;
                        }
                        if(result.my != null)
                            Singleton<LocalCacheManager>.I.My.Update(new UserMyModel(result.my));
                        if(result.tutorialFlag != 0)
                            Singleton<LocalCacheManager>.I.TutorialFlag = result.tutorialFlag;
                        // A faceId of -1 leaves the cached face and the advice-character setting
                        // unchanged.
                        if (result.faceId != -1) {
                            Singleton<LocalCacheManager>.I.FaceId = result.faceId;
                            Singleton<UserSettings>.I.AdviceCharacterFaceID = result.faceId;
                        }
                        // The caller's success runs before achievements are unlocked.
                        success(result);
                        NetworkNative.unlockAchievements( result.achievements );
                        break;

                    case ErrorCode.ERR_QUEST_NOT_EXIST_QUEST_DATA:
                        // Known quest errors use the first entry of their message array. Every
                        // error path sets needMoveToOpening.
                        message = GameString.GetString(Message.error_msg.ERR_QUEST_NOT_EXIST_QUEST_DATA)[0];
                        needMoveToOpening = true;
                        break;

                    case ErrorCode.ERR_QUEST_NO_RESULT_PARAM:
                        message = GameString.GetString(Message.error_msg.ERR_QUEST_NO_RESULT_PARAM)[0];
                        needMoveToOpening = true;
                        break;

                    case ErrorCode.ERR_QUEST_NOT_SUPPORT_PARAM:
                        message = GameString.GetString(Message.error_msg.ERR_QUEST_NOT_SUPPORT_PARAM)[0];
                        needMoveToOpening = true;
                        break;

                    default :
                        message = GameString.GetString(Message.Common_msg.NETWORK_ERROR_YESNO);
                        needMoveToOpening = true;
                        break;
                }

                // On an error, forward retries with the same success callback. Back opens the
                // network-error dialog, which either fades out to scene 0 or retries.
                if (message != string.Empty) {
                    Action onForward = () => {
                        RequestResultModel(success);
                    };
                    Action onBack = () => {
                        OpenLostResultExeptionDialog(() => {
                            RequestResultModel(success);
                        });
                    };
                    ShowDialog(onForward, onBack, null, message);
                }
            });
	}

	private void RequestContinueModel(Action success) {
        Singleton<GUIManager>.I.DispConnecting(true);
        
		// The same token is sent on every retry until a response clears it. The ai flag is sent
		// only in multi modes.
		Dictionary<string, string> postData = HTTP.MakePostParams2(new string[] { "token", GetContinueRequestToken() });
		if (IsMulti()) {
			postData.Add("ai", Singleton<CoopManager>.I.IsAI ? "1" : "0");
		}
		Singleton<HTTPRequest2>.I.RequestAPI<ContinueResultModel>(
			RequestUrlForContinue,
			postData,
			(ContinueResultModel result) => {
                // On any response, the token is cleared and the cached gold data is updated when
                // it is present.
                ClearContinueRequestToken();
                if (result.myExt != null) {
                    Singleton<LocalCacheManager>.I.MyExt.Update(new UserMyExtModel(result.myExt));
				}

                Singleton<GUIManager>.I.DispConnecting(false);

                // A listed error goes to the error dialog. "SUCCESS" copies the new data into the
                // battle so later gold checks see it. Any other result offers a retry.
                if (result.error != null && result.error.Count > 0) {
					needMoveToOpening = true;
                    ShowErrorDialog(result);
				} else if (result.result == "SUCCESS") {
					needMoveToOpening = false;
                    Owner.BattleData.PrevMyExt.myExt = result.myExt;
					success();
				} else {
                    needMoveToOpening = true;
					Action onForward = () => RequestContinueModel(success);
                    Action onBack = () => OpenLostResultExeptionDialog(() => RequestContinueModel(success));
					ShowDialog(onForward, onBack, null, GameString.GetString(Message.Common_msg.NETWORK_ERROR_YESNO));
				}
			});
	}

	private string RequestUrlForContinue {
		get {
			// Multi modes, including AI after a partner drops, use the coop endpoints.
			if (IsMulti()) {
				return "/coop/continue";
			}
			return "/quest/continue";
		}
	}

	private string RequestUrlForResult {
		get {
			if (IsMulti()) {
				return "/coop/result";
			}
			return "/quest/result";
		}
	}

	private bool IsMulti() {
		return Singleton<CoopManager>.I.IsCoop || Singleton<CoopManager>.I.IsAI;
	}

	/// <summary>
	/// フレンドをフォローする
	/// </summary>
	private void RequestFollowFriend() {
		// The success text is built before the request, while friendModel is set. Success updates
		// the cached user and then fades out; an error offers a retry or a fade.
		string success = string.Format(GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_SUCCESS), friendModel.name);
        Singleton<GUIManager>.I.DispConnecting(true);

        Singleton<HTTPRequest2>.I.RequestAPI<FollowModel>("/friend/follow",
               HTTP.MakePostParams2 (new string[]{"id", friendModel.id.ToString ()}),
               (FollowModel response) => {
                    Singleton<GUIManager>.I.DispConnecting(false);
                    ErrorCode errorCode = response.GetErrorCode();
                    switch (errorCode)
                    {
                        case ErrorCode.NON_ERROR:
                            if (response.my != null)
                                Singleton<LocalCacheManager>.I.My.Update(new UserMyModel(response.my));
                            ShowDialog(() => FadeOut(), null, null, success);
                            break;

                        default:
                            ShowDialog(() => RequestFollowFriend(), () => FadeOut(), null, response.GetErrorMessage());
                            break;
                    }
                });
    }

	private void CleanBattleScene(bool isContinue = false) {
		// OnFadeOutComplete passes no argument, so the thumbnail atlas is removed and battle BGM
		// is not restarted.
		if (!isContinue) {
        	DynamicAtlas.RemoveAtlas(ConstantAtlasName.PLAYR_THUMB);
		}

        Singleton<InputManager>.I.HorizenDrag = null;
        Singleton<InputManager>.I.VerticalDrag = null;

        // BGMを破棄
        if (Singleton<Sounds>.I.m_BGMPlayer.isPlaying) {
            Singleton<Sounds>.I.StopBGM();
        }

        // 続行の場合はバトルBGMを再生
        if (!Singleton<DataTransferManager>.I.IsFirstBattle && isContinue) {
            Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Battle_DL);
        }

        // IPhaseEndHandler を取得して、フェーズ終了処理を実行する
        IEnumerable<IPhaseEndHandler> enumerable = from chara in Owner.StageObjectManager.Characters
                                                   from IPhaseEndHandler handler in chara.GetComponents(typeof(IPhaseEndHandler)).Cast<IPhaseEndHandler>()
                                                   select handler;
        // Every IPhaseEndHandler component on every character gets OnPhaseEnd. This happens before
        // statuses are reset and enemies are destroyed.
        foreach (IPhaseEndHandler phaseEndHandler in enumerable) phaseEndHandler.OnPhaseEnd();

		InitializeCharacterStatus();

		// キャラクターを削除
		RemoveCharacter();

		// ステージギミックを削除
		RemoveStageGimmicks();

        GUIManager.GetMenu<Menu_FaceInGame>().ResetStatusRings();
	}

	/// <summary>
	/// 最大ＨＰとゲージの状態を更新する
	/// </summary>
	private void InitializeCharacterStatus()
	{
        // Every character, enemies included, is reset to a waiting state with cleared buffs and
        // without the Dead flag. Friend players with an Id above PLAYER_ID_2nd are activated for
        // the reset and then deactivated again.
        foreach (var ch in StageObjectManager.I.Characters) {
			ch.Buff.ClearBuff();
			ch.gameObject.SetActive(true);
            ch.UI.SetAttackBaseEffect(true);
			ch.Status.Init(ch.Parameter);
            ch.UI.HpRing.SetHPImmediate(1);
			ch.State.Change(Logic_Character_State.STATE.WAIT);
            ch.UI.SetAttackBaseEffect(false);
            ch.CacheAnimator.SetBool(AnimatorHashes.GetHash("Dead"), false);
            if (ch.PlayerType == PLAYER_TYPE.FRIEND && ch.Id > PlayerConstants.PLAYER_ID_2nd) {
                ch.gameObject.SetActive(false);
            }
        }
        Singleton<BattleManager>.I.CurrentDiePlayerList.Clear();
	}

	/// <summary>
	/// 敵キャラクターを削除
	/// </summary>
	private void RemoveCharacter()
	{
        // ToArray takes a copy so that RemoveStageObject can change the underlying collection
        // during the loop.
        foreach (CharacterBase ch in StageObjectUtils.Enemies(Owner.StageObjectManager.Characters).ToArray()) {
			StageObjectManager.I.RemoveStageObject(ch);
			GameObject.Destroy(ch.gameObject);
        }
    }

    /// <summary>
    /// ステージギミックを削除
    /// </summary>
    private void RemoveStageGimmicks() {
        foreach (StageGimmickBase gimmick in Owner.StageObjectManager.Gimmicks.ToArray()) {
            // Unity's bool check skips entries whose objects have already been destroyed.
            if (gimmick) {
                GameObject.Destroy(gimmick.gameObject);
                Owner.StageObjectManager.RemoveStageObject(gimmick);
            }
        }
    }

    /// <summary>
    /// クエストクリアしたので保存していたバックアップを削除
    /// </summary>
    private void ClearBattleSaveData()
    {
        // Both battle backup keys are deleted. This runs on every result response and on every
        // FadeOut.
        PlayerPrefs.DeleteKey(SerializeHelper.BATTLE_SAVE_DATA);
        PlayerPrefs.DeleteKey(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA);
    }
    
    private void ShowDialog(Action onForward = null, Action onBack = null, string title = null, string description = null) {
        // Forward and back become the dialog's button actions. The title argument is not passed
        // on; null is sent instead.
        var actionDialog = GUIManager.GetMenu<Menu_ActionDialog>();
        actionDialog.OnOpenWithAction(onForward, onBack, null, description);
    }

	private void PlayLogoAnimation()
	{
		// The clear or defeat logo is chosen by the cleared flag, and defeat also fades the BGM
		// over 0.9 s. The logo is parented to the GUI camera and placed 10 units back along its
		// local z.
		if (Singleton<SceneManager>.I.m_IsCleared) {
			clearAnim = Instantiate(Resources.Load("Prefabs/Effect/ClearAnim")) as GameObject;
			clearAnim.transform.parent = Singleton<GUIManager>.I.GUICamera.transform;
			clearAnim.transform.localPosition = (Vector3.zero + Vector3.back * 10.0f);	// Cビルドにて、カメラ座標の差がでるので指定
			clearAnim.animation.Play();
		} else {
            Singleton<Sounds>.I.FadeOutBGM(0.9f, null, false);
            defeatAnim = Instantiate(Resources.Load("Prefabs/Effect/DefeatAnim")) as GameObject;
			defeatAnim.transform.parent = Singleton<GUIManager>.I.GUICamera.transform;
			defeatAnim.transform.localPosition = (Vector3.zero + Vector3.back * 10.0f);	// Cビルドにて、カメラ座標の差がでるので指定
			defeatAnim.animation.Play();
		}
	}

	private void StopLogoAnimation()
	{
		// Whichever logo exists is destroyed. The fields keep their references, and Unity's bool
		// check treats the destroyed objects as false.
		if (clearAnim) {
			Destroy(clearAnim);
		}
		if (defeatAnim) {
			Destroy(defeatAnim);
		}
	}

	/// <summary>
	/// ロゴアニメーション再生中か
	/// </summary>
	private bool IsLogoPlaying()
	{
		// The clear logo is checked first. With no logo, false is returned, so the waiting loops
		// end at once.
		if (clearAnim) {
			return clearAnim.animation.isPlaying;
		}
		if (defeatAnim) {
			return defeatAnim.animation.isPlaying;
		}
		return false;
	}

    private void ShowErrorDialog(IErrorResponseModel result) {
        // The error's button leads back to the solo or coop continue dialog. A gold shortage leads
        // to the purchase prompt instead.
        Action onBack = OpenContinueDialog;
        if (Singleton<CoopManager>.I.IsCoop) {
            onBack = ShowMyContinueDialog;
        }
        switch (result.GetErrorCode()) {
            case ErrorCode.ERR_QUEST_LACK_GOLD:
                onBack = OpenPurchaseDialog;
                break;
		}
        ShowDialog(onBack, null, null, result.GetErrorMessage());
    }
    
    private Menu_MultiContinueDialog m_ConfirmDialog = null;
    private Menu_MultiContinueDialog ConfirmDialog {
        get {
            // The continue dialog menu is looked up once and then reused.
            if (m_ConfirmDialog == null) {
                m_ConfirmDialog = GUIManager.GetMenu<Menu_MultiContinueDialog>();
            }
            return m_ConfirmDialog;
        }
    }
    
    private string GetContinueRequestToken() {
        // A token is generated only when none is held.
        if (m_ContinueRequestToken == string.Empty) {
            m_ContinueRequestToken = Singleton<LoginManager>.I.GenerateToken();
        }
        return m_ContinueRequestToken;
    }
    
    private void ClearContinueRequestToken() {
        m_ContinueRequestToken = string.Empty;
    }
    
    private MyExtModel GetCurrentMyExtForContinue() {
        // Returns a copy of the cached gold data. If the cache is empty, it starts a fetch with no
        // callbacks and returns null, so the caller keeps its previous value.
        var clone = Singleton<LocalCacheManager>.I.MyExt.GetClone();
        if (clone == null) {
            Singleton<LocalCacheManager>.I.MyExt.get(null, null);
            return null;
        }
        return clone.myExt;
    }
}
