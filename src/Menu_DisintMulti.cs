/*
 * Lets the player pick up to m_SelectMaxCount pieces of equipment, shows the combined items they
 * would yield, and asks the server to break them down. LoadAPIData fetches characters, equipment
 * and items in a chain and caches each result. OnLoadedData then sets up the shared equipment
 * scroll view. The screen switches between a run group (chosen slots, yield list, Start) and a
 * select group (the equipment scroll view), driven by OnButtonPressed and OnEscape;
 * m_SelectedEquipListOld holds the snapshot restored on cancel. ButtonOk totals the yielded items
 * into m_SendItemModels, and RequestReduce reads those totals after a successful response to
 * update the local caches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// DisintMulti
/// </summary>
public class Menu_DisintMulti : EX2D_GUIController
{
    const string BASE_ITEM_NAME = "ListItemBase";

    [SerializeField]
    EX2D_ScrollView_Helper m_ScrollViewHelper;
    [SerializeField]
    PrefabLocator _scrollViewLocator;
    /// <summary>
    /// Resolved through the locator on every access rather than stored, so every use below goes
    /// through _scrollViewLocator.
    /// </summary>
    Equip_ScrollView m_ScrollViewInstance
    {
        get
        {
            return _scrollViewLocator.GetInstance<Equip_ScrollView>();
        }
    }
    [SerializeField]
    ListItemEquipment m_ListItemEquipPrefab;
    /// <summary>
    /// Preview panel built once in SetupEquipLocator. In select mode it shows the equipment most
    /// recently added, and ButtonDetail opens the detail menu for its equipment.
    /// </summary>
    ListItemEquipment m_SelectEquipInfo;

    [SerializeField]
    Transform m_BaseItemLocator;
    [SerializeField]
    Transform m_BaseItemLocatorParent;
    /// <summary>
    /// SetupEquipLocator creates one slot in m_EquipItemList for each non-null entry. ButtonOk
    /// reads m_EquipItemList by index up to m_SelectMaxCount, so it expects at least that many
    /// slots.
    /// </summary>
    [SerializeField]
    List<Transform> m_BaseItemLocatorList;
    [SerializeField]
    Transform m_SelectEquipInfoLocator;
    /// <summary>
    /// Parents for the icons that show what the currently previewed equipment yields;
    /// SetReduceItemsDetail fills them in order.
    /// </summary>
    [SerializeField]
    List<Transform> m_ReduceItemLocatorList;

    [SerializeField]
    Transform m_RunGrp;
    [SerializeField]
    Transform m_SelectGrp;
    [SerializeField]
    EX2D_Button m_ButtonStart;
    [SerializeField]
    EX2D_Button m_ButtonDetail;
    [SerializeField]
    EX2D_Button m_ButtonDetailLandscape;

    [SerializeField]
    GameObject m_SelectCaption;

    EquipmentsModel m_EquipmentsModel;
    ItemModels m_ItemModels;
    CharaModels m_CharaModels;
    /// <summary>
    /// Item totals built on ButtonOk, or null when nothing is chosen. RequestReduce sums their
    /// counts to time the sound and merges them into m_ItemModels.
    /// </summary>
    ItemModels m_SendItemModels;

    [SerializeField] List<ListItemEquipment> m_EquipItemList = new List<ListItemEquipment>();
    /// <summary>
    /// Order matters: an equipment's position in this list is the number shown on it as "n/max" and
    /// the slot it fills on the run screen.
    /// </summary>
    [SerializeField] List<EquipmentModel> m_SelectedEquipList = new List<EquipmentModel>();
    /// <summary>
    /// Snapshot taken when select mode opens; ButtonCancel and OnEscape copy it back so changes
    /// made while browsing are dropped.
    /// </summary>
    List<EquipmentModel> m_SelectedEquipListOld = new List<EquipmentModel>();
    [SerializeField] List<ListItemEquipment> m_ReduceItemList = new List<ListItemEquipment>();
    /// <summary>
    /// Caps additions in OnBaseEquipmentSelected and sets how many slots ButtonOk fills.
    /// </summary>
    [SerializeField] int m_SelectMaxCount = 8;

    [SerializeField]
    ItemMaterial DisintItemPrefab = null;
    /// <summary>
    /// seMinInterval and seMaxInterval bound the random wait between sounds in
    /// PlayDisintSECoroutine, and seMaxDuration caps that loop.
    /// </summary>
    [SerializeField] float seMinInterval = 0;
    [SerializeField] float seMaxInterval = 0;
    [SerializeField] float seMaxDuration = 0;
    [SerializeField] float seMinPitch = 0;
    [SerializeField] float seMaxPitch = 0;

    /// <summary>
    /// Loads the API data.
    /// </summary>
    protected override void LoadAPIData()
    {
        // Returns at once after the first call, so reopening the menu reuses the same slot
        // instances.
        SetupEquipLocator();

        // face表情メニューが残っていたら強制的に消しておく
        GUIManager.GetMenu<Menu_Face>().Close("None");
        // Footer
        GUIManager.OpenFooter(this, OnEscape, () => { ShowHome(OnReturnHome, false); });
        GUIManager.SetFooterKey("Disintegration");

        m_ScrollViewInstance.scrollView.VelocityTouchEnabled = 20;

        // clear
        m_ScrollViewInstance.scrollView.Helper.Clear(true, false);
        // Both scroll views and the selection state are cleared so every open starts with nothing
        // selected and no yield totals.
        m_ScrollViewHelper.Clear(true, false);
        m_SelectedEquipList.Clear();
        m_SelectedEquipListOld.Clear();
        m_SendItemModels = null;

        // active
        m_SelectCaption.SetActive(true);
        m_RunGrp.gameObject.SetActive(true);
        m_SelectGrp.gameObject.SetActive(true);
        m_ButtonDetail.gameObject.SetActive(true);
        m_ButtonDetailLandscape.gameObject.SetActive(true);
        m_EquipItemList.ForEach((item) => { item.SetEmptyEquipment(); });


        // --------
        // API

        // キャラリスト
        m_ConnectCount++;
        // Each request is issued from the previous one's success callback, so they run one after
        // another and an error stops the chain at that step. The inherited m_ConnectCount rises
        // before each request, and m_LoadSuccessCount rises on each success.
        Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>("/chara/list",
            (chara_model) =>
            {
                // エラー時はここで処理を抜ける
                if (chara_model.IsError())
                {
                    LoadingErrorOccured(chara_model);
                    return;
                }

                // Cache
                m_LoadSuccessCount++;
                m_CharaModels = chara_model;

                // 装備リスト
                m_ConnectCount++;
                Singleton<HTTPRequest2>.I.RequestAPI<EquipmentsModel>("/equipment/list",
                    (equipments) =>
                    {
                        // エラー時はここで処理を抜ける
                        if (equipments.IsError())
                        {
                            LoadingErrorOccured(equipments);
                            return;
                        }

                        // Cache
                        m_LoadSuccessCount++;
                        m_EquipmentsModel = equipments;


                        // アイテムリスト
                        m_ConnectCount++;
                        // The local item cache is emptied just before the item list is fetched
                        // again.
                        Singleton<LocalCacheManager>.I.Items.Clear();
                        Singleton<HTTPRequest2>.I.RequestAPI<ItemModels>("/item/list",
                            (items) =>
                            {
                                // エラー時はここで処理を抜ける
                                if (items.IsError())
                                {
                                    LoadingErrorOccured(items);
                                    return;
                                }

                                // Cache
                                m_LoadSuccessCount++;
                                m_ItemModels = items;
                            }, null, false);
                    }, null, false);
            }, null, false);

        // Called right after the first request is issued, not after the whole chain has finished.
        base.LoadAPIData();
    }


    /// <summary>
    /// Raises the load failed data event.
    /// </summary>
    protected override bool OnLoadDataFailed()
    {
        // A failed load leaves the screen through the same path as Back in run mode.
        OnEscape();
        return true;
    }

    /// <summary>
    /// Raises the loaded data event.
    /// </summary>
    protected override void OnLoadedData()
    {
        GUIManager.GetMenu<Menu_Title>().SetPositionUpper();

        GUIManager.GetMenu<Menu_Title>().Open("None");


        // Start and Detail stay disabled until a selection and a confirmed OK give them something
        // to act on.
        SetEnableStartButton(false);
        SetEnableDetailButton(false);

        // The equipment list stays hidden until ListItemLocators opens select mode.
        _scrollViewLocator.gameObject.SetActive(false);

        m_ScrollViewInstance.gameObject.SetActive(false);


        // one time setup
        if (m_ScrollViewInstance != null)
        {
            // The sorter is reset before the types are added, so each load registers the same set:
            // six sort types and four filter types.
            m_ScrollViewInstance.ResetSorter();
            m_ScrollViewInstance.AddAvailableSortType(EQUIPMENT_SORT_TYPE.ATK);
            m_ScrollViewInstance.AddAvailableSortType(EQUIPMENT_SORT_TYPE.DEF);
            m_ScrollViewInstance.AddAvailableSortType(EQUIPMENT_SORT_TYPE.HP);
            m_ScrollViewInstance.AddAvailableSortType(EQUIPMENT_SORT_TYPE.LEVEL);
            m_ScrollViewInstance.AddAvailableSortType(EQUIPMENT_SORT_TYPE.RARITY);
            m_ScrollViewInstance.AddAvailableSortType(EQUIPMENT_SORT_TYPE.GENDER);

            m_ScrollViewInstance.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.ALL);
            m_ScrollViewInstance.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.WEAPON);
            m_ScrollViewInstance.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.BODY);
            m_ScrollViewInstance.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.HEAD);
        }

        // Loading always ends in run mode with the select group hidden.
        m_RunGrp.gameObject.SetActive(true);
        m_SelectGrp.gameObject.SetActive(false);

    }


    /// <summary>
    /// Raises the opened event.
    /// </summary>
    public override void OnOpened()
    {
        base.OnOpened();

    }


    /// <summary>
    /// Raises the closed event.
    /// </summary>
    public override void OnClosed()
    {
        base.OnClosed();
    }


    /// <summary>
    /// Raises the escape event.
    /// </summary>
    public override void OnEscape()
    {
        // 選択中なら前画面に戻る
        if (m_SelectGrp.gameObject.activeInHierarchy)
        {
            m_SelectedEquipList = new List<EquipmentModel>(m_SelectedEquipListOld);
            CloseListView();
        }
        // run中なら終了する
        else
        {
            Singleton<GUIBgManager>.I.Transition((EX2D_GUIController)this, (EX2D_GUIController)GUIManager.GetMenu<Menu_Equipment>(),
                () =>
                {
                    if (m_ScrollViewInstance != null)
                    {
                        m_ScrollViewInstance.Close(true);
                    }

                    // TitleをStackに戻す
                    GUIManager.GetMenu<Menu_Title>().SetPositionLower();
                }, () =>
                {

                }
            , "bg_party", false, true);
        }
    }

    /// <summary>
    /// Raises the orientation changed event.
    /// </summary>
    /// <param name="orientation">Orientation.</param>
    public override void OnOrientationChanged(OrientationManager.Orientation orientation)
    {
        base.OnOrientationChanged(orientation);

        m_ScrollViewInstance.UpdateClipper();
    }

    /// <summary>
    /// Raises the return home event.
    /// </summary>
    private void OnReturnHome()
    {

    }

    /// <summary>
    /// Relabels every selected equipment that the list currently shows with its position. For
    /// example, with a limit of 8 the third entry reads "3/8". Items that are not selected are left
    /// alone, so a caller that removes one must clear that item's label itself.
    /// </summary>
    private void UpdateSelectItemNumber()
    {
        for (int i = 0; i < m_SelectedEquipList.Count; i++)
        {
            // 装備のキャッシュで、その装備が表示していた場合にはSelectedNumを更新する
            var cache = m_SelectedEquipList[i];
            m_ScrollViewInstance.scrollView.Helper.UpdateListItems((obj) =>
            {
                var listitem = obj.GetComponent<ListItemEquipment>();
                if (listitem != null && listitem.equipment.id == cache.id)
                {
                    listitem.SetSelectedNum(true, (i + 1).ToString() + "/" + m_SelectMaxCount.ToString());
                    listitem.SetSelected(true);
                }
            });
        }
    }


    /// <summary>
    /// Raises the button pressed event.
    /// </summary>
    /// <param name="iButton">I button.</param>
    public override void OnButtonPressed(EX2D_Button iButton)
    {
        // Buttons are dispatched by GameObject name. Unknown names return without reaching
        // base.OnButtonPressed, while every handled case falls through to it.
        switch (iButton.name)
        {

            case "ButtonFilter":
            case "ButtonSort":
                // Changing the sort or filter returns the equipment list to its start.
                m_ScrollViewInstance.scrollView.ResetScrollPos();
                break;

            // select
            case "ListItemLocators":
                // Acts only from run mode. The steps are: swap the groups, reapply the orientation
                // layout, snapshot the selection, and block input until LoadEquip's callback has
                // opened the list and marked the current picks.
                if (!m_SelectGrp.gameObject.activeInHierarchy)
                {
                    m_RunGrp.gameObject.SetActive(false);
                    m_SelectGrp.gameObject.SetActive(true);

                    OnOrientationChanged(Singleton<OrientationManager>.I.CurrentMode);

                    _scrollViewLocator.gameObject.SetActive(true);
                    m_SelectedEquipListOld = new List<EquipmentModel>(m_SelectedEquipList);
                    ControllerEnabled = false;
                    m_ScrollViewInstance.LoadEquip(m_EquipmentsModel.equipments, m_CharaModels, this, null,
                        OnBaseEquipmentSelected, EQUIPMENT_FILTER_TYPE.ALL, GENDER_FILTER_TYPE.ALL,
                        () =>
                        {
                            m_ScrollViewInstance.gameObject.SetActive(true);
                            m_ScrollViewInstance.enabled = true;
                            m_ScrollViewInstance.Open(this, true, true);
                            m_ScrollViewInstance.ResizeViews();
                            m_ScrollViewInstance.UpdateClipper();

                            // 音消し
                            foreach (var item in m_ScrollViewInstance.scrollView.Helper.Items)
                            {
                                var btn = item.GetComponent<EX2D_Button>();
                                if (btn != null)
                                {
                                    btn.UseClickSound = false;
                                }
                            }

                            // 選択中の装備のセット
                            UpdateSelectItemNumber();

                            ControllerEnabled = true;
                        }
                    );
                }
                break;
            case "ButtonOk":

                // Fills slots 0 to m_SelectMaxCount-1 from the selection in order and empties the
                // rest.
                for (int i = 0; i < m_SelectMaxCount; i++)
                {
                    var item = m_EquipItemList[i];
                    EquipmentModel model = null;
                    if (i < m_SelectedEquipList.Count)
                    {
                        model = m_SelectedEquipList[i];
                    }

                    if (model != null)
                    {
                        item.SetEquipmentData(model);
                    }
                    else
                    {
                        item.SetEmptyEquipment();
                    }
                }
                CloseListView();

                // 消費アイテムを集計する
                var update_item_list = new List<ItemModel>();
                update_item_list.Clear();
                bool canStart = m_SelectedEquipList.Count > 0;
                if (canStart)
                {
                    m_SelectedEquipList.ForEach((equip) =>
                    {
                        ItemModel[] tmp = new ItemModel[equip.items.Count];
                        equip.items.CopyTo(tmp);

                        List<ItemModel> itemList = tmp.ToList();
                        if (itemList != null && itemList.Count > 0)
                        {
                            itemList.ForEach((item) =>
                            {
                                var updateItem = update_item_list.Find(m => m.id == item.id);
                                if (updateItem != null)
                                {
                                    // 一致するアイテムがあれば加算
                                    updateItem.count += item.count;
                                }
                                else
                                {
                                    update_item_list.Add(item.Clone());
                                }
                            });
                        }
                    });

                    var items = new ItemModels(update_item_list);

                    UpdateItemScrollView(items);
                    // Even with equipment selected, Start stays disabled if none of it yields any
                    // item.
                    canStart = update_item_list.Count > 0;
                }
                else
                {
                    UpdateItemScrollView(null);
                }


                SetEnableStartButton(canStart);

                // The yield list is rebuilt every time, so it is scrolled back to its start.
                m_ScrollViewHelper.ScrollView.ResetScrollPos();
                break;
            case "ButtonCancel":
                // 選択状態に戻す
                m_SelectedEquipList = new List<EquipmentModel>(m_SelectedEquipListOld);
                CloseListView();

                break;
            case "ButtonStart":
                RequestReduce();
                break;

            case "ButtonDetail":
                // Opens the detail menu only while the preview's MaterialImage is active. After a
                // deselection or CloseListView the preview is emptied, so nothing opens.
                if (m_SelectEquipInfo.MaterialImage.gameObject.activeInHierarchy)
                {
                    var detail = GUIManager.GetMenu<Menu_EquipmentDetail>();
                    detail.SetEquipmentInfo(this, m_SelectEquipInfo.equipment, true, true);
                    detail.OpenPanel("None", true);
                }
                break;

            default:
                return;
        }

        base.OnButtonPressed(iButton);
    }

    /// <summary>
    /// Drag input goes to whichever scroll view belongs to the visible group: the yield list in run
    /// mode, the equipment list in select mode if its Panel exists.
    /// </summary>
    protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
    {
        // スクロールビューの稼働範囲内ならスクロールビューに座標を送る
        if (m_RunGrp.gameObject.activeInHierarchy)
        {
            m_ScrollViewHelper.ScrollView.Scroll(inputPosition, deltaPosition);
        }
        else if (m_SelectGrp.gameObject.activeInHierarchy && m_ScrollViewInstance.scrollView.Panel != null)
        {
            m_ScrollViewInstance.scrollView.Scroll(inputPosition, deltaPosition);
        }


        return base.OnTouchMoved(inputPosition, deltaPosition);
    }

    /// <summary>
    /// 装備リストを開く
    /// </summary>
    void OpenListView()
    {
    }
    /// <summary>
    /// 装備リストを閉じる
    /// </summary>
    void CloseListView()
    {
        // cnt advances only for non-null slots, so a missing slot does not use up a selection
        // index.
        int cnt = 0;
        m_EquipItemList.ForEach((listitem) =>
        {
            if (listitem != null)
            {
                if (m_SelectedEquipList.Count > cnt)
                {
                    listitem.SetEquipmentData(m_SelectedEquipList[cnt]);
                }
                else
                {
                    listitem.SetEmptyEquipment();
                }

                cnt++;
            }
        });
        // The prompt caption shows only when nothing is selected.
        m_SelectCaption.SetActive(m_SelectedEquipList.Count <= 0);


        m_ScrollViewInstance.Close(true);

        // 詳細を消す
        m_SelectEquipInfo.DeactivateAllCaption();
        m_SelectEquipInfo.SetEmptyEquipment();
        SetReduceItemsDetail(null);

        m_SelectGrp.gameObject.SetActive(false);
        m_RunGrp.gameObject.SetActive(true);
    }

    #region リストモード

    /// <summary>
    /// Raises the base equipment selected event.
    /// </summary>
    /// <param name="iButton">I button.</param>
    void OnBaseEquipmentSelected(EX2D_Button iButton)
    {
        // Taps that arrive while the list is scrolling are ignored, so a drag does not toggle an
        // item.
        if (m_ScrollViewInstance.IsScroll())
        {
            return;    // スクロール中のため次に反応しない
        }

        // 選択された装備のindex取得
        ListItemEquipment listitemequip = iButton.GetComponent<ListItemEquipment>();
        var equip = listitemequip.equipment;

        //空のリストならなにもしない
        if (equip == null)
        {
            return;
        }

        // 同じ装備を選択したか調べる
        var oldequip = m_SelectedEquipList.Find((e) => e.id == equip.id);

        // 対象外
        if (oldequip == null)
        {
            // 数を超えた場合はなにもしない
            if (m_SelectedEquipList.Count >= m_SelectMaxCount)
            {
                return;
            }


            // 選択リストに登録
            var addModel = listitemequip.equipment;
            m_SelectedEquipList.Add(addModel);

            // リストの装備の表示と、選択枚数表示
            listitemequip.SetSelectedNum(true, m_SelectedEquipList.Count.ToString() + "/" + m_SelectMaxCount.ToString());
            listitemequip.SetSelected(true);

            // 選択した装備のリアクト
            m_SelectEquipInfo.SetEquipmentData(null, equip, null, false);
            // 消費品リスト
            SetReduceItemsDetail(equip.items);
            // 詳細ボタンを押せるように
            SetEnableDetailButton(true);
        }
        // 対象
        else
        {
            // リストから選択枚数を抜いて、外す
            listitemequip.SetSelectedNum(false, string.Empty);
            listitemequip.SetSelected(false);
            // After removal the remaining picks shift forward, and UpdateSelectItemNumber
            // renumbers the visible ones; a pick at position 3 becomes "2/8" when the first is
            // removed.
            m_SelectedEquipList.Remove(oldequip);
            m_SelectEquipInfo.SetEmptyEquipment();

            SetReduceItemsDetail(null);
            SetEnableDetailButton(false);

            UpdateSelectItemNumber();
        }

        // 音
        Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click);
    }

    #endregion

    #region 初期設定

    /// <summary>
    /// セットアップ処理
    /// </summary>
    void SetupEquipLocator()
    {
        // Non-empty means the slots were already built, which makes this setup run once for the
        // component's lifetime.
        if (m_EquipItemList.Count > 0)
        {
            return;
        }

        // インスタンスを作成
        foreach (var item in m_BaseItemLocatorList)
        {
            // Null locators are skipped, so the number of slots equals the number of non-null
            // locators.
            if (item == null)
            {
                continue;
            }
            // プレハブからインスタンスを作成
            var instance = Instantiate(m_ListItemEquipPrefab) as ListItemEquipment;
            if (instance != null)
            {
                // ロケーターの子に登録
                instance.transform.parent = item;
                instance.transform.ClearLocal();
                instance.Reset();
                instance.SetEmptyEquipment();
                // 名前を整形
                instance.name = "ListItemEquipment_" + m_EquipItemList.Count.ToString("D2");


                // リストに格納
                m_EquipItemList.Add(instance);
            }
        }

        // 詳細生成
        m_SelectEquipInfo = Instantiate(m_ListItemEquipPrefab) as ListItemEquipment;
        if (m_SelectEquipInfo != null)
        {
            var instance = m_SelectEquipInfo.transform;
            instance.parent = m_SelectEquipInfoLocator;
            instance.ClearLocal();
            m_SelectEquipInfo.DeactivateAllCaption();
            m_SelectEquipInfo.SetEmptyEquipment();
        }

        // 詳細生成
        m_ReduceItemList = new List<ListItemEquipment>();
        foreach (var item in m_ReduceItemLocatorList)
        {
            if (item == null)
            {
                continue;
            }
            // プレハブからインスタンスを作成
            var instance = Instantiate(m_ListItemEquipPrefab) as ListItemEquipment;
            if (instance != null)
            {
                // ロケーターの子に登録
                instance.transform.parent = item;
                instance.transform.ClearLocal();
                instance.Reset();

                instance.SetEmptyEquipment();
                // 名前を整形
                instance.name = "ListItemEquipment_" + m_EquipItemList.Count.ToString("D2");


                // リストに格納
                m_ReduceItemList.Add(instance);
            }
        }
    }

    #endregion

    #region STARTボタン制御

    /// <summary>
    /// The button always stays visible: state only switches its gray look and whether it responds.
    /// </summary>
    void SetEnableStartButton(bool state)
    {
        m_ButtonStart.gameObject.SetActive(true);
        m_ButtonStart.SetGrayScale(!state);
        m_ButtonStart.ButtonEnable = state;
    }

    #endregion

    /// <summary>
    /// Portrait and landscape detail buttons are kept in the same state.
    /// </summary>
    void SetEnableDetailButton(bool state)
    {
        m_ButtonDetail.ButtonEnable = state;
        m_ButtonDetailLandscape.ButtonEnable = state;
    }

    /// <summary>
    /// Passing null empties the yield list and clears m_SendItemModels. Otherwise each item gets a
    /// display-only entry with its button disabled, and the items are stored as the totals
    /// RequestReduce will use.
    /// </summary>
    void UpdateItemScrollView(ItemModels items)
    {
        // まずはクリア
        m_ScrollViewHelper.Clear(true, false);
        if (items == null)
        {
            m_SendItemModels = null;
            return;
        }

        // アイテムの数だけListItemItemを作成しスクロールビューに格納する
        foreach (var item in items.items)
        {
            var instance = Instantiate(m_ListItemEquipPrefab) as ListItemEquipment;
            if (instance != null)
            {
                instance.DeactivateAllCaption();
                instance.SetItemData(item);
                instance.Reset();
                instance.SetCountText();
                instance.IsSelected = false;
                EX2D_Button btn = instance.GetComponent<EX2D_Button>();
                if (btn != null) btn.ButtonEnable = false;
                m_ScrollViewHelper.AddItem(instance.gameObject, false);
            }
        }

        // スクロール部分の調整
        m_ScrollViewHelper.UpdateScrollContentSize(0.0f, 0.0f);
        m_ScrollViewHelper.ScrollView.ResetScrollPos();
        m_ScrollViewHelper.RepositionItems();

        m_SendItemModels = items;
    }

    /// <summary>
    /// Shows the first items in order, one per reduce slot, with a count badge; further items are
    /// not shown. For example, 6 slots and 2 items show items in slots 0 and 1 and empty slots 2 to
    /// 5. Passing null empties every slot.
    /// </summary>
    void SetReduceItemsDetail(List<ItemModel> items)
    {
        if (items != null)
        {
            for (int i = 0; i < m_ReduceItemList.Count; i++)
            {
                // から
                if (i >= items.Count)
                {
                    m_ReduceItemList[i].DeactivateAllCaption();
                    m_ReduceItemList[i].SetEmptyEquipment();
                }
                else
                {
                    m_ReduceItemList[i].SetItemData(items[i]);
                    m_ReduceItemList[i].DeactivateAllCaption();
                    m_ReduceItemList[i].SetItemCountBadge(true, items[i].count);
                }
            }
        }
        else
        {
            foreach (var item in m_ReduceItemList)
            {
                item.DeactivateAllCaption();
                item.SetEmptyEquipment();
            }
        }
    }

    void RequestReduce()
    {
        // 選択した装備のIDを連結
        string baseIds = string.Empty;
        bool hasRare = false;
        // Builds a comma-separated id string, for example ids 12, 40 and 7 give "12,40,7". It also
        // records whether any piece is at or above RARITY_TYPE.SS, which decides the confirmation
        // wording.
        m_SelectedEquipList.ForEach((equip) =>
        {
            if (!string.IsNullOrEmpty(baseIds))
            {
                baseIds += ",";
            }

            baseIds += equip.id.ToString();
            if (equip.GetRarity() >= RARITY_TYPE.SS)
            {
                hasRare = true;
            }
        });
        // The request carries a fresh login token and the comma-separated equipment ids.
        Dictionary<string, string> post_param = new Dictionary<string, string>();
        post_param.Add("token", Singleton<LoginManager>.I.GenerateToken());
        post_param.Add("ids", baseIds);
        // Input stays blocked until the dialog is answered with No or the server responds.
        ControllerEnabled = false;

        // メッセージ
        string message = string.Empty;
        if (hasRare)
            message = GameString.GetString(Message.Common_msg.MESSAGE_ITEM_DISINT_RARE);
        else
            message = GameString.GetString(Message.Common_msg.DISINT_MSG_START);
        
        // 確認ダイアログ
        Dialog.Open("ScaleIn", message, EX2D_DialogType.YESNO,
            (EX2D_DialogButtonType button_type) =>
            {
                // 実行確認
                if (button_type != EX2D_DialogButtonType.YES)
                {
                    ControllerEnabled = true;
                    return;
                }
                // Start is disabled before sending so the same selection cannot be submitted
                // twice.
                SetEnableStartButton(false);

                //	APIリクエスト
                Singleton<HTTPRequest2>.I.RequestAPI<EquipmentReduceModel>("/equipment/reduce", post_param,
                    (result) =>
                    {
                        ControllerEnabled = true;

                        // エラー時はここで処理を抜ける
                        if (result.GetErrorCode() != ErrorCode.NON_ERROR)
                        {
                            // An error response shows the error dialog; only ERR_UNKNOWN goes back
                            // to the title screen.
                            Dialog.ErrorDialog(result, (errorCode) =>
                            {
                                if (errorCode == ErrorCode.ERR_UNKNOWN)
                                {
                                    ReturnTitle();
                                }
                            });
                            return;
                        }


                        // Disint効果音
                        int duration = m_SendItemModels.items.Sum(i => i.count);
                        StartCoroutine(PlayDisintSECoroutine(duration));


                        // Cache Delete
                        m_SelectedEquipList.ForEach((listitem) =>
                        {
                            m_EquipmentsModel.equipments.Remove(m_EquipmentsModel.equipments.Where(c => c.id == listitem.id).FirstOrDefault());
                        });
                        Singleton<LocalCacheManager>.I.Equipments.Update(m_EquipmentsModel);
                        {
                            // Yielded items are merged into the cached item list by id: existing
                            // entries gain the count and new ids are appended.
                            foreach (var item in m_SendItemModels.items)
                            {
                                var itemmodel = item;
                                var olditem = m_ItemModels.items.Find(c => c.id == itemmodel.id);
                                if (olditem != null)
                                {
                                    m_ItemModels.items.Find(c => c.id == itemmodel.id).count += itemmodel.count;
                                }
                                else
                                {
                                    m_ItemModels.items.Add(itemmodel);
                                }
                            }
                        }
                        Singleton<LocalCacheManager>.I.Items.Update(m_ItemModels);


                        // ポップアップ出してボタンギミックもろもろ
                        var completed = string.Format(GameString.GetString(Message.Common_msg.MESSAGE_REDUCE_COMPLETE), m_SelectedEquipList.Count);
                        Dialog.Open("None", completed, EX2D_DialogType.OK, null, null);


                        // 装備リストをクリア
                        m_ScrollViewInstance.scrollView.Helper.Clear(true, false);
                        m_ScrollViewHelper.Clear(true, false);
                        m_SelectedEquipList.Clear();
                        m_SendItemModels = null;
                        m_EquipItemList.ForEach((item) => { item.SetEmptyEquipment(); });



                    }, null, false);
            }, null);
    }

    /// <summary>
    /// Plays one collision sound at a time, with random volume 0.75–1 and pitch 0.5–1.25 and a
    /// random wait between plays. The loop ends when playedCount goes past count (so count 8 allows
    /// at most 9 sounds) or when elapsedTime, which grows by Time.deltaTime once per sound, reaches
    /// seMaxDuration.
    /// </summary>
    IEnumerator PlayDisintSECoroutine(int count)
    {
        float elapsedTime = 0;
        int playedCount = 0;

        while (playedCount <= count && elapsedTime < seMaxDuration)
        {
            float volume = UnityEngine.Random.Range(0.75f, 1f);
            float pitch = UnityEngine.Random.Range(0.5f, 1.25f);
            Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.GouseiCollision, volume, pitch);
            yield return new WaitForSeconds(UnityEngine.Random.Range(seMinInterval, seMaxInterval));

            elapsedTime += Time.deltaTime;
            playedCount++;
        }
        yield break;
    }
}
