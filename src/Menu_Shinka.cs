/*
 * Runs the equipment evolution screen. Loading fetches the player's profile, characters, equipment
 * and items through a chain of HTTP requests, then lists the equipment that has a next form, each
 * with the share of its materials already held. Picking one shows the base and target equipment,
 * one row per required material with held and needed counts, and the coin cost. The start button
 * is enabled only when the level is at max, every material count is met and money covers the
 * price. Starting sends the evolve request, patches the cached models and the local cache, loads
 * the evolved model's asset bundles, piles the materials on the scale, and a second later fades
 * into the synthesis result menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Message;


/// <summary>
/// 進化メニュー
/// </summary>
public class Menu_Shinka : EX2D_GUIController
{
    #region SerializedFields

    /// <summary>
    /// Holds the ShinkaBaseEquipmentSelectionWindow instance. The locator's own GameObject also
    /// carries the ToggleTransformTweener that slides the window in.
    /// </summary>
    [SerializeField]
    private PrefabLocator baseEquipmentSelectionWindowLocator;
    [SerializeField]
    private PrefabLocator shinkaEquipmentScrollViewLocator;
    /// <summary>
    /// The GouseiItemSelectionScale found here is re-initialised on every base selection. It
    /// receives the consumed materials just before the result transition.
    /// </summary>
    [SerializeField]
    private PrefabLocator itemsSelectionScaleLocator;
    /// <summary>
    /// A scroll on the scale starts only for touches that begin inside this area, checked against
    /// the GUI camera.
    /// </summary>
    [SerializeField]
    private TouchArea itemsSelectionScaleTouchArea;
    [SerializeField]
    private PrefabLocator expCoinWindowLocator;

    /// <summary>
    /// Plays "Show" when a base is selected. Before the result transition it plays "Left" in
    /// portrait or "Right" in landscape.
    /// </summary>
    [SerializeField]
    private ToggleTransformTweener itemNecessaryWindowTween;
    /// <summary>
    /// One locator per material row. Row i shows evolveMaterials[i], and materials beyond the
    /// number of rows get no row.
    /// </summary>
    [SerializeField]
    private PrefabLocator[] _listItemShinkaItemLocators;
    private ListItemShinkaItem[] _listItemShinkaItems;
    /// <summary>
    /// Resolves the row instances on first access and caches them, keeping the locator order so
    /// indexes line up with the material list.
    /// </summary>
    private ListItemShinkaItem[] listItemShinkaItems
    {
        get
        {
            if (_listItemShinkaItems == null)
            {
                _listItemShinkaItems = Array.ConvertAll(_listItemShinkaItemLocators, (l) => l.GetInstance<ListItemShinkaItem>());
            }
            return _listItemShinkaItems;
        }
    }

    //ここから吹き出し
    [SerializeField]
    private PrefabLocator _uIAdviceCharacterWindowLocator;
    /// <summary>
    /// Not cached: GetInstance is called again on every access.
    /// </summary>
    private UIAdviceCharacterWindow uIAdviceCharacterWindow
    {
        get
        {
            return _uIAdviceCharacterWindowLocator.GetInstance<UIAdviceCharacterWindow>();
        }
    }
    //ここまで吹き出し

    [SerializeField]
    private EX2D_Button buttonStartShinka;
    [SerializeField]
    private EX2D_Button buttonTouchToAdvice;

    /// <summary>
    /// Passed to the selection window together with the base equipment info.
    /// </summary>
    [SerializeField]
    private Color colorLevelShort;

    #endregion

    #region InitializeFields


	private Vector3 defaultPerspectiveCameraPosition;
	private Vector3 defaultPerspectiveCameraScale;
	private Quaternion defaultPerspectiveCameraRotation;
    /// <summary>
    /// 進化素材をスケールにつみあげていく演出用に使う、透明カメラ
    /// </summary>
    [SerializeField]
	private Transform perspectiveCameraLocator;

    #endregion

    #region Fields

    private MyModel m_MyModel;
    private CharaModels m_CharaModels;
    private EquipmentsModel m_EquipmentsModel;
    private ItemModels m_ItemModels;

    /// <summary>
    /// Null until OnBaseEquipmentSelected runs for the first time. The start handler returns early
    /// while it is null.
    /// </summary>
    private EquipmentModel selectedBaseEquipmentModel;
    /// <summary>
    /// A one-shot preselection. OnOpened consumes it, and both OnOpened and OnClosed clear it.
    /// </summary>
    private EquipmentModel m_initialEquipmentModel;

    /// <summary>
    /// Blocks a second start while an evolve is in flight. Initialize and the transition callback
    /// in GoShinkaResult set it back to false.
    /// </summary>
    private bool isStarting = false;

    #endregion

    #region Properties

    /// <summary>
    /// Write-only. Setting it before the menu opens makes OnOpened select this equipment straight
    /// away, skipping the list.
    /// </summary>
    public EquipmentModel InitialEquipmentModel
    {
        set { m_initialEquipmentModel = value; }
    }

    #endregion

    #region Initialize

    /// <summary>
    /// Puts every subview into its empty state. It runs from LoadAPIData before any request is
    /// sent, so nothing shows stale data while loading. The orientation handler is called first so
    /// the scroll view is sized before use.
    /// </summary>
    private void Initialize()
    {
        OnOrientationChanged(Singleton<OrientationManager>.I.CurrentMode);

        var shinkaItemSelectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<ShinkaBaseEquipmentSelectionWindow>();
        shinkaItemSelectionWindow.Init();
        shinkaItemSelectionWindow.SetOnBaseWindowSelectedDelegate(this, OnBaseEquipmentWindowPressed);

        // The slide tween is fetched from the locator's own GameObject, not from the prefab
        // instance.
        var slideController = baseEquipmentSelectionWindowLocator.GetComponent<ToggleTransformTweener>();
        slideController.Init();

        itemNecessaryWindowTween.Init();

        var shinkaEquipmentScrollView = shinkaEquipmentScrollViewLocator.GetInstance<ShinkaEquipmentScrollView>();
        shinkaEquipmentScrollView.Init();
        shinkaEquipmentScrollView.SetParentController(this);

        foreach (var listItem in listItemShinkaItems)
        {
            listItem.Init();
            listItem.SetNoItem();
        }

        var itemsSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        itemsSelectionScale.Init();

        var expCoinWindow = expCoinWindowLocator.GetInstance<GouseiExpCoinWindow>();
        expCoinWindow.Reset();

        //吹き出し
        uIAdviceCharacterWindow.Init();

        // The button stays disabled and grey until OnBaseEquipmentSelected finds a ready
        // equipment.
        buttonStartShinka.Disable();
        buttonStartShinka.SetGrayScale(true);

		// Switches rendering to the transparent camera used for the scale animation.
		// EnablePerspectiveCamera turns the GUI manager's perspective camera off in the same call.
		EnablePerspectiveCamera(true);

        isStarting = false;
    }

    #endregion

    #region DisplayLogics

	/// <summary>
	/// 装備・所持アイテム・お金表示
	/// </summary>
    private void ShowViews()
    {
        // Opening always starts on the equipment list. While the list is active, the start and
        // advice buttons are ignored and touches go to the list.
        shinkaEquipmentScrollViewLocator.gameObject.SetActive(true);
		// Needs m_EquipmentsModel and m_ItemModels, which only exist once the load chain has
		// finished.
		SetupShinkaEquipmentScrollView(m_EquipmentsModel, m_ItemModels);
        var expCoin = expCoinWindowLocator.GetInstance<GouseiExpCoinWindow>();
        // The cost is 0 because no base equipment is selected yet.
        expCoin.SetCoin(0, m_MyModel.money);

        ControllerEnabled = true;

        // ---Footerの表示---
        GUIManager.GetMenu<Menu_Face>().Close("None");
        // The footer's back button routes to OnBackButtonPressed. The second callback turns off
        // the perspective camera before going home.
        GUIManager.OpenFooter(this, OnBackButtonPressed, () =>
        {
            EnablePerspectiveCamera(false);
            ShowHome(null, false);
        });
        GUIManager.SetFooterKey("Shinka");
    }
	
	/// <summary>
	/// 所持データをキャッシュ
	/// </summary>
    private void RequestAndCacheModels()
    {
        // The connect count is raised once per load. The success count is raised only at the end
        // of the chain, after all five responses succeed. Any error stops the chain through
        // LoadingErrorOccured without raising it.
        ++m_ConnectCount;
        // The requests are nested, so each is sent only after the previous one succeeds, in this
        // order: my, myext, chara list, equipment list, item list.
        Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/my", (mymodel) =>
        {
            // errorハンドラ
            if (mymodel.IsError())
            {
                LoadingErrorOccured(mymodel);
                return;
            }

            //UserMyModel取得・キャッシュ
            m_MyModel = mymodel.my;

            // This response is only checked for an error; its data is not kept.
            Singleton<HTTPRequest2>.I.RequestAPI<UserMyExtModel>("/user/myext", (myext) =>
            {
                // errorハンドラ
                if (myext.IsError())
                {
                    LoadingErrorOccured(myext);
                    return;
                }

                //キャラ一覧取得・キャッシュ
                Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>("/chara/list", (chara_model) =>
                {
                    if (chara_model.IsError())
                    {
                        LoadingErrorOccured(chara_model);
                        return;
                    }

                    m_CharaModels = chara_model;

                    //装備品一覧取得・キャッシュ
                    Singleton<HTTPRequest2>.I.RequestAPI<EquipmentsModel>("/equipment/list", (equipments) =>
                    {
                        if (equipments.IsError())
                        {
                            LoadingErrorOccured(equipments);
                            return;
                        }

                        m_EquipmentsModel = equipments;

                        // The local item cache is cleared before the item list is requested.
                        Singleton<LocalCacheManager>.I.Items.Clear();

                        Singleton<HTTPRequest2>.I.RequestAPI<ItemModels>("/item/list", (items) =>
                        {
                            if (items.IsError())
                            {
                                LoadingErrorOccured(items);
                                return;
                            }

                            m_ItemModels = items;

                            ++m_LoadSuccessCount;
                        });
                    });
                });
            });
        });
    }

    protected override void LoadAPIData()
    {
        // Views are reset before the requests go out, so the data callbacks fill a clean screen.
        Initialize();

        RequestAndCacheModels();
    }

    protected override bool OnLoadDataFailed()
    {
        // A failed load leaves the screen the same way the back button does.
        OnBackButtonPressed();
        return true;
    }

    protected override void OnLoadedData()
    {
        var titleMenu = GUIManager.GetMenu<Menu_Title>();
        // Moves the title up. The back path that closes this menu moves it lower again.
        titleMenu.SetPositionUpper();
    }

    #endregion
	
    #region EX2D_GUIControllerImplements
	
	public override void OnOpened()
    {
        base.OnOpened();
        // ShowViews activates the list, and OnBaseEquipmentSelected below hides it. That order
        // lets a preselection land directly on the selection view.
        ShowViews();

        if (m_initialEquipmentModel != null)
        {
            OnBaseEquipmentSelected(m_initialEquipmentModel);
            // Cleared so that reopening the menu does not repeat the preselection.
            m_initialEquipmentModel = null;
        }
        
        Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
    }

    public override void OnClosed()
    {
		EnablePerspectiveCamera(false);

        m_initialEquipmentModel = null;
        base.OnClosed();
    }

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        // Buttons are matched by GameObject name, so renaming either object in the scene silently
        // disconnects it.
        switch (iButton.name)
        {
            case "ButtonStartShinka":
                if (shinkaEquipmentScrollViewLocator.gameObject.activeSelf)
                {
                    return;
                }
                OnButtonStartShinkaPressed();
                break;
            case "ButtonTouchToAdvice":
                if (shinkaEquipmentScrollViewLocator.gameObject.activeSelf)
                {
                    return;
                }
                OnButtonTouchToAdvicePressed();
                break;
        }
        
    }


    /// <summary>
    /// Returns true only when the equipment list consumed the touch. Otherwise the scale starts
    /// scrolling only if the touch began inside its area.
    /// </summary>
    protected override bool OnTouchBegan(Vector3 inputPosition)
    {
		if (shinkaEquipmentScrollViewLocator.gameObject.activeSelf)
		{
			var ve = shinkaEquipmentScrollViewLocator.GetInstance<ShinkaEquipmentScrollView>();
			ve.TouchBegan(inputPosition);
            return true;
		}

        //素材選択のスケールをスクロールする
        if (itemsSelectionScaleTouchArea.IsInTouchArea(inputPosition, GUICamera))
        {
            var scale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
            scale.OnTouchBegin(inputPosition);
        }

        return false;
    }

    protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
    {
        // Tiny moves are dropped by squared length. For example, a delta of (2,1) has sqrMagnitude
        // 5 and passes, while (2,0) gives 4 and is ignored.
        if (deltaPosition.sqrMagnitude < 5)
        {
            return false;
        }
        
        if (shinkaEquipmentScrollViewLocator.gameObject.activeSelf)
        {
            var ve = shinkaEquipmentScrollViewLocator.GetInstance<ShinkaEquipmentScrollView>();
            ve.Scroll(inputPosition, deltaPosition);
            return true;
        }

        // The scale receives every move while the list is hidden, even when the touch began
        // outside its area.
        var scale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        scale.OnTouchMoved(inputPosition, deltaPosition);

        return base.OnTouchMoved(inputPosition, deltaPosition);
    }

    protected override bool OnTouchEnded(Vector3 inputPosition)
    {
		if (shinkaEquipmentScrollViewLocator.gameObject.activeSelf)
		{
			var ve = shinkaEquipmentScrollViewLocator.GetInstance<ShinkaEquipmentScrollView>();
			ve.TouchRelease(inputPosition);
			return true;
		}

        //素材選択のスケールをスクロールする
        var scale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        // Release is sent to the scale on every touch end while the list is hidden, and the touch
        // is always reported as handled.
        scale.Release();

        return true;
    }

    public override void OnEscape()
    {
        OnBackButtonPressed();
    }

    /// <summary>
    /// Back works in two levels. On the selection view it only brings the list back. On the list it
    /// transitions to the equipment menu, and that transition closes this menu, clears the GUI
    /// stack, lowers the title and reopens the face panel.
    /// </summary>
    private void OnBackButtonPressed()
    {
        if (shinkaEquipmentScrollViewLocator.gameObject.activeSelf)
        {
            Singleton<GUIBgManager>.I.Transition(
            this,
            GUIManager.GetMenu<Menu_Equipment>(),
            new Action(() =>
            {
                Close("None");

                Singleton<GUIManager>.I.ClearStack();

                var titleMenu = GUIManager.GetMenu<Menu_Title>();
                titleMenu.SetPositionLower();

                // トップメニューを表示します
                GUIManager.GetMenu<Menu_Face>().OpenPanel("None", true);
            }),
            new Action(() =>
            {
            }),
            "bg_party");
        }
        else
        {
            OnBaseEquipmentWindowPressed();
        }
    }

    /// <summary>
    /// The scroll view is resized and re-clipped only when an instance is returned. The base
    /// handler runs afterwards in either case.
    /// </summary>
    public override void OnOrientationChanged(OrientationManager.Orientation orientation)
    {
        var seScrollView = shinkaEquipmentScrollViewLocator.GetInstance<ShinkaEquipmentScrollView>();
        if (seScrollView != null)
        {
            seScrollView.ResizeViews();
            seScrollView.UpdateClipper();
        }

        base.OnOrientationChanged(orientation);
    }

    #endregion

    #region LogicalImplements

    /// <summary>
    /// Shows the list again and hides the advice bubble. It does not clear
    /// selectedBaseEquipmentModel, the start button state or the scale.
    /// </summary>
    private void OnBaseEquipmentWindowPressed()
    {
        shinkaEquipmentScrollViewLocator.gameObject.SetActive(true);
        var shinkaEquipmentScrollView = shinkaEquipmentScrollViewLocator.GetInstance<ShinkaEquipmentScrollView>();
        shinkaEquipmentScrollView.ResizeViews();
        shinkaEquipmentScrollView.UpdateClipper();

        uIAdviceCharacterWindow.Hide();
    }

    /// <summary>
    /// Reached from the list's BaseEquipmentSelected event and from OnOpened's preselection. It
    /// fills the selection view and decides whether evolving can start.
    /// </summary>
    private void OnBaseEquipmentSelected(EquipmentModel equipmentModel)
    {
        selectedBaseEquipmentModel = equipmentModel;

        shinkaEquipmentScrollViewLocator.gameObject.SetActive(false);

        // The progress is the capped share of required material units held; see
        // CalculateProgression.
        float progress = CalculateProgression(equipmentModel, m_ItemModels);

        // Ready needs three things: every material count met, level at or above max, and price not
        // above money. Only equipment passing all three gets an enabled button.
        bool isReady =
            CheckHasEnoughItems(selectedBaseEquipmentModel) &&
            equipmentModel.level >= equipmentModel.maxLevel &&
            selectedBaseEquipmentModel.evolvePrice <= m_MyModel.money;

        var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<ShinkaBaseEquipmentSelectionWindow>();
        selectionWindow.SetBaseEquipmentInfo(this, equipmentModel, colorLevelShort);
        // List entries always have a nextEquipment, because SetupShinkaEquipmentScrollView skips
        // those without one. A preselection set through InitialEquipmentModel does not pass that
        // filter.
        selectionWindow.SetTargetEquipmentInfo(equipmentModel.nextEquipment.ToEquipmentModel());
        selectionWindow.SetProgression(progress);

        var selectionSlide = baseEquipmentSelectionWindowLocator.GetComponent<ToggleTransformTweener>();
        selectionSlide.PlayTween("Show");

        var scale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        // Re-initialised for each selection, so the scale starts empty again.
        scale.Init();

        itemNecessaryWindowTween.PlayTween("Show");
        
        // With 2 materials and 4 rows, rows 0 and 1 show the materials and rows 2 and 3 are set to
        // no item.
        for (int i = 0; i < listItemShinkaItems.Length; i++)
        {
            var listItem = listItemShinkaItems[i];

            if (i < equipmentModel.evolveMaterials.Count)
            {
                var itemMatch = equipmentModel.evolveMaterials[i];

                ItemModel itemModel = m_ItemModels.items.Find((e) => e.id == itemMatch.id);
                // A material missing from the item list counts as 0 held.
                int haveCount = itemModel == null ? 0 : itemModel.count;

                listItem.SetItemInfo(itemMatch.ToItemModel(), haveCount, itemMatch.count);
            }
            else
            {
                listItem.SetNoItem();
            }
        }

        var expCoin = expCoinWindowLocator.GetInstance<GouseiExpCoinWindow>();
        // Shows the selected equipment's price against the player's current money.
        expCoin.SetCoin(selectedBaseEquipmentModel.evolvePrice, m_MyModel.money);

        buttonStartShinka.Enable(isReady);
        buttonStartShinka.SetGrayScale(!isReady);

        if (isReady)
        {
            // A punch-scale tween draws attention only when the button is usable.
            buttonStartShinka.GetComponent<PunchScaleTween>().Play();
        }
    }

    /// <summary>
    /// Re-checks level and money before sending, because the request is the point of no return. The
    /// level test uses != here, while readiness used &gt;=. Each required material is looked up in
    /// the item list, and a missing one logs an error and stops.
    /// </summary>
    private void OnButtonStartShinkaPressed()
    {
        if (selectedBaseEquipmentModel == null)
        {
            return;
        }

        if (isStarting)
        {
            return;
        }

        if (selectedBaseEquipmentModel.maxLevel != selectedBaseEquipmentModel.level)
        {
            Dialog.Open("None", GameString.GetString(Common_msg.MSG_EVOLVE_LEVEL_SHORT), EX2D_DialogType.OK);
            return;
        }

        if (selectedBaseEquipmentModel.evolvePrice > m_MyModel.money)
        {
            Dialog.Open("None", GameString.GetString(Common_msg.MSG_EVOLVE_COST_SHORT), EX2D_DialogType.OK);
            return;
        }

        isStarting = true;

        // Maps each held item model to the count the evolution needs. It is used locally to
        // subtract counts after success and to fill the scale; it is not sent to the server.
        var selectedItems = new Dictionary<ItemModel, int>();
        foreach (EvolveMaterialModel evolveMaterialModel in selectedBaseEquipmentModel.evolveMaterials)
        {
            ItemModel itemModel = m_ItemModels.items.Find((e) => e.id == evolveMaterialModel.id);
            if (itemModel == null)
            {
                Debug.LogError("Item is short! itemId:" + evolveMaterialModel.id);
                return;
            }

            selectedItems.Add(itemModel, evolveMaterialModel.count);
        }

        // Runs in order: evolve request, then asset loads for the evolved equipment, then the
        // scale and window tween, then GoShinkaResult one second later. An error at either request
        // step stops the chain before the visuals.
        RequestEquipmentEvolve(selectedBaseEquipmentModel, selectedItems, (evolveModel) =>
        {
            RequestAssetBundles(m_CharaModels, evolveModel.evolve, (charaModel) =>
            {
                SetItemsToScale(selectedItems);

                switch (Singleton<OrientationManager>.I.CurrentMode)
                {
                    case OrientationManager.Orientation.PORTRAIT:
                        itemNecessaryWindowTween.PlayTween("Left");
                        break;
                    case OrientationManager.Orientation.LANDSCAPE:
                        itemNecessaryWindowTween.PlayTween("Right");
                        break;
                    default:
                        break;
                }
                // Invoke looks the method up by its string name, so renaming GoShinkaResult breaks
                // this call without a compile error.
                Invoke("GoShinkaResult", 1f);
            });
        });
    }


    /// <summary>
    /// Fades to white into Menu_GouseiMain using the gacha scene. The first callback closes the
    /// footer, hides that menu's UI, clears isStarting, switches BGM and advances any running
    /// tutorial. The second callback shows the result. The result menu already received its data in
    /// RequestEquipmentEvolve.
    /// </summary>
    private void GoShinkaResult()
    {
        var gousei_main = GUIManager.GetMenu<Menu_GouseiMain>();

        Singleton<GUIBgManager>.I.TransitionWhiteOut(this, gousei_main, () =>
        {
            GUIManager.CloseFooter();
            gousei_main.HideUI();

            isStarting = false;

            Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Evolve_DL);

            if (Singleton<UITutorialManager>.I.Current != null)
            {
                Singleton<UITutorialManager>.I.Next();
            }

        }, () =>
        {
            gousei_main.DispEvolveResult();

        }, GUIBgManager.GachaScene);
    }

    /// <summary>
    /// Toggles the advice bubble. When it opens, it shows only the first unmet condition, checked
    /// in the order level, materials, coins. If all three are met, nothing is shown.
    /// </summary>
    private void OnButtonTouchToAdvicePressed()
    {
        if (uIAdviceCharacterWindow.IsShow == false)
        {
            if (selectedBaseEquipmentModel.maxLevel > selectedBaseEquipmentModel.level)
            {
                uIAdviceCharacterWindow.SetText(GameString.GetString(Common_msg.MSG_COMPO_EVOLVE_LEVEL_SHORT));
                uIAdviceCharacterWindow.Show();
            }
            else if (CheckHasEnoughItems(selectedBaseEquipmentModel) == false)
            {
                // Two messages joined by a newline: first the missing materials, then the hint to
                // go on quests.
                uIAdviceCharacterWindow.SetText(GameString.GetString(Common_msg.MSG_COMPO_NOT_ENOUGH_EVOLVE_ITEM) + "\n" + GameString.GetString(Common_msg.MSG_COMPO_GO_QUEST));
                uIAdviceCharacterWindow.Show();
            }
            else if (selectedBaseEquipmentModel.evolvePrice > m_MyModel.money)
            {
                uIAdviceCharacterWindow.SetText(GameString.GetString(Common_msg.MSG_COMPO_EVOLVE_COIN_SHORT));
                uIAdviceCharacterWindow.Show();
            }
        }
        else
        {
            uIAdviceCharacterWindow.Hide();
        }
    }

    #endregion
	
    #region RequestLogics

    /// <summary>
    /// ベース装備品のIDを進化APIに送信する。成功すれば、所持データ・装備品・アイテム・キャラクターのキャッシュを更新する。
    /// </summary>
    /// <param name="baseEquipmentModel"></param>
    /// <param name="selectedItems"></param>
    /// <param name="onRequestCompleted"></param>
    public void RequestEquipmentEvolve(EquipmentModel baseEquipmentModel, Dictionary<ItemModel, int> selectedItems, Action<EvolveModel> onRequestCompleted)
    {
        // The connecting indicator is hidden as the first step of the response, before error
        // handling, so it is cleared on both success and failure.
        Singleton<GUIManager>.I.DispConnecting();

        var param = new Dictionary<string, string>();
        // Only the token and the base equipment id are sent. The server decides which materials
        // are consumed.
        param.Add("token", Singleton<LoginManager>.I.GenerateToken());
        param.Add("baseId", baseEquipmentModel.id.ToString());
        Singleton<HTTPRequest2>.I.RequestAPI<EvolveModel>("/equipment/evolve", param, (EvolveModel evolveModel) =>
        {
            Singleton<GUIManager>.I.DispConnecting(false);

            var errorCode = evolveModel.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                // Shows the error dialog. Only an unknown-error result sends the player back to
                // the title, and the completion callback is never called on error.
                Dialog.ErrorDialog(evolveModel, (dialogResult) =>
                {
                    if (dialogResult == ErrorCode.ERR_UNKNOWN)
                    {
                        ReturnTitle();
                    }
                });
                return;
            }

            var gouseiMenu = GUIManager.GetMenu<Menu_GouseiMain>();
            gouseiMenu.m_EvolveModel = evolveModel;
            gouseiMenu.BaseEquipment = baseEquipmentModel;
            // The result menu gets a clone of the character list taken before the character update
            // below, so it holds the pre-evolution characters.
            gouseiMenu.CharaModels = m_CharaModels.Clone();

            //ローカルキャッシュに保存する
            m_MyModel = evolveModel.my;
            Singleton<LocalCacheManager>.I.My.Update(new UserMyModel(evolveModel.my));

            // The base equipment is replaced in place by the evolved one. If its id is not found,
            // the equipment cache is not updated.
            int equipIndex = m_EquipmentsModel.equipments.FindIndex((e) => e.id == baseEquipmentModel.id);
            if (equipIndex != -1)
            {
                m_EquipmentsModel.equipments[equipIndex] = evolveModel.evolve;
                Singleton<LocalCacheManager>.I.Equipments.Update(m_EquipmentsModel);
            }

            // Subtracts the required counts locally. For example, 5 held minus 3 needed leaves 2.
            // Each lookup matches, because selectedItems was built from this same list.
            foreach (var usedItem in selectedItems.Keys)
            {
                var useCount = selectedItems[usedItem];
                m_ItemModels.items.Find((c) => c.id == usedItem.id).count -= useCount;
            }
            Singleton<LocalCacheManager>.I.Items.Update(m_ItemModels);

            // The character entry is replaced only when the response includes a character, matched
            // by charaId.
            if (evolveModel.chara != null)
            {
                var charaIndex = m_CharaModels.charas.FindIndex((c) => c.charaId == evolveModel.chara.charaId);
                m_CharaModels.charas[charaIndex] = evolveModel.chara;
                Singleton<LocalCacheManager>.I.UserChara.Update(m_CharaModels);
            }

            if (onRequestCompleted != null)
            {
                // The caller continues before the achievement unlock is sent.
                onRequestCompleted(evolveModel);
            }
            
            NetworkNative.unlockAchievement(evolveModel.achievement);
        });
    }

    /// <summary>
    /// Picks a display character by the evolved equipment's gender and puts the evolved piece into
    /// its weapon, head or body slot; other types leave the character as is. It then loads bundles
    /// for every non-empty model path. If the holders come back null, an error dialog appears and
    /// onLoadCompleted is not called.
    /// </summary>
    private void RequestAssetBundles(CharaModels charaModels, EquipmentModel equipmentModel, Action<CharaModel> onLoadCompleted)
    {
        var displayChara = charaModels.GetCharaForEquipmentDetail((GENDER)equipmentModel.gender);
        switch (equipmentModel.GetEquipmentType())
        {
            case EQUIPMENT_TYPE.WEAPON:
                displayChara.weapon = equipmentModel.ToWeaponModel();
                break;
            case EQUIPMENT_TYPE.HEAD:
                displayChara.head = equipmentModel.ToHeadModel();
                break;
            case EQUIPMENT_TYPE.BODY:
                displayChara.body = equipmentModel.ToBodyModel();
                break;
        }


        var weaponModelPath = displayChara.GetWeaponModelPath();
        var headModelPath = displayChara.GetHeadModelPath();
        var bodyModelPath = displayChara.GetBodyModelPath();

        // One load command per model path that is not empty, each carrying that part's model
        // version.
        var commands = new List<LoadCommand>();
        if (string.IsNullOrEmpty(weaponModelPath) == false)
        {
            commands.Add(new LoadCommand(weaponModelPath, displayChara.weapon.modelVersion, false));
        }
        if (string.IsNullOrEmpty(headModelPath) == false)
        {
            commands.Add(new LoadCommand(headModelPath, displayChara.head.modelVersion, false));
        }
        if (string.IsNullOrEmpty(bodyModelPath) == false)
        {
            commands.Add(new LoadCommand(bodyModelPath, displayChara.body.modelVersion, false));
        }

        Singleton<ResourceManager>.I.Load(commands,
        (holders) =>
        {
            if (holders == null)
            {
                Dialog.ErrorDialog(error_msg.ERR_UNKNOWN);
                return;
            }

            if (onLoadCompleted != null)
            {
                onLoadCompleted(displayChara);
            }
        },
        null);
    }

    #endregion

    #region Helpers

    private void GoMenuShaker(EquipmentModel baseEquipmentModel, Dictionary<ItemModel, int> selectedItems, EvolveModel evolveModel)
    {
        Close("None");

        var menuGouseiShaker = GUIManager.GetMenu<Menu_GouseiShaker>();
        menuGouseiShaker.SetBaseEquipmentModel(baseEquipmentModel);
        menuGouseiShaker.SetSelectedItems(selectedItems);
        menuGouseiShaker.SetGouseiMode(GOUSEI_MODE.EVOLVE);
        Singleton<GUIBgManager>.I.Transition(this, menuGouseiShaker,
            () =>
            {
                // Footerを消す
                GUIManager.CloseFooter();
                if (Singleton<UITutorialManager>.I.Current != null)
                {
                    Singleton<UITutorialManager>.I.CacheTalk.gameObject.SetActive(false);
                }

            }, () =>
            {
            }, string.Empty);
    }

    /// <summary>
    /// Only equipment with a next form is listed. The dictionary maps each listed item to its
    /// material progress for display.
    /// </summary>
    private void SetupShinkaEquipmentScrollView(EquipmentsModel equipmentModels, ItemModels itemModels)
    {
        var list = new List<EquipmentModel>();
        var hash = new Dictionary<EquipmentModel, float>();

        foreach (var equipment in equipmentModels.equipments)
        {
            if (equipment.nextEquipment == null)
            {
                // 次の形態がなければ処理をスキップ
                continue;
            }

            list.Add(equipment);
            hash.Add(equipment, CalculateProgression(equipment, itemModels));
        }

        var shinkaView = shinkaEquipmentScrollViewLocator.GetInstance<ShinkaEquipmentScrollView>();
        shinkaView.SetEquipments(list, hash, this);
        // The selection event is what leads from the list to OnBaseEquipmentSelected.
        shinkaView.BaseEquipmentSelected += OnBaseEquipmentSelected;
        shinkaView.ResizeViews();
        shinkaView.UpdateClipper();
    }

    /// <summary>
    /// Passes each consumed material with its required count to the scale.
    /// </summary>
    private void SetItemsToScale(Dictionary<ItemModel, int> itemList)
    {
        foreach (var item in itemList.Keys)
        {
            var count = itemList[item];

            var scale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
            scale.SetItem(item, count, false);
        }
    }

    /// <summary>
    /// The two cameras are mutually exclusive: enabling one disables the other.
    /// </summary>
    private void EnablePerspectiveCamera(bool enable)
    {
        perspectiveCameraLocator.camera.enabled = enable;
        Singleton<GUIManager>.I.GUIPerspectiveCamera.enabled = !enable;
    }

	/// <summary>
	/// 装備に必要な素材を何%そろえているか計算する
	/// </summary>
	/// <param name="equipmentModel"></param>
	/// <param name="itemModels"></param>
	/// <returns></returns>
    private float CalculateProgression(EquipmentModel equipmentModel, ItemModels itemModels)
    {
        // Progress counts held units per material capped at the need, divided by the total needed.
        // For example, A×3 with 5 held and B×2 with 0 held gives (3+0)/5 = 0.6. The cap keeps
        // surplus of one material from hiding a shortage of another.
        int totalNecessaryCount = 0;
        int totalNecessaryHaveCount = 0;
        foreach (var necessaryItem in equipmentModel.evolveMaterials)
        {
            totalNecessaryCount += necessaryItem.count;

            var item = itemModels.items.Find((e) => e.id == necessaryItem.id);
            if (item == null)
            {
                continue;
            }

            totalNecessaryHaveCount += Mathf.Min(item.count, necessaryItem.count);
        }

        // No materials means nothing to divide by. The method logs an error and reports 0
        // progress.
        if (totalNecessaryCount == 0)
        {
            Debug.LogError("totalNecessaryCount is zero. " + equipmentModel.name + " might not be able to evolve.");
            return 0f;
        }

        return Mathf.Clamp01((float)totalNecessaryHaveCount / (float)totalNecessaryCount);
    }

    /// <summary>
    /// Returns true only if every required material is held in at least the needed amount; an empty
    /// material list gives true. It reads m_ItemModels rather than taking the items as a parameter.
    /// </summary>
    private bool CheckHasEnoughItems(EquipmentModel equipmentModel)
    {
        bool isCompletedToAllSelect = true;

        foreach (var needItem in equipmentModel.evolveMaterials)
        {
            ItemModel itemModel = m_ItemModels.items.Find((e) => e.id == needItem.id);

            int haveItemCount = (itemModel == null) ? 0 : itemModel.count;
            if (haveItemCount < needItem.count)
            {
                isCompletedToAllSelect = false;
            }
        }

        return isCompletedToAllSelect;
    }

    #endregion
}
