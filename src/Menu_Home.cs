/*
 * Runs the home screen. LoadAPIData fetches data in a strict order: asset bundle check, /user/my,
 * /user/myext, /chara/list, the characters' resources, then /user/home. Each step starts only
 * inside the previous step's callback, and an error at any step goes to LoadingErrorOccured and
 * ends the chain. OnLoadedData then builds one model per character on the scroll ring, greys out
 * buttons the tutorial still locks and starts the blink shader. OnOpened runs the tutorial checks
 * and loads the banner, which OnUpdateSub fades out once it expires. Button presses move to other
 * menus through GUIBgManager, each passing OnCompleteFadeOut to close the menu model and header.
 */
using System.Collections.Generic;
using UnityEngine;

// ホーム画面
public class Menu_Home : EX2D_GUIController
{
	[SerializeField]
	private GameObject m_UIPlayer;		// キャラクターの親にするオブジェクト
	private UIPlayer m_PlayerModel;		// キャラクターモデル

	[SerializeField]
	private GameObject m_ButtonEquip;	// 装備ボタン

	[SerializeField]
	private GameObject m_ButtonGacha;	// ガチャボタン

	[SerializeField]
	private GameObject m_ButtonQuest;	// クエストボタン

	[SerializeField]
	private GameObject m_ButtonCoop;	// 協力プレイボタン
	
	[SerializeField]
	private GameObject m_ButtonShop;	// ショップボタン
	
	[SerializeField]
	private EX2D_Ring m_ScrollRing;		// スクロールリング

	[SerializeField]
	private	float m_ToggleTweenSpeed;	// 全画面/半画面切り替えに掛ける時間

	// 開いた直後に選択しておくキャラのインデックス
	public int selectedIndex = -1;
	// バナー
	public GameObject BannerLocator;
	public GameObject BannerPrefab;
	// バナーのロード状態
	private bool bannerFading;
	/// <summary>
	/// The single live banner instance. DestroyBanner destroys it and sets it to null; OnUpdateSub,
	/// SetActiveBanner and the banner button all do nothing while it is null.
	/// </summary>
	private GameObject m_BannerObject;

	// キャラクタモデル
	private CharaModels m_Characters;
	/// <summary>
	/// Holds only the ring instances whose prefab carried a UIPlayer, so its count can be lower
	/// than the number of ring transforms.
	/// </summary>
	private List<UIPlayer> m_UICharacters = new List<UIPlayer>();
	// プレイヤー情報
	private UserHomeModel m_UserHome;
	// ユーザー情報
	private MyModel m_MyModel;
	private MyExtModel m_MyExtModel;
	// メニューモデル
	private Menu_Model m_MenuModel;
	// メニューヘッダー
	private Menu_Header m_MenuHeader;

	/// <summary>
	/// Stays true until /user/home answers, and is refreshed again after a banner fade.
	/// PressCoopButton reads it to choose between the lobby and a dialog.
	/// </summary>
	private	bool	m_CanMultiPlay = true;	// マルチプレイ可能か

	public Menu_Home()
	{
	}
	
	/// <summary>
	/// Resets the reload state: the ring, the character list and the fade flag. Objects in the list
	/// are not destroyed here.
	/// </summary>
	private void Initialize()
	{
		// リングの再初期化
		m_ScrollRing.Reset();
		m_UICharacters.Clear();
		bannerFading = false;
	}

	/// <summary>
	/// データの取得
	/// </summary>
	protected override void LoadAPIData()
	{
		// Runs first so a screen that is reopened does not keep a stale fade flag or old ring
		// entries.
		Initialize();

		gameObject.SetActive(true);

		Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);

		m_MenuModel = GUIManager.GetMenu<Menu_Model>();
		if( m_MenuModel != null ){
			// メニューモデルを開く
			m_MenuModel.OpenPanel("None");
		}

		// The header is looked up once and then cached, unlike the menu model, which is fetched
		// again on every load.
		if( m_MenuHeader == null ){
			m_MenuHeader = GUIManager.GetMenu<Menu_Header>();
		}
		if( m_MenuHeader != null ){
			// Callbacks handed to the header: fade-out completion, disable input and hide the
			// banner, restore input and the banner, hide the banner only, and show it again after
			// the game service dialog.
			m_MenuHeader.OpenPanel(this,
					      (() =>
			{
				OnCompleteFadeOut();
			}),
					      (() =>
			{
				ControllerEnabled = false;
				SetActiveBanner(false);
			}),
					      (() =>
			{
				ControllerEnabled = true;
				SetActiveBanner(true);
			}),
					      (() =>
			{
				SetActiveBanner(false);
			}),
					      (() =>
			{
				OnGoogleGameServiceDialogClosed();
			}));
		}
		// 読み込み予定数をインクリメント
		m_ConnectCount++;

