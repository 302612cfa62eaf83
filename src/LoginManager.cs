/*
 * Keeps the logged-in user's state and drives login, quest-result reporting, asset-bundle
 * downloads and joining a partner lobby from a token stored in PlayerPrefs. Login fills
 * LocalCacheManager and the settings singletons from one server response and sets the user id that
 * Logined and GenerateToken rely on. When the app regains focus, a pending lobby token is
 * consumed, then confirmed, looked up on the server and turned into a coop battle scene load. All
 * user prompts go through ShowDialog, which picks an in-battle action dialog or a normal dialog
 * based on the loaded scene.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using SmoothMoves;
using System.Security.Cryptography;
using System.Text;
using System;

public class LoginManager : Singleton<LoginManager> {
	public const string PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN = "lt";

	#region パートナーバトル用、ロビートークン
	/// <summary>
	/// True from the moment the join-confirm dialog opens until the user declines it or the lobby
	/// lookup answers.
	/// </summary>
	private bool m_IsLoadingLobbyScnene = false;

	public bool IsLoadingLobbyScene {
		get {
			return m_IsLoadingLobbyScnene;
		}

		private set {
			m_IsLoadingLobbyScnene = value;
		}
	}

	string m_LobbyToken;
	public string LobbyToken {
		get {
			return m_LobbyToken;
		}

		private set {
			m_LobbyToken = value;
		}
	}

	/// <summary>
	/// Unity passes true when the app gains focus, so only returning to the app triggers the token
	/// check.
	/// </summary>
	void OnApplicationFocus(bool focusStatus) {
		Debug.Log("suv\tOnApplicationFocus");
		// 外部ゲームからの復帰でない場合は無処理
		if(!focusStatus) return;

		// ロビートークンをチェックする
		CheckLobbyToken();
	}

	/// <summary>
	/// The token is deleted from PlayerPrefs before the battle and retire checks, so a token that
	/// is refused here is gone and will not trigger again on the next focus.
	/// </summary>
	public void CheckLobbyToken() {
		var lobbyToken = GetPartnerLobbyToken();
		// 外部ゲーム起動しない
		if(string.IsNullOrEmpty(lobbyToken)) return;
		// 二重起動しない為にトークンを消す
		ClearPartnerLobbyToken();

        // バトル中の場合は表示しない
        if (Application.loadedLevelName == "Battle") {
            string message;
            if (Singleton<DataTransferManager>.I.BattleType == DataTransferManager.BATTLE_TYPE.MULTI) {
                message = GameString.GetString(Message.Common_msg.COOP_LINE_CAN_NOT_MOVE_LOBBY_IN_MULTI_BATTLE);
            } else {
                message = GameString.GetString(Message.Common_msg.COOP_LINE_CAN_NOT_MOVE_LOBBY_IN_BATTLE);
            }
            ShowDialog(null, message);
            return;
            
        }

        //リタイア状態か確認
        CheckBattleExistSaveModel model = SerializeHelper.Deserialize<CheckBattleExistSaveModel>(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA);
        if (model != null) {
            return;
        }

		// 参加確認ダイアログを出す
		this.LobbyToken = lobbyToken;
        Singleton<LocalCacheManager>.I.UserHome.Clear(); //ロビーへいく瞬間に　ホームの情報をクリアする

        StartCoroutine("ShowConfirmLoadBattleScene");
	}

	/// <summary>
	/// Waits one second before showing the dialog; accepting starts the lobby lookup, declining
	/// only resets IsLoadingLobbyScene.
	/// </summary>
	IEnumerator ShowConfirmLoadBattleScene() {
		yield return new WaitForSeconds(1f);

		IsLoadingLobbyScene = true;
		var message = GameString.GetString(Message.Common_msg.COOP_LINE_CONFIRM_DIALOG_BODY);
		ShowDialog(null, message,
			() => { GetLobbyDataFromToken(LobbyToken, ()=>{ IsLoadingLobbyScene = false; }); },
			() => { IsLoadingLobbyScene = false; }
		);
	}

	String m_RequestTokenForLobbyFind = string.Empty;
	/// <summary>
	/// Made once and reused for every lookup until a response arrives, so a retried request carries
	/// the same token; it is cleared only inside the response callback.
	/// </summary>
	String RequestTokenForLobbyFind() {
		if(string.IsNullOrEmpty(m_RequestTokenForLobbyFind)) {
			m_RequestTokenForLobbyFind = Singleton<LoginManager>.I.GenerateToken();
		}
		return m_RequestTokenForLobbyFind;
	}
	void ClearRequestTokenForLobbyFind() {
		m_RequestTokenForLobbyFind = string.Empty;
	}
	/// <summary>
	/// complete runs before the result is examined, so the loading flag is reset even when an error
	/// or version dialog follows.
	/// </summary>
	void GetLobbyDataFromToken(string lobbyToken, Action complete = null) {
		Singleton<HTTPRequest2>.I.RequestAPI<CoopFindModel>("/coop/find/", HTTP.MakePostParams2(
			"lobbyToken", lobbyToken,
			"token", RequestTokenForLobbyFind(),
			"tid", Native.GetUUID()), result => {
				ClearRequestTokenForLobbyFind();

			if(complete != null) complete();

			// The multi-play check comes before the error code, so an outdated client sees the
			// store prompt whatever the error code says.
			if(!result.canMultiPlay) {
				ShowDialog(null, GameString.GetString(Message.Common_msg.COOP_MIN_STABLE_VERSION_DIALOG_MSG),
					() => { Native.LaunchMyselfMarket(); },
					() => { });
				return;
			}

			switch(result.GetErrorCode()) {
				case ErrorCode.NON_ERROR:
				// 参加確認ダイアログを出す
				ShowDialog(null, string.Format(GameString.GetString(Message.Common_msg.COOP_LINE_CONFIRM_MSG), result.userLobby.ownerUser.name),
					() => {
					MenuLobbySelect.LoadCoopBattleScene(result.userLobby);
				}
					);

				// A zero tutorial flag from the server leaves the cached flags unchanged here,
				// unlike Login, which always copies them.
				if(result.tutorialFlag != 0) Singleton<LocalCacheManager>.I.TutorialFlag = result.tutorialFlag;
				break;
				case ErrorCode.ERR_COOP_FIND_NOT_MATCHING_APV:
				ShowDialog(null, result.GetErrorMessage(),
					() => { Native.LaunchMyselfMarket(); });
				break;
				default:
				ShowDialog(null, result.GetErrorMessage());
				break;
			}
		});
	}
	#endregion

	[SerializeField]
	int m_USER_ID = 0;
	public int USER_ID {
		get{
			return m_USER_ID;
		}
	}

	[SerializeField]
	private LoginBonusModel m_BonusData;
	public LoginBonusModel BonusData {
		get{
			return m_BonusData;
		}
		set{
			m_BonusData = value;
		}
	}

	public GameObject CharacterGeneratorPrefab;

	/// <summary>
	/// Runs the native host setup and locks the frame rate at 30 FPS.
	/// </summary>
	protected override void Initialize() {
		NetworkNative.setHost();

		// フレームレートを30FPSに固定
		Application.targetFrameRate = 30;
	}

	/// <summary>
	/// Per-key tokens for GenerateCachedToken; an entry lives until ClearCachedToken removes that
	/// key.
	/// </summary>
	Dictionary<string, string> tokenCache = new Dictionary<string, string>();

	public void Start() {
		// Keeps this object and its state alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	public BattleModel m_BattleData;

	public QuestResultModel m_ResultData;

	public Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

	public ParameterIndex ParameterIndex;

	private bool m_IsLogining = false;
	public bool IsLogining {
		get {
			return m_IsLogining;
		}

		set {
			m_IsLogining = value;
		}
	}

	/// <summary>
	/// m_USER_ID is set in this class only by a successful Login, so zero means not logged in.
	/// </summary>
	public bool Logined {
		get {
			return m_USER_ID != 0;
		}
	}

	bool m_IsAdvancedUser = false;
	public bool IsAdvancedUser {
		get {
			return m_IsAdvancedUser;
		}
		set {
			m_IsAdvancedUser = value;
		}
	}

	/// <summary>
	/// IsLogining and the connecting indicator are set before the request and cleared first thing
	/// in the callback, whatever the error code.
	/// </summary>
	public void Login(System.Action<ErrorCode> complete = null) {
		m_IsLogining = true;
		Singleton<GUIManager>.I.DispConnecting(true);
		Singleton<HTTPRequest2>.I.RequestAPI<LoginModel>("/user/login", result => {
			Singleton<GUIManager>.I.DispConnecting(false);
			m_IsLogining = false;
			ErrorCode error = result.GetErrorCode();
			switch(error) {
				case ErrorCode.NON_ERROR:
				// The server can order cached bundles removed by directory, by file or all at
				// once; the per-path deletes run before the full clear.
				if(result.AssetBundleForceClearDirectoryPaths != null && result.AssetBundleForceClearDirectoryPaths.ToArray().Any()) {
					foreach(string path in result.AssetBundleForceClearDirectoryPaths)
						Cache.DeleteCacheDirectory(path);
				}

				if(result.AssetBundleForceClearFilePaths != null && result.AssetBundleForceClearFilePaths.ToArray().Any()) {
					foreach(string path in result.AssetBundleForceClearFilePaths)
						Cache.DeleteCacheFile(path);
				}

				if(result.AssetBundleForceClearAll) Cache.DeleteCache();

				m_USER_ID = result.my.id;
				DownloadAssetBundleList = result.downloadAssetList;

				var cacheManager = Singleton<LocalCacheManager>.I;
				cacheManager.My.Update(new UserMyModel(result.my));
				cacheManager.MyExt.Update(new UserMyExtModel(result.myext));
				cacheManager.UserChara.Update(new CharaModels(result.charas));
				cacheManager.Equipments.Update(new EquipmentsModel(result.equipments, result.synergyRate));
				cacheManager.Items.Update(new ItemModels(result.items));
				cacheManager.Tips.Update(new TipsListModel(result.tips));
				cacheManager.Language = result.my.GetLanguage();
				cacheManager.Locale = result.my.GetLocale();

                cacheManager.TutorialFlag = result.tutorialFlag;
                cacheManager.FaceId = result.faceId;
                Singleton<UserSettings>.I.AdviceCharacterFaceID = result.faceId;

				SettingModel setting = result.setting;
				cacheManager.UserSettings.Update(new UserSettingModel(setting));
				// Settings arrive as strings; only the exact value "on" enables BGM, SE or
				// auto-rotation, so any other value, null excepted, turns them off.
				Singleton<UserSettings>.I.BGMEnabled = setting.bgm.Equals("on");
				Singleton<UserSettings>.I.SEEnabled = setting.sound.Equals("on");
				Singleton<Sounds>.I.BGMEnabled = setting.bgm.Equals("on");
				Singleton<Sounds>.I.SEEnabled = setting.sound.Equals("on");

				// 自動回転設定を決める
				Singleton<OrientationManager>.I.EnableScreenAutoRotation(setting.autorotation.Equals("on"));

				// 最初のパスワードダイアログの挙動を決める
				Menu_ConfigPasswordDialog passwordDialogMenu = GUIManager.GetMenu<Menu_ConfigPasswordDialog>();
				// Safety "off" sets the password dialog up to turn it on; any other value, to turn it off.
				passwordDialogMenu.BootMode = setting.safety.Equals("off") ? Menu_ConfigPasswordDialog.BOOT_MODE.TO_ON : Menu_ConfigPasswordDialog.BOOT_MODE.TO_OFF;

				NetworkNative.createRegistrationId();

				// 外部アプリへのアップデートを促す
				if(result.recommendUpdate) {
					Dialog.Open("None", GameString.GetString(Message.Common_msg.RECOMMEND_UPDATE), EX2D_DialogType.YESNO, ret => {
						if(ret == EX2D_DialogButtonType.YES) {
							Native.LaunchMyselfMarket();
						}
						if(complete != null)
							complete(error);
						return;
					});
				} else {

					if(complete != null)
						complete(error);
				}

				// 実績情報アップデート
				NetworkNative.unlockAchievements(result.achievements);

				// 最終ログイン日時更新タイマー開始
				Singleton<GUIManager>.I.StartCoroutine(UpdateLastLogin(result.my.updatingLastPlayInterval));

				break;
				case ErrorCode.ERR_MAINTENANCE:
				{
					// This entry is a string array: the first element is the dialog text and the
					// second goes to Dialog.Open as its last argument.
					string[] message = GameString.GetString(Message.error_msg.ERR_MAINTENANCE);
					Dialog.Open("None", message[0], EX2D_DialogType.OK, ret => {
						if(complete != null)
							complete(error);
						return;
					}, message[1]);
				}
				break;
				case ErrorCode.ERR_UPDATE_FORCE:
				{
					string[] message = GameString.GetString(Message.error_msg.ERR_UPDATE_FORCE);
					Dialog.Open("None", message[0], EX2D_DialogType.OK, ret => {
						if(ret == EX2D_DialogButtonType.YES || ret == EX2D_DialogButtonType.OK) {
							Native.LaunchMyselfMarket();
						}
						if(complete != null)
							complete(error);
						return;
					}, message[1]);
				}
				break;
				case ErrorCode.ERR_REGISTER_BANNED_USER:
					// complete is called only when the BAN menu's close event fires.
					GUIManager.GetMenu<Menu_BAN>().OpenPanel("None");
					GUIManager.GetMenu<Menu_BAN>().m_OnClose += () => {
					if(complete != null)
						complete(error);
				};
				break;
				default:
				Dialog.ErrorDialog(result, err => {
					if(complete != null)
						complete(error);
					return;
				});
				break;
			}
			return;
		});
	}

	public string GenerateToken(){
		// User id followed by a GUID with its hyphens removed; for user 42 that is "42" and then
		// 32 hex digits, 34 characters in all.
		string mirafen_guid = m_USER_ID.ToString() + System.Guid.NewGuid().ToString().Replace("-",string.Empty);
		return mirafen_guid;
	}

	/// <summary>
	/// Returns the same token for a key on every call until that key is cleared, e.g. to reuse one
	/// token across retries of a request.
	/// </summary>
	public string GenerateCachedToken(string key) {
		string token;
		if(!tokenCache.TryGetValue(key, out token)) {
			token = GenerateToken();
			tokenCache[key] = token;
		}

		return token;
	}

	public void ClearCachedToken(string key) {
		tokenCache.Remove(key);
	}

	public void ResultRequest( string questResult ) {
		Singleton<HTTPRequest2>.I.RequestAPI<QuestResultModel>(
			HTTP.CreateURL(false, "/quest/result"),
			HTTP.MakePostParams2("result", questResult, "token", Singleton<DataTransferManager>.I.BattleToken),
			result=>{
				// An error list with entries shows only its first message and returns early, so
				// the tutorial flag is not updated in that case.
				if(result.error != null && result.error.Count > 0) {
					Debug.Log("RESULTERROR : " + result.error);
					Dialog.Open("None", result.error[0], EX2D_DialogType.OK,null,null );
					return;
				}else if(questResult == "clear"){
					m_ResultData = result;

					Singleton<DataTransferManager>.I.BattleToken = null;

					Singleton<GUIBgManager>.I.Background.color = Color.black;
					Singleton<GUIBgManager>.I.Background.Commit();

					GUIManager.GetMenu<Menu_Face>().OpenPanel("DownIn");

					NetworkNative.unlockAchievements(result.achievements);
				}else if(questResult == "fail"){
					m_ResultData = result;
						
					Singleton<LoginManager>.I.Login(null);
				}

				// チュートリアルフラグセット
				Singleton<LocalCacheManager>.I.TutorialFlag = result.tutorialFlag;
				return;
			}
		);
	}

	public bool IsRegistered(){
		if ( string.IsNullOrEmpty( Singleton<CookieManager>.I.Cookie ) ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Loops forever, sending a last-login request every interval seconds and ignoring the reply.
	/// </summary>
	IEnumerator UpdateLastLogin(int interval) {
		while(true) {
			yield return new WaitForSeconds(interval);

			Singleton<HTTPRequest2>.I.RequestAPI<UserLastloginModel>("/user/lastlogin", model=>{

			});
		}
	}

	/// <summary>
	/// True only when every bit of flag is set: with cached flags 0b0110, flag 0b0100 is true and
	/// 0b0101 is false; a flag of 0 is always true.
	/// </summary>
	public bool CheckTutorial(UInt32 flag) {
		return (Singleton<LocalCacheManager>.I.TutorialFlag & flag) == flag;
	}

	public bool CheckTutorial(TUTORIAL_FLAG flag) {
		return CheckTutorial((UInt32)flag);
	}

	public void SetTutorialOn(TUTORIAL_FLAG flag ) {
		if ( CheckTutorial( flag ) ) {
			return;
		}
		Singleton<LocalCacheManager>.I.TutorialFlag |= (int)flag;
	}

	public void SetTutorialOff(TUTORIAL_FLAG flag ) {
		Singleton<LocalCacheManager>.I.TutorialFlag ^= (int)flag;
	}

	public List<AssetBundleModel> DownloadAssetBundleList {
		get {
			return m_DownloadAssetBundleList;
		}

		set {
			m_DownloadAssetBundleList = value;
		}
	}

	List<AssetBundleModel> m_DownloadAssetBundleList = new List<AssetBundleModel>();

	/// <summary>
	/// complete runs immediately when the list is null or empty, when Cache says the download
	/// screen need not be shown, or when every bundle is already present.
	/// </summary>
	public void CheckAndDownloadAssetBundle( Action complete, bool showProgressDialog = true) {
        if (DownloadAssetBundleList == null || DownloadAssetBundleList.Count <= 0) {
			if(complete != null) complete();
			return;
		}
		
		if(!Cache.CheckNeedShowContentsDownload()) {
			if(complete != null) complete();
			return;
		}

		// Marked as shown before checking which bundles are missing, so it counts even if nothing
		// turns out to need downloading.
		Cache.OnContentsDownloadShown();

		List<LoadCommand> load_commands = new List<LoadCommand>();
        foreach (AssetBundleModel bundle in DownloadAssetBundleList) {
			// A bundle is queued only if neither the file for that exact version nor a
			// memory-cached copy by name exists.
			if(!Singleton<ResourceManager>.I.CheckFileExists(bundle.name, bundle.version) && !Singleton<ResourceManager>.I.CheckMemoryCacheExists(bundle.name)) {
                
                
                load_commands.Add(new LoadCommand(bundle.name, bundle.version) );
            }
		}

		if(load_commands.Count == 0) {
			if(complete != null) complete();
			return;
		}

		if ( showProgressDialog ) {
			Progress menu = GUIManager.GetMenu<Progress>();

			// The download starts only after the progress panel has opened; the screen is kept
			// awake until the load finishes and then returned to the system setting.
			menu.OnOpenedExt = () => {
				Singleton<GUIManager>.I.DispConnecting( true, false );
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				Progress.SetTargetTotalCount(load_commands.Count);

				// プログレス更新付きで DL
				Singleton<ResourceManager>.I.Load(load_commands, resources => {
					Progress.sInstance.ClosePanel("None");
					if(complete != null) complete();

					Singleton<Sounds>.I.PrepareUIBGM();

					Singleton<GUIManager>.I.DispConnecting( false, false );
					Screen.sleepTimeout = SleepTimeout.SystemSetting;
				}, (index) => {
					Progress.SetComplated(index);
				}, (progress) => {
					Progress.SetProgress(progress);
				});
			};
			menu.OpenPanel("None", false);
		} else {
			// ダイアログは表示せず DL
			Singleton<ResourceManager>.I.Load(load_commands, resources => {
				if(complete != null) complete();
			}, null, null);
		}
	}

	#region アセットバンドルダウンロード

	Menu_LobbySelect m_MenuLobbySelect;
	public Menu_LobbySelect MenuLobbySelect {
		get {
			// Looked up once on first access and then cached.
			if(m_MenuLobbySelect == null) m_MenuLobbySelect = GUIManager.GetMenu<Menu_LobbySelect>();

			return m_MenuLobbySelect;
		}
	}

	#endregion
	#region ダイアログ

	/// <summary>
	/// In the Battle scene a null onForward becomes a no-op before opening the action dialog;
	/// elsewhere the dialog is OK-only when onBack is null and YES/NO otherwise.
	/// </summary>
	private void ShowDialog(string title, string description, System.Action onForward = null, System.Action onBack = null) {
        if (Application.loadedLevelName == "Battle") {
            if (onForward == null) onForward = () => {
            };
            GUIManager.GetMenu<Menu_ActionDialog>().OnOpenWithAction(onForward, onBack, title, description);
        } else {            

            EX2D_DialogType dialogType;

            if (onBack == null) {
                dialogType = EX2D_DialogType.OK;
                
            } else {
                dialogType = EX2D_DialogType.YESNO;
            }

            // An open web view is closed first so the dialog is not hidden behind it.
            if (GUIManager.GetMenu<Menu_WebView>().GetState() == EX2D_GUIController.State.Opened) {
                GUIManager.GetMenu<Menu_WebView>().OnEscape();
            }

            Dialog.Open("FadeIn", description, dialogType, pressedButton => {
                // In an OK dialog every button press runs onForward; in a YES/NO dialog only YES
                // does and every other button runs onBack.
                if (dialogType == EX2D_DialogType.OK) {
                    if(onForward != null) onForward();
                } else if (pressedButton == EX2D_DialogButtonType.YES) {
                    if(onForward != null) onForward();
                } else {
                    if(onBack != null) onBack();
                }
            });
        }
	}

	#endregion

	#region ロビートークン受け渡し
	public static string GetPartnerLobbyToken() {
		var str = PlayerPrefs.GetString(PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN);
		return str;
	}
	/// <summary>
	/// Saved at once so the deletion is written out even if the app is suspended right after.
	/// </summary>
	public static void ClearPartnerLobbyToken() {
		PlayerPrefs.DeleteKey(PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN);
        PlayerPrefs.Save();
	}

	
	#endregion
}
