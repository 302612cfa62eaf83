/*
 * Runs a scripted conversation scene. A TalkEventParam is loaded, from Resources for event numbers
 * below 20 or from an asset bundle otherwise, and its portraits, backgrounds and BGM are then
 * requested. Once loaded, the first step is shown. Each tap sets a trigger that OnUpdateSub
 * consumes by calling UpdateEvent: it plays the end-of-step effect of the current step through
 * CheckAndDoEndTalkEvent, then advances with DoNextEvent and DoEvent. Fade callbacks may also call
 * DoNextEvent themselves. The shared m_CurrentEventProgress index, starting at -1, selects the
 * current EventArray entry and, when in range, the CommonEventArray entry. IsWait blocks taps
 * while text types, a background changes or a sub-menu is open. Past the last step the scene moves
 * to home, login or battle according to NextMenu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// [Menu]会話メニュー.
/// </summary>
public class Menu_Talk : EX2D_GUIController
{
	/// <summary>
	/// アセットパック化されている総合テクスチャの合計
	/// </summary>
	private const int PACKAGING_TEXTURE_NUM = 1;
	
	/// <summary> 
	/// ビルトインイベントの総数. 番号がこれより少ない会話イベントは
	/// ビルトインを参照する
	/// </summary>
	private const int BUILTIN_EVENT_NUM = 20;
	
	/// <summary> 
	/// テキストの幅
	/// </summary>
	public const float TEXTWIDTH = 320f;


	/// <summary> 
	/// テキストの高さ
	/// </summary>
	public const float TEXTHIGHT = 150f;	
	
	public List<string> m_CurrentMessage = new List<string>();
	
	/// <summary> 
	/// Describes event.
	/// </summary>
	public List<EventModel> m_Event = new List<EventModel>();
	
	/// <summary>
	/// 会話イベントの番号
	/// </summary>
	[SerializeField]
	private int m_TalkEventNo;
	
	/// <summary>
	/// AssetBundleバージョン
	/// </summary>
	[SerializeField]
	private int m_AssetBundleVersion;
	
	/// <summary>
	/// イベント終了処理中かどうか
	/// </summary>
	private bool m_IsDoingEndEvent = false;
	
	/// <summary>
	/// 会話が終了しているかどうか
	/// </summary>
	private bool m_IsFinished = false;
	
	public string m_CurrentText;
	
	public OnTyped onTyped;
	
	public int m_CurrentPage;
	
	public int m_CurrentEvent;
	
	/// <summary>
	/// 画面一枚の標準サイズ
	/// </summary>
	private List<Vector2> m_TextureSize = new List<Vector2>();
	
	public bool m_IsLogin = false;	

	[SerializeField]
	private Material m_SourceMaterial;
	
	/// <summary>
	/// true:イベント待ち中
	/// </summary>
	private bool m_IsWait = false;
	
	/// <summary>
	/// タッチ開始フラグ
	/// </summary>
	private bool m_TouchBegan;
	
	/// <summary>
	/// トリガーフラグ(軽Update用)
	/// </summary>
	private bool m_Trigger;
	
	/// <summary>
	/// (TalkEvent用)キャラクター座標
	/// </summary>
	[SerializeField]
	private EventModel m_CharacterPosition = new EventModel();
	
	/// <summary>
	/// [拾い物 TalkEvent]会話イベント
	/// </summary>
	[SerializeField]
	private TalkEventParam m_EventParam;

	/// <summary>
	/// 収録キャラクターのゲームオブジェクト
	/// </summary>
	private GameObject[] m_EventCharacter;

	/// <summary>
	/// 収録キャラクターのPrefab
	/// </summary>
	[SerializeField]
	private GameObject m_EventCharacterPrefabs;

	/// <summary>
	/// メッセージウインドウのゲームオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_MessageWindow;
	
	/// <summary>
	/// メッセージウインドウに秒間何文字で会話を表示するかの設定
	/// </summary>
	[SerializeField]
	private SpeechText m_SpeechText;
	
	/// <summary>
	/// キャラクター名。イベントで上書きされる
	/// </summary>
	[SerializeField]
	private TextMesh m_CharacterName;
	
	/// <summary>
	/// SKIPボタン
	/// </summary>
	[SerializeField]
	private exSpriteColorTween m_ButtonSkipTween;
	
	/// <summary>
	/// 会話終了後に
	/// </summary>
	private NEXT_MENU m_Nextmenu = NEXT_MENU.HOME;
	
	[SerializeField]
	private GameObject m_Mask;
	
	[SerializeField]
	private GameObject m_BlackMask;
	
	private Texture2D[] m_TextureList;
	
	/// <summary>
	/// Name of the background on screen. DoNextEvent compares each step's Bg with it, so a
	/// background change only runs when the name differs.
	/// </summary>
	private string m_CurrentBg = "bg_party";

	/// <summary>
	/// 現在のイベント進行位置
	/// </summary>
	private int m_CurrentEventProgress = -1;

	/// <summary>
	/// Starts the asset bundle check with false, where EventDownload passes true. Its completion
	/// only logs and does not touch the conversation, so talking goes on while it runs.
	/// </summary>
	private void BackgroundDownload()
	{
		Singleton<LoginManager>.I.CheckAndDownloadAssetBundle(() => { Debug.Log("[Menu_Talk] Complete AssetBundles initial DL"); }, false);		
	}
	
	#region GUI_CONTROLLER

	/// <summary>
	/// Destination after the last step. It defaults to HOME, and OnLoadedData switches it to LOGIN
	/// for event 0.
	/// </summary>
	public NEXT_MENU NextMenu
	{
		get
		{
			return m_Nextmenu;
		}
		set
		{
			m_Nextmenu = value;
		}
	}

	/// <summary>
	/// ストーリーイベント番号とAssetBundleバージョンを設定する
	/// </summary>
	/// <param name="values">会話イベントパラメータ</param>
	public override void SetExtendValue(int[] values)
	{
		// Needs at least two entries, or indexing throws. LoadAPIData later uses the event number
		// to choose built-in data or a bundle, and the version to build the bundle load command,
		// so this must be called before loading.
		m_TalkEventNo = values[0];
		m_AssetBundleVersion = values[1];
	}

	/// <summary>
	/// [拾い物] キャラクターデータを読み込む
	/// </summary>
	private void LoadCharacterData()
	{
		// One object and one texture slot per header character, indexed like CharacterId, so
		// EventTalk and CheckAndDoEndTalkEvent can look a portrait up by id.
		m_EventCharacter = new GameObject[m_EventParam.Header.Characters.Count];
		m_TextureList = new Texture2D[m_EventParam.Header.Characters.Count];

		Transform parentObject = transform;

		for (int index = 0; index < m_EventParam.Header.Characters.Count; index++)
		{
			// Every character gets an instance even without a texture path. This keeps indexes
			// aligned; such slots keep a null texture and later a zero size.
			m_EventCharacter[index] = Instantiate(m_EventCharacterPrefabs) as GameObject;
			m_EventCharacter[index].transform.parent = parentObject;
			m_EventCharacter[index].transform.ClearLocal();

			string tex_path = m_EventParam.Header.Characters[index].TexturePath;

			if (string.IsNullOrEmpty(tex_path))
			{
				continue;
			}

			if (m_TextureList[index] != null)
			{
				continue;
			}

			m_ConnectCount++;
			// Each request adds to m_ConnectCount, and its success adds to m_LoadSuccessCount. The
			// callback matches by path rather than by captured index: it fills the first
			// still-empty slot whose path equals image_path. So if slots 0 and 2 share "a.png",
			// the first reply fills slot 0 and the second fills slot 2.
			Singleton<HTTPRequest2>.I.LoadImage(
				tex_path,
				(Texture2D image, string image_path) => {
					m_LoadSuccessCount++;
					for (int index2 = 0; index2 < m_EventParam.Header.Characters.Count; index2++)
					{
						if (string.IsNullOrEmpty(m_EventParam.Header.Characters[index2].TexturePath))
						{
							continue;
						}

						if (m_TextureList[index2] != null)
						{
							continue;
						}

						if (m_EventParam.Header.Characters[index2].TexturePath == image_path)
						{
							// Clamp keeps edge pixels from wrapping to the opposite edge when the
							// portrait is stretched over its quad.
							image.wrapMode = TextureWrapMode.Clamp;
							m_TextureList[index2] = image;
							break;
						}				
					}
				},
				(WWW www) => {
					// A failed portrait download is reported as a connection-timeout client error
					// through LoadingErrorOccured instead of being counted in m_LoadFailedCount.
					LoadingErrorOccured(HTTPRequest2.CreateClientErrorResponse<ResponseModel>(ErrorCode.ERR_ASSET_DOWNLOAD_CONNECTION_TIMEOUT, Message.Client_error_msg.ERR_CONNECTION_TIMEOUT));
				}
			);
		}	
		
		//オーディオ読込
		LoadSound();

		// 先に読み込んでおきます
		for (int index = 0; index < m_EventParam.CommonEventArray.Count; index++)
		{
			// 背景予約
			var bg_name = m_EventParam.CommonEventArray[index].Bg;
			// Only backgrounds whose name contains "talk/" and that ImageCache does not report as
			// cached are requested. The callback ignores the texture, so the request is only made
			// ahead of the later ChangeBg for that step.
			if (!string.IsNullOrEmpty(bg_name) && bg_name.Contains("talk/") && !ImageCache.URLisCached(bg_name))
			{
				m_ConnectCount++;
				Singleton<HTTPRequest2>.I.LoadImage(
					bg_name,
					(tex, name) => {
						m_LoadSuccessCount++;
					},
					(WWW www)	=> {
						// A failed background request raises m_LoadFailedCount, and OnUpdateSub
						// then stops advancing the conversation on taps.
						m_LoadFailedCount++;
					}
				);
			}
		}
	}

	/// <summary>
	/// データ読み込みに失敗したので
	/// </summary>
	/// <returns>true：標準処理終了, false: 標準処理も実行する</returns>
	protected override bool OnLoadDataFailed()
	{
		// Clears scene settings before going back to title, and returns true so the base failure
		// handling does not also run.
		Singleton<SceneManager>.I.ClearSceneSettingModel();
		ReturnTitle(null);
		return true;
	}
	
	/// <summary>
	/// API読み込みをしたあとに読んでくれるメソッド
	/// </summary>
	protected override void OnLoadedData()
	{
		// An empty CommonEventArray or a null first Bg falls back to "bg_party".
		if (m_EventParam.CommonEventArray.Count == 0 || m_EventParam.CommonEventArray[0].Bg == null)
		{
			m_CurrentBg = "bg_party";
		}
		else
		{
			m_CurrentBg = m_EventParam.CommonEventArray[0].Bg;	
		}

		// The first background is shown here without a fade. Step 0 in DoNextEvent then finds
		// m_CurrentBg already equal and does not change it again.
		Singleton<GUIBgManager>.I.ChangeBGWithNoFade(m_CurrentBg, () => {});
		
		// Event 0 starts the asset bundle download in the background and routes the end of the
		// talk to login.
		if (m_TalkEventNo == 0)
		{
			BackgroundDownload();
			
			// 最初のキューでログインメニューに遷移する処理を入れる
			NextMenu = NEXT_MENU.LOGIN;
		}

		// アクセス解析で終盤のログイン率をあげるため
		Native.TrackPageView(Native.PAGE_TALK, m_TalkEventNo.ToString());
		
		// 収録キャラクターをマテリアルに反映する
		for (int index = 0; index < m_EventParam.Header.Characters.Count; index++)
		{
			// Each character gets its own material copy, so a color fade on one portrait leaves
			// the others unchanged.
			m_EventCharacter[index].renderer.material = new Material(m_SourceMaterial);
			m_EventCharacter[index].renderer.material.mainTexture = m_TextureList[index];
			m_EventCharacter[index].SetLayer(LayerMaskDef.GUI);
			m_EventCharacter[index].gameObject.SetActive(true);
			// Portraits start hidden; EventTalk shows only the one for the current step.
			m_EventCharacter[index].SetActive(false);
		}

		// Sizes run parallel to m_TextureList, in pixels. EventTalk uses them as the quad's
		// localScale, so a 512x1024 texture is drawn 512 by 1024 units. A missing texture gives a
		// zero scale.
		m_TextureSize.Clear();
		foreach (var texture in m_TextureList)
		{
			if (texture == null)
			{
				m_TextureSize.Add(Vector2.zero);
				continue;
			}
			m_TextureSize.Add(new Vector2(texture.width, texture.height));
		}

		m_ButtonSkipTween.Stop();
		// The skip button is shown and pulsing only when a cookie exists. Otherwise it stays
		// hidden until OnResisterUserCompleted shows it.
		if (!CookieManager.HasCookie())
		{
			m_ButtonSkipTween.gameObject.SetActive(false);
		}
		else
		{
			m_ButtonSkipTween.gameObject.SetActive(true);
			m_ButtonSkipTween.Play();
		}

		Singleton<GUIManager>.I.DispLoadingTips(false);
		Singleton<GUIBgManager>.I.FadeIn(null);
		// With progress at -1, UpdateEvent has no step to end, so DoNextEvent moves to step 0 and
		// shows the first step.
		UpdateEvent();

		base.OnLoadedData();
	}
	
	/// <summary>
	/// OnClosed時に呼ばれるメソッド
	/// </summary>
	public override void OnClosed()
	{
		// The loop bound is the header character count, which is also the length LoadCharacterData
		// gave this array.
		if (m_EventCharacter != null)
		{
			for (int index = 0; index < m_EventParam.Header.Characters.Count; index++)
			{
				m_EventCharacter[index].renderer.material.mainTexture = null;
				m_EventCharacter[index].renderer.material = null;
			  	Destroy(m_EventCharacter[index]);
				m_EventCharacter[index] = null;
			}
			
			m_EventCharacter = null;
		}

		if (m_TextureList != null)
		{
			for (int index = 0; index < m_TextureList.Length; index++)
			{
				m_TextureList[index] = null;
			}
		}
		
  		// Runs after the arrays drop their references, so the cleared textures and materials can
  		// be unloaded.
  		Resources.UnloadUnusedAssets();
		
		base.OnClosed();
	}

	/// <summary>
	/// Gathers every step's BGM except ERROR, duplicates included, and asks Sounds to prepare them
	/// all as one request. That request counts as a single connection and a single success.
	/// </summary>
	protected void LoadSound()
	{
		List<BGMClips> loadClips = new List<BGMClips>();
		
		foreach (var commonData in m_EventParam.CommonEventArray)
		{
			if (commonData.BGM != BGMClips.ERROR)
			{
				loadClips.Add(commonData.BGM);
			}
		}

		m_ConnectCount++;
		Singleton<Sounds>.I.PrepareBGM(loadClips, () => {
			m_LoadSuccessCount++;
		});
	}
	
	/// <summary>
	/// APIから値を取得する
	/// </summary>
	protected override void LoadAPIData()
	{
		// Resets progress, flags and old portrait objects and textures, so a reopened menu starts
		// from step -1 with fresh data.
		m_SpeechText.TargetObject = gameObject;

		IsWait = false;
		m_IsFinished = false;
		m_CurrentEventProgress = -1;

		if (m_EventCharacter != null)
		{
			foreach (var character in m_EventCharacter)
			{
				if (character != null)
				{
					Destroy(character);
				}
			}
			m_EventCharacter = null;
		}

		if (m_TextureList != null)
		{
			foreach (var texture in m_TextureList)
			{
				if (texture != null)
				{
					Destroy(texture);
				}
			}
			m_TextureList = null;
		}
		
		// Numbers below 20 load synchronously from Resources, so LoadCharacterData runs at once.
		// For example, event 7 becomes "Data/TalkEvent/TalkEvent0007".
		if (m_TalkEventNo < BUILTIN_EVENT_NUM)
		{
			// ビルドインデータを使用
			m_EventParam = Resources.Load("Data/TalkEvent/TalkEvent" + m_TalkEventNo.ToString("D4"), typeof(TalkEventParam)) as TalkEventParam;
			LoadCharacterData();
		}
		else
		{
			// 他で使用していないアセットもアンマネージで読み込む
			List<LoadCommand> loadCommands = new List<LoadCommand>();
			
			// The bundle name uses the same four-digit padding, so event 25 becomes
			// "TalkEvent0025".
			string url = "TalkEvent" + m_TalkEventNo.ToString("D4");
			loadCommands.Add(new LoadCommand(url, m_AssetBundleVersion, false));

			m_ConnectCount++;
			Singleton<ResourceManager>.I.Load(loadCommands, 
			(Dictionary<string, ResourceHolder> holders) =>
			{
				// If any part of the result is missing, it is reported as a timeout and loading
				// stops here without counting a success.
				if (holders == null || holders[url] == null || holders[url].Resource == null)
				{
					// アセットがダウンロードできていない
					LoadingErrorOccured(HTTPRequest2.CreateClientErrorResponse<ResponseModel>(ErrorCode.ERR_ASSET_DOWNLOAD_CONNECTION_TIMEOUT, Message.Client_error_msg.ERR_CONNECTION_TIMEOUT));
					
					return;
				}
			
				m_LoadSuccessCount++;

				m_EventParam = holders[url].Resource as TalkEventParam;
				
				LoadCharacterData();
			});
		}
	}
	
	/// <summary>
	/// パネルオープンアニメーション
	/// </summary>
	/// <param name="animationName">アニメーション名</param>
	protected override void PlayOpenAnimation(string animationName)
	{
		// Also slides the message window up from below the screen.
		base.PlayOpenAnimation(animationName);

		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
		WindowOpenAnimation();
	}

	/// <summary>
	/// パネルクローズアニメーション
	/// </summary>
	/// <param name="animationName">アニメーション名</param>
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);

		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
		WindowCloseAnimation();
	}
	
	/// <summary>
	/// 軽Updateのようなもの
	/// </summary>
	protected override void OnUpdateSub()
	{
		// Any failed prefetch freezes progress. While waiting, taps are ignored. Otherwise a
		// trigger set by OnTouchEnded advances one step per frame at most, and the click sound
		// plays only while the talk is unfinished.
		if (m_LoadFailedCount > 0)
		{
			return;
		}

		if (IsWait)
		{
			return;
		}

		if (m_Trigger)
		{
			UpdateEvent();

			if (!m_IsFinished)
			{
				Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click, 1.0f, 1.0f);
			}

			m_Trigger = false;
		}
	}

	/// <summary>
	/// タッチされたときに呼ばれるメソッド
	/// </summary>
	/// <param name="inputPosition">入力されたタイミングのタッチ位置</param>
	/// <returns>true：標準処理終了, false: 標準処理も実行する</returns>
	protected override bool OnTouchBegan(Vector3 inputPosition)
	{
		// A touch that begins during a wait is dropped, so it cannot advance the talk when the
		// wait ends mid-touch.
		if (IsWait)
		{
			m_TouchBegan = false;
			return false;
		}
		m_TouchBegan = true;

		return base.OnTouchBegan(inputPosition);
	}
	
	/// <summary>
	/// タッチ終了時に呼ばれるメソッド
	/// </summary>
	/// <param name="inputPosition">入力されたタイミングのタッチ位置</param>
	/// <returns>true：標準処理終了, false: 標準処理も実行する</returns>
	protected override bool OnTouchEnded(Vector3 inputPosition)
	{
		// A step advances only when both the start and the end of a touch happened outside a wait.
		if (IsWait)
		{
			m_Trigger = false;
			return false;
		}

		if (m_TouchBegan)
		{
			m_Trigger = true;
			m_TouchBegan = false;
		}

		return base.OnTouchEnded(inputPosition);
	}
	
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
			case "ResetButton":
				// Closes this menu and opens it again.
				Close("None");
				GUIManager.GetMenu<Menu_Talk>().Open("None");
				break;

			// SKIPボタン
			case "ButtonSkip":
				ForceFinish();
				break;
		}
	}
	#endregion

	/// <summary>
	/// 次のイベントへ遷移する
	/// </summary>
	private void UpdateEvent()
	{
		// When CheckAndDoEndTalkEvent reports a running end effect, IsWait is set, and the fade's
		// own callback calls DoNextEvent instead of this method.
		if (m_IsFinished)
		{
			return;
		}

		if (CheckAndDoEndTalkEvent())
		{
			// イベントが終了した
			IsWait = true;
			return;
		}
		
		// メッセージを更新する
		DoNextEvent();
	}

	/// <summary>
	/// イベント共通の終了時のアクション
	/// </summary>
	private bool CheckAndDoCommonActionEvent(TALK_CHARACTER_ACT act)
	{
		// Requires m_CurrentEventProgress to be a valid CommonEventArray index.
		TalkEventParam.CommonEvent currentEvent = m_EventParam.CommonEventArray[m_CurrentEventProgress];

		if (!string.IsNullOrEmpty(currentEvent.StartSE))
		{
			// ERROR_SOUND_KEY marks "no sound", so it is skipped like an empty key.
			if (currentEvent.StartSE != TalkEventParam.CommonEvent.ERROR_SOUND_KEY)
			{
				Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.GetSEPath(currentEvent.StartSE), 1.0f, 1.0f);
			}
		}

		switch (act)
		{
			case TALK_CHARACTER_ACT.FLASH:
				// FLASH fades the white mask from alpha 0 to 1 in 0.1s, then back to 0 in 0.25s.
				// It returns false, so the conversation is not held for the flash.
				iTween.ValueTo(
					gameObject, 
					iTween.Hash(
						"from", new Color(1f, 1f, 1f, 0f),
						"to", Color.white,
						"time", 0.1f,
						"onupdate", new Action<Color>((Color c) => {
							m_Mask.renderer.material.color = c;
						}),
						"oncomplete", new Action(() =>
						{
							iTween.ValueTo(
								gameObject, 
								iTween.Hash(
									"from", Color.white,
									"to", new Color(1f, 1f, 1f, 0f), 
									"time", 0.25f,
									"onupdate", new Action<Color>((Color c) => {
										m_Mask.renderer.material.color = c;
									}),
									"oncomplete", new Action(() =>
								{
									// 何もしない									
								})
							));
						})
					)
				);
				return false;			
			default:
				return false;
		}
	}

	/// <summary>
	/// イベント終了時のアクション
	/// </summary>
	/// <returns>true: エフェクト再生中, false: なし</returns>
	private bool CheckAndDoEndTalkEvent()
	{
		// イベント終了演出中の場合
		if (m_IsDoingEndEvent)
		{
			// While an end fade runs, every call returns true, so repeated taps cannot skip past
			// it.
			return true;
		}

		bool isDoedEvent = false;

		// At -1 no step has been shown yet, so there is nothing to end.
		if (m_CurrentEventProgress < 0)
		{
			return isDoedEvent;
		}

		// 共通のイベント
		if (m_CurrentEventProgress < m_EventParam.CommonEventArray.Count)
		{
			TalkEventParam.CommonEvent currentEvent = m_EventParam.CommonEventArray[m_CurrentEventProgress];

			if (!string.IsNullOrEmpty(currentEvent.EndSE))
			{
				if (currentEvent.EndSE != TalkEventParam.CommonEvent.ERROR_SOUND_KEY)
				{
					Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.GetSEPath(currentEvent.EndSE), 1.0f, 1.0f);
				}
			}
		}

		// EventArray is indexed without the guard above, because CommonEventArray may be shorter
		// than EventArray.
		TalkEventParam.TalkEvent currentTalkEvent = m_EventParam.EventArray[m_CurrentEventProgress];
		TalkEventParam.TalkEvent.CharacterInfo character = currentTalkEvent.Talk.Character;

		// Captured so fade callbacks only advance if nothing else moved progress in the meantime.
		// For example, a fade starts at step 3 and skip then sets progress to the count; the
		// callback sees 3 != progress and does nothing.
		int talking_event_progress = m_CurrentEventProgress;

		if (currentTalkEvent.Type == TalkEventParam.TalkEvent.EVENT_TYPE.TALK)
		{
			// キャラクター情報の取得
			if (character.CharacterId == -1)
			{
				m_CharacterName.text = string.Empty;

				// 非表示
				foreach (var obj in m_EventCharacter)
				{
					obj.SetActive(false);
				}
				
				isDoedEvent = CheckAndDoCommonActionEvent(currentTalkEvent.Talk.Character.ChangePageAct);
			}
			else
			{
				int characterId = currentTalkEvent.Talk.Character.CharacterId;
				// Ids at or past the portrait count have no object. Fades are then skipped and the
				// step ends with isDoedEvent still false.
				bool hasPortrait = characterId < m_EventCharacter.Length;
				switch (currentTalkEvent.Talk.Character.ChangePageAct)
				{
				case TALK_CHARACTER_ACT.FADE_IN:
					if (!hasPortrait) break;
					// フェードインを挟む
					m_IsDoingEndEvent = true;
					isDoedEvent = true;
					m_EventCharacter[characterId].renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 0f);
					iTween.ColorTo(
						m_EventCharacter[characterId], 
						iTween.Hash(
							"color", Color.white,
							"time", 0.3f,
							"oncomplete", new Action(() =>
					    	{
								if (talking_event_progress == m_CurrentEventProgress)
								{
									m_IsDoingEndEvent = false;
									DoNextEvent();
								}
							})));
					break;
				case TALK_CHARACTER_ACT.FADE_OUT:
					if (!hasPortrait) break;
					// フェードアウトを挟む
					m_IsDoingEndEvent = true;
					isDoedEvent = true;
					m_EventCharacter[characterId].renderer.material.color = Color.white;
					iTween.ColorTo(
						m_EventCharacter[characterId], 
						iTween.Hash(
							"color", new Color(1.0f, 1.0f, 1.0f, 0f),
							"time", 0.3f,
							"oncomplete", new Action(() =>
					    	{
								if (talking_event_progress == m_CurrentEventProgress)
								{
									m_IsDoingEndEvent = false;
									DoNextEvent();
								}
							})));
					break;
				// Dims the screen to 60% black. isDoedEvent stays false, so UpdateEvent advances
				// at once. By the time the tween completes, progress has usually moved on, and its
				// callback does nothing.
				case TALK_CHARACTER_ACT.BLACK_MASK_START:
					iTween.ValueTo(
						gameObject, 
						iTween.Hash(
							"from", new Color(0f, 0f, 0f, 0f),
							"to", new Color(0f, 0f, 0f, .6f),
							"time", 0.3f,
							"onupdate", new Action<Color>((Color c) => {
								m_BlackMask.renderer.material.color = c;
							}),
							"oncomplete", new Action(() =>
					    	{
								if (talking_event_progress == m_CurrentEventProgress)
								{
									m_IsDoingEndEvent = false;
									DoNextEvent();
								}
							})));
					break;
				case TALK_CHARACTER_ACT.BLACK_MASK_END:
					iTween.ValueTo(
						gameObject, 
						iTween.Hash(
							"from", new Color(0f, 0f, 0f, .6f),
							"to", new Color(0f, 0f, 0f, 0f),
							"time", 0.3f,
							"onupdate", new Action<Color>((Color c) => {
								m_BlackMask.renderer.material.color = c;
							}),
							"oncomplete", new Action(() =>
					    	{
								if (talking_event_progress == m_CurrentEventProgress)
								{
									m_IsDoingEndEvent = false;
									DoNextEvent();
								}
							})));
					break;

				default:
                    // 色を戻す
                    if (hasPortrait) m_EventCharacter[characterId].renderer.material.color = Color.white;
					isDoedEvent = CheckAndDoCommonActionEvent(currentTalkEvent.Talk.Character.ChangePageAct);
					break;
				}
			}
		}

		return isDoedEvent;
	}
	
	/// <summary>
	/// 次のイベントに遷移
	/// </summary>
	private void DoNextEvent()
	{
		// Progress is incremented first. Once it reaches EventArray.Count, the talk is finished
		// and the destination switch runs.
		m_CurrentEventProgress++;
		
		if (m_EventParam.EventArray.Count <= m_CurrentEventProgress)
		{
			m_IsFinished = true;
			if (Singleton<SceneManager>.I.SceneSettingModel != null)
			{
				// NextPanelが決められていたら
				Singleton<SceneManager>.I.SceneSettingModel.NextPanel = SCENE_PANEL_NAME.NON;
			}

			// QUEST and MAX_NUM have no case, so those values only mark the talk as finished.
			switch (NextMenu)
			{
				case NEXT_MENU.HOME:
					// HOME: transition to the home menu over "bg_02". When home opens, its
					// callback swaps the background, opens the face panel, starts BGM and fades
					// in.
					Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Home>(), () =>
					{
						GUIManager.GetMenu<Menu_Home>().OnOpenedExt = () => 
						{
							Singleton<GUIBgManager>.I.ChangeBGWithNoFade("bg_02", () => 
							{
								Menu_Face faceMenu = GUIManager.GetMenu<Menu_Face>();
								if (faceMenu != null)
								{
									faceMenu.OpenPanel();
								}
								Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
								Singleton<GUIBgManager>.I.FadeIn();
							});
						};
						GUIManager.GetMenu<Menu_Model>().OpenPanel();
					}, () => 
					{
					} 
					, "bg_02"
					, false
					);
					break;
				case NEXT_MENU.LOGIN:
					// LOGIN: fades out, then logs in. A login error goes back to the opening menu.
					// Success closes this panel and opens the model, face and home menus, with BGM
					// and a fade-in once home opens.
					Singleton<GUIBgManager>.I.FadeOut(() => {
						
						Singleton<LoginManager>.I.Login((ErrorCode errorCode) =>
						{
							if (errorCode != ErrorCode.NO_ERROR)
							{
								// ログインに失敗したのでタイトルに戻す							
								Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Opening>());
							}
							else
							{
								ClosePanel();
								GUIManager.GetMenu<Menu_Model>().OpenPanel("None", false);
								Singleton<GUIBgManager>.I.ChangeBGWithNoFade("bg_02", () => 
								{
									Menu_Face faceMenu = GUIManager.GetMenu<Menu_Face>();
									if (faceMenu != null)
									{
										faceMenu.OpenPanel();
									}
									Menu_Home homeMenu = GUIManager.GetMenu<Menu_Home>();
									homeMenu.OnOpenedExt = () => 
									{
										Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
										Singleton<GUIBgManager>.I.FadeIn();
									};
									homeMenu.OpenPanel();
								});
							}
						});
					});
					break;
				case NEXT_MENU.BATTLE:
					// BATTLE: fades BGM over 0.5s, then shows loading tips, unloads UI BGM and
					// loads the battle scene.
					Singleton<Sounds>.I.FadeOutBGM(0.5f, null);
					Singleton<GUIBgManager>.I.FadeOut(() => {
						Singleton<GUIManager>.I.DispLoadingTips(true, "GO_QUEST");
						Singleton<Sounds>.I.UnloadUIBGM();
						// バトルの初期設定
						Singleton<SceneManager>.I.Load(SceneManager.Scene.Battle);
					});
					break;
			}

			return;
		}

		// 背景の切り替え
		if (m_CurrentEventProgress < m_EventParam.CommonEventArray.Count)
		{
			TalkEventParam.CommonEvent CommonEvent = m_EventParam.CommonEventArray[m_CurrentEventProgress];
			if (!string.IsNullOrEmpty(CommonEvent.Bg))
			{
				if (m_CurrentBg != CommonEvent.Bg)
				{
					m_IsWait = true;
					m_CurrentBg = CommonEvent.Bg;
					
					Singleton<GUIBgManager>.I.ChangeBg(CommonEvent.Bg,
						() =>
						{
							DoEvent();
							
							m_IsWait = false;
						});
	
					return;
				}
			}
		}

		DoEvent();
	}
	
	/// <summary>
	/// イベントの強制終了
	/// </summary>
	private void ForceFinish()
	{
		if (m_IsFinished)
		{
			return;
		}
		
		// Progress is set to the count, so DoNextEvent raises it to count + 1, which still meets
		// the end test. With 10 steps: 10, then 11, then finish. Pending fade callbacks then see a
		// changed progress and stay idle.
		m_CurrentEventProgress = m_EventParam.EventArray.Count;
		
		DoNextEvent();
	}
	
	/// <summary>
	/// BGMを再生する
	/// </summary>
	private void ChangeBGM()
	{
		// Steps beyond CommonEventArray, and steps whose BGM is ERROR, keep whatever BGM is
		// playing.
		if (m_EventParam.CommonEventArray.Count <= m_CurrentEventProgress)
		{
			return;
		}

		// BGM再生
		TalkEventParam.CommonEvent currentEvent = m_EventParam.CommonEventArray[m_CurrentEventProgress];
		BGMClips clip = currentEvent.BGM;

		if (clip != BGMClips.ERROR)
		{
			Singleton<Sounds>.I.PlayBGM(currentEvent.BGM);
		}
	}
	
	/// <summary>
	/// 機能別イベント分類
	/// 
	/// ① 会話表示系
	/// ② ※拾いものの実装状況１　2014/01/23現在
	/// ③ ※実装状況２
	/// </summary>
	private void DoEvent()
	{
		// BGM changes before the step's own action. A type with no case does nothing and sets no
		// wait.
		ChangeBGM();
		// 拾いものかどうかを見て処理する
		TalkEventParam.TalkEvent currentTalkEvent = m_EventParam.EventArray[m_CurrentEventProgress];

		switch (currentTalkEvent.Type)
		{
			case TalkEventParam.TalkEvent.EVENT_TYPE.ITEM:
				EventItemGet();
				break;
			
			case TalkEventParam.TalkEvent.EVENT_TYPE.REGISTER_USER:
				EventRegisterUser();
				break;
				
			case TalkEventParam.TalkEvent.EVENT_TYPE.WEAPON_SELECT:
				EventWeaponSelect();
				break;
				
			case TalkEventParam.TalkEvent.EVENT_TYPE.TALK:				
				EventTalk();
				break;
				
			case TalkEventParam.TalkEvent.EVENT_TYPE.CHARA_MAKE:
				EventCharaMake();
				break;
			
			case TalkEventParam.TalkEvent.EVENT_TYPE.SOUND_DL :
				EventDownload();
				break;
		}
	}
	
	/// <summary>
	/// ① 会話表示
	/// </summary>
	private void EventTalk()
	{
		// Nothing is shown if m_SpeechText is unset.
		if (m_SpeechText != null)
		{
			TalkEventParam.TalkEvent talkEvent = m_EventParam.EventArray[m_CurrentEventProgress];
			TalkEventParam.TalkEvent.CharacterInfo character = talkEvent.Talk.Character;
			
			// キャラクター情報の取得
			if (character.CharacterId == -1)
			{
				m_CharacterName.text = string.Empty;
				
				// 非表示
				foreach (var obj in m_EventCharacter)
				{
					obj.SetActive(false);
				}
			}
			else
			{
				// 非表示にしてから表示する
				foreach (var obj in m_EventCharacter)
				{
					obj.SetActive(false);
				}
				
				int characterId = character.CharacterId;
				
				// Count() here is the LINQ count of the array, equal to its Length. The portrait
				// is moved under the locator, reset, and scaled to its texture's pixel size.
				if (characterId < m_EventCharacter.Count())
				{
					
					m_EventCharacter[characterId].transform.parent = m_CharacterPosition.m_Locator;
					m_EventCharacter[characterId].transform.ClearLocal();

					m_EventCharacter[characterId].SetActive(true);
					m_EventCharacter[characterId].transform.localScale = new Vector3(m_TextureSize[characterId].x, m_TextureSize[characterId].y, 1.0f);
					
					// 色をつける
					m_EventCharacter[characterId].renderer.material.color = Color.white; 
					
					// ポジションを設定する
					if (m_TextureList[characterId] != null)
					{
					}	

					// 開始アニメーションを呼ぶ
					switch (talkEvent.Talk.Character.OpeningAct)
					{
						case TALK_CHARACTER_ACT.FADE_IN:
							m_EventCharacter[characterId].renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 0f);
							iTween.ColorTo(m_EventCharacter[characterId], Color.white, 0.3f);
							break;						
						case TALK_CHARACTER_ACT.FADE_OUT:
							m_EventCharacter[characterId].renderer.material.color = Color.white;
							iTween.ColorTo(m_EventCharacter[characterId], new Color(1.0f, 1.0f, 1.0f, 0f), 0.3f);
							break;						
						case TALK_CHARACTER_ACT.BLACK_MASK_START:
							iTween.ValueTo(
								gameObject, 
								iTween.Hash(
									"from", new Color(0f, 0f, 0f, 0f),
									"to", new Color(0f, 0f, 0f, .6f),
									"time", 0.3f,
									"onupdate", new Action<Color>((Color c) => {
										m_BlackMask.renderer.material.color = c;
									})));
							break;						
						case TALK_CHARACTER_ACT.BLACK_MASK_END:
							iTween.ValueTo(
								gameObject, 
								iTween.Hash(
									"from", new Color(0f, 0f, 0f, .6f),
									"to", new Color(0f, 0f, 0f, 0f),
									"time", 0.3f,
									"onupdate", new Action<Color>((Color c) => {
										m_BlackMask.renderer.material.color = c;
									})));
							break;						
					}


					// キャラクターの名前を表示する
					if (talkEvent.Talk.TalkingCharacterId < m_EventParam.Header.Characters.Count)
					{	
						m_CharacterName.text = m_EventParam.Header.Characters[talkEvent.Talk.TalkingCharacterId].Name;
					}
				}
				
			}

			m_MessageWindow.gameObject.SetActive(true);
			// Taps stay blocked until SpeechText calls back after typing the whole message.
			IsWait = true;

			// Wrap width is 18 when the system language value is 0, and 36 otherwise.
			int max_line_num = (Singleton<LocalizationManager>.I.GetSystemLanguage() != 0) ? 36 : 18;

			m_SpeechText.SetText(GameString.InsertNewLineAuto(talkEvent.Talk.Message, max_line_num),() =>
			{
				IsWait = false;
			});

			return;
		}
	}
	
	/// <summary>
	/// [拾い物]
	/// ② アイテム取得
	/// </summary>
	private void EventItemGet()
	{
		// The gift panel only opens when DispPanel is TALK_EVENT. Otherwise no wait is set and the
		// next tap simply advances. Closing the gift panel clears the wait and advances.
		if (Singleton<SceneManager>.I == null)
		{
			return;
		}
		
		// 初回起動時
		if (Singleton<SceneManager>.I.SceneSettingModel.DispPanel != DISP_PANEL_TYPE.TALK_EVENT)
		{
			return;
		}
		
		IsWait = true;
		
		Menu_GiftItem GiftMenu = GUIManager.GetMenu<Menu_GiftItem>();
		if (GiftMenu != null)
		{
			GiftMenu.OpenPanel(Menu_GiftItem.TYPE.TALK_EVENT_GIFT, () => 
			{
				IsWait = false;
				UpdateEvent();
			});
		}
	}
	
	/// <summary>
	/// ② ユーザ登録
	/// </summary>
	private void EventRegisterUser()
	{
		Menu_Registration registMenu = GUIManager.GetMenu<Menu_Registration>();
		if (registMenu != null)
		{
			// メッセージウインドウを非表示
			m_MessageWindow.SetActive(false);
			
			// The message window stays hidden while the panel is open. OnComplete opens the Google
			// Play Games dialog, whose callback resumes the talk. OnFailed only resets progress to
			// 0 and leaves IsWait set.
			registMenu.OpenPanelRegist("None", false);
			registMenu.OnComplete = () =>
			{
				// Google GameService 認証ダイアログ
				Menu_GooglePlayGamesDialog GoogleDialogMenu = GUIManager.GetMenu<Menu_GooglePlayGamesDialog>();
				GoogleDialogMenu.OpenGoogleGameServiceDialog(OnResisterUserCompleted);
			};
			registMenu.OnFailed = () => m_CurrentEventProgress = 0;

			// パネルを閉じるまで待つ
			IsWait = true;
		}
	}
	
	/// <summary>
	/// Shows the window, clears the wait and advances. It also shows the skip button whether or not
	/// a cookie exists.
	/// </summary>
	private void OnResisterUserCompleted()
	{
		// メッセージウインドウを表示
		m_MessageWindow.SetActive(true);
		
		// パネルを閉じるまで待つ
		IsWait = false;

		UpdateEvent();
		
		m_ButtonSkipTween.gameObject.SetActive(true);
		m_ButtonSkipTween.Play();
	}
	
	/// <summary>
	/// ③ 選択フォーミュラ
	/// </summary>
	private void EventWeaponSelect()
	{
		// Same pattern as registration: the window is hidden and IsWait is held until OnComplete.
		// A missing menu sets no wait.
		Menu_InitialWeaponSelect weaponMenu = GUIManager.GetMenu<Menu_InitialWeaponSelect>();
		if (weaponMenu != null)
		{
			// メッセージウインドウを非表示
			m_MessageWindow.SetActive(false);
			
			weaponMenu.OpenPanel("None", false);
			weaponMenu.OnComplete = () =>
			{
				// メッセージウインドウを表示
				m_MessageWindow.SetActive(true);
				
				// パネルを閉じるまで待つ
				IsWait = false;	
				
				// ユーザ登録時のセリフと同じ
				UpdateEvent();
			};
			
			// パネルを閉じるまで待つ
			IsWait = true;
		}
	}
	
	/// <summary>
	/// ④ キャラメイク
	/// </summary>
	private void EventCharaMake()
	{
		// Same flow as weapon select, using the character creation menu.
		Menu_InitializeCharaSelect charaMenu = GUIManager.GetMenu<Menu_InitializeCharaSelect>();
		if (charaMenu != null)
		{
			// メッセージウインドウを非表示
			m_MessageWindow.SetActive(false);
			
			charaMenu.OpenPanel("None", false);
			charaMenu.OnComplete = () =>
			{
				// メッセージウインドウを表示
				m_MessageWindow.SetActive(true);
				
				// パネルを閉じるまで待つ
				IsWait = false;	
				
				// ユーザ登録時のセリフと同じ
				UpdateEvent();
			};
			
			// パネルを閉じるまで待つ
			IsWait = true;
		}
	}

	/// <summary>
	/// ⑤ AssetBundleを進捗付きでダウンロード
	/// </summary>
	private void EventDownload()
	{
		// Calls DoNextEvent directly, so no end-of-step effect runs for this step. The hidden
		// window reappears when EventTalk next shows a message.
		m_IsWait = true;

		m_MessageWindow.SetActive(false);

		Singleton<LoginManager>.I.CheckAndDownloadAssetBundle(() => 
		{
			m_IsWait = false;
			DoNextEvent();
		}, true);
	}	
	
	/// <summary>
	/// キャラクターの設定
	/// </summary>
	public void SetCharacter(GameObject obj, GameObject position, Vector3 scale, Vector3 lotate)
	{	
		// Parents obj under position at local z 700. The rotation is applied as world Euler
		// angles.
		obj.transform.parent = position.transform;
		
		//表示位置へ座標を修正
		obj.transform.localPosition = new Vector3(0, 0, 700);
		
		//アニマション位置へ修正
		obj.transform.localScale = scale;
		obj.transform.eulerAngles = lotate;
	}
	
	/// <summary>
	/// キャラクターの設定
	/// </summary>
	private void SetCharaObject(GameObject obj, GameObject position)
	{
		obj.transform.parent = position.transform;
	}
	
	
	/// <summary>
	/// メッセージ欄の演出・移動処理
	/// </summary>
	private void WindowOpenAnimation()
	{
		// The current y is kept as the target. The window jumps to y = -Screen.height, then tweens
		// back over 1s, ignoring time scale.
		float positionY = m_MessageWindow.transform.position.y;
		
		//現在位置
		Transform trans = m_MessageWindow.transform;
		
		//初期位置修正
		trans.position = new Vector3(trans.position.x, -Screen.height, trans.position.z);
		
		iTween.MoveTo(
			m_MessageWindow,
			iTween.Hash(
				"ignoretimescale", true,
				"position", new Vector3(trans.position.x, positionY, trans.position.z),
				"time", 1f,
				"delay", 0f,
				"easetype", iTween.EaseType.easeInOutQuart
			));
	}
	
	/// <summary>
	/// メッセージ欄の演出・移動処理
	/// </summary>
	private void WindowCloseAnimation()
	{
		//現在位置
		Transform trans = m_MessageWindow.transform;
		
		// Slides the window to y = -Screen.height over 1s, ignoring time scale.
		iTween.MoveTo(
			m_MessageWindow,
			iTween.Hash(
				"ignoretimescale", true,
				"position", new Vector3(trans.position.x, -Screen.height, trans.position.z),
				"time", 1f,
				"delay", 0f,
				"easetype", iTween.EaseType.easeInOutQuart
			));
	}
	
	/// <summary>
	/// キャラクターの表示時演出
	/// </summary>
	private void CharaActiveAnimation(GameObject obj)
	{
		// Grows the object to 170 on every axis over 0.2s, with easeOutBack overshooting before it
		// settles.
		Vector3 big_scale = new Vector3(170f, 170f, 170f);
		
		iTween.ScaleTo(obj, iTween.Hash(
			"scale", big_scale,
			"easetype", iTween.EaseType.easeOutBack,
			"time", 0.2f
		));
	}
	
	/// <summary>
	/// キャラクターの非表示時演出
	/// </summary>
	private void CharaInActiveAnimation(GameObject obj)
	{
		// Shrinks the object to 130 on every axis over 0.2s with the same ease.
		Vector3 small_scale = new Vector3(130f, 130f, 130f);
		
		iTween.ScaleTo(obj, iTween.Hash(
			"scale", small_scale,
			"easetype", iTween.EaseType.easeOutBack, 
			"time", 0.2f
		));
	}
		
	/// <summary>
	/// Overridden with no action, so escape input does nothing in this menu.
	/// </summary>
	public override void OnEscape()
	{
		// 何もしない
	}

	/// <summary>
	/// イベント待ち中かどうか。
	/// true なら。会話進行は止まっている。
	/// </summary>
	private bool IsWait
	{
		get
		{
			return m_IsWait;
		}
		set
		{
			m_IsWait = value;
		}
	}

	/// <summary>
	/// Destinations chosen by DoNextEvent's final switch.
	/// </summary>
	public enum NEXT_MENU : int
	{
		HOME = 0,
		LOGIN,
		QUEST,
		BATTLE,
		MAX_NUM
	}
	
	[Serializable()]
	public class EventModel
	{
		public int			m_Id;				//イベントシーン番号
		/// <summary>
		/// Parent transform for the speaking portrait in EventTalk.
		/// </summary>
		public Transform	m_Locator;			//キャラクター位置
	}
}