		// コネクション表示開始
		GUIManager.Instance.DispConnecting( true );
		// The chain ends in m_LoadSuccessCount++, which pairs with the single m_ConnectCount++
		// above. Any failure returns before reaching it.
		LoginManager.Instance.CheckAndDownloadAssetBundle( () => {

			// マイデータの取得
			HTTPRequest2.Instance.RequestAPI<UserMyModel>( "/user/my", ( UserMyModel mymodel ) =>
			{
				if( mymodel.IsError() ){
					LoadingErrorOccured( mymodel );
					return;
				}
				m_MyModel = mymodel.my;

				HTTPRequest2.Instance.RequestAPI<UserMyExtModel>( "/user/myext", (UserMyExtModel myext) => {
					if( myext.IsError() ){
						LoadingErrorOccured( myext );
						return;
					}
					m_MyExtModel = myext.myExt;

					// キャラクター一覧の取得
					HTTPRequest2.Instance.RequestAPI<CharaModels>( "/chara/list", ( CharaModels chara_models ) =>
					{
						if( chara_models.IsError() ){
							LoadingErrorOccured( chara_models );
							return;
						}
						m_Characters = chara_models;

						// 顔画像の取得
						List<LoadCommand> list = new List<LoadCommand>();
						// Gathers the load commands of every character into one batch, so a single
						// Load call covers all of them.
						foreach( CharaModel model in m_Characters.charas )
						{
							list.AddRange( model.GetLoadCommandList() );
						}
						// A null dictionary, or any null holder in it, is reported as an asset
						// download timeout and stops the chain.
						ResourceManager.Instance.Load( list, ( Dictionary<string, ResourceHolder> resources ) =>
						{
							// ResourceHoldder中のTextureやResourceAsyncがロードに失敗してるか
							bool is_error = false;

							// PrefabとScriptはnullがありえないのでここでチェック
							if( resources == null )
							{
								is_error = true;
							}
							else
							{
								// One null holder is enough to fail. The loop keeps going but
								// cannot clear the flag once it is set.
								foreach( ResourceHolder holder in resources.Values )
								{
									if( holder == null )
									{
										is_error = true;
									}
								}
							}
							if(is_error){
								LoadingErrorOccured(HTTPRequest2.CreateClientErrorResponse<ResponseModel>(ErrorCode.ERR_ASSET_DOWNLOAD_CONNECTION_TIMEOUT, Message.Client_error_msg.ERR_CONNECTION_TIMEOUT));
								return;
							}
							// Runs only after every holder has been checked as present.
							Singleton<GUIManager>.I.UpdateCharacterResources(resources);
							
							// ユーザー情報の取得
							HTTPRequest2.Instance.RequestAPI<UserHomeModel>( "/user/home", ( UserHomeModel user_home ) =>
							{
								// The tips and the connecting indicator are hidden before the
								// error check, so they go away on failure as well.
								GUIManager.Instance.DispLoadingTips( false );

								// コネクション表示終了
								GUIManager.Instance.DispConnecting( false );
								if( user_home.IsError() ){
									LoadingErrorOccured( user_home );
									return;
								}
								m_UserHome = user_home;
								m_CanMultiPlay = user_home.canMultiPlay;
								// 全てロード済みに
								m_LoadSuccessCount++;
							});
						});
					});
				});
			});
		});
	}
	/// <summary>
	/// ロード完了時のイベント
	/// </summary>
	protected override void OnLoadedData()
	{
		LightMapController lightMapCtrl = GetComponent<LightMapController>();
		if( lightMapCtrl != null )
		{
			lightMapCtrl.UpdateLightmap();
		}

		// ここで画面の初期化もしてしまう
		// 選択状態でなかった場合はリーダーを選択状態にする
		if( selectedIndex < 0 )
		{
			// Used only when the caller set no index. For example, with charas [A, B(leader), C]
			// the index becomes 1; with no leader FindIndex returns -1.
			selectedIndex = m_Characters.charas.FindIndex( ( CharaModel c ) => c.leader );
		}
		// 前の画面から戻ってきた時には生成済みだが、最初に開いた時は未生成なので注意
		ClearUIPlayers();
		// ClearUIPlayers destroys instances left on the ring from an earlier visit and returns at
		// once when the ring is empty, so the ring ends up with exactly one entry per character.
		CreateUIPlayers();

		// Positions and selection are set only after every character has been added to the ring,
		// because selectedIndex is an index into that list.
		m_ScrollRing.SetRotatePosition();
		m_ScrollRing.SetSelectedIndex( selectedIndex );

		base.OnLoadedData();
		// 読み込み完了
		HideTitle();

		GUIManager.SetFooterKey( "Home" );
		GUIManager.OpenFooter( this );

		// Clears any old banner here. OnOpened later calls ResetBanner, which may create a new
		// one.
		DestroyBanner();

		// Each button stays locked, with its collider off and its sprites grey, until the tutorial
		// flag of the step before it is set or the tutorial is skipped. Equip waits on QUEST, shop
		// on EQUIP, gacha on QUEST2 and coop on GACHA.
		if( Singleton<UITutorialManager>.I != null && Singleton<UITutorialManager>.I.IsHideButton )
		{
			bool is_lock = false;
			Color color = Color.white;
			is_lock = !LoginManager.Instance.CheckTutorial( TUTORIAL_FLAG.QUEST ) && !Singleton<UITutorialManager>.I.m_IsSkip;
			
			color = is_lock ? Color.gray : Color.white;
			m_ButtonEquip.collider.enabled = !is_lock;
			SetButtonColor( m_ButtonEquip.GetComponentsInChildren<exSprite>(), color );

			is_lock = !LoginManager.Instance.CheckTutorial( TUTORIAL_FLAG.EQUIP ) && !Singleton<UITutorialManager>.I.m_IsSkip;
			color = is_lock ? Color.gray : Color.white;
			m_ButtonShop.collider.enabled = !is_lock;
			SetButtonColor( m_ButtonShop.GetComponentsInChildren<exSprite>(), color );

			is_lock = !LoginManager.Instance.CheckTutorial( TUTORIAL_FLAG.QUEST2 ) && !Singleton<UITutorialManager>.I.m_IsSkip;
			color = is_lock ? Color.gray : Color.white;
			m_ButtonGacha.collider.enabled = !is_lock;
			SetButtonColor( m_ButtonGacha.GetComponentsInChildren<exSprite>(), color );

			is_lock = !LoginManager.Instance.CheckTutorial( TUTORIAL_FLAG.GACHA ) && !Singleton<UITutorialManager>.I.m_IsSkip;
			color = is_lock ? Color.gray : Color.white;
			m_ButtonCoop.collider.enabled = !is_lock;
			SetButtonColor( m_ButtonCoop.GetComponentsInChildren<exSprite>(), color );
		}

		// Must run after the locking above, because it makes only buttons with enabled colliders
		// blink.
		UnderButtonSetup();
		Singleton<GUIManager>.I.GUIPerspectiveCamera.transform.localPosition = new Vector3( 0.0f, 0.0f, -1.0f );
	}

	/// <summary>
	/// オープン時
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();

		var tutorial = Singleton<UITutorialManager>.I;
		if( tutorial != null )
		{
			// チュートリアルの初期状態を確認
			if( tutorial.Current == null )
			{
				// Uses MyModel and m_Characters, so it depends on LoadAPIData having already
				// filled them.
				tutorial.CheckUserState( this, MyModel, m_Characters );
			}
			if( tutorial.Current != null )
			{
				tutorial.OpenTutObjects( this );
			}
			// The banner and the cache warning appear only when no tutorial step is active, this
			// menu is not the tutorial's menu, no talk is running and the login bonus does not
			// need to open. Thanks to short-circuiting, CheckToOpen is evaluated only after the
			// earlier checks pass.
			if( tutorial.Current == null
			&& !tutorial.IsMatchMenu( GetType() )
			&& !tutorial.CacheTalk.IsTalking
			&& !GUIManager.GetMenu<Menu_LoginBonus>().CheckToOpen()
			)
			{
				GUIManager.GetMenu<Menu_LoginBonus>().gameObject.SetActive(false);

				// バナーのロード
				ResetBanner();

				// キャッシュ書き込み失敗の警告
				if( ResourceManager.Instance.DiskError )
				{
					Dialog.Open( "ScaleIn", GameString.GetString( Message.Common_msg.WARNING_CACHE ), EX2D_DialogType.OK, null );
					// Cleared after showing, so each disk error produces one warning.
					ResourceManager.Instance.DiskError = false;
				}
			}
		}
		
		// プレゼントの数をセット
		if( m_UserHome != null )
		{
			// m_UserHome is null until /user/home succeeds, so nothing is set before that.
			m_MenuHeader.SetPresentCount( m_UserHome.count );
		}
		Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
	}

	/// <summary>
	/// Given as the completion callback of every transition, so the model and header close after
	/// each fade-out.
	/// </summary>
	public void OnCompleteFadeOut()
	{
		if( m_MenuModel != null ){
			// メニューモデルを閉じる
			m_MenuModel.ClosePanel("None");
		}
		if( m_MenuHeader != null ){
			// メニューヘッダを閉じる
			m_MenuHeader.ClosePanel("None");
		}
	}

	public override void	OnOrientationChanged( OrientationManager.Orientation orientation )
	{
		// 画面縦横変更時呼ばれる
		ResetBanner();
	}
	
	public void ResetBanner()
	{
		if( !Application.isPlaying ) return;
		
		// The banner collider is switched off first, so taps are ignored until a new banner has
		// loaded. It stays off on every early return below.
		BannerLocator.collider.enabled = false;
			
		if( GUIManager.GetMenu<Menu_LoginBonus>().gameObject.activeInHierarchy == true )
			return;
		if( GUIManager.GetMenu<Menu_WebView>().gameObject.activeInHierarchy == true )
			return;
		
		// チュートリアルが終了してなければ更新しない
		if( LoginManager.Instance.CheckTutorial( TUTORIAL_FLAG.GACHA ) == false )
			return;

		// The old banner is destroyed before the path is checked, so an empty path leaves no
		// banner at all.
		DestroyBanner();
		
		if( m_UserHome == null )	return;
		
		if( !string.IsNullOrEmpty(m_UserHome.bannerPath) ){
			// Compares Unix times. For example, an expiry of 1000 with a server time of 1001 means
			// no banner is loaded.
			if( m_UserHome.bannerExpire < LocalCacheManager.Instance.ServerDate.CurrentUnixTime() ){
				return;
			}
			HTTPRequest2.Instance.LoadImage( m_UserHome.bannerPath, (Texture2D texture, string image_path ) => {
				// Orientation changes and resumes can each start a load. Destroying again here
				// keeps only the last image that arrives.
				DestroyBanner();
				m_BannerObject = UnityEngine.Object.Instantiate( BannerPrefab, BannerLocator.transform.position, Quaternion.identity ) as GameObject;
				m_BannerObject.transform.parent = BannerLocator.transform;
				m_BannerObject.transform.ClearLocal();
				// The banner object is created and made tappable even when the texture is null;
				// only the texture assignment is skipped.
				BannerLocator.collider.enabled = true;
				
				if( texture != null ){
					texture.wrapMode = TextureWrapMode.Clamp;
					ClothRenderer cloth_renderer = m_BannerObject.GetComponentInChildren< ClothRenderer >();
					if( cloth_renderer != null ){
						cloth_renderer.material.mainTexture = texture;
					}
				}
			});
		}
		
	}
    private void OnApplicationPause(bool pause)
    {
    	// Reloads the banner on resume only, and only once home data exists.
    	if( pause == false )
    	{
    		if( m_UserHome != null )
			{
				ResetBanner();
			}
		}
    }
	
	// バナーの終了
	protected override void OnUpdateSub()
	{
		// The bannerFading check makes sure only one fade coroutine runs at a time.
		if( m_UserHome != null && m_BannerObject != null && bannerFading == false ){
			if( m_UserHome.bannerExpire < LocalCacheManager.Instance.ServerDate.CurrentUnixTime() ){ 
				StartCoroutine( BannerFadeOut() );
			}
		}
	}

	System.Collections.IEnumerator BannerFadeOut()
	{
		bannerFading = true;

		// Alpha follows the remaining time. After 0.25 s it is 0.75, and the loop ends once about
		// one second has passed.
		float time = 1.0f;
		Renderer[] renderers;
		RecursivelyColorSetter colorSetter;

		if (m_BannerObject)
		{
			// BannerObjectがfadeout中に破棄された場合、以下のComponentGetting系関数が例外を出す。
			// その場合は、速やかにCoroutineを終了しなければならない	
			// Componentが取得出来ることが確定した時点で、参照されることがない限り破棄されることはない
			renderers = m_BannerObject.GetComponentsInChildren<Renderer>(true);
			colorSetter = m_BannerObject.AddComponent< RecursivelyColorSetter >();
		}
		else
		{
			yield break;
		}
		
		Color color = Color.white;
		while( time > 0.0f ){
			if (m_BannerObject)
			{
				foreach( Renderer r in renderers )
				{
					colorSetter.SetColor(color);
					// Renderers whose shared material has no _Color property are skipped for the
					// alpha change.
					if( r.sharedMaterial.HasProperty( "_Color" ) == false ) continue;
					color.a = time;
					r.material.color = color;
				}
			}
			yield return null;
			time -= Time.deltaTime;
		}

		// バナー無効化
		DestroyBanner();
		// Once the fade ends, the banner is removed, the cached home data is cleared and
		// /user/home is requested again. On success it replaces m_UserHome and calls ResetBanner;
		// on error the old model stays.
		Singleton<LocalCacheManager>.I.UserHome.Clear();
		HTTPRequest2.Instance.RequestAPI<UserHomeModel>( "/user/home", ( UserHomeModel user_home ) =>
		{
			if( user_home.IsError() )
			{
				return;
			}
			m_UserHome = user_home;
			m_CanMultiPlay = user_home.canMultiPlay;
			ResetBanner();
		});

		// Cleared right after the request is sent. OnUpdateSub still cannot restart the fade,
		// because m_BannerObject is null by now.
		bannerFading = false;
	}

	protected override void OnPreClose()
	{
		if( m_PlayerModel != null )
		{
			Destroy( m_PlayerModel.gameObject );
			m_PlayerModel = null;
		}
		// Destroys the character instances and empties the list, so OnLoadedData can rebuild them
		// on the next open.
		foreach( var item in m_UICharacters )
		{
			if( item != null )
			{
				Destroy( item.gameObject );
			}
		}
		m_ScrollRing.Reset();
		m_UICharacters.Clear();

		GUIManager.CloseFooter();
	}

	protected override	bool	OnTouchMoved( Vector3 inputPosition, Vector3 deltaPosition )
	{
		// While this menu's tutorial is running, drags are consumed and do not move the ring.
		if( Singleton<UITutorialManager>.I != null && Singleton<UITutorialManager>.I.IsMatchMenu( GetType() ) ){return true;}

		// Horizontal moves of 2 units or less are not passed to the ring.
		if( Mathf.Abs( deltaPosition.x ) > 2.0f )
		{
			m_ScrollRing.Drag( deltaPosition.x );
		}
		return true;
	}
	protected override	bool	OnTouchEnded( Vector3 inputPosition )
	{
		m_ScrollRing.Release();

		return base.OnTouchEnded( inputPosition );
	}
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		if( Singleton<UITutorialManager>.I != null && Singleton<UITutorialManager>.I.IsMatchMenu( GetType() ) )
		{
			// During the tutorial only the expected button works. Every allowed button except
			// gacha advances the tutorial before its transition.
			if( !Singleton<UITutorialManager>.I.IsMatchButton( iButton.name ) ){ return; } //特定ボタン以外無効
			if( iButton.name != "GachaButton" ){ Singleton<UITutorialManager>.I.Next(); } //ガチャボタン以外は遷移時にチュートリアルを続行
		}

		base.OnButtonPressed(iButton);

		switch( iButton.name )
		{
		case "QuestButton":
			PressQuestButton();
			break;
		case "GachaButton":
			// ガチャボタンが押された
			Singleton<GUIBgManager>.I.Transition( this, GUIManager.GetMenu<Menu_Gacha>(),
				        (() =>
				{
					OnCompleteFadeOut();
				}), null, GUIBgManager.GachaScene );
			break;
		case "SoubiButton":
			// 装備ボタンが押された
			int characterId = 0;
			// The character at the ring's selection is used when that index is within the list;
			// otherwise characterId stays 0.
			if( m_Characters.charas.Count > m_ScrollRing.m_SelectedIndex ){
				characterId = m_Characters.charas[m_ScrollRing.m_SelectedIndex].charaId;
			}
			GUIManager.GetMenu<Menu_Equipment>().SetInitialCharacterId(characterId);

			Singleton<GUIBgManager>.I.Transition( this, GUIManager.GetMenu<Menu_Equipment>(), 
			(() =>
			{
				OnCompleteFadeOut();
			}), null, "bg_party" );
			break;
		case "ShopButton":
			// ショップボタンが押された
			Singleton<GUIBgManager>.I.Transition( this, GUIManager.GetMenu<Menu_ShopCategory>(), 
			(() =>
			{
				OnCompleteFadeOut();
			}), null, "bg_02", true );
			break;

		case "CoopButton":

			// 協力プレイボタンが押された
			PressCoopButton();
			
			break;

		// The banner's button reacts only while a banner instance exists.
		case "BannerPoleLocator":
			// バナー
			if( m_BannerObject == null ) break;
			
			// バナーボタンが押された
			PressBanner();

			break;
		case "Close":
			// Escape, and so the Close button, quits the application.
			OnEscape();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// クエストボタンを押した時の処理
	/// </summary>
	private void PressQuestButton( bool openSpecial = false )
	{
		// クエストボタンが押された
		Menu_Quest.ResetPreviousDungeonInfo();
		var menuquest = GUIManager.GetMenu<Menu_Quest>();
		Singleton<GUIBgManager>.I.Transition( this, menuquest,
						(() =>
		{
			OnCompleteFadeOut();
		}), 
						(() =>
		{
			if( openSpecial == true )
			{
				menuquest.SendMessage( "OnPressSpecialQuestStart" );
			}
		}) );
	}

	/// <summary>
	/// When multiplay is not allowed, it shows a yes/no dialog whose YES calls
	/// Native.LaunchMyselfMarket. Otherwise it moves to the lobby select menu.
	/// </summary>
	private void PressCoopButton()
	{
		if( m_CanMultiPlay == false )
		{
			Dialog.Open( "None",  GameString.GetString( Message.Common_msg.COOP_MIN_STABLE_VERSION_DIALOG_MSG ), EX2D_DialogType.YESNO, 
			( EX2D_DialogButtonType ret ) =>
			{
				if( ret == EX2D_DialogButtonType.YES )
				{
					Native.LaunchMyselfMarket();
				}
			});

		}
		else
		{
			Singleton<GUIBgManager>.I.Transition( this, GUIManager.GetMenu<Menu_LobbySelect>(), 
			(() =>
			{
				OnCompleteFadeOut();
			}), null, "bg_02");
		}
	}
	private void PressBanner()
	{
		if( m_UserHome == null ) return;

		// Link types not listed here do nothing.
		switch( m_UserHome.bannerLinkType )
		{
		case HomeBannerLinkType.GACHA:
			Singleton<GUIBgManager>.I.Transition( this, GUIManager.GetMenu<Menu_Gacha>(), 
			(() =>
			{
				OnCompleteFadeOut();
			}),null, GUIBgManager.GachaScene );
			break;
		case HomeBannerLinkType.SHOP:

			// The shop opens without its background or footer. Its EscapeEvent moves back to this
			// menu, and the footer is reopened after the fade-out with an escape that calls the
			// shop's OnEscape.
			Menu_Shop menu_shop = GUIManager.GetMenu<Menu_Shop>();
			menu_shop.EnableBackground( false );
			GUIManager.CloseFooter();
			menu_shop.EscapeEvent = (() =>
			{
				Singleton<GUIBgManager>.I.Transition( menu_shop, this, 
				(() =>
				{

				}), null, "bg_02", true );
			});
			
			Singleton<GUIBgManager>.I.Transition( this, menu_shop, 
			(() =>
			{
				OnCompleteFadeOut();
				GUIManager.OpenFooter( menu_shop, LayerMaskDef.GUIOverClip, (() =>
				{
					menu_shop.OnEscape();
				}));
			}), null, "bg_02", true );
			break;
		case HomeBannerLinkType.MULTIQUEST:
			PressCoopButton();
			break;
		case HomeBannerLinkType.EVENTQUEST:

			PressQuestButton( true );
			break;
		}
	}
	void SetActiveBanner( bool enabled )
	{
		if( m_BannerObject != null )
		{
			m_BannerObject.SetActive( enabled );
		}
	}

	void OnGoogleGameServiceDialogClosed()
	{
		SetActiveBanner( true );
	}

	public override void OnEscape()
	{
		Native.applicationQuit();
	}

	/// <summary>
	/// Loads the prefab once and creates one instance per character in list order, so ring indices
	/// match indices into charas. An instance without a UIPlayer is still added to the ring, but
	/// not to m_UICharacters.
	/// </summary>
	private void CreateUIPlayers()
	{
		GameObject uicharaPrefab = Resources.Load( CharacterGenerator.UIPlayerPrefabPath ) as GameObject;

		foreach( CharaModel character in m_Characters.charas )
		{
			GameObject uichara = Instantiate( uicharaPrefab ) as GameObject;

			if( uichara != null )
			{
				UIPlayer uiplayer = uichara.GetComponent< UIPlayer >();
				if( uiplayer != null )
				{
					uiplayer.Init( character, LayerMaskDef.GUIModel, (() => {}), 
						(() =>
					     {
							// アセットの取得異常
							Dialog.ErrorDialog( Message.Client_error_msg.ERR_CONNECTION_TIMEOUT );
						} ));

					uiplayer.CacheTrans.localScale = Vector3.one;
					m_UICharacters.Add( uiplayer );
				}
				m_ScrollRing.Add( uichara.transform );
			}
		}
		uicharaPrefab = null;
	}

	private void ClearUIPlayers()
	{
		// Works on the ring's own transform list: it destroys each object, then empties the list
		// in place before resetting the ring.
		List<Transform> list = m_ScrollRing.Transforms;
		if( list.Count == 0 )
		{
			return;
		}
		list.ForEach(
		(Transform t)=>
		{
			if( t != null )
			{
				Destroy( t.gameObject );
			}
		});
		list.Clear();
		m_ScrollRing.Reset();
	}

	/// <summary>
	/// The quest button always blinks; the other buttons blink only when their collider is enabled.
	/// The _Phase values 1.5, 1.2, 0.9, 0.6 and 0.3 give each button a different phase. Reading
	/// renderer.material gives each button its own material instance.
	/// </summary>
	void	UnderButtonSetup()
	{
		Material QuestButtonMaterial = m_ButtonQuest.GetComponent< exSprite >().renderer.material;
		Material CoopButtonMaterial = m_ButtonCoop.GetComponent< exSprite >().renderer.material;
		Material EquipButtonMaterial = m_ButtonEquip.GetComponent< exSprite >().renderer.material;
		Material ShopButtonMaterial = m_ButtonShop.GetComponent< exSprite >().renderer.material;
		Material GachaButtonMaterial = m_ButtonGacha.GetComponent< exSprite >().renderer.material;
		
		string ShaderNames = "Custom/HomeBlinkShader";
		string PropatyNames = "_Phase";
		QuestButtonMaterial.shader = Shader.Find( ShaderNames );
		QuestButtonMaterial.SetFloat( PropatyNames, 1.5f );
		
		if( m_ButtonCoop.collider.enabled == true ){
			CoopButtonMaterial.shader = Shader.Find( ShaderNames );
			CoopButtonMaterial.SetFloat( PropatyNames, 1.2f );
		}
		if( m_ButtonEquip.collider.enabled == true ){
			EquipButtonMaterial.shader = Shader.Find( ShaderNames );
			EquipButtonMaterial.SetFloat( PropatyNames, 0.9f );
		}
		if( m_ButtonShop.collider.enabled == true ){
			ShopButtonMaterial.shader = Shader.Find( ShaderNames );
			ShopButtonMaterial.SetFloat( PropatyNames, 0.6f );
		}
		if( m_ButtonGacha.collider.enabled == true ){
			GachaButtonMaterial.shader = Shader.Find( ShaderNames );
			GachaButtonMaterial.SetFloat( PropatyNames, 0.3f );			
		}
	}
	void	SetButtonColor( exSprite[] sprites, Color color )
	{
		if( sprites != null && sprites.Length > 0 )
		{
			// Each sprite gets the color and is committed one at a time.
			foreach( exSprite emote in sprites )
			{
				emote.color = color;
				emote.Commit();
			}
		}
	}
	private void DestroyBanner()
	{
		if (m_BannerObject != null)
		{
			Destroy(m_BannerObject);
			m_BannerObject = null;
		}
	}

	protected MyModel MyModel
	{
		get { return m_MyModel; }
		set { m_MyModel = value; }
	}
	
	protected MyExtModel MyExtModel
	{
		get { return m_MyExtModel; }
		set { m_MyExtModel = value; }
	}
}
