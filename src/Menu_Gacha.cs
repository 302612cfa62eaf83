/*
 * Runs the gacha screen, from loading its data to showing a draw and its result. Loading chains
 * the /user/my, /chara/list and /equipment/list requests, then (only in the Menu state)
 * /shop/items, the ad models and the showcase, display car and slime parts, plus the opening sound
 * on a first viewing. Once loaded, the menu fills the equipment list, plays the opening event when
 * needed and shows the UI. A draw goes through SubmitGoldGacha (confirmation or shop dialog),
 * SubmitGacha's /shop/get request and local cache updates, then ShowGachaObject loads the won
 * models and plays the controller event, and ShowGachaResult shows the result. The shared _state
 * field decides what the escape, button and update handlers do.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using UnityEngine;

public class Menu_Gacha : EX2D_GUIController
{
	private UserMyModel m_UserMyModel;
	private ShopItemsModel m_ShopItemsModel;
	private EquipmentsModel m_EquipmentsModel;

	public GameObject GroupResult;
	public GameObject Background;
	public TextMesh TextGachaItem;
	public TextMesh TextOwnGemValue;
	public Camera adCamera;
	public exSprite againButton;
	public Transform ItemTermContract;
	public EX2D_ScrollView_Helper ScrollViewHelper;
	public Transform PageLocator;
	public Transform m_GachaShowCaseLocator;
	GachaShowCase m_GachaShowCase;
	public Transform m_GachaSlimeHigeLocator;
	GachaSlimeHige m_GachaSlimeHige;
	public PrefabLocator m_GachaEquipmentListDisplayLocator;
	public PrefabLocator m_TermsContractLocator;
	public GachaShowCase gachaShowCase { get { return m_GachaShowCase; } }
	public GachaSlimeHige GachaSlimeHige { get { return m_GachaSlimeHige; } }
	/// <summary>
	/// Calls GetInstance on the locator on every access rather than caching the component.
	/// </summary>
	public GachaEquipmentListDisplay m_GachaEquipmentListDisplay { get { return m_GachaEquipmentListDisplayLocator.GetInstance<GachaEquipmentListDisplay>(); } }
	TermsContract m_TermsContract { get {return m_TermsContractLocator.GetInstance<TermsContract>(); } }

	[SerializeField]
	TextMesh m_TextDescriveRegulation;

	[SerializeField]
	GameObject m_TextDescriveRegulationPart;

	[SerializeField]
	GameObject m_ButtonGachaStart;

	/// <summary>
	/// オープニングイベントの再生を受け持つコントローラークラス
	/// </summary>
	[SerializeField]
	GachaInitialEventPlayer initialEventPlayer;

	[SerializeField]
	GachaLeftTimeDisplay m_ListTimeDisplay;

	[SerializeField]
	bool m_ShowCase_LocalDebug;

	/// <summary>
	/// Token sent as "ts" with /shop/get. It is created only when empty and cleared when a response
	/// arrives, so a draw submitted again before the previous one answered reuses the same token.
	/// </summary>
	string m_Token;
	bool m_FullOfItemBox;
	/// <summary>
	/// Slots 1 and 2 are destroyed and nulled by CleanupGachaScene.
	/// </summary>
	GameObject[] _charas = new GameObject[3];
	/// <summary>
	/// Read by the ButtonAgain handler to repeat the same kind of draw as the last SubmitGacha.
	/// </summary>
	GACHA_TYPE _currentGachaType = GACHA_TYPE.MATE;
	Dictionary<string, ResourceHolder> adModelResourceHolders;

	/// <summary>
	/// Starts as Menu. SubmitGacha sets Gacha and ShowGachaResult sets GachaResult.
	/// OnButtonAgainPressed sets GachaAgain, and escape, close and navigation go back to Menu.
	/// </summary>
	State _state;

	CharaModels m_CharaModel;

	enum State
	{
		Menu,
		Gacha,
		GachaAgain,
		GachaResult,
		Max
	}

	/// <summary>
	/// Each branch below adds one to m_LoadSuccessCount on success, which pairs with the single
	/// m_ConnectCount increment. Any failed request reports through LoadingErrorOccured instead.
	/// </summary>
	protected override void LoadAPIData()
	{
		GroupResult.SetActive(false);
		m_ConnectCount++;

		RequsetAndCacheModels(() =>
		{
			// Initial Screen : No need for other assets.
			if (_state == State.Menu)
			{
				// Shop items and the 3D assets are only needed on the menu. In other states the
				// load counts as successful once the three models are cached.
				RequestShopItems(() =>
				{
					// チュートリアルの場合、オープニングイベントで使うアセットを先にロードする
					if (m_ShopItemsModel.firstWatching)
					{
						// 直前のBGMの音量がガチャのオープニングまで残らないように FadeOutさせる
						Singleton<Sounds>.I.FadeOutBGM(1.0f);
						// 結果的に、鳴らすとしたらオープニング演出でのワンコーラスのみになる

						RequestInitialEventSounds(() =>
						{
							Request3DModels(() =>
							{
								// On a first viewing, success is counted only after the opening
								// sound and the UI parts have both loaded, because the 3D request
								// is nested inside the sound callback.
								m_LoadSuccessCount++;
							});
						}, () =>
						{
							Debug.LogError("Failed RequestInitialEventSounds"); // For QA.
							LoadingErrorOccured(HTTPRequest2.CreateClientErrorResponse<ResponseModel>(
								ErrorCode.ERR_ASSET_DOWNLOAD_CONNECTION_TIMEOUT,
								Message.Client_error_msg.ERR_CONNECTION_TIMEOUT
								));
						});

						// Runs alongside the sound request, not after it. Its callback is empty,
						// so its outcome never affects the load count.
						RequestShopWatch(() =>
						{
							// 演出中にチュートリアルに進む都合、ここのリクエストは失敗しても進める
						});
					}
					else
					{
						Request3DModels(() =>
						{
							m_LoadSuccessCount++;
						});
					}
				});
			}
			else
			{
				m_LoadSuccessCount++;
			}
		});
	}

	/// <summary>
	/// Returning true after GoHome tells the base class the failure has been handled by leaving for
	/// the home menu.
	/// </summary>
	protected override bool OnLoadDataFailed()
	{
		GoHome();
		return true;
	}

	/// <summary>
	/// Runs the three requests strictly one after another, each inside the previous success
	/// callback. onCompleted runs only when all three return without error, and it runs with all
	/// three models stored.
	/// </summary>
	private void RequsetAndCacheModels(System.Action onCompleted)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>(
			"/user/my",
			new APISuccess<UserMyModel>((userMyModel) =>
			{

				if (userMyModel.IsError())
				{
					LoadingErrorOccured(userMyModel);
					return;
				}

				m_UserMyModel = userMyModel;

				Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>(
				"/chara/list",
				new APISuccess<CharaModels>((chara_model) =>
				{

					if (chara_model.IsError())
					{
						LoadingErrorOccured(chara_model);
						return;
					}

					m_CharaModel = chara_model;

					Singleton<HTTPRequest2>.I.RequestAPI<EquipmentsModel>(
						"/equipment/list",
						new APISuccess<EquipmentsModel>((equipmentsModel) =>
						{

							if (equipmentsModel.IsError())
							{
								LoadingErrorOccured(equipmentsModel);
								return;
							}

							m_EquipmentsModel = equipmentsModel;
							onCompleted();
						}));
				}));
			}));
	}

	private void RequestShopItems(System.Action onCompleted)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<ShopItemsModel>(
			"/shop/items",
			new APISuccess<ShopItemsModel>((shopItemsModel) =>
			{
				if (shopItemsModel.IsError())
				{
					LoadingErrorOccured(shopItemsModel);
					return;
				}

				m_ShopItemsModel = shopItemsModel;
				onCompleted();
			}));
	}

	/// <summary>
	/// Both the error branch and the success branch call onCompleted, so callers continue either
	/// way.
	/// </summary>
	private void RequestShopWatch(System.Action onCompleted)
	{
		var param = new Dictionary<string, string>();
		param.Add("sId", m_ShopItemsModel.shopItems.id.ToString());
		Debug.Log(m_ShopItemsModel.shopItems.id.ToString());
		Singleton<HTTPRequest2>.I.RequestAPI<ShopWatchModel>(
			"/shop/watch",
			param,
			new APISuccess<ShopWatchModel>((shopWatchModel) =>
			{
				if (shopWatchModel.IsError())
				{
					Debug.LogWarning("[Gacha] /shop/watch returned an error.");
					onCompleted();
					return;
				}

				onCompleted();
			}));
	}

	/// <summary>
	/// RequestAdModel is started without a callback. Completion is signalled only by the UI parts
	/// load, so ad models may still be loading when onCompleted runs.
	/// </summary>
	private void Request3DModels(System.Action onCompleted)
	{
		RequestAdModel();

		RequestUIPartsModels(onCompleted
			, () =>
			{
				Debug.LogError("Failed RequestUIPartsModels"); // For QA.
				LoadingErrorOccured(HTTPRequest2.CreateClientErrorResponse<ResponseModel>(
					ErrorCode.ERR_ASSET_DOWNLOAD_CONNECTION_TIMEOUT,
					Message.Client_error_msg.ERR_CONNECTION_TIMEOUT
					));
			});
	}

	public void RequestAdModel()
	{
		var commandList = new List<LoadCommand>();
		// Body equipment is loaded as two models, one with "%s" replaced by m1 and one by f1. For
		// example, a single body item plus one other item produces three load commands.
		var equipments = m_ShopItemsModel.shopItems.GetEquipmentsForAd();
		foreach (var equipment in equipments)
		{
			if (equipment.position == (int)EQUIPMENT_TYPE.BODY)
			{
				// ボディの場合は女男を表示する
				commandList.Add(new LoadCommand(equipment.model.Replace("%s","m1"), equipment.modelVersion));
				commandList.Add(new LoadCommand(equipment.model.Replace("%s","f1"), equipment.modelVersion));
			}
			else
			{
				commandList.Add(new LoadCommand(equipment.model, equipment.modelVersion));
			}
		}
		Singleton<ResourceManager>.I.Load(commandList,
			(holders)=>{
				if (holders != null)
				{
					// Holders are kept for the whole load. Null entries are only logged and are
					// not removed.
					adModelResourceHolders = holders;
					foreach (var key in holders.Keys)
					{
						var holder = holders[key];
						if (holder == null)
						{
							Debug.LogError("[Gacha] Failed to load : " + key);
						}
					}
				}
			}
		);
	}

	// ガチャの演出で使うアセットのリクエスト
	private void RequestUIPartsModels(System.Action onCompleted, System.Action onFailed = null)
	{
		string displayCarPath = "shop/GachaDisplayCar";
		string slimeHigePath = "shop/GachaSlimeHige";
		// The order matters. The showcase entry comes before the display car because
		// OnGachaDisplayCarLoadCompleted attaches the car to m_GachaShowCase, and the callbacks
		// below run in list order.
		var assetsInfo = new List<GachaUIPartsAssetsInfo>()
		{
			new GachaUIPartsAssetsInfo(slimeHigePath, 1, OnGachaSlimeHigeLoadCompleted),
			new GachaUIPartsAssetsInfo(m_ShopItemsModel.shopItems.AssetBundlePath, m_ShopItemsModel.shopItems.AssetBundleVersion, OnGachaShowCaseLoadCompleted),
			new GachaUIPartsAssetsInfo(displayCarPath, 1, OnGachaDisplayCarLoadCompleted),
		};
		// Showcaseの背景(User AssetBundle)と、DLLに含まれる部品(Default AssetBundle)からなる
		List<LoadCommand> commandList = assetsInfo.ConvertAll<LoadCommand>( (info) =>
			{
				// The third argument is false for every UI part. The request then uses each
				// entry's path and version, with the slime and display car fixed at version 1.
				return new LoadCommand(info.path, info.version, false);
			}
		);

		Singleton<ResourceManager>.I.Load(commandList, (holders) =>
			{
				bool isSucceeded = true;
				if (holders != null)
				{
					// Looks up each asset by the path it was requested with. A path missing from
					// holders is skipped and does not count as a failure, while a null dictionary
					// fails the whole load.
					foreach (GachaUIPartsAssetsInfo info in assetsInfo)
					{
						if (holders.ContainsKey(info.path))
						{
							ResourceHolder holder = holders[info.path];
							// The loaded resource is instantiated as a new object. The "as" cast
							// gives null when the resource is not a GameObject, and that case is
							// reported as a failure.
							GameObject obj = UnityEngine.Object.Instantiate(holder.Resource) as GameObject;
							if (obj != null)
							{
								// &= still runs every later callback after a failure, so all parts
								// are attached before onFailed is called once.
								isSucceeded &= info.onCompleteAction(obj);
							}
							else
							{
								Debug.LogError("Can't load " + info.path + " as GameObject.");
								isSucceeded = false;
							}
						}
					}
				}
				else
				{
					isSucceeded = false;
				}

				if (isSucceeded)
				{
					if (onCompleted != null) onCompleted();
				}
				else if (onFailed != null)
				{
					onFailed();
				}
			}
		);
	}

	/// <summary>
	/// オープニングイベント関連の音リソースのリクエスト
	/// </summary>
	/// <param name="onCompleted"></param>
	/// <param name="onFailed"></param>
	private void RequestInitialEventSounds(System.Action onCompleted, System.Action onFailed = null)
	{
		string GachaOpBGMName = BGMClips.BGM_GachaOp_DL.ToString();
		var loadCommands = new List<LoadCommand>()
		{
			new LoadCommand(GachaOpBGMName, 1, false),
		};

		Singleton<ResourceManager>.I.Load(
			loadCommands,
			(holders) =>
			{
				// Success needs the clip name in the holders. The callers get onCompleted only
				// after PrepareBGM finishes preparing that clip.
				if (holders != null
					&& holders.ContainsKey(GachaOpBGMName))
				{
					Singleton<Sounds>.I.PrepareBGM(new List<BGMClips>()
						{
							BGMClips.BGM_GachaOp_DL
						}, onCompleted);
				}
				else if (onFailed != null)
				{
					onFailed();
				}
			});
	}

	private bool OnGachaShowCaseLoadCompleted(GameObject obj)
	{
		GachaShowCase gachaShowCase = obj.GetComponent<GachaShowCase>();
		if (gachaShowCase != null)
		{
			// A showcase from an earlier load is destroyed before being replaced, so repeated
			// loads leave only one instance under the locator.
			if (m_GachaShowCase != null)
			{
				GameObject.Destroy(m_GachaShowCase.gameObject);
			}
			m_GachaShowCase = gachaShowCase;
			m_GachaShowCase.transform.parent = m_GachaShowCaseLocator;
			m_GachaShowCase.transform.ClearLocal();
			// GachaShowCaseで使う値の伝達
			// UI表示物は、現在のデザインではGachaShowCaseに含まれないので手動で紐づける必要がある
			m_GachaEquipmentListDisplay.SetStandStepDefinitions(m_GachaShowCase.displayStandStepDefinitions);
			return true;
		}
		Debug.LogError(obj.name + " doesn't have GachaShowCase.");
		return false;
	}

	/// <summary>
	/// Needs m_GachaShowCase to be set already. The list order in RequestUIPartsModels makes sure
	/// of this.
	/// </summary>
	private bool OnGachaDisplayCarLoadCompleted(GameObject obj)
	{
		GachaDisplayCar gachaDisplayCar = obj.GetComponent<GachaDisplayCar>();
		if (gachaDisplayCar != null)
		{
			// GachaShowCaseの配下に追加するだけでは初期化が行われないのでメソッドで追加する
			m_GachaShowCase.SetDisplayCarModel(gachaDisplayCar);
			return true;
		}
		Debug.LogError(obj.name + " doesn't have GachaDisplayCar.");
		return false;
	}

	private bool OnGachaSlimeHigeLoadCompleted(GameObject obj)
	{
		GachaSlimeHige slimeHige = obj.GetComponent<GachaSlimeHige>();
		if (slimeHige != null)
		{
			if (m_GachaSlimeHige != null)
			{
				GameObject.Destroy(m_GachaSlimeHige.gameObject);
			}
			m_GachaSlimeHige = slimeHige;
			m_GachaSlimeHige.transform.parent = m_GachaSlimeHigeLocator;
			m_GachaSlimeHige.transform.ClearLocal();

			// Replaces each material's shader with whatever Shader.Find returns for the same
			// shader name, including renderers on inactive children.
			foreach (Renderer renderer in m_GachaSlimeHige.GetComponentsInChildren<Renderer>(true))
			{
				renderer.sharedMaterial.shader = Shader.Find(renderer.sharedMaterial.shader.name);
			}

			return true;
		}
		Debug.LogError(obj.name + " doesn't have GachaSlimeHige.");
		return false;
	}

	/// <summary>
	/// Only the Menu state sets up the list. Other states just run the base handler.
	/// </summary>
	protected override void OnLoadedData()
	{
		base.OnLoadedData();
		if (_state != State.Menu)
		{
			return;
		}

		// Adds the single page only when the scroll view is empty, so reloading does not duplicate
		// it. The calls that follow then resize, reset and lay out the view.
		if(ScrollViewHelper.Items.Count <= 0)
		{
			for(int i = 0; i < 1; i++)
			{
				ScrollViewHelper.AddItem(PageLocator.gameObject, false, false);
			}
		}
		ScrollViewHelper.UpdateScrollContentSize(0f, 0f);
		ScrollViewHelper.ScrollView.ResetScrollPos();
		ScrollViewHelper.UpdateStartPosition();
		ScrollViewHelper.RepositionItems(null);

		m_TermsContract.gameObject.SetActive(true);
		m_GachaEquipmentListDisplay.gameObject.SetActive(true);

		m_GachaEquipmentListDisplay.SetEquipmentsData(
			m_ShopItemsModel.shopItems.equipments,
			(equip) =>
			{
				// Taps are ignored while the list is scrolling, so a drag is not taken as opening
				// the detail panel.
				if (ScrollViewHelper.ScrollView.IsScrolling())
				{
					return;
				}
				Menu_EquipmentDetail menuEquipmentDetail = GUIManager.GetMenu<Menu_EquipmentDetail>();
				menuEquipmentDetail.SetEquipmentInfo(this,equip, false, false, false, ()=>{});
				menuEquipmentDetail.OpenPanel("None",true);
			});

		m_GachaEquipmentListDisplay.GenarateListItems();
	}

	/// <summary>
	/// Destroys the gacha root and resets _state to Menu with the controller enabled, so the next
	/// opening starts from the menu.
	/// </summary>
	public override void Close(string animationName)
	{
		iTween.Stop(gameObject);
		GameObject gacha_root = Singleton<GUIBgManager>.I.GetGachaRoot();
		GameObject.Destroy(gacha_root);

		// Close時にFooterメソッドを解除する必要があるので、1つ前に戻る
		GUIManager.CloseFooter();

		_state = State.Menu;
		enabled = true;
		base.Close(animationName);
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject,animationName);
	}

	/// <summary>
	/// Every button under the terms contract is routed to this object, so its presses reach
	/// OnButtonPressed and then TermsContract.PressedButton.
	/// </summary>
	public override void OnOpened()
	{
		base.OnOpened();
		ScrollViewHelper.ScrollView.ResetScrollPos();
		PageLocator.localPosition = Vector3.zero;

		SetDescriveRegulationText();

		// 利用規約ボタンにイベントハンドラーを追加
		foreach(EX2D_Button iButton in m_TermsContract.GetComponentsInChildren<EX2D_Button>())
		{
			iButton.CallBackClass = gameObject;
		}

		// 再挑戦ボタンでガチャ選択画面から始まった場合は、
		// ガチャのローディング中だと思われる。
		// このタイミングでAllShow()を呼んでも表示すべきオブジェクトが見つからずにエラーになるので対策
		if (_state != State.GachaAgain)
		{
			StartInitialEventIfNeeded();
		}
		else
		{
			// In the GachaAgain state the three display objects are hidden here. ShowUI turns them
			// on again after the transition.
			m_GachaShowCase.gameObject.SetActive (false);
			m_GachaEquipmentListDisplay.gameObject.SetActive(false);
			m_GachaSlimeHige.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// 必要であれば通常のガチャの前に演出付きのオープニングを再生する
	/// </summary>
	private void StartInitialEventIfNeeded()
	{
		// The callback runs ShowUI, and it advances the tutorial only when the current tutorial
		// step is matched against Menu_Home.
		initialEventPlayer.StartInitialEvent(this, m_ShopItemsModel, ()=>{
			ShowUI();
			if (Singleton<UITutorialManager>.I.IsMatchMenu(typeof(Menu_Home), string.Empty))
			{
				Singleton<UITutorialManager>.I.Next();
				Singleton<UITutorialManager>.I.OpenTutObjects(this);
			}
		});
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	/// <summary>
	/// The showcase is destroyed and the opening BGM unloaded on every close, and LoadAPIData
	/// builds them again when the menu opens next.
	/// </summary>
	public override void OnClosed()
	{
		if (m_GachaShowCase != null)
		{
			GameObject.Destroy(m_GachaShowCase.gameObject);
		}
		Singleton<Sounds>.I.UnLoadBGM(BGMClips.BGM_GachaOp_DL);
		base.OnClosed();
	}

	public void SetEquipmentsForAds()
	{
		m_GachaShowCase.SetEquipmentsForAds(m_ShopItemsModel.shopItems.GetEquipmentsForAd(), m_CharaModel);
	}

	/// <summary>
	/// Hides the menu controls, background and footer but leaves the showcase, list and slime
	/// objects active. ShowGachaObject hides those separately.
	/// </summary>
	public void HideUI()
	{
		m_ListTimeDisplay.gameObject.SetActive (false);
		m_TextDescriveRegulationPart.SetActive(false);
		m_TermsContract.gameObject.SetActive(false);
		m_ButtonGachaStart.SetActive(false);
		Background.GetComponent<ToggleColorTweener>().Set("Hide");
		GUIManager.GetMenu<Menu_Face>().Close("None");
		// Footerの要素も非表示にする
		GUIManager.CloseFooter();

		if (m_TermsContract != null)
		{
			m_TermsContract.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Turns back on everything HideUI and ShowGachaObject turn off, then starts the open
	/// animations. It opens the footer with OnEscape as its back action.
	/// </summary>
	public void ShowUI()
	{
		m_GachaShowCase.gameObject.SetActive (true);
		m_GachaEquipmentListDisplay.gameObject.SetActive(true);
		m_GachaSlimeHige.gameObject.SetActive (true);
		m_ListTimeDisplay.gameObject.SetActive (true);
		m_TextDescriveRegulationPart.SetActive(true);
		m_TermsContract.gameObject.SetActive(true);
		m_ButtonGachaStart.SetActive(true);
		// 広告用のUIを引っ張ってくる
		SetEquipmentsForAds();
		// UIとDisplayCarのカメラを同調させる
		m_GachaShowCase.SetDisplayCarUITransform();
		m_GachaShowCase.StartOpen(()=>{});
		m_GachaEquipmentListDisplay.StartOpen(()=>{});
		m_GachaSlimeHige.StartOpen(()=>{});
		m_GachaSlimeHige.Idle ();
		SetEquipmentsForAds();

		Background.GetComponent<ToggleColorTweener>().Set("Show");
		againButton.gameObject.SetActive(false);
		m_ListTimeDisplay.ShowLeftTime (m_ShopItemsModel.shopItems.endDateText);

		GUIManager.GetMenu<Menu_Face>().Close("None");

		// フッター
		GUIManager.SetFooterKey("Gacha");
		GUIManager.OpenFooter(this, () => {OnEscape();});
	}

	/// <summary>
	/// Only GOLD is checked here. Outside the tutorial, a balance below the price opens the shop
	/// dialog and nothing is sent. The "No" answer calls OnEscape only when not in the Menu state.
	/// </summary>
	public void SubmitGacha(GACHA_TYPE gachaType, UserMyExtModel userMyExtModel)
	{
		_currentGachaType = gachaType;

		// Check tutorial / check item box.
		bool is_tutorial = false;

		switch (gachaType)
		{
		case GACHA_TYPE.GOLD:
			if(Singleton<UITutorialManager>.I.IsMatchMenu(GetType()) && Singleton<UITutorialManager>.I.IsMatchButton("ButtonCosmoGacha"))
			{
				is_tutorial = true;
			}
			else
			{
				// No gold for gacha.
				if (userMyExtModel.myExt.gold < m_ShopItemsModel.shopItems.price)
				{
					OpenShopDialog(
						() => { GoShop(); },
						() => 
						{
							if (_state != State.Menu)
							{
								OnEscape();
							}
						});
					return;
				}
			}
			break;
		}

		m_FullOfItemBox = false;

		Singleton<GUIManager>.I.DispConnecting();
		// The controller stays disabled until the response arrives. It is enabled again on error
		// here, or by ShowGachaObject's load callback on success.
		enabled = false;

		if (String.IsNullOrEmpty(m_Token) == true)
		{
		    m_Token = Singleton<LoginManager>.I.GenerateToken();
		}

		var param = new Dictionary<string, string>();
		param.Add("abc", m_ShopItemsModel.abc);
		param.Add("sId", m_ShopItemsModel.shopItems.id.ToString());
		param.Add("ts", m_Token);

		Singleton<HTTPRequest2>.I.RequestAPI<ShopGetModel>(
			"/shop/get",
			param,
			new APISuccess<ShopGetModel>((shopGet) =>
			{
				// Error check.
				Singleton<GUIManager>.I.DispConnecting(false);
				m_Token = null;

				var errorCode = shopGet.GetErrorCode();

				// is_tutorial can also be set here, so a tutorial step that becomes current
				// between the check and the response still skips the gold deduction.
				if (errorCode == ErrorCode.SUCCESS)
				{
					if (Singleton<UITutorialManager>.I.IsMatchMenu(GetType()) && Singleton<UITutorialManager>.I.IsMatchButton("ButtonCosmoGacha"))
					{
						Singleton<UITutorialManager>.I.CacheTalk.Close("None");
						Singleton<UITutorialManager>.I.Next ();
						is_tutorial = true;
					}

					Singleton<LocalCacheManager>.I.Equipments.get(equips =>
					{
						// If the item is not sent as a present, the new equipment is added to the
						// cached equipment list. If it is, only the cached home counter goes up by
						// one.
						if (shopGet.isPresent == false)
						{
							// Update local cache equipment list.
							equips.equipments.AddRange(shopGet.equipments);
							Singleton<LocalCacheManager>.I.Equipments.Update(equips);
						}
						else
						{
							// Update local cache user home.
							Singleton<LocalCacheManager>.I.UserHome.get(userHome =>
							{
								userHome.count++;
								Singleton<LocalCacheManager>.I.UserHome.Update(userHome);
							});
						}
					});

					if (is_tutorial == false)
					{
						// Update user gem.
						userMyExtModel.myExt.gold -= m_ShopItemsModel.shopItems.price;
						Singleton<LocalCacheManager>.I.MyExt.Update(userMyExtModel);
					}

					// Fist watching of gacha?
					if (is_tutorial == true && Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.GACHA) == false)
					{
						Singleton<LoginManager>.I.SetTutorialOn(TUTORIAL_FLAG.GACHA);
						Native.TrackPageView(Native.PAGE_TUT, "G");
					}

					// Only the first returned equipment is shown. _state becomes Gacha right after
					// the models start loading, not when the event starts.
					ShowGachaObject(shopGet.equipments[0], gachaType, shopGet.achievement);
					_state = State.Gacha;
				}
				else
				{
					enabled = true;
					Dialog.ErrorDialog(shopGet, (errCode) =>
					{
						if (errCode == ErrorCode.ERR_UNKNOWN)
						{
							GoTitle();
						}
					});
				}
			})
		);
    }

	/// <summary>
	/// Works only from Menu or GachaResult, and reads the current gold first. A tutorial on this
	/// menu in the Menu state skips the confirmation. Otherwise price &lt;= gold opens the
	/// confirmation, so with price 300, gold 300 confirms and gold 299 goes to the shop dialog.
	/// </summary>
	private void SubmitGoldGacha()
	{
		if ((_state != State.Menu)
			&& (_state != State.GachaResult))
		{
			return;
		}

		RequestMyExt((userMyExtModel) =>
		{
			int gachaPrice = m_ShopItemsModel.shopItems.price;
			int playerGold = userMyExtModel.myExt.gold;
			// Tutorial
			if( Singleton<UITutorialManager>.I.IsMatchMenu(GetType())
				&& _state == State.Menu )
			{
				SubmitGacha(GACHA_TYPE.GOLD, userMyExtModel);
			}
			else if (gachaPrice <= playerGold)
			{
				//モード変更前のボタンを押せるようになっているので、抑制
				Dialog.CrystalDialog(GameString.GetString(Message.Common_msg.CONFIRM_COSMO_GACHA),
				                                playerGold, gachaPrice, (buttonType) =>
				{	
					ControllerEnabled = true;
					if (buttonType == EX2D_DialogButtonType.YES)
					{
						switch (_state)
						{
							case State.Menu:
								SubmitGacha(GACHA_TYPE.GOLD, userMyExtModel);
                                break;
							case State.GachaResult:
								// From the result screen a repeat draw first goes back through
								// OnButtonAgainPressed. SubmitGacha runs only once that
								// transition's fade-in is done.
								OnButtonAgainPressed(()=>{
									SubmitGacha (GACHA_TYPE.GOLD, userMyExtModel);});
                                break;
						}
					}
				});
			}
			else
			{
				OpenShopDialog(() =>
				{
					switch (_state)
					{
						case State.Menu:
							GoShop();
							break;
						case State.GachaResult:
							OnButtonAgainPressed(() =>
							{
								GoShop();
							});
						break;
					}
				},() =>
				{
					// Declining from the menu does nothing, declining from the result screen just
					// enables the controller again, and declining from any other state acts as
					// escape.
					switch (_state)
					{
						case State.Menu:
							break;
						case State.GachaResult:
							//モード変更前のボタンを押せるようになっているので、抑制
							ControllerEnabled = true;
							break;
						default:
							OnEscape();
							break;
					}
				});
			}
		});
	}

	private void SubmitMateGacha()
	{
	}

	/// <summary>
	/// Models are loaded before the event plays. A body item loads six variants (%s replaced by m1,
	/// m2, m3, f1, f2 and f3), and any item except a weapon also loads both mannequin heads and
	/// bodies, so a body item needs ten commands in all.
	/// </summary>
	public void ShowGachaObject(EquipmentModel equipment, GACHA_TYPE gacha_type, AchievementModel achievement)
	{
		GachaController gacha_controller = Singleton<GUIBgManager>.I.GetGachaController();
		if(gacha_controller != null)
		{
			// 最初からキャッシュに入っているので、メモリ上から単純に取り出すだけにしたリソースデータも有る
			var loadCommand = new List<LoadCommand>();
			if (equipment.position == (int)EQUIPMENT_TYPE.BODY)
			{
				// ボディの場合は女男を表示する
				loadCommand.Add(new LoadCommand(equipment.model.Replace("%s","m1"), equipment.modelVersion));
				loadCommand.Add(new LoadCommand(equipment.model.Replace("%s","m2"), equipment.modelVersion));
				loadCommand.Add(new LoadCommand(equipment.model.Replace("%s","m3"), equipment.modelVersion));
				loadCommand.Add(new LoadCommand(equipment.model.Replace("%s","f1"), equipment.modelVersion));
				loadCommand.Add(new LoadCommand(equipment.model.Replace("%s","f2"), equipment.modelVersion));
				loadCommand.Add(new LoadCommand(equipment.model.Replace("%s","f3"), equipment.modelVersion));
			}
			else
			{
				loadCommand.Add(new LoadCommand(equipment.model, equipment.modelVersion));
			}
			if (equipment.position != (int)EQUIPMENT_TYPE.WEAPON)
			{
				CharaModel male = CharaModel.GetMannequinModel(GENDER.MALE, m_CharaModel);
				CharaModel female = CharaModel.GetMannequinModel(GENDER.FEMALE, m_CharaModel);
				loadCommand.Add(new LoadCommand(male.head.model, 1));
				loadCommand.Add(new LoadCommand(male.body.model, 1));
				loadCommand.Add(new LoadCommand(female.head.model, 1));
				loadCommand.Add(new LoadCommand(female.body.model, 1));
			}

			Singleton<ResourceManager>.I.Load(loadCommand, (holders)=>{
				enabled = true;
				Singleton<GUIManager>.I.DispConnecting(false);

				// A null result means the load failed. An error dialog is shown and then the game
				// returns to the title.
				if (holders == null)
				{
					Dialog.ErrorDialog(Message.error_msg.ERR_UNKNOWN, GoTitle);
					return;
				}

				HideUI();
				m_GachaShowCase.gameObject.SetActive (false);
				m_GachaEquipmentListDisplay.gameObject.SetActive(false);
				m_GachaSlimeHige.gameObject.SetActive (false);
				gacha_controller.ReserveResource(holders);

				// The character is picked using the equipment's gender. The result coroutine
				// starts only when the controller's event calls back.
				gacha_controller.PlayEvent(m_CharaModel.GetCharaForEquipmentDetail((GENDER)equipment.gender), equipment, () =>
				{
					StartCoroutine(ShowGachaResult(equipment, achievement));
				});

			});
		}
	}

	/// <summary>
	/// Waits 1.6 seconds after the event ends before opening the result panel. _state becomes
	/// GachaResult on the last line, once the panel, achievement and footer are set up.
	/// </summary>
	System.Collections.IEnumerator ShowGachaResult(EquipmentModel equipment, AchievementModel achievement)
	{
		yield return new WaitForSeconds(1.6f);

		Menu_GachaEquipmentDetail menuEquipmentDetail = GUIManager.GetMenu<Menu_GachaEquipmentDetail>();
		menuEquipmentDetail.SetEquipmentInfo(equipment);
		menuEquipmentDetail.OpenPanel("None", true);

		// Unlock achievement.
		NetworkNative.unlockAchievement(achievement);

		// フッター
		GUIManager.OpenFooter(this, () => {OnEscape();});

		// When the item box is full, the again button is shown only after the mail box notice is
		// closed.
		if (m_FullOfItemBox)
		{
			Dialog.Open("none", GameString.GetString(Message.Common_msg.SEND_MAIL_BOX_EQUIP), EX2D_DialogType.OK, (type) =>
			{
				SetActiveAgainButton();
			});
		}
		else
		{
			SetActiveAgainButton();
		}
		if ( Singleton<UITutorialManager>.I.Current != null && Singleton<UITutorialManager>.I.IsMatchMenu(GetType()))
		{
			Singleton<UITutorialManager>.I.OpenTutObjects(this);
		}
		_state = State.GachaResult;
	}

	/// <summary>
	/// Enables input and shows the again button. Commit is called after it is activated.
	/// </summary>
	void SetActiveAgainButton()
	{
		ControllerEnabled = true;
		againButton.gameObject.SetActive(true);
		againButton.Commit();
	}

	/// <summary>
	/// While in Menu this requests MyExt on each update and writes the gold value into the gem
	/// text.
	/// </summary>
	protected override void OnUpdateSub()
	{
		switch (_state)
		{
			case State.Menu:
				RequestMyExt((userMyExtModel) =>
				{
					TextOwnGemValue.text = userMyExtModel.myExt.gold.ToString();
				});
				break;
		}
		base.OnUpdateSub();
	}

	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		ScrollViewHelper.ScrollView.Scroll(inputPosition, deltaPosition);
		return true;
	}

	public override void OnEscape()
	{
		// Escape depends on the state. During the event it asks the controller to skip, from the
		// result it tidies up and goes back to the menu, from GachaAgain it moves back to the menu
		// scene, and in any other state it goes home.
		GachaController gacha_controller = null;
		switch (_state)
		{
			case State.Gacha:
				gacha_controller = Singleton<GUIBgManager>.I.GetGachaController();
				if(gacha_controller != null)
				{
					gacha_controller.SkipNotice();
				}
				break;
			case State.GachaResult:
				CleanupGachaScene();
				gacha_controller = Singleton<GUIBgManager>.I.GetGachaController();
				if(gacha_controller != null)
				{
					gacha_controller.Reset();
				}
				Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
				enabled = true;
				ShowUI();
				_state = State.Menu;
				break;
			// Sets Menu before the transition so that handlers run during it see the menu state.
			// ShowUI runs in the transition's first callback.
			case State.GachaAgain:
				//背景のメニュー画面から始める
				HideUI();
				//再挑戦ボタンを押さない限り、この処理は通らない
				_state = State.Menu;
				Singleton<GUIBgManager>.I.Transition(
					GUIManager.GetMenu<Menu_Gacha>(),
					GUIManager.GetMenu<Menu_Gacha>(),
					() =>
					{
						ShowUI();
					},
					() =>
					{
					},
					GUIBgManager.GachaScene,
					false, true);

				// メニュー開始BGMを流す
				Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
				enabled = true;
				break;
			default:
				GoHome();
				break;
		}
	}

	/// <summary>
	/// Sets Menu first. The transition's first callback tidies up the gacha scene and opens the
	/// face panel on the home menu.
	/// </summary>
	void GoHome()
	{
		_state = State.Menu;
		Singleton<GUIBgManager>.I.Transition(
			this,
			GUIManager.GetMenu<Menu_Home>(),
			() =>
			{
				ShowHomeCallBack();
				GUIManager.GetMenu<Menu_Face>().OpenPanel("None", true);
			},
			() =>
			{
			},
			"bg_02",
			false, true);
	}

	void GoTitle()
	{
		_state = State.Menu;
		ReturnTitle();
	}

	void GoShop()
	{
		Menu_Shop menu_shop = GUIManager.GetMenu<Menu_Shop>();
		menu_shop.EnableBackground(true);
		menu_shop.OpenPanel("None",true);

		// フッター閉じてからショップの戻るを追加
		GUIManager.CloseFooter();
		GUIManager.OpenFooter(menu_shop, LayerMaskDef.GUIOverClip, ()=>{menu_shop.OnEscape();});

		// The back action depends on where the shop was opened. From the menu it only closes the
		// shop and gives the footer back to this menu. From the result screen it also sets Menu,
		// moves to the gacha scene, starts the menu BGM and enables the controller again.
		switch (_state)
		{
			case State.Menu: //MenuからのShopに入っている場合は、Menuに戻れるよう、Meunモード
			menu_shop.EscapeEvent = () =>
			{
				menu_shop.ClosePanel("None");

				GUIManager.CloseFooter();
				GUIManager.OpenFooter(this, () => {OnEscape();});
			};
			break;
			default://ガチャ演出完了後に
			menu_shop.EscapeEvent = () =>
			{
				menu_shop.ClosePanel("None");
				_state = State.Menu;

				Singleton<GUIBgManager>.I.Transition(GUIManager.GetMenu<Menu_Gacha>(),
				                                                   GUIManager.GetMenu<Menu_Gacha>(),
				                                                   () =>
				{
					ShowUI();
				},
				                                                   () =>
				{
				},
				                                                   GUIBgManager.GachaScene,
				                                                   false, true);
				// メニュー開始BGMを流す
				Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
				enabled = true;
			};
			break;
		}
	}

	/// <summary>
	/// Shows a yes/no dialog and calls exactly one of the two actions depending on the answer.
	/// </summary>
	void OpenShopDialog(System.Action OnPressedButtonYes, System.Action OnPressedButtonNo)
	{
		string msg = GameString.GetString(Message.Common_msg.QUEST_RECOVER_ACTION);
		Dialog.Open("FadeIn", msg, EX2D_DialogType.YESNO, (button) =>
		{
			if (button == EX2D_DialogButtonType.YES)
			{
				OnPressedButtonYes();
			}
			else
			{
				OnPressedButtonNo();
			}
		});
	}

	/// <summary>
	/// Only slots 1 and 2 are destroyed. It also hides the result group, the again button and the
	/// terms, and closes the result detail panel.
	/// </summary>
	void CleanupGachaScene()
	{
		//腕に剣を装備した場合、2本目の剣が残ることがあるので初期化
		if (_charas[1] != null){
			Destroy(_charas[1]);
			_charas[1] = null;
		}
		if (_charas[2] != null){
			Destroy(_charas[2]);
			_charas[2] = null;
		}
		GroupResult.SetActive(false);
		againButton.gameObject.SetActive(false);
		m_TermsContract.gameObject.SetActive(false);

		Menu_GachaEquipmentDetail menuEquipmentDetail = GUIManager.GetMenu<Menu_GachaEquipmentDetail>();
		menuEquipmentDetail.ClosePanel("None");
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// All presses are dropped while the list scrolls. Terms buttons are handled before the
		// tutorial filter, so they work during any tutorial.
		if (ScrollViewHelper.ScrollView.IsScrolling())
		{
			return;
		}

		if (iButton.name.StartsWith("Terms"))
		{
			m_TermsContract.PressedButton(iButton.name);
			return;
		}
		// While a tutorial is active, only its expected button on this menu gets through. Presses
		// are blocked completely when the tutorial step belongs to another menu.
		if (Singleton<UITutorialManager>.I.Current != null)
		{
			if (Singleton<UITutorialManager>.I.IsMatchMenu(GetType()))
			{
				if (!Singleton<UITutorialManager>.I.IsMatchButton (iButton.name))
				{
					return;
				}
			}
			else
			{
				return;
			}
		}

		base.OnButtonPressed (iButton);
		switch (iButton.name)
		{
		case "ButtonMateGacha":
		{
		    SubmitMateGacha();
		    break;
		}

		case "ButtonCosmoGacha":
		{
		    SubmitGoldGacha();
		    break;
		}
		case "BannerPoleLocator":
		{

		    break;
		}

		case "ButtonAgain":
		{
			// Repeats the last kind of draw. From GachaResult, SubmitGoldGacha sends the confirmed
			// draw through OnButtonAgainPressed.
			switch (_currentGachaType)
			{
				case GACHA_TYPE.GOLD:
				{
					SubmitGoldGacha();
					break;
				}
				case GACHA_TYPE.MATE:
				{
					SubmitMateGacha();
					break;
				}
			}
		    break;
		}
		}
	}

	/// <summary>
	/// Picks the message argument by orientation. Any orientation not listed leaves the text empty.
	/// </summary>
	void SetDescriveRegulationText()
	{
		string text = string.Empty;
		switch (Singleton<OrientationManager>.I.CurrentMode)
		{
			case OrientationManager.Orientation.LANDSCAPE:
				text = GameString.GetString(Message.Common_msg.GACHA_DESCRIBE_REGLARION,54);
				break;
			case OrientationManager.Orientation.PORTRAIT:
				text = GameString.GetString(Message.Common_msg.GACHA_DESCRIBE_REGLARION,32);
				break;
		}
		m_TextDescriveRegulation.text = text;
	}

	/// <summary>
	/// After rotation the items are laid out again, the scroll and page position are reset, and the
	/// text is set for the new orientation.
	/// </summary>
	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		base.OnOrientationChanged(orientation);
		
		ScrollViewHelper.RepositionItems(null);
		ScrollViewHelper.ScrollView.ResetScrollPos();
		PageLocator.localPosition = Vector3.zero;
		SetDescriveRegulationText();
	}

	/// <summary>
	/// Sets GachaAgain before the transition, so OnOpened on this same menu hides the display
	/// objects instead of playing the opening event. The controller is reset in the first callback,
	/// and OnCompleteFadeIn is passed as the second.
	/// </summary>
	void OnButtonAgainPressed(System.Action OnCompleteFadeIn)
	{
		enabled = false;
		CleanupGachaScene();
		GUIManager.CloseFooter();

		_state = State.GachaAgain;
		Singleton<GUIBgManager>.I.Transition(
			this,
			this,
			() =>
			//Gachaに切り替え
			{
				GachaController gacha_controller = Singleton<GUIBgManager>.I.GetGachaController();
				if(gacha_controller != null)
				{
					gacha_controller.Reset();
				}
			},
			OnCompleteFadeIn,
			GUIBgManager.GachaScene,
			false, true);
	}

	void ShowHomeCallBack()
	{
		CleanupGachaScene();
	}

	/// <summary>
	/// 一フレーム待ってからproc引数のメソッドを実行
	/// </summary>
	/// <param name="proc"></param>
	private void InvokeAtNextFrame(System.Action proc) 
	{
		StartCoroutine(InvokeAtNextFrameImpl(proc));
	}

	private System.Collections.IEnumerator InvokeAtNextFrameImpl(System.Action proc)
	{
		yield return null;	//一フレーム待つ
		if(proc != null) 
		{ 
			proc(); 
		}
	}

	/// <summary>
	/// Links an asset to the callback that attaches it. path is both the load key and the key
	/// looked up in the returned holders, and the callback returns false when the object lacks the
	/// expected component.
	/// </summary>
	private class GachaUIPartsAssetsInfo
	{
		public string path;
		public int version;
		public System.Func<GameObject, bool> onCompleteAction;

		public GachaUIPartsAssetsInfo(string path, int version, System.Func<GameObject, bool> onCompleteAction)
		{
			this.path = path;
			this.version = version;
			this.onCompleteAction = onCompleteAction;
		}
	}
}
