/*
 * Runs the title screen, which takes one of three paths when it opens. It can jump straight to a
 * panel named by the scene settings, resume an interrupted battle found in saved data, or fade in
 * the title logo and buttons. The start button either logs in and goes home when a cookie exists,
 * or requests the asset list and opens the first-event panel. Resuming a battle chains these
 * steps: login, the quest/battle request, deck filtering and sorting, resource loading, character
 * capture, then the Battle scene. Network failures lead to a retry dialog that can abandon the
 * battle and return to the title.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class Menu_Opening : EX2D_GUIController
{
	/// <summary>
	/// Background transform for one orientation: SetBackgroundSetting copies offset into the shared
	/// background's local x/y position and scale into its x/y scale, keeping z position and setting
	/// z scale to 1.
	/// </summary>
	[Serializable]
	public class BackgroundSetting
	{
		public OrientationManager.Orientation orientation;
		public Vector2 scale;
		public Vector2 offset;
	}

	#region enum
	#endregion enum

	#region fields & properties
	public GameObject ButtonAdvancedLogin;

	[SerializeField]
	private MeshRenderer m_Logo;

	[SerializeField]
	private exSpriteBorder m_Mask;

	[SerializeField]
	private ToggleColorTweener m_LogoTween1;

	[SerializeField]
	private ToggleColorTweener m_LogoTween2;

	[SerializeField]
	private ToggleColorTweener m_StartButtonTween;

	[SerializeField]
	private ToggleColorTweener m_AdvancedButtonTween;

	[SerializeField]
	private TextMeshHelper m_textVersion;

	/// <summary>
	/// Searched in order by GetBackgroundSetting, so only the first entry for a given orientation
	/// is ever used; OnPreClose looks up the UNKNOWN entry.
	/// </summary>
	[SerializeField]
	private BackgroundSetting[] backgroundSettings;

	/// <summary>
	/// Set when a battle resume starts and cleared only when the resume is abandoned; while true,
	/// OnButtonPressed ignores every button.
	/// </summary>
	private bool m_Return2Battle;

	/// <summary>
	/// True when OnOpened hands off to another panel, false when the title itself is shown; while
	/// true, buttons are ignored.
	/// </summary>
	private bool m_IsButtonLocked = false;

	/// <summary>
	/// Battle-resume data read in OnOpened; Return2Battle reads its Token and QuestInfo, so it must
	/// be set before that runs. It is cleared in LoadAPIData and when the player chooses to abandon
	/// the battle.
	/// </summary>
	private CheckBattleExistSaveModel m_SaveData;
	#endregion fields & properties



	#region publicmethod
    void Awake()
    {
        // ここで設定しないとウィンドウモード時に反映されないので、Awake()で設定する
        m_textVersion.text = "Ver. " + NetworkNative.getNativeVersionName();
    }
	#endregion publicmethod

	#region protectedmethod
	/// <summary>
	/// Points the mask at the GUI camera and resets tutorial state before base loading.
	/// </summary>
	protected override void LoadAPIData()
	{
		GUICamera = Singleton<GUIManager>.I.GUICamera;
		m_Mask.renderCamera = GUICamera;
		m_SaveData = null;
		base.LoadAPIData();

		// チュートリアルの表示フラグを初期化
		UITutorialManager uiTutMan = Singleton<UITutorialManager>.I;
		if (uiTutMan != null)
		{
			uiTutMan.CloseTutObjects();
			uiTutMan.Current = null;
		}

        // The Google Play Games connect call below runs only in release builds and only when not
        // yet logged in. It goes through the UnityPlayer current activity, so it needs the Android
        // runtime.
        if (!Property.release)
		{
            return;
        }
		if (Singleton<LoginManager>.I.Logined) return;
        AndroidJavaClass activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject plugin = activity.GetStatic<AndroidJavaObject>("currentActivity");
        // The plugin class name is the bundle identifier followed by ".GooglePlayGamesPlugin".
        AndroidJavaClass googlePlayGamesPlugin = new AndroidJavaClass(Property.BundleIdentifier + '.' + "GooglePlayGamesPlugin");
		googlePlayGamesPlugin.CallStatic("connect", plugin);
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		// Orientation changes while this menu is inactive leave the shared background untouched.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		SetBackgroundSetting(orientation);

		base.OnOrientationChanged(orientation);
	}

	protected override void OnPreClose()
	{
		// The background object is shared, so on close it gets the layout configured for UNKNOWN.
		SetBackgroundSetting(OrientationManager.Orientation.UNKNOWN);

		base.OnPreClose();
	}

	public override void OnClosed()
	{
		// Unloads the logo's shared material asset from memory once the panel has closed.
		Material material = m_Logo.sharedMaterial;
		Resources.UnloadAsset(material);

		base.OnClosed();
	}

	public override void OnOpened()
	{
		base.OnOpened();

		SetBackgroundSetting(Singleton<OrientationManager>.I.CurrentMode);

		if (Singleton<GUIManager>.I != null)
		{
			Singleton<GUIManager>.I.ClearStack();
		}

		SceneSettingModel sceneSettingModel = Singleton<SceneManager>.I.SceneSettingModel;
        // A NextPanel other than NON means the scene asks to go straight to a panel. The title is
        // closed at once, buttons are locked, and the target panel is opened with its background
        // fade hooked through OnOpenedExt. Values not listed reach default and only close the
        // title.
        if (sceneSettingModel != null && sceneSettingModel.NextPanel != SCENE_PANEL_NAME.NON)
		{
			m_IsButtonLocked = true;
			Singleton<Sounds>.I.PrepareUIBGM();

			ClosePanel();
			switch (sceneSettingModel.NextPanel)
			{
				case SCENE_PANEL_NAME.HOME:
					Singleton<UITutorialManager>.I.LoadParam();
					GUIManager.GetMenu<Menu_Face>().OpenPanel();
					// OnOpenedExt is assigned before OpenPanel, so the background change, BGM and
					// fade-ins are in place when the home panel opens.
					GUIManager.GetMenu<Menu_Home>().OnOpenedExt = () => {
						Singleton<GUIBgManager>.I.ChangeBGWithNoFade("bg_02", () => {
							Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
							Singleton<GUIBgManager>.I.FadeIn();
							Singleton<GUIBgManager>.I.FadeIn4Quest();
						});
					};
					GUIManager.GetMenu<Menu_Home>().OpenPanel();
					GUIManager.GetMenu<Menu_Model>().OpenPanel();
					break;
				case SCENE_PANEL_NAME.QUEST:
					GUIManager.GetMenu<Menu_Quest>().OnOpenedExt = () => {
						Singleton<GUIBgManager>.I.FadeIn();
					};
					GUIManager.GetMenu<Menu_Quest>().OpenPanel();
					GUIManager.GetMenu<Menu_Face>().OpenPanel();
					break;
				case SCENE_PANEL_NAME.TALK:
				{
					Menu_Talk menu = GUIManager.GetMenu<Menu_Talk>();
					if (menu)
					{
						// Passes the talk number and the asset bundle version as a two-element
						// array, in that order.
						menu.SetExtendValue(new int[] { sceneSettingModel.TalkNo, sceneSettingModel.TalkAssetBundleVersion });
						menu.OpenPanel();
					}
					break;
				}
				case SCENE_PANEL_NAME.COOP:
					GUIManager.GetMenu<Menu_LobbySelect>().OnOpenedExt = () => {
						Singleton<GUIBgManager>.I.FadeIn();
					};
					GUIManager.GetMenu<Menu_LobbySelect>().OpenPanel();
					GUIManager.GetMenu<Menu_Face>().OpenPanel();
					break;
				default:
					break;
			}

			return;
		}

        // 引継ぎパスワードを持っていなかったら高度な設定を非表示にする
        ButtonAdvancedLogin.SetActive(!CookieManager.HasCookie());

		// From here the title itself is shown, so buttons are unlocked.
		m_IsButtonLocked = false;

		// check save data
		m_SaveData = SerializeHelper.Deserialize<CheckBattleExistSaveModel>(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA);
		// if exist resume data, return battle forcibly.
		if (m_SaveData != null)
		{
			// 自動マッチのパートナー申請中はクリアさせない
			string lobbyToken = LoginManager.GetPartnerLobbyToken();
			// With no pending partner lobby token the battle resumes at once. Otherwise an OK-only
			// dialog is shown, and pressing it clears the token and resumes anyway.
			if (String.IsNullOrEmpty(lobbyToken))
			{
				LoginAndReturn2Battle();
			}
			else
			{
				Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.COOP_LINE_CAN_NOT_MOVE_LOBBY_IN_BATTLE),
						EX2D_DialogType.OK, (EX2D_DialogButtonType buttonType) => {
							LoginManager.ClearPartnerLobbyToken();
							LoginAndReturn2Battle();
						});
			}

			return;
		}

		// No saved battle: prepare the UI BGM and show the title.
		Singleton<Sounds>.I.PrepareUIBGM();
		GotoTitle();
	}

	/// <summary>
	/// Sets m_Return2Battle first, so buttons stay ignored during login. Any result other than
	/// NON_ERROR opens the retry dialog, whose YES choice calls this method again.
	/// </summary>
	public void LoginAndReturn2Battle()
	{
		m_Return2Battle = true;

		Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);
		Singleton<LoginManager>.I.Login((ErrorCode errorCode) => {
			switch (errorCode)
			{
				case ErrorCode.NON_ERROR:
					Return2Battle();
					break;
				default:
					ErrorRetryCallback();
					break;
			}
		});
	}

	/// <summary>
	/// Resets the logo and button tweens and closes the face, footer and title menus, then fades
	/// the mask away. Only after the fade ends are the logos animated and the buttons revealed.
	/// With a pending lobby token, the lobby check runs first. A player who has a cookie but is not
	/// in advanced mode is first asked a YES/NO question, with the controller disabled; YES logs in
	/// and goes to the advanced menu.
	/// </summary>
	private void GotoTitle()
	{
		Singleton<GUIManager>.I.DispLoadingTips(false);

		InitLogoTween();

		GUIManager.GetMenu<Menu_Face>().ClosePanel();
		GUIManager.GetMenu<Menu_Footer>().ClosePanel();
		GUIManager.GetMenu<Menu_Title>().ClosePanel();

		FadeIn(() => {
			StartLogoTween();

			Debug.Log("suv\tMenu_Opening");
			// 自動マッチのパートナー申請状態をチェック
			string lobbyToken = LoginManager.GetPartnerLobbyToken();
			if(!String.IsNullOrEmpty(lobbyToken))
			{
				// 画面押せなくなるのでここではタイマー止めない
				Singleton<LoginManager>.I.CheckLobbyToken();
				StartButtonTween();
			}
			else
			{
				if(!Singleton<UserSettings>.I.IsAdvanced && CookieManager.HasCookie())
				{
					ControllerEnabled = false;
					Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.ADVANCED_INFO_0003),
									EX2D_DialogType.YESNO, (EX2D_DialogButtonType buttonType) => {
										if (buttonType == EX2D_DialogButtonType.YES)
										{
											TryLogin(GoAdvanced);
											return;
										}
										ControllerEnabled = true;
										StartButtonTween();
									});
				}
				else
				{
					StartButtonTween();
				}
			}

			// Hidden once the fade completes, so the mask no longer covers the screen.
			m_Mask.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Runs only after TryLogin succeeds and the news web view it opens is closed. It fades the
	/// mask to opaque, shows the loading and connecting indicators, then moves to home on bg_02 and
	/// opens the model and face panels.
	/// </summary>
	private void GoHome()
	{
		TryLogin(() => {
			FadeOut(() => {
				Singleton<GUIManager>.I.DispLoadingTips(true, "LOGIN");
				Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);
				Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Home>(), () => {
					m_Mask.gameObject.SetActive(false);
					Menu_Face menu_face = GUIManager.GetMenu<Menu_Face>();
					GUIManager.GetMenu<Menu_Model>().OpenPanel("None", false);
					menu_face.OpenPanel();
				}, () => {
				}, "bg_02");
			});
		});
	}

	private void GoAdvanced()
	{
		Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Advanced>(), () => {
			Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
			GUIManager.GetMenu<Menu_Face>().OpenPanel();
		}, null, "bg_02", true, false);
	}

	/// <summary>
	/// Returns a sorted copy with firstId first, secondId second and the rest ascending by charaId.
	/// Example: ids [5, 2, 9, 7] with firstId 9 and secondId 7 give [9, 7, 2, 5].
	/// </summary>
	private List<CharaModel> CharacterSort(List<CharaModel> charas, int firstId, int secondId)
	{
		List<CharaModel> sortedCharas = new List<CharaModel>(charas);
		sortedCharas.Sort((CharaModel c1, CharaModel c2) => {
			if (c1.charaId == c2.charaId)
			{
				return 0;
			}

			if (c1.charaId == firstId)
			{
				return -1;
			}
			else if (c2.charaId == firstId)
			{
				return 1;
			}

			if (c1.charaId == secondId)
			{
				return -1;
			}
			else if (c2.charaId == secondId)
			{
				return 1;
			}

			return c1.charaId - c2.charaId;
		});
		return sortedCharas;
	}

	/// <summary>
	/// An empty token goes straight to the retry dialog. Otherwise the battle is requested again
	/// with the saved token and quest id.
	/// </summary>
	private void Return2Battle()
	{
		if (String.IsNullOrEmpty(m_SaveData.Token))
		{
			ErrorRetryCallback();
			return;
		}

		// Only BATTLE_SAVE_DATA is removed here. CHECK_BATTLE_EXIST_SAVE_DATA stays until the
		// resume is abandoned, so a failed attempt is offered again on the next open.
		PlayerPrefs.DeleteKey(SerializeHelper.BATTLE_SAVE_DATA);

		m_Return2Battle = true;
		Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);
		Singleton<HTTPRequest2>.I.RequestAPI<UserBattleModel>("/quest/battle", HTTP.MakePostParams2(
			"token",		m_SaveData.Token,
			"questId",		m_SaveData.QuestInfo.QuestId
		), (UserBattleModel result) => {
			Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);

			switch (result.GetErrorCode())
			{
				case ErrorCode.NON_ERROR:
				{
					Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);

					Menu_Quest menu_quest = GUIManager.GetMenu<Menu_Quest>();

					Singleton<LocalCacheManager>.I.UserChara.get(
						(CharaModels charamodels) => {
							// Drops deck entries whose charaId is not among the player's cached
							// characters.
							result.deck.RemoveAll(
								(CharaModel chara) => {
									CharaModel findChara = charamodels.charas.Find((CharaModel c) => {
										return c.charaId == chara.charaId;
									});

									return findChara == null;
								}
							);

							// Deck order follows the user's first and second character settings
							// before the deck is stored for the battle.
							result.deck = CharacterSort(result.deck, Singleton<UserSettings>.I.FirstCharacterId, Singleton<UserSettings>.I.SecondCharacterId);

							Singleton<DataTransferManager>.I.BattleData = result;
							//チュートリアルフラグを追加
							Singleton<DataTransferManager>.I.BattleData.tutorialFlag = m_SaveData.TutorialFlag;
							Singleton<DataTransferManager>.I.BattleToken = m_SaveData.Token;
							// The partner id is emptied before being handed to the quest menu, so
							// the resumed quest is set without a partner.
							m_SaveData.QuestInfo.PartnerId = string.Empty;
							menu_quest.SetQuestInfo(m_SaveData.QuestInfo.PartnerId, m_SaveData.QuestInfo.QuestId);

							// Collects load commands for each deck character, each enemy model and
							// the parameter index; all of them must finish loading before the
							// characters are built.
							List<LoadCommand> loadCommandList = new List<LoadCommand>();
							foreach (CharaModel chara in result.deck)
							{
								if (chara == null)
								{
									continue;
								}
								loadCommandList.AddRange(chara.GetLoadCommandList());
							}

							foreach (EnemyModel enemy in result.battle.enemyModels)
							{
								loadCommandList.Add(new LoadCommand(enemy.model, enemy.modelVersion, false));
							}
							loadCommandList.Add(new LoadCommand(result.parameterIndexPath, result.parameterIndexCK, result.parameterIndexVersion, false));

							Singleton<ResourceManager>.I.Load(loadCommandList,
								(Dictionary<string, ResourceHolder> holders) => {
									GameObject prefab = Resources.Load(CharacterGenerator.UIPlayerPrefabPath) as GameObject;
									List<GameObject> list = new List<GameObject>();
									foreach (CharaModel chara in result.deck)
									{
										GameObject go = GameObject.Instantiate(prefab) as GameObject;
										UIPlayer uiplayer = go.GetComponent<UIPlayer>();
										uiplayer.Init(chara, LayerMaskDef.GUIModel);

										float distance = 100f;
										// Each UIPlayer is offset 100 units along the (1, 0, 1)
										// diagonal by its index, so the third one sits at (200, 0,
										// 200).
										go.transform.position = new Vector3(1f, 0f, 1f) * distance * list.Count;

										list.Add(go);
									}

									menu_quest.CaptureCharacter(list, () => {
										Singleton<Sounds>.I.UnloadUIBGM();
										// The ParameterIndex is read from the holder keyed by the
										// same path used in its load command. That holder is
										// unloaded before the Battle scene loads.
										Singleton<DataTransferManager>.I.ParameterIndex = holders[result.parameterIndexPath].Resource as ParameterIndex;
										holders[result.parameterIndexPath].Unload();
										Singleton<SceneManager>.I.Load(SceneManager.Scene.Battle);
									});
								}
							);
						}
					);

					// Called right after the cached-character request is issued, not inside its
					// callback.
					NetworkNative.unlockAchievement(result.achievement);

					break;
				}

				// Connection failures offer a retry. Any other error shows the server error, then
				// drops both save keys and returns to the title.
				case ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT:
				case ErrorCode.ERR_UNCONNECTED:
				case ErrorCode.ERR_UNCONNECTED_ANDROID_EOF_EXCEPTION:
				case ErrorCode.ERR_UNCONNECTED_ANDROID_FILE_NOT_FOUND_EXCEPTION:
				{
					ErrorRetryCallback();
					break;
				}

				default:
					Dialog.ErrorDialog(result, (ErrorCode errorCode) => {
						// エラー処理
						PlayerPrefs.DeleteKey(SerializeHelper.BATTLE_SAVE_DATA);
						PlayerPrefs.DeleteKey(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA);

						m_Return2Battle = false;

						GotoTitle();
					});
					break;
			}
		}, null, false);
	}

	/*
		@brief	通信エラー時のコールバック
	*/
	private void ErrorRetryCallback()
	{
		// YES retries from login. NO asks whether to abandon the battle: YES there discards
		// m_SaveData and both save keys and returns to the title, NO retries.
		Dialog.Open("FadeIn", GameString.GetString(Message.Common_msg.NETWORK_ERROR_YESNO),
					EX2D_DialogType.YESNO, (EX2D_DialogButtonType button_type) => {
						switch (button_type)
						{
							case EX2D_DialogButtonType.YES:
						    	// 通信リトライ
						        LoginAndReturn2Battle();
						        break;
						    case EX2D_DialogButtonType.NO:
						        // 中断の確認ダイヤログ
						        Dialog.Open("FadeIn", GameString.GetString(Message.Common_msg.CONTINUE_CHECK),
						                    EX2D_DialogType.YESNO, (EX2D_DialogButtonType button_type2) => {
						                        switch (button_type2)
						                        {
						                            case EX2D_DialogButtonType.YES:
						                                // バトルを中断する
						                                m_SaveData = null;
						                                PlayerPrefs.DeleteKey(SerializeHelper.BATTLE_SAVE_DATA);
						                                PlayerPrefs.DeleteKey(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA);

						                                m_Return2Battle = false;
						                                GotoTitle();
						                                break;
						                            case EX2D_DialogButtonType.NO:
						                                // 通信リトライ
						                                LoginAndReturn2Battle();
						                                break;
						                        }
						                    });
						        break;
						}
					});
	}

	private void FadeIn(Action onFadeInComplete)
	{
		Fade(true, onFadeInComplete);
	}

	private void FadeOut(Action onFadeOutComplete)
	{
		Fade(false, onFadeOutComplete);
	}

	/// <summary>
	/// A fade in runs mask alpha from 1 to 0, a fade out from 0 to 1. Because a fade in starts at
	/// 1, the 0.33 threshold is met on its first update, so the title BGM starts with the fade;
	/// play_bgm limits it to one call. A fade out never starts BGM.
	/// </summary>
	private void Fade(bool fadeIn, Action onFadeComplete)
	{
		float fromAlpha = fadeIn ? 1.0f : 0.0f;
		float toAlpha = fadeIn ? 0.0f : 1.0f;
		bool play_bgm = false;

		m_Mask.gameObject.SetActive(true);
		// Every fade first switches the background to bg_start without a fade.
		Singleton<GUIBgManager>.I.ChangeBGWithNoFade("bg_start");
		iTween.ValueTo(m_Mask.gameObject, iTween.Hash(
			"from", fromAlpha,
			"to", toAlpha,
			"onupdate", new Action<float>((float param) => {
				if (!play_bgm && param >= 0.33f && fadeIn)
				{
					Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_MainTitle_DL);
					play_bgm = true;
				}
				m_Mask.color = new Color(1f, 1f, 1f, param);
			}),
			"oncomplete", onFadeComplete
		));
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(this.gameObject, animationName);
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(this.gameObject, animationName);
	}

	/// <summary>
	/// Transitions to the first-event menu with empty callbacks and no background name.
	/// </summary>
	private void OpenFirstEvent()
	{
		Menu_FirstEvent menu = GUIManager.GetMenu<Menu_FirstEvent>();
		Singleton<GUIBgManager>.I.Transition(this, menu, () => {
                                                            }
                                             ,() => {
                                                             }
                                             ,null
                                             ,false
                                             ,false);
	}
	#endregion protectedmethod

	#region privatemethod
	/// <summary>
	/// Three guards ignore input while a battle resume or login is running, or while the title has
	/// handed off to another panel.
	/// </summary>
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		if (m_Return2Battle) {
            return;
        }
		if (Singleton<LoginManager>.I.IsLogining) {
            return;
        }

		if (m_IsButtonLocked)
		{
			return;
		}

		switch (iButton.name)
		{
			case "ButtonStart":
				Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.TitleStart, 1f, 1f);
				//２回目以降のアクセス（＝引継ぎパスワード持ってる）なら　ホームへ移動
				if (CookieManager.HasCookie())
				{
					GoHome();
				}
				else
				{
					//最初の一回目(or(引継ぎパスワード持ってない)最初から〜をした後)だったらアセットDLリストを取ってくる
					Singleton<HTTPRequest2>.I.RequestAPI<UserAssetListModel>(
					  "/user/assetlist"
					, (UserAssetListModel userAssetList) => {
						if(!userAssetList.IsError())
						{
							Singleton<LoginManager>.I.DownloadAssetBundleList = userAssetList.downloadAssetList;
						}
					}
					);

					//初回起動時
					OpenFirstEvent();
				}

				break;
			case "ButtonAdvancedLogin":
				ClosePanel();
				GUIManager.GetMenu<Menu_AdvancedLogin>().OpenPanel("None", false);
				break;
			// Any button not named above just closes this panel.
			default:
				ClosePanel();
				break;
		}
	}

	/// <summary>
	/// Disables the controller for the duration of the login. On success the news web view opens,
	/// and onLoginCompleted runs only when it is closed, unless the lobby scene is loading, in
	/// which case the buttons are revealed instead. On failure, an active menu transitions back to
	/// the opening menu.
	/// </summary>
	private void TryLogin(Action onLoginCompleted)
	{
		ControllerEnabled = false;
		Singleton<LoginManager>.I.Login((ErrorCode errorCode) => {
			ControllerEnabled = true;

			switch (errorCode)
			{
				case ErrorCode.NON_ERROR:
				{
					Menu_WebView webView = GUIManager.GetMenu<Menu_WebView>();
					webView.OnCloseCallback = () => {
						// 外部リンクのあとでロビー入る場合もあるのでコールバックが走らないように
						// ローディング中ならクリックしてはいけない
						if(Singleton<LoginManager>.I.IsLoadingLobbyScene)
						{
							StartButtonTween();
						}
						else if (onLoginCompleted != null)
						{
							onLoginCompleted();
						}
					};
					webView.OpenAsNews();
					// The start button returns to its Initial state while the news view is shown.
					m_StartButtonTween.PlayTween("Initial");
					break;
				}

				default:
					if (gameObject.activeInHierarchy)
					{
						Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Opening>());
					}
					break;
			}
		});
	}

	/// <summary>
	/// Back closes a visible web view first; otherwise it quits the application.
	/// </summary>
	public override void OnEscape()
	{
		Menu_WebView webView = GUIManager.GetMenu<Menu_WebView>();
		if ( webView != null && webView.gameObject.activeInHierarchy)
		{
			webView.OnEscape();
			return;
		}

		Native.applicationQuit();
	}

	private void InitLogoTween()
	{
		m_LogoTween1.Init();
		m_LogoTween2.Init();
		m_LogoTween1.transform.localScale = Vector3.one;
		m_LogoTween2.transform.localScale = Vector3.one;
		m_StartButtonTween.Init();
        m_AdvancedButtonTween.Init();
	}

	private void StartLogoTween()
	{
		m_LogoTween1.PlayTween("Show");
		m_LogoTween1.GetComponent<iTweenEvent>().Play();
		// Logo 2 is snapped to Show and then tweened to Hide while logo 1 tweens to Show.
		m_LogoTween2.Set("Show");
		m_LogoTween2.PlayTween("Hide");
		m_LogoTween2.GetComponent<iTweenEvent>().Play();
	}

	private void StartButtonTween(float delay = 0f)
	{
		// Invoked by method name, so StartButtonTweenImpl must keep that name.
		Invoke("StartButtonTweenImpl", delay);
	}

	private void StartButtonTweenImpl()
	{
		m_StartButtonTween.PlayTween("Show");
        // The advanced button is tweened only while active, which OnOpened allows only when no
        // cookie exists.
        if (m_AdvancedButtonTween.gameObject.activeInHierarchy)
        {
            m_AdvancedButtonTween.PlayTween("Show");
        }
	}

	/// <summary>
	/// Does nothing outside play mode. The background is looked up by its hierarchy path on every
	/// call.
	/// </summary>
	private void SetBackgroundSetting(OrientationManager.Orientation orientation)
	{
		if (!Application.isPlaying)
		{
			return;
		}

		GameObject background = GameObject.Find("GUIBGManager/Background");
		if (background == null)
		{
			Debug.LogError("GUIBGManager/Background is not found");
			return;
		}

		BackgroundSetting setting = GetBackgroundSetting(orientation);

		background.transform.localPosition = new Vector3(setting.offset.x, setting.offset.y, background.transform.localPosition.z);
		background.transform.localScale = new Vector3(setting.scale.x, setting.scale.y, 1f);
	}

	private BackgroundSetting GetBackgroundSetting(OrientationManager.Orientation orientation)
	{
		foreach (BackgroundSetting setting in backgroundSettings)
		{
			if (setting.orientation == orientation)
			{
				return setting;
			}
		}

		// Null when no entry matches the orientation.
		return null;
	}
	#endregion privatemethod
}
