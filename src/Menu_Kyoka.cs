/*
 * Runs an upgrade screen where the player picks one base equipment, places material items on a
 * selection scale, and then moves on to a shaker menu with that choice. Loading chains five API
 * requests that fill the user, character, equipment and item models. OnLoadedData and OnOpened
 * then wire the views and may preselect an equipment passed in through InitialEquipmentModel. Taps
 * reach OnButtonPressed through a raycast in OnUpdateSub. Drags go to whichever view is active
 * through the touch began, moved and ended handlers. currentRemainingCount holds how many of each
 * item are still unplaced, and the scale's front-item events keep it, the count slider, the coin
 * window and the start button in step. RequestEquipmentCompo is public: it loads the display
 * models' asset bundles, posts the upgrade and writes the result back into the local models and
 * caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 強化メニュー
/// </summary>
public class Menu_Kyoka : EX2D_GUIController
{
    //--------------------------------------------------------------------------
	#region Seialize Fields

    [SerializeField]
    private PrefabLocator baseEquipmentSelectionWindowLocator;

    /// <summary>
    /// Locator for the GouseiItemSelectionScale that holds the chosen materials. Initialize
    /// subscribes to its four events, and most of the screen's updates are driven by them.
    /// </summary>
    [SerializeField]
    private PrefabLocator itemsSelectionScaleLocator;

    /// <summary>
    /// Region tested against GUICamera in OnTouchBegan; only touches that begin inside it are
    /// passed to the scale's OnTouchBegin.
    /// </summary>
    [SerializeField]
    private TouchArea itemsSelectionScaleTouchArea;

    /// <summary>
    /// Plus mark that is shown and plays its "Appear" iTween event once a base equipment is set.
    /// OnBaseEquipmentIconPressed hides it again.
    /// </summary>
    [SerializeField]
    private exSprite plusSprite;

    /// <summary>
    /// Locator for the material list. Its ToggleTransformTweener must be in the "Show" state before
    /// item taps are accepted and before touch releases are forwarded to it.
    /// </summary>
    [SerializeField]
    private PrefabLocator itemsScrollViewLocator;

    /// <summary>
    /// Base equipment list. While its GameObject is active, touch began and ended only return true,
    /// container taps are ignored and the back button closes it instead of leaving the menu.
    /// </summary>
    [SerializeField]
    private PrefabLocator _equipmentScrollViewLocator;

    /// <summary>
    /// Slider for the count of the scale's front item. Its CountUpdated event goes to
    /// OnItemCounterValueUpdated, which sets that count on the scale.
    /// </summary>
    [SerializeField]
    private GouseiItemCountSelecter itemCountSelecter;

    /// <summary>
    /// Bonus panel that ShowBonus turns on only when the front material's type matches the base
    /// equipment's type.
    /// </summary>
    [SerializeField]
    private GouseiSynergyBonus gouseiSynergyBonus;

    /// <summary>
    /// Window that shows the total coin cost against the player's money. It is reset and hidden
    /// whenever a new base equipment is being picked.
    /// </summary>
    [SerializeField]
    private PrefabLocator expCoinWindowLocator;

    /// <summary>
    /// Start button. UpdateButtonStartKyoka enables it only when at least one item is placed and
    /// the money covers the cost.
    /// </summary>
    [SerializeField]
    private EX2D_Button buttonStartKyoka;

    // メニュー遷移元の状態に戻すためのカメラデータ
    private Vector3 defaultPerspectiveCameraPosition;
    private Vector3 defaultPerspectiveCameraScale;
    private Quaternion defaultPerspectiveCameraRotation;

    /// <summary>
    /// While this menu is open, the camera under this locator is enabled and the GUIManager
    /// perspective camera is disabled. OnClosed and the footer's home callback swap them back.
    /// </summary>
    [SerializeField]
    private Transform perspectiveCameraLocator;

	#endregion



	//--------------------------------------------------------------------------
	#region Private Fields

    private Dictionary<ItemModel, int> currentRemainingCount;
    
    /// <summary>
    /// Filled by the load chain. money is compared with every cost, and this field is replaced by
    /// the user model returned from a successful upgrade.
    /// </summary>
    private MyModel m_MyModel;
    private CharaModels m_CharaModels;
    private EquipmentsModel m_EquipmentsModel;
    /// <summary>
    /// After loading, this holds only items with a count above zero. The same ItemModel objects are
    /// the keys of currentRemainingCount.
    /// </summary>
    private ItemModels m_ItemModels;

    /// <summary>
    /// Last confirmed base equipment. The back button uses it to redisplay the previous state with
    /// reset set to false, without clearing the scale.
    /// </summary>
    private EquipmentModel m_CurrentSelectEquipmentModel;

    /// <summary>
    /// 初期装備
    /// </summary>
    private EquipmentModel m_initialEquipmentModel;

    /// <summary>
    /// True from the start press until the shaker transition's end callback runs, so repeated
    /// presses cannot start a second transition.
    /// </summary>
    private bool m_GoingNextScene;

    #endregion



    //--------------------------------------------------------------------------
    #region Accessors

    /// <summary>
    /// 装備スクロールビュー
    /// </summary>
    /// <value>The m equipment scroll view.</value>
    private Equip_ScrollView m_EquipmentScrollView {
        // Fetches the instance from the locator on every access instead of storing it.
        get {
            return _equipmentScrollViewLocator.GetInstance<Equip_ScrollView>();
        }
    }

    /// <summary>
    /// Write-only. If set before OnOpened, the menu opens the equipment list, selects this
    /// equipment and then clears it, so it applies to one opening only.
    /// </summary>
    public EquipmentModel InitialEquipmentModel {
        set {
            m_initialEquipmentModel = value;
        }
    }

    #endregion



    //--------------------------------------------------------------------------
    #region exGUIController Methods

    protected override void OnUpdateSub()
    {
        // Turns a released mouse button or an ended first touch into a raycast. A mouse release
        // takes priority over touches, and a frame with neither returns before any raycast.
        base.OnUpdateSub();

        // Placeholder position. Every path that reaches the raycast overwrites it first.
        Vector3 inputPosition = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        if(Input.GetMouseButtonUp(0))
        {
            inputPosition = Input.mousePosition;
        }
        else if (Input.touchCount > 0)
        {

            // Only touch index 0 is considered. Any phase other than Ended stops processing for
            // this frame.
            var touch = Input.GetTouch(0);
            if(touch.phase == TouchPhase.Ended)
                inputPosition = touch.position;
            else
                return;
        }
        else
        {
            return;
        }
        
        // The ray comes from the GUI perspective camera and is limited to 5000 units and
        // GUILayerMask. Hits without an EX2D_Button are ignored.
        Ray ray = Singleton<GUIManager>.I.GUIPerspectiveCamera.ScreenPointToRay(inputPosition);
        RaycastHit hit;

        // 判定
        if (Physics.Raycast(ray, out hit, 5000, GUILayerMask.value))
        {
            var btn = hit.collider.gameObject.GetComponent<EX2D_Button>();
            if (btn == null)
                return;
            OnButtonPressed(btn);
        }

    }

    #endregion



    //--------------------------------------------------------------------------
    #region GUIController Methods

    private void Initialize()
    {
        // Orientation is applied first so that both scroll views are sized and clipped before
        // anything is shown. Then every panel is hidden until a base equipment is chosen.
        OnOrientationChanged(Singleton<OrientationManager>.I.CurrentMode);
        CreateScrollView();
        
        m_EquipmentScrollView.gameObject.SetActive(false);

        var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
        baseEquipmentSelectionWindowLocator.GetComponent<ToggleTransformTweener>().Init();
        selectionWindow.Init();

        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        itemsScrollViewLocator.GetComponent<ToggleTransformTweener>().Init();
        itemsScrollView.Init();
        itemsScrollView.SetParentController(this);
        itemsScrollView.gameObject.SetActive(false);

        var selectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        selectionScale.Init();
        // Each handler is removed before it is added, so running Initialize again (on every
        // LoadAPIData) leaves exactly one subscription per event.
        selectionScale.FrontItemUpdated -= this.OnFrontItemUpdated;
        selectionScale.FrontItemUpdated += this.OnFrontItemUpdated;
        selectionScale.FrontItemChanged -= this.OnFrontItemChanged;
        selectionScale.FrontItemChanged += this.OnFrontItemChanged;
        selectionScale.AllPlatesOccupied -= this.OnSelectionScaleAllPlatesOccupied;
        selectionScale.AllPlatesOccupied += this.OnSelectionScaleAllPlatesOccupied;
        selectionScale.AvailablePlateExists -= this.OnSelectionScaleAvailablePlateExists;
        selectionScale.AvailablePlateExists += this.OnSelectionScaleAvailablePlateExists;

        // The slider is deactivated before Init. Its CountUpdated handler is re-registered in the
        // same remove-then-add way.
        itemCountSelecter.gameObject.SetActive(false);
        itemCountSelecter.Init();
        itemCountSelecter.CountUpdated -= this.OnItemCounterValueUpdated;
        itemCountSelecter.CountUpdated += this.OnItemCounterValueUpdated;
        
        gouseiSynergyBonus.gameObject.SetActive(false);

        var expCoinWindow = expCoinWindowLocator.GetInstance<GouseiExpCoinWindow>();
        expCoinWindow.Reset();
        expCoinWindow.gameObject.SetActive(false);
        
        plusSprite.gameObject.SetActive(false);
        buttonStartKyoka.gameObject.SetActive(false);

        // Swaps rendering to this menu's own perspective camera. The swap is undone in OnClosed
        // and in the footer's home callback.
        perspectiveCameraLocator.camera.enabled = true;
        Singleton<GUIManager>.I.GUIPerspectiveCamera.enabled = false;

        // Clears the transition guard in case an earlier opening ended while a transition was
        // still in progress.
        m_GoingNextScene = false;
    }

    /// <summary>
    /// Resets the UI to its empty state before the request chain starts, so stale selections are
    /// never shown over fresh data.
    /// </summary>
    protected override void LoadAPIData()
    {
        Initialize();
        RequestAndCacheModels();
    }
    
    /// <summary>
    /// Runs after the request chain succeeds. It registers the tap handlers, seeds the remaining
    /// counts, enables input and sets up the footer.
    /// </summary>
    protected override void OnLoadedData()
    {
        var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
        selectionWindow.SetOnIconTappedDelegate(this, OnBaseEquipmentIconPressed);
        selectionWindow.SetDescription(GameString.GetString(Message.Common_msg.TITLE_GOUSEI_BASE));
        // The row tap is dropped while this menu's GameObject is inactive, such as during loading.
        // Otherwise the row's equipment goes to OnBaseEquipmentSelected with a full reset.
        m_EquipmentScrollView.LoadEquip(m_EquipmentsModel.equipments, m_CharaModels, this, null, (EX2D_Button btn) =>
        {
            // ローディング中だったら、イベントを無視
            if (!gameObject.activeSelf) return;

            //リストボタンをタップ時の表示項目変更
            var listItemEquip = btn.GetComponent<ListItemEquipment>();
            var equipmentModel = listItemEquip.equipment;
            OnBaseEquipmentSelected(equipmentModel);
        });

        // 初期化
        currentRemainingCount = new Dictionary<ItemModel, int>();
        // The dictionary is rebuilt on each load with every owned item's count. Dictionary.Add
        // throws if the same key is added twice.
        foreach (ItemModel item in m_ItemModels.items)
        {
            currentRemainingCount.Add(item, item.count);
        }

        // Input is enabled only after the models and handlers are in place.
        ControllerEnabled = true;

        GUIManager.GetMenu<Menu_Face>().Close();
        GUIManager.GetMenu<Menu_Title>().SetPositionUpper();
        // The footer's back action routes through OnBackButtonPressed. Its home action restores
        // the GUI perspective camera before ShowHome.
        GUIManager.OpenFooter(this, OnBackButtonPressed, () =>
        {
            perspectiveCameraLocator.camera.enabled = false;
            Singleton<GUIManager>.I.GUIPerspectiveCamera.enabled = true;
            ShowHome();
        });
        GUIManager.SetFooterKey("Kyoka");
    }

    public override void OnOpened()
    {
        base.OnOpened();
        // The tutorial check runs only when no tutorial is active yet, and it receives the loaded
        // equipment model.
        Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
        if (Singleton<UITutorialManager>.I.Current == null)
        {
            Singleton<UITutorialManager>.I.CheckUserState(this, null, null, m_EquipmentsModel);
        }

        if (Singleton<UITutorialManager>.I.Current != null)
        {
            // With an active tutorial, owned item counts are summed. For counts 2 and 1 the sum is
            // 3 and the tutorial objects open; a sum of 0 clears the tutorial because there is
            // nothing to place.
            int all_cnt = 0;
            m_ItemModels.items.ForEach((ItemModel item) => {
                all_cnt += item.count;
            });

            if(all_cnt <= 0)
            {
                Singleton<UITutorialManager>.I.Current = null;
            }
            else
            {
                Singleton<UITutorialManager>.I.OpenTutObjects(this);
            }
        }

        // 初期装備が指定されていれば、装備をセットする
        if (m_initialEquipmentModel != null) {
            // Opens the equipment list and then selects the given equipment, which closes the list
            // again and fills the screen.
            OnBaseEquipmentIconPressed();
            OnBaseEquipmentSelected(m_initialEquipmentModel);
            // Cleared so that a later opening without a new assignment does not reselect it.
            m_initialEquipmentModel = null;
        } else {
            // ここでいったんアニメーションを止めておかないと、メニューを生成したの瞬間にアニメーションが始まってしまい
            // ユーザに「タップ」を促す挙動にできない
            var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
            // Without a preset equipment, the selection window plays its attraction animation to
            // invite a tap.
            selectionWindow.StartAttractionAnimation();
        }
    }

    /// <summary>
    /// Requests user, extended user, characters, equipment and items one after another, each inside
    /// the previous success callback. Any error calls LoadingErrorOccured and stops the chain.
    /// m_ConnectCount rises by one here, and m_LoadSuccessCount rises by one only after the last
    /// request succeeds.
    /// </summary>
    private void RequestAndCacheModels() {
        // リクエストしてキャッシュする
        m_ConnectCount++;
        // ユーザモデルの取得
        Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/my", (UserMyModel mymodel) =>
        {
            if (mymodel.IsError())
            {
                LoadingErrorOccured(mymodel);
                return;
            }
            m_MyModel = mymodel.my;

            // ユーザモデルの拡張情報の取得
            // ユーザレベルを取るためだけに使っている(後のユーザレベル判定で必要になるため)
            Singleton<HTTPRequest2>.I.RequestAPI<UserMyExtModel>("/user/myext", (UserMyExtModel myext) =>
            {
                // The extended user result is only checked for errors and is not stored.
                if (myext.IsError())
                {
                    LoadingErrorOccured(myext);
                    return;
                }
                
                // キャラモデルの取得
                Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>("/chara/list", (CharaModels chara_model) =>
                {
                    if (chara_model.IsError())
                    {
                        LoadingErrorOccured(chara_model);
                        return;
                    }
                    m_CharaModels = chara_model;

                    // 装備モデルの取得
                    Singleton<HTTPRequest2>.I.RequestAPI<EquipmentsModel>("/equipment/list", (EquipmentsModel equipments) =>
                    {
                        if (equipments.IsError())
                        {
                            LoadingErrorOccured(equipments);
                            return;
                        }
                        m_EquipmentsModel = equipments;

                        // LocalCacheのItemデータを初期化する
                        Singleton<LocalCacheManager>.I.Items.Clear();

                        // アイテムモデルの取得
                        Singleton<HTTPRequest2>.I.RequestAPI<ItemModels>("/item/list", (ItemModels items) =>
                        {
                            if (items.IsError())
                            {
                                LoadingErrorOccured(items);
                                return;
                            }

                            m_ItemModels = items;

                            // 数が0のアイテムは削除
                            m_ItemModels.items = m_ItemModels.items.FindAll((ItemModel e) =>
                            {
                                return e.count > 0;
                            });
                            // Counts the whole chain as one success, matching the single increment
                            // of m_ConnectCount.
                            m_LoadSuccessCount++;

                        }, null, false);

                    }, null, false);

                }, null, false);

            }, null, false);

        }, null, false);
    }



    /// <summary>
    /// 読み込み時のエラー処理
    /// </summary>
    /// <returns><c>true</c>, if data failed was loaded, <c>false</c> otherwise.</returns>
    protected override bool OnLoadDataFailed()
    {
        // A load failure navigates back the same way as the back button and reports that the
        // failure was handled.
        OnBackButtonPressed();
        return true;
    }

    /// <summary>
    /// ボタンのイベントを処理する
    /// </summary>
    /// <param name="iButton">I button.</param>
    public override void OnButtonPressed(EX2D_Button iButton)
    {
        // ボタンにセットされたコンポーネントを取得する
        var itemModelContainer = iButton.GetComponent<GouseiItemModelContainer>();
        // Taps on material containers are ignored while the equipment list is open. Otherwise the
        // material list is hidden.
        if (itemModelContainer != null)
        {
            if (m_EquipmentScrollView.gameObject.activeSelf)
                return;

            OnItemModelContainerSelected(itemModelContainer);
        }

        // Dispatch is by GameObject name, so it also runs for a button that carried a container
        // component.
        switch (iButton.name)
        {
            case "ButtonStartKyoka":
                OnButtonStartKyokaPressed();
                break;
        }

    }

    /// <summary>
    /// Returning true claims the touch. An active tutorial gives up every touch so the tutorial can
    /// handle input.
    /// </summary>
    protected override bool OnTouchBegan(Vector3 inputPosition)
    {
        if (Singleton<UITutorialManager>.I.Current != null)
            return false;

        // 装備スクロールビューが開いているときは左半分のスクロールはしない
        if (m_EquipmentScrollView.gameObject.activeSelf) {
            return true;
        }

        // ここで素材の枚数を選択する処理が呼ばれ、素材枚数の選択中は他の入力を受け付けない
        if (itemCountSelecter.gameObject.activeSelf && itemCountSelecter.IsInSliderArea(inputPosition)) {
            // When the touch lands on the count slider, only the slider starts tracking and
            // nothing else begins.
            itemCountSelecter.TouchBegan(inputPosition);
            return true;
        }


        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        // The material list and the scale can both start from the same touch, because neither
        // branch returns.
        if (itemsScrollView.gameObject.activeSelf && itemsScrollView.IsInScrollAreaHeight(inputPosition))
            itemsScrollView.TouchBegan(inputPosition);

        if (itemsSelectionScaleTouchArea.IsInTouchArea(inputPosition, GUICamera))
        {
            var itemsSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
            itemsSelectionScale.OnTouchBegin(inputPosition);
        }

        return false;
    }

    /// <summary>
    /// The slider follows every move, even very small ones, before the distance threshold below is
    /// applied.
    /// </summary>
    protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
    {
        if (Singleton<UITutorialManager>.I.Current != null)
            return false;

        // 素材枚数の変更中に素材枚数スライダーをスクロールする
        if (itemCountSelecter.gameObject.activeSelf) {
            itemCountSelecter.TouchUpdated(inputPosition);
        }

        // Moves with a squared length under 5 are ignored. A delta of (2,0) gives 4 and is
        // skipped; (2,1) gives 5 and is processed.
        if (deltaPosition.sqrMagnitude < 5f)
            return false;

        // 装備スクロールビューが開いているときは左半分のスクロールはしない
        if (m_EquipmentScrollView.gameObject.activeSelf) {
            // The equipment list consumes the drag, and the material list and the scale do not
            // move.
            m_EquipmentScrollView.scrollView.Scroll(inputPosition, deltaPosition);
            return true;
        }

        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        if (itemsScrollView.gameObject.activeSelf)
            itemsScrollView.Scroll(inputPosition, deltaPosition);

        var itemsSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        // The scale receives every drag that passes the threshold while the equipment list is
        // closed.
        itemsSelectionScale.OnTouchMoved(inputPosition, deltaPosition);

        return base.OnTouchMoved(inputPosition, deltaPosition);
    }

    protected override bool OnTouchEnded(Vector3 inputPosition)
    {        
        // 装備スクロールビューが開いているときは左半分のスクロールはしない
        if (m_EquipmentScrollView.gameObject.activeSelf) {
            // While the equipment list is open, releases are not forwarded to the material list,
            // the slider or the scale.
            return true;
        }

        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        var toggleTransformTweener = itemsScrollViewLocator.GetComponent<ToggleTransformTweener>();
        
        // The material list receives the release only while its tweener is in the "Show" state,
        // which avoids acting on a list that is hidden or still animating.
        if (toggleTransformTweener.CurrentTransformName == "Show")
        {
            itemsScrollView.TouchRelease(inputPosition);
        }

        if (itemCountSelecter.gameObject.activeSelf) {
            itemCountSelecter.TouchReleased(inputPosition);
        }
        

        var itemsSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        // The scale is always released so that a drag begun on it cannot remain held.
        itemsSelectionScale.Release();

        return true;
    }

    public override void OnEscape()
    {
        OnBackButtonPressed();
    }

    private void OnBackButtonPressed() {
        // 装備選択中だったら、状態を戻すだけ
        if (m_EquipmentScrollView.gameObject.activeSelf) {
            // From the equipment list, the previous base equipment is redisplayed with reset
            // false, which keeps the placed materials.
            if (m_CurrentSelectEquipmentModel != null)
                OnBaseEquipmentSelected(m_CurrentSelectEquipmentModel, false);

            m_EquipmentScrollView.gameObject.SetActive(false);
            return;
        }

        // 一つ戻る
        Singleton<GUIBgManager>.I.Transition
        (
            this,
            GUIManager.GetMenu<Menu_Equipment>(),
            () =>
            {
                // Runs during the transition to Menu_Equipment. It closes this menu, clears the
                // GUI stack and restores the title and face panels.
                Close();
                Singleton<GUIManager>.I.ClearStack();
                GUIManager.GetMenu<Menu_Title>().SetPositionLower();
                GUIManager.GetMenu<Menu_Face>().OpenPanel();
            },
            () =>
            {
            }
            , "bg_party"
            , false
            , true
        );
    }

    public override void OnClosed() {
        // Restores the GUI perspective camera and clears the selection and preset equipment so
        // that the next opening starts empty.
        perspectiveCameraLocator.camera.enabled = false;
        Singleton<GUIManager>.I.GUIPerspectiveCamera.enabled = true;
        m_CurrentSelectEquipmentModel = null;
        GUIManager.GetMenu<Menu_Title>().SetPositionLower();
        m_initialEquipmentModel = null;
        base.OnClosed();
    }


    public override void OnOrientationChanged(OrientationManager.Orientation orientation)
    {
        base.OnOrientationChanged(orientation);
        // Both scroll views are resized or re-clipped for the new orientation. Initialize calls
        // this before they are shown.
        m_EquipmentScrollView.UpdateClipper(true);

        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        itemsScrollView.ResizeViews();
        itemsScrollView.UpdateClipper();
    }

    #endregion

    /// <summary>
    /// Opens the base equipment list. During a tutorial it continues only when the tutorial's
    /// current button is "BaseListItemEquipment", and then it advances the tutorial.
    /// </summary>
    private void OnBaseEquipmentIconPressed()
    {
        // 装備スクロールビューが開いているときはタップ処理はしない
        if (m_EquipmentScrollView.gameObject.activeSelf) {
            return;
        }

        if (Singleton<UITutorialManager>.I.Current != null)
        {
            if (Singleton<UITutorialManager>.I.CheckTutorialButton(this, "BaseListItemEquipment"))
                Singleton<UITutorialManager>.I.Next();
            else
                return;      
        }

        // The material list is hidden while the equipment list is open, and the plus mark and coin
        // window are reset until a new base is confirmed.
        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        itemsScrollView.gameObject.SetActive(false);
        m_EquipmentScrollView.gameObject.SetActive(true);
        m_EquipmentScrollView.enabled = true;
        m_EquipmentScrollView.Open(this, true, true);
        m_EquipmentScrollView.ResizeViews();
        m_EquipmentScrollView.UpdateClipper(true);

        var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
        // Stops the animation that invites the first tap, because the player has already tapped.
        selectionWindow.StopAttractionAnimation();

        plusSprite.gameObject.SetActive(false);

        var expCoinWindow = expCoinWindowLocator.GetInstance<GouseiExpCoinWindow>();
        expCoinWindow.Reset();
        expCoinWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// 装備カードが選択されたときの処理
    /// </summary>
    /// <param name="equipmentModel">Equipment model.</param>
    private void OnBaseEquipmentSelected(EquipmentModel equipmentModel, bool reset = true) {
        // A tap that arrives while either list is still scrolling is treated as part of the drag
        // and ignored.
        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        if (m_EquipmentScrollView.IsScroll() || itemsScrollView.IsScroll()) {
            return;
        }

        if (Singleton<UITutorialManager>.I.Current != null)
        {
            // During a tutorial, the selection goes ahead only when the current tutorial button is
            // "ListItemEquipment".
            if (Singleton<UITutorialManager>.I.CheckTutorialButton(this, "ListItemEquipment"))
                Singleton<UITutorialManager>.I.Next();
            else
                return;
        }

        m_CurrentSelectEquipmentModel = equipmentModel;

        // 装備スクロールビューを閉じる
        m_EquipmentScrollView.gameObject.SetActive(false);

        // With reset true, the scale is reinitialised, the material list is rebuilt and every
        // remaining count returns to the owned count. Any materials placed for the previous base
        // are dropped.
        if (reset)
        {
            var selectBase = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
            selectBase.Init();

            // 素材リストの更新
            itemsScrollView.SetItems
            (
                m_ItemModels.items,
                this,
                (ListItemItem listItemMaterial) => { OnItemSelected(listItemMaterial); },
                () =>
                {
                    // 素材リストが更新された際に呼ばれる処理
                    itemsScrollViewLocator.GetComponent<ToggleTransformTweener>().PlayTween("Show");
                    // Runs after the material list is rebuilt. It marks materials matching the
                    // base equipment's type, then shows the plus mark and the start button.
                    itemsScrollView.SetSynergy(equipmentModel.GetMaterialType());

                    // プラスマークを表示する
                    plusSprite.gameObject.SetActive(true);
                    iTweenEvent.GetEvent(plusSprite.gameObject, "Appear").Play();

                    // 合成開始ボタンを表示
                    buttonStartKyoka.gameObject.SetActive(true);
                    UpdateButtonStartKyoka();
                }
            );

            itemCountSelecter.Init();
            itemCountSelecter.gameObject.SetActive(false);

            gouseiSynergyBonus.gameObject.SetActive(false);

            // 初期化
            foreach (ItemModel item in m_ItemModels.items)
            {
                // Restores each item's remaining count to its owned count, to match the scale
                // emptied by Init above.
                currentRemainingCount[item] = item.count;
            }

            // 装備の基礎情報を表示する
            var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
            selectionWindow.StopAttractionAnimation();
            selectionWindow.Init();
            selectionWindow.SetEquipmentInfo(this, equipmentModel);
            // The selection window's synergy flag follows whether the material list holds any item
            // of the base equipment's material type.
            bool isSynergy = itemsScrollView.HasSynergy(equipmentModel.GetMaterialType());
            selectionWindow.SetSynergy(isSynergy);
            baseEquipmentSelectionWindowLocator.GetComponent<ToggleTransformTweener>().PlayTween("Show");

            var expCoinWindow = expCoinWindowLocator.GetInstance<GouseiExpCoinWindow>();
            expCoinWindow.gameObject.SetActive(true);
            // Recalculates cost and experience for the new base. Right after a reset the scale is
            // empty, so both start from the empty selection.
            UpdateExpCoinWindow();
        }
        else
        {
            // すでに設定されている場合はセットしなおす必要がないので、表示だけする
            itemsScrollView.gameObject.SetActive(true);

            // プラスマークを表示する
            plusSprite.gameObject.SetActive(true);
            iTweenEvent.GetEvent(plusSprite.gameObject, "Appear").Play();

            buttonStartKyoka.gameObject.SetActive(true);
            UpdateButtonStartKyoka();
        }
    }


    /// <summary>
    /// Handles a tap on a material row: it adds one unit to the scale, or brings an exhausted item
    /// to the front.
    /// </summary>
    private void OnItemSelected(ListItemItem listItemMaterial)
    {
        if (Singleton<UITutorialManager>.I.Current != null)
        {
            // While the tutorial's current button is "ButtonStartKyoka", further material taps are
            // ignored.
            if(Singleton<UITutorialManager>.I.CheckTutorialButton(this, "ButtonStartKyoka"))
                return;
        }

        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        var toggleTransformTweener = itemsScrollViewLocator.GetComponent<ToggleTransformTweener>();
        // The tap is accepted only while the material list is fully in its "Show" state and the
        // tapped item is actually displayed.
        if (toggleTransformTweener.CurrentTransformName != "Show")
            return;

        if (!itemsScrollView.IsDisplayed(listItemMaterial.GetItemInfo()))
        {
            return;
        }

        var itemModel = listItemMaterial.GetItemInfo();
        // A negative remaining count stops here.
        if (currentRemainingCount[itemModel] < 0)
        {
            // 0以上でない場合は弾く
            return;
        }
        else if (currentRemainingCount[itemModel] == 0)
        {
            // With nothing left to place, the tap focuses the scale on that item instead. The item
            // comparison uses material type and rarity, not identity.
            var itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
            var currentSelectedItem = itemSelectionScale.GetCurrentFrontItem();
            if (currentSelectedItem == null || currentSelectedItem.GetMaterialType() != itemModel.GetMaterialType() || currentSelectedItem.GetRarity() != itemModel.GetRarity())
            {
                // 選択したアイテムを最初に持ってきて、集中表示する
                itemSelectionScale.SetItemFront(itemModel);
            }
            return;
        }


        // 合計数が3個以上になる場合はチュートリアルを次に進める
        if (Singleton<UITutorialManager>.I.Current != null)
        {
            // Sums the units already on the scale. If the scale holds 2 units, this tap makes 3,
            // which advances the tutorial.
            int count = 0;
            var dic = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>().GetSelectedItems();
            foreach (ItemModel key in dic.Keys)
            {
                count += dic[key];
            }

            // 3回超えには強化画面に待機するようにする
            if(count+1 >= 3)
            {
                Singleton<UITutorialManager>.I.Next();
            }
            // 一応所持アイテム数もチェックする
            else
            {
                // With fewer than 3 units, the tutorial also advances once this tap places every
                // owned unit. For example, with 2 owned and 1 placed, 1+1 >= 2.
                int cnt_all = 0;
                m_ItemModels.items.ForEach((ItemModel item) => {
                    cnt_all += item.count;
                });

                if(count+1 >= cnt_all)
                {
                    Singleton<UITutorialManager>.I.Next();
                }
            }
        }

        AddItemToScale(itemModel);
    }

    /// <summary>
    /// フロントアイテムの素材数が更新されたときに呼ばれる処理
    /// </summary>
    /// <param name="itemModel"></param>
    /// <param name="count"></param>
    private void OnFrontItemUpdated(ItemModel itemModel, int count) {
        // Called when the front item's count changes. It refreshes the slider, the coin and
        // experience totals and the start button, and shows the bonus without its entrance
        // animation.
        UpdateItemCountSelecter(itemModel, count);
        UpdateExpCoinWindow();
        UpdateButtonStartKyoka();

        if (count > 0)
        {
            ShowBonus(itemModel, false);
        }
    }

    /// <summary>
    /// フロントアイテムが変更されたときに呼ばれる処理
    /// </summary>
    /// <param name="itemModel">Item model.</param>
    /// <param name="count">Count.</param>
    private void OnFrontItemChanged(ItemModel itemModel, int count, bool isFirst) {
        // Called when a different item becomes the front item. A null item or a count of zero
        // hides the bonus and skips the slider animation.
        UpdateItemCountSelecter(itemModel, count);

        // 0以下の場合はシナジーボーナスを消す
        if (itemModel == null || count <= 0) {
            gouseiSynergyBonus.gameObject.SetActive(false);
            UpdateExpCoinWindow();
            UpdateButtonStartKyoka();
            return;
        }

        // 素材を選択する開く
        itemCountSelecter.StartAppearAnimation();

        // The bonus is shown with its entrance animation, unlike OnFrontItemUpdated.
        if (count > 0)
        {
            ShowBonus(itemModel, true);
        }

        // フロント素材が最初の一回目でない場合は表示処理
        if (!isFirst) {
            // 素材リストが表示されていないときは最初に移動する
            var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
            // After the first front item, the material list scrolls so that the new front item is
            // visible.
            if (!itemsScrollView.IsDisplayed(itemModel)) {
                itemsScrollView.SetItemTop(itemModel);
            }
        }

        UpdateExpCoinWindow();
        UpdateButtonStartKyoka();
    }

    /// <summary>
    /// ItemCounterのカウントが更新されたときに呼ばれる処理
    /// </summary>
    /// <param name="itemModel">Item model.</param>
    /// <param name="count">Count.</param>
    private void OnItemCounterValueUpdated(ItemModel itemModel, int count) {
        // Applies the slider's value to the scale. The slider's item must match the front item by
        // material type and rarity, otherwise nothing happens.
        var itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();

        var frontItemModel = itemSelectionScale.GetCurrentFrontItem();
        if (itemModel == null) {
            Debug.LogError("[Menu_Kyoka] ItemCountSelecter does not have itemModel");
            return;
        }

        if (frontItemModel == null) {
            return;
        }

        if (frontItemModel.GetMaterialType() != itemModel.GetMaterialType() || frontItemModel.GetRarity() != itemModel.GetRarity()) {
            return;
        }

        // A positive count sets that exact count on the scale. Zero removes every unit of the item
        // and hides the slider.
        if (count > 0) {
            SetItemToScale(frontItemModel, count);

            // 素材を選択したときにちょっと拡大するアニメーション
            itemCountSelecter.StartCountUpAnimation();
        } else {
            RemoveItemFromScale(frontItemModel);

            itemCountSelecter.ResetTween();
            itemCountSelecter.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// 選択用の台座が全部埋まったときに呼ばれる処理
    /// </summary>
    private void OnSelectionScaleAllPlatesOccupied() {
        // With every plate occupied, all materials are disabled in the list and then the placed
        // ones are marked again.
        SetItemScrollViewSelection(true);
    }

    /// <summary>
    /// 選択用の台座に、選択可能なスペースが出来たときに呼ばれる処理
    /// </summary>
    private void OnSelectionScaleAvailablePlateExists() {
        SetItemScrollViewSelection(false);
    }

    /// <summary>
    /// アイテムスクロールビュー内でアイテムが選択された時に呼ばれる処理
    /// </summary>
    /// <param name="container"></param>
    private void OnItemModelContainerSelected(GouseiItemModelContainer container)
    {
        // Containers without an item are ignored. Otherwise the material list is closed.
        ItemModel itemModel = container.GetItemInfo();
        if (itemModel == null) {
            return;
        }

        // 素材画面を閉める
        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        itemsScrollView.gameObject.SetActive(false);
    }

    private void OnButtonStartKyokaPressed()
    {
        // Checks run in this order: transition in progress, missing base, empty selection, not
        // enough coins, base already at max level. The first that fails shows its dialog and
        // stops.
        if (m_GoingNextScene)
            return;

        var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
        var baseEquipmentModel = selectionWindow.GetEquipmentInfo();
        var itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        var selectedItems = itemSelectionScale.GetSelectedItems();

        if (baseEquipmentModel == null) {
            Dialog.Open("None", GameString.GetString(Message.error_msg.ERR_UNKNOWN)[0], EX2D_DialogType.OK, null);
            return;
        }

        if (selectedItems.Count == 0) {
            Dialog.Open("None", GameString.GetString(Message.Common_msg.MSG_UNSELECT_COMPO_ITEM), EX2D_DialogType.OK, null);
            return;
        }

        // Uses the same cost calculation as the coin window, so the dialog matches the displayed
        // total.
        if (CalculateTotalCostCoin(baseEquipmentModel, selectedItems) > m_MyModel.money) {
            Dialog.ErrorDialog(Message.error_msg.ERR_EQUIPMENT_COMPO_LACK_MONEY, () => { });
            return;
        }

        if (baseEquipmentModel.level >= baseEquipmentModel.maxLevel) {
            Dialog.OKDialog(GameString.GetString(Message.Common_msg.MSG_COMPO_LEVEL_MAX), () => { });
            return;
        }

        GoMenuShaker(baseEquipmentModel, selectedItems);
    }

    /// <summary>
    /// 強化リクエストを要求する
    /// </summary>
    public void RequestEquipmentCompo(EquipmentModel baseEquipmentModel, Dictionary<ItemModel, int> selectedItems, int shakeCount, Action<CompoModel> onRequestCompleted, Action<CompoModel> onRequestFailed)
    {
        // 通信中オブジェクトの表示とタップ領域の制御
        Singleton<GUIManager>.I.DispConnecting(true, true, LayerMaskDef.GUIClip);

        // The display model's asset bundles are loaded first. The compo request is sent only from
        // their completion callback.
        RequestAssetBundles(m_CharaModels, baseEquipmentModel, (CharaModel charaModel) => {
            RequestEquipmentCompoImpl(baseEquipmentModel, selectedItems, shakeCount, onRequestCompleted, onRequestFailed);
        });
    }

    /// <summary>
    /// 強化リクエストを要求する実装
    /// </summary>
    private void RequestEquipmentCompoImpl(EquipmentModel baseEquipmentModel, Dictionary<ItemModel, int> selectedItems, int shakeCount, Action<CompoModel> onRequestCompleted, Action<CompoModel> onRequestFailed)
    {

        // リクエスト用のアイテムパラメータを作る
        List<string> uploadItemsParamList = new List<string>();
        // Builds the items parameter as "id:count" pairs joined by commas. Item 12 with 3 units
        // and item 15 with 1 unit give "12:3,15:1".
        foreach (var itemModel in selectedItems.Keys)
        {
            int count = selectedItems[itemModel];
            uploadItemsParamList.Add(itemModel.id.ToString() + ":" + count.ToString());
        }
        string uploadItemsParam = string.Join(",", uploadItemsParamList.ToArray());

        // 通信中オブジェクトを表示する
        Singleton<GUIManager>.I.DispConnecting (true, false, LayerMaskDef.Default);

        Dictionary<string, string> postParams = new Dictionary<string, string>();
        // A cached token for "/equipment/compo" is sent with the request and cleared in the
        // response callback, whatever the result.
        postParams.Add("token", Singleton<LoginManager>.I.GenerateCachedToken("/equipment/compo"));
        postParams.Add("baseId", baseEquipmentModel.id.ToString());
        postParams.Add("items", uploadItemsParam);
        postParams.Add("shakeCt", shakeCount.ToString());

        // 合成リクエスト
        Singleton<HTTPRequest2>.I.RequestAPI<CompoModel>("/equipment/compo", postParams,
            (CompoModel compoModel) => {
                // 通信中オブジェクトを非表示にする
                Singleton<GUIManager>.I.DispConnecting (false, false, LayerMaskDef.Default);

                // アクセス可能なトークンのキャッシュを消す
                Singleton<LoginManager>.I.ClearCachedToken("/equipment/compo");

                // エラーで遷移するときは注意
                ErrorCode err = compoModel.GetErrorCode();
                // On any non-success code, the failure callback receives the model and none of the
                // local models or caches are changed.
                if (err != ErrorCode.SUCCESS) {
                    if (onRequestFailed != null) {
                        onRequestFailed(compoModel);
                    }
                    return;
                }

                // API戻りでユーザモデルが更新されているので、ローカルキャッシュも更新する
                m_MyModel = compoModel.my;
                Singleton<LocalCacheManager>.I.My.Update(new UserMyModel(compoModel.my));

                // 合成で装備が更新されているので、ローカルキャッシュを更新する
                {
                    // The upgraded equipment replaces the base equipment's entry with the same id,
                    // and the equipment cache is updated only if that entry was found.
                    int equipIndex = m_EquipmentsModel.equipments.FindIndex((EquipmentModel e) => {
                        return e.id == baseEquipmentModel.id;
                    });
                    if (equipIndex != -1) {
                        m_EquipmentsModel.equipments[equipIndex] = compoModel.compo;
                        Singleton<LocalCacheManager>.I.Equipments.Update(m_EquipmentsModel);
                    }
                }

                Menu_GouseiMain gouseiMainMenu = GUIManager.GetMenu<Menu_GouseiMain>();
                // Unity object truthiness: the main menu receives the results only if it exists.
                if ( gouseiMainMenu ) {
                    gouseiMainMenu.BaseEquipment = baseEquipmentModel;
                    gouseiMainMenu.CharaModels = m_CharaModels;
                    gouseiMainMenu.CompoModel = compoModel;
                }

                {
                    // 使用したアイテムのカウント更新とローカルキャッシュの更新
                    foreach (var itemModel in selectedItems.Keys) {
                        // Copied into a local variable so that the Find lambda captures this
                        // iteration's item.
                        ItemModel targetItem = itemModel;
                        int count = selectedItems[targetItem];
                        ItemModel localItem = m_ItemModels.items.Find((ItemModel c) => {
                            return c.id == targetItem.id;
                        });
                        // Owned counts are reduced by the units used. For an item owning 5 with 3
                        // used, 2 remain.
                        localItem.count -= count;
                    }
                }
                Singleton<LocalCacheManager>.I.Items.Update(m_ItemModels);

                // キャラモデルが返ってきた場合はローカルキャッシュも更新する
                if (compoModel.chara != null) {
                    // A returned character replaces the entry with the same charaId, and the
                    // character cache is updated.
                    int charaIndex = m_CharaModels.charas.FindIndex((CharaModel c) => {
                        return c.charaId == compoModel.chara.charaId;
                    });
                    m_CharaModels.charas[charaIndex] = compoModel.chara;
                    Singleton<LocalCacheManager>.I.UserChara.Update(m_CharaModels);
                }

                // チュートリアルを見たフラグを通信してなかったらここで送信する
                if (!Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.COMPO)) {
                    // Sends the compo tutorial flag only if it has not already been recorded.
                    Singleton<LoginManager>.I.SetTutorialOn(TUTORIAL_FLAG.COMPO);
                }

                if (onRequestCompleted != null) {
                    onRequestCompleted(compoModel);
                }
            }
        );
    }

    /// <summary>
    /// Puts the base equipment into the matching slot of the character returned by Clone, then
    /// loads a bundle for each slot whose model path is not empty. The callback passes that
    /// character on and ignores the loaded holders.
    /// </summary>
    private void RequestAssetBundles(CharaModels charaModels, EquipmentModel equipmentModel, Action<CharaModel> onLoadCompleted)
    {
        CharaModel displayChara = charaModels.GetCharaForEquipmentDetail(equipmentModel).Clone<CharaModel>();
        // Types other than weapon, head and body leave the character's slots as they were.
        switch (equipmentModel.GetEquipmentType()) {
        case EQUIPMENT_TYPE.WEAPON:
            displayChara.weapon = equipmentModel.ToWeaponModel();
            break;
        case EQUIPMENT_TYPE.HEAD  :
            displayChara.head = equipmentModel.ToHeadModel();
            break;
        case EQUIPMENT_TYPE.BODY  :
            displayChara.body = equipmentModel.ToBodyModel();
            break;
        }

        string weaponPath = displayChara.GetWeaponModelPath();
        string headPath = displayChara.GetHeadModelPath();
        string bodyPath = displayChara.GetBodyModelPath();

        List<LoadCommand> commands = new List<LoadCommand>();

        if (!String.IsNullOrEmpty(weaponPath)) {
            commands.Add(new LoadCommand(weaponPath, displayChara.weapon.modelVersion));
        }
        if (!String.IsNullOrEmpty(headPath)) {
            commands.Add(new LoadCommand(headPath, displayChara.head.modelVersion));
        }
        if (!String.IsNullOrEmpty(bodyPath)) {
            commands.Add(new LoadCommand(bodyPath, displayChara.body.modelVersion));
        }

        // With no paths, the command list is empty and completion depends on how ResourceManager
        // handles an empty load.
        Singleton<ResourceManager>.I.Load(
            commands,
            (Dictionary<string, ResourceHolder> holders) => {
                if (onLoadCompleted != null) {
                    onLoadCompleted(displayChara);
                }
            },
            null,
            null
        );
    }

    /// <summary>
    /// Hands the base equipment, the selected items and the POWERUP mode to the shaker menu and
    /// transitions to it. The start guard stays set until the transition ends.
    /// </summary>
    private void GoMenuShaker(EquipmentModel baseEquipmentModel, Dictionary<ItemModel, int> selectedItems)
    {
        // ここで再度装備を表示しているので、m_CurrentSelectEquipmentModelは破棄しておく
        // ここはもっと良い方法があるかもしれない
        m_GoingNextScene = true;

        Menu_GouseiShaker menu_kyokaShaker = GUIManager.GetMenu<Menu_GouseiShaker>();
        menu_kyokaShaker.SetBaseEquipmentModel(baseEquipmentModel);
        menu_kyokaShaker.SetSelectedItems(selectedItems);
        menu_kyokaShaker.SetGouseiMode(GOUSEI_MODE.POWERUP);

        Singleton<GUIBgManager>.I.Transition(
            this, menu_kyokaShaker,
            () => {
                // Runs during the transition. It closes the footer and hides the tutorial talk
                // object if a tutorial is active.
                GUIManager.CloseFooter();
                // チュート表示してたら、非表示にしておく。
                if ( Singleton<UITutorialManager>.I.Current != null ) {
                    Singleton<UITutorialManager>.I.CacheTalk.gameObject.SetActive(false);
                }
            },
            () => {
                m_GoingNextScene = false;
            },
            string.Empty,
            false,
            true
        );
        // Cleared right after the transition starts, so a later back press from the equipment list
        // has no previous base to restore.
        m_CurrentSelectEquipmentModel = null;
    }


    /// <summary>
    /// ソートの生成処理
    /// </summary>
    private void CreateScrollView()
    {
        // The sorter is reset before the sort and filter types are added, so repeated
        // initialisation does not add them twice.
        m_EquipmentScrollView.ResetSorter();
        m_EquipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.ATK);
        m_EquipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.DEF);
        m_EquipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.HP);
        m_EquipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.LEVEL);
        m_EquipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.RARITY);
        m_EquipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.GENDER);

        // フィルター
        m_EquipmentScrollView.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.ALL);
        m_EquipmentScrollView.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.WEAPON);
        m_EquipmentScrollView.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.BODY);
        m_EquipmentScrollView.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.HEAD);

        m_EquipmentScrollView.gameObject.SetActive(false);
    }

    /// <summary>
    /// 素材アイテムを合成台に置く
    /// </summary>
    /// <param name="selectedItem"></param>
    private void AddItemToScale(ItemModel selectedItem)
    {
        // Adds one unit to the scale. The remaining count and the list's displayed count change
        // only while units remain; for example a remaining 3 becomes 2.
        var itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        itemSelectionScale.AddItem(selectedItem);

        // 現在の残数確認
        if (currentRemainingCount[selectedItem] <= 0)
        {
            return;
        }

        --currentRemainingCount[selectedItem];

        // 素材リストの表示件数を変える
        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        itemsScrollView.SetCount(selectedItem, currentRemainingCount[selectedItem]);

        // 素材を選択したときにちょっと拡大するアニメーション
        itemCountSelecter.StartCountUpAnimation();
    }

    /// <summary>
    /// 素材アイテムの合成枚数を指定して合成台に置く
    /// </summary>
    /// <param name="selectedItem"></param>
    /// <param name="count"></param>
    private void SetItemToScale(ItemModel selectedItem, int count)
    {
        // Sets the scale to an exact count. The remaining count becomes owned minus placed: 5
        // owned and 3 placed leave 2. A count above the owned amount, or a negative count, leaves
        // the counter unchanged.
        var itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        itemSelectionScale.SetItem(selectedItem, count, false);

        // アイテムの所持数を超えて指定していた場合や負の値の場合は何もしない
        if (selectedItem.count < count || count < 0)
        {
            return;
        }

        currentRemainingCount[selectedItem] = selectedItem.count - count;

        // 素材リストの表示件数を変える
        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        itemsScrollView.SetCount(selectedItem, currentRemainingCount[selectedItem]);

        // 素材を選択したときにちょっと拡大するアニメーション
        itemCountSelecter.StartCountUpAnimation();
    }

    /// <summary>
    /// 素材アイテムをまとめて合成台から取り除く
    /// </summary>
    /// <param name="selectedItem"></param>
    private void RemoveItemFromScale(ItemModel selectedItem)
    {
        // Removes every unit of the item from the scale and restores its full owned count in the
        // counter and the list.
        var itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        itemSelectionScale.RemoveAllItems(selectedItem);

        currentRemainingCount[selectedItem] = selectedItem.count;

        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        itemsScrollView.SetCount(selectedItem, currentRemainingCount[selectedItem]);
    }

    /// <summary>
    /// 素材の数を選択するバーを最新の状態にする
    /// </summary>
    /// <param name="itemModel"></param>
    /// <param name="count"></param>
    private void UpdateItemCountSelecter(ItemModel itemModel, int count) {
        // The slider is reset and hidden when there is no front item or no placed units. Otherwise
        // it receives the placed count and the owned count.
        if (itemModel == null || count <= 0) {
            itemCountSelecter.Init();
            itemCountSelecter.gameObject.SetActive(false);
            return;
        }

        itemCountSelecter.gameObject.SetActive(true);
        itemCountSelecter.SetItemInfo(itemModel, count, itemModel.count);
    }

    /// <summary>
    /// EXPと必要コインウィンドウを最新の状態にする
    /// </summary>
    private void UpdateExpCoinWindow() {
        // Recomputes the coin cost and the expected experience from the scale's current selection.
        // Nothing happens until a base equipment is set.
        var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
        var baseEquipmentModel = selectionWindow.GetEquipmentInfo();
        var itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        var selectedItems = itemSelectionScale.GetSelectedItems();
        
        if (baseEquipmentModel != null) {
            int totalCostCoin = CalculateTotalCostCoin(baseEquipmentModel, selectedItems);
            int totaladginExp = CalculateTotalAddingExp(baseEquipmentModel, selectedItems);

            var expCoinWindow = expCoinWindowLocator.GetInstance<GouseiExpCoinWindow>();
            expCoinWindow.SetCoin(totalCostCoin, m_MyModel.money);
            selectionWindow.SetExpectedExp(totaladginExp);
        }
    }

    /// <summary>
    /// The button is enabled and shown in colour only when at least one item is placed and the
    /// money covers the cost. A null base makes the cost use a ratio of 1.
    /// </summary>
    private void UpdateButtonStartKyoka()
    {
        var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
        var baseEquipmentModel = selectionWindow.GetEquipmentInfo();
        var itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        var selectedItems = itemSelectionScale.GetSelectedItems();
        int totalCostCoin = CalculateTotalCostCoin(baseEquipmentModel, selectedItems);

        bool enable = selectedItems.Count > 0 && m_MyModel.money >= totalCostCoin;
        buttonStartKyoka.Enable(enable);
        buttonStartKyoka.SetGrayScale(!enable);
    }

    /// <summary>
    /// 素材の種類が基本装備と同じ種類の場合はボーナスウィンドウを表示する
    /// </summary>
    /// <param name="itemModel"></param>
    private void ShowBonus(ItemModel itemModel, bool appear) {
        // The bonus panel is shown with the base equipment's same-material multiplier only when
        // the item's material type equals the base's type.
        var selectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
        var baseEquipmentModel = selectionWindow.GetEquipmentInfo();

        // 属性が一致しているかのチェック
        if (itemModel.GetMaterialType() == baseEquipmentModel.GetMaterialType()) {
            gouseiSynergyBonus.gameObject.SetActive(true);
            gouseiSynergyBonus.SetBonus(baseEquipmentModel.sameMaterialCompoBonus, appear);
        } else {
            gouseiSynergyBonus.gameObject.SetActive(false);
        }
    }

    private void StartButtonAppearAnimation()
    {
        // Activates the start button and plays its PunchScaleTween.
        buttonStartKyoka.gameObject.SetActive(true);
        buttonStartKyoka.GetComponent<PunchScaleTween>().Play();
    }

    /// <summary>
    /// アイテムスクロールビューの、素材選択ステートを変更する
    /// </summary>
    /// <param name="fullState"></param>
    private void SetItemScrollViewSelection(bool fullState) {
        var itemsSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
        var selectedItems = itemsSelectionScale.GetSelectedItems();

        var itemsScrollView = itemsScrollViewLocator.GetInstance<ItemsScrollView>();
        // When full is true every listed item is disabled, otherwise every item is enabled. In
        // both cases the currently placed items are marked as selected afterwards.
        itemsScrollView.SetEnable(m_ItemModels.items, !fullState);
        itemsScrollView.SetSelected(selectedItems.Keys, true);
    }

    /// <summary>
    /// Sums experience × count for each placed item, multiplied by sameMaterialCompoBonus when the
    /// material type matches the base. With bonus 1.5, experience 100 and 3 units that gives 450,
    /// against 300 for a different type. The cast truncates each product.
    /// </summary>
    private int CalculateTotalAddingExp(EquipmentModel baseEquipment, Dictionary<ItemModel, int> currentSelectedItems) {
        MATERIAL_TYPE baseEquipmentMaterialType = baseEquipment.GetMaterialType();
        float sameBonus = baseEquipment.sameMaterialCompoBonus;
        int addingExp = 0;
        foreach (var item in currentSelectedItems.Keys) {
            int currentCount = currentSelectedItems[item];
            if (baseEquipmentMaterialType == item.GetMaterialType()) {
                addingExp += (int)(sameBonus * item.experience * currentCount);
            } else {
                addingExp += item.experience * currentCount;
            }
        }
        return addingExp;
    }

    private int CalculateTotalCostCoin(EquipmentModel baseEquipment, Dictionary<ItemModel, int> currentSelectedItems) {
        // During the tutorial for this menu the cost is always 0, so the money checks always pass.
        if ( Singleton<UITutorialManager>.I != null && Singleton<UITutorialManager>.I.IsMatchMenu(GetType(), string.Empty) )
            return 0;
        
        // The base equipment's cost divided by 10 scales every item's compoPrice. With cost 13
        // (ratio 1.3), price 30 and 2 units the item costs 78. Each item's product is rounded
        // separately before summing.
        var costRatio = baseEquipment != null ? (float)baseEquipment.cost / 10 : 1;
        int totalCost = 0;

        foreach (var item in currentSelectedItems.Keys) {
            int currentCount = currentSelectedItems[item];
            totalCost += Mathf.RoundToInt(costRatio * item.compoPrice * currentCount);
        }
        return totalCost;
    }
}
