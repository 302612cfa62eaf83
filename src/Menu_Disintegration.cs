/*
 * Runs a Unity menu where the player picks one owned equipment and breaks it down into the items
 * it carries. LoadAPIData chains /user/my, /chara/list, /equipment/list and /item/list, starting
 * each request from the previous one's success callback, and OnLoadedData then fills the equipment
 * scroll view from those models. Choosing an equipment that no character wears sets BaseEquipment
 * and lays its items out as SelectedListItems. The OK button runs StartEvolve, which posts
 * /equipment/reduce and on success merges those items into m_ItemModels, updates the local caches
 * and drops physics models of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 分解画面。
/// </summary>
public class Menu_Disintegration : EX2D_GUIController
{
	/// <summary>
	/// ListItemのPrefab名。
	/// </summary>
	private const string BASE_ITEM_NAME = "ListItemBase";

	/// <summary>
	/// 最大素材選択数。
	/// </summary>
	private const int MAX_SELECTABLE_KIND_NUM = 5;
	
	/// <summary>
	/// スクロールビューハンドラー。
	/// </summary>
	[SerializeField]
	private EX2D_ScrollView_Helper m_ScrollViewHelper;

	/// <summary>
	/// 母体武器を選択する場所。
	/// </summary>
	[SerializeField]
	private PrefabLocator baseEquipmentSelectionWindowLocator;

	/// <summary>
	/// 所持品スケールの設置場所。
	/// </summary>
	[SerializeField]
	private PrefabLocator itemsSelectionScaleLocator;

	/// <summary>
	/// 母体武器や素材を乗せるゲームオブジェクト。
	/// </summary>
	[SerializeField]
	private GameObject groupCompo;

	/// <summary>
	/// OKボタン.
	/// </summary>
	[SerializeField]
	private GameObject buttonOk;

	/// <summary>
	/// 演出用プラスボタン。
	/// </summary>
	[SerializeField]
	private exSprite plusSprite;

	/// <summary>
	/// Camera under this locator is switched on while the menu is open and off again in CloseUI and
	/// OnClosed, trading places with the GUI manager's perspective camera.
	/// </summary>
	[SerializeField]
	private Transform perspectiveCameraLocator;

    /// <summary>
    /// Shows the chosen base equipment; its icon is created once by SetupItemIcon and reset to a
    /// placeholder whenever SetEquipmentItemInfo gets null.
    /// </summary>
    [SerializeField]
	private EquipmentInfoPane m_BaseCompoEquipmentInfoPane;

	/// <summary>
	/// 選択した料理アイテムを表示する領域.
	/// </summary>
	[SerializeField]
	private GameObject m_GroupListView = null;

	/// <summary>
	/// 次のレベルアップまでに必要な経験値キャプションラベル。
	/// </summary>
	public TextMesh TextNextExpCaption;

	/// <summary>
	/// 次のレベルアップまでに必要な経験値テキストラベル。
	/// </summary>
	public TextMesh TextNextExp;

	/// <summary>
	/// 素材アイテムの合計金額ラベル。
	/// </summary>
	public TextMesh TextCompo;

	/// <summary>
	/// 母体料理の経験値ゲージ。
	/// </summary>
	public GaugeController GaugeExp;

	/// <summary>
	/// プレイヤー所持ゴールドラベル。
	/// </summary>
	public TextMesh TextMoney;

	/// <summary>
	/// 説明ラベル。
	/// </summary>
	public TextMesh TextCompoDescription;

	/// <summary>
	/// 料理メニューモード。
	/// </summary>
	private GOUSEI_MODE Mode;

	/// <summary>
	/// 栄養酒モード。
	/// </summary>
	private GOUSEI_ITEM ItemMode;

	/// <summary>
	/// 料理選択されているエリア.
	/// </summary>
	public Transform SelectedArea;
	/// <summary>
	/// Backing field of BaseEquipment; null means nothing is chosen, which RefreshCompoUI and
	/// StartEvolve both check before using it.
	/// </summary>
	private EquipmentModel m_BaseEquipment = null;

	/// <summary>
	/// Scroll view entry of the chosen equipment, kept so StartEvolve can remove that entry from
	/// the scroll view after a successful reduce.
	/// </summary>
	private GameObject m_SelectEquipItem = null;
	/// <summary>
	/// リストのプレハブ.
	/// </summary>
	public GameObject ListItemPrefab = null;

	/// <summary>
	/// 消去.
	/// </summary>
	public GameObject MinusButtonPrefab = null;

	/// <summary>
	/// 選択した料理アイテムを格納する.
	/// </summary>
	public List<GameObject> SelectedListItems = new List<GameObject>();

	/// <summary>
	/// 追加できる料理アイテムを格納する.
	/// </summary>
	public List<GameObject> ListItems = new List<GameObject>();

	/// <summary>
	/// 進化対象素材のリスト.
	/// </summary>
	public List<GameObject> EvolveListItems = new List<GameObject>();

	/// <summary>
	/// 分解で生成した素材モデルのリスト.
	/// </summary>
	private List<ItemMaterial> m_DisintItemList = new List<ItemMaterial>();

	/// <summary>
	/// 装備中の装備IDのリスト.
	/// </summary>
	private List<int> m_EquipedIdList = new List<int>();

    /// <summary>
    /// Plate model instantiated once in Awake under m_PlateLocator and tracked in m_PlateObject.
    /// </summary>
    [SerializeField]
    private GameObject m_PlatePrefab = null;

    private GameObject m_PlateObject = null;

    [SerializeField]
    private Transform m_PlateLocator = null;

	/// <summary>
	/// Filled by the nested requests in LoadAPIData; StartEvolve removes the reduced equipment from
	/// it and pushes it to the local cache.
	/// </summary>
	private EquipmentsModel m_EquipmentsModel = null;

	/// <summary>
	/// Player's item list from /item/list; StartEvolve adds counts or new entries to it after a
	/// reduce.
	/// </summary>
	private ItemModels m_ItemModels = null;

	private CharaModels m_CharaModels = null;

	private MyModel m_MyModel = null;

	private CompoModel m_CompoModel = null;

	/// <summary>
	/// Locator that holds the Equip_ScrollView used to pick the base equipment.
	/// </summary>
	[SerializeField]
	private PrefabLocator _scrollViewLocator;

	/// <summary>
	/// 分解した素材のプレハブ.
	/// </summary>
	[SerializeField]
	private ItemMaterial DisintItemPrefab;

	/// <summary>
	/// 素材モデルの設置場所.
	/// </summary>
	[SerializeField]
	private Transform ModelsLocator;

	/// <summary>
	/// 素材落下範囲の左端.
	/// </summary>
	[SerializeField]
	private Transform ItemFallLocatorL;

	/// <summary>
	/// 素材落下範囲の右端.
	/// </summary>
	[SerializeField]
	private Transform ItemFallLocatorR;

    /// <summary>
    /// Plain accessor over m_BaseEquipment with no side effects; UI refresh is done by the callers.
    /// </summary>
    public EquipmentModel BaseEquipment
	{
		get
		{
            return m_BaseEquipment ;
		}
		set
		{
			m_BaseEquipment = value;
		}
	}

	public ItemModels ItemModels
	{
		get { return m_ItemModels; }
	}

	/// <summary>
	/// Looked up through the locator on every access rather than cached.
	/// </summary>
	private Equip_ScrollView m_ScrollViewInstance
	{
		get
		{
			return _scrollViewLocator.GetInstance<Equip_ScrollView>();
		}
	}

	/// <summary>
	/// Creates the base icon and shows its placeholder before any data arrives, so the pane is
	/// never empty on first display.
	/// </summary>
	private void Awake()
	{
		m_BaseCompoEquipmentInfoPane.SetupItemIcon(ListItemPrefab, this, BASE_ITEM_NAME);
		m_BaseCompoEquipmentInfoPane.SetEquipmentItemInfo(null);

        // プレートの生成.
        if (m_PlateObject == null && m_PlatePrefab != null)
        {
            // Created only when no plate exists yet and a prefab is assigned, so the plate is
            // never duplicated.
            var platePrefab = Instantiate(m_PlatePrefab) as GameObject;

            platePrefab.SetLayer(LayerMaskDef.GUIModel);

            // 生成したプレートを適応したい.
            platePrefab.transform.parent = m_PlateLocator;
            platePrefab.transform.ClearLocal();

            m_PlateObject = platePrefab;
        }

		// Scroll view stays hidden until the base icon is tapped in OnBaseEquipmentIconPressed.
		m_ScrollViewInstance.gameObject.SetActive(false);
	}

	/// <summary>
	/// 所持品スケールにアイテムを追加する。
	/// </summary>
	/// <param name='selectedItem'>
	/// 追加するアイテム
	/// </param>
	private void AddItemToScale(ItemModel selectedItem)
	{
		// Resolves the scale instance on each call and hands it the item; StartEvolve calls this
		// once per unit of each item's count.
		GouseiItemSelectionScale itemSelectionScale = this.itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
		
		itemSelectionScale.AddItem(selectedItem);
	}

	/// <summary>
	/// Resets the sub-windows, hides the compose group and OK button, then starts the chained data
	/// requests before calling the base loader.
	/// </summary>
	protected override void LoadAPIData()
	{
		var singleEquipmentSelectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
		this.baseEquipmentSelectionWindowLocator.GetComponent<ToggleTransformTweener>().Init();
		singleEquipmentSelectionWindow.Init();

		GouseiItemSelectionScale itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
		itemSelectionScale.Init();

		this.plusSprite.gameObject.SetActive(false);
		groupCompo.SetActive(false);

		buttonOk.SetActive(false);
        
		// Moves the title bar up; OnPreClose moves it back down with SetPositionLower.
		GUIManager.GetMenu<Menu_Title>().SetPositionUpper();
		GUIManager.GetMenu<Menu_Face>().Close("None");
		// Footer back button maps to OnEscape and the home button to ShowHome with OnReturnHome.
		GUIManager.OpenFooter(this, () => this.OnEscape(), () => this.ShowHome(this.OnReturnHome));
		
		m_GroupListView.SetActive(false);

		// Counted once for the whole chain of four requests; only the last one's success adds to
		// m_LoadSuccessCount.
		m_ConnectCount++;
        HTTPRequest2.I.RequestAPI<UserMyModel>("/user/my",
            delegate(UserMyModel mymodel)
            {
                if (ReturnTitleWhenErrorOccured(mymodel))
                {
                    return;
                }

                m_MyModel = mymodel.my;

                // Requested only after /user/my succeeds, so m_MyModel is set before the character
                // list is read.
                HTTPRequest2.I.RequestAPI<CharaModels>("/chara/list",
                    delegate(CharaModels chara_model)
                    {
                        // This step handles errors itself instead of ReturnTitleWhenErrorOccured:
                        // it shows an error dialog, returns to the title only for ERR_UNKNOWN, and
                        // counts a load failure.
                        if(chara_model.IsError())
                        {
                            Dialog.ErrorDialog(chara_model, delegate(ErrorCode errorCode)
	                        {
		                        switch(errorCode)
		                        {
		                        case ErrorCode.ERR_UNKNOWN:
									this.ReturnTitle(null);
		                            break;
		                        }
	                        });
							m_LoadFailedCount++;
                            return;
                        }

                        m_CharaModels = chara_model;
                        // Collects weapon, head and body ids of every character;
                        // OnBaseEquipmentSelected refuses any equipment whose id is in this list.
                        m_EquipedIdList.Clear();
                        foreach(CharaModel model in m_CharaModels.charas)
                        {
                            m_EquipedIdList.Add(model.weapon.id);
                            m_EquipedIdList.Add(model.head.id);
                            m_EquipedIdList.Add(model.body.id);
                        }

                        HTTPRequest2.I.RequestAPI<EquipmentsModel>("/equipment/list",
                            delegate(EquipmentsModel equipments)
                            {
                                if(ReturnTitleWhenErrorOccured(equipments))
                                {
                                    return;
                                }

                                m_EquipmentsModel = equipments;

                                HTTPRequest2.I.RequestAPI<ItemModels>("/item/list",
                                    delegate(ItemModels items)
                                    {
                                        if(ReturnTitleWhenErrorOccured(items))
                                        {
                                            return;
                                        }

                                        m_ItemModels = items;
										// Reached only when all four responses succeeded, so every
										// model field is set at this point.
										m_LoadSuccessCount++;
                                    });
                            });
                    });
            });

        base.LoadAPIData();

		// Switches rendering to this menu's perspective camera; CloseUI and OnClosed switch it
		// back.
		this.perspectiveCameraLocator.camera.enabled = true;
		Singleton<GUIManager>.I.GUIPerspectiveCamera.enabled = false;
    }

	/// <summary>
	/// Runs once the data is in: shows the selection window, prompts for a base, clears any
	/// previous base and configures the scroll view's sorts, filters and equipment list.
	/// </summary>
	protected override void OnLoadedData()
	{
		baseEquipmentSelectionWindowLocator.gameObject.SetActive(true);

		// 母体武器.
		var baseEquipmentSelectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
		baseEquipmentSelectionWindow.SetOnIconTappedDelegate(this, OnBaseEquipmentIconPressed);
		baseEquipmentSelectionWindow.SetDescription(GameString.GetString(Message.Common_msg.TITLE_GOUSEI_BASE));
		baseEquipmentSelectionWindow.StartAttractionAnimation();

		// Reads m_MyModel, which the /user/my callback sets.
		TextMoney.text = m_MyModel.money.ToString();

        BaseEquipment = null;

		// Awake normally created the icon already; this only rebuilds it if it is missing.
		if(m_BaseCompoEquipmentInfoPane.ListItem == null)
		{
			m_BaseCompoEquipmentInfoPane.SetupItemIcon(ListItemPrefab, this, BASE_ITEM_NAME);
		}
		
		m_BaseCompoEquipmentInfoPane.SetEquipmentItemInfo(BaseEquipment);
		// Icon is made tappable after SetEquipmentItemInfo, whose null branch is the one run here.
		m_BaseCompoEquipmentInfoPane.ListItem.ButtonEnable(true);

		CreateItemScrollView();

		ShowUI();
		RefreshCompoUI();

		// Scroll view is set up below but stays hidden until the base icon is tapped.
		m_ScrollViewInstance.gameObject.SetActive(false);

		if( m_ScrollViewInstance != null )
		{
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

			// Loads all equipment with the character data; OnBaseEquipmentSelected is passed as
			// the handler for a tapped entry, while the other callback only logs.
			m_ScrollViewInstance.LoadEquip(
				m_EquipmentsModel.equipments, 
				m_CharaModels,
				this, 
				(equiped, equipmentModel) => 
				{
					Debug.Log("Selected");
				}, 
				OnBaseEquipmentSelected);
		}

        base.OnLoadedData();
    }

	private void CreateItemScrollView()
	{
	}

	/// <summary>
	/// Closes the UI.
	/// </summary>
	protected override void OnPreClose()
	{
		// Destroys the list objects and restores the GUI camera before the footer and title are
		// put back.
		CloseUI();

		GUIManager.CloseFooter();
		GUIManager.GetMenu<Menu_Title>().SetPositionLower();
	}

	/// <summary>
	/// Opens the equipment scroll view once; taps while it is already active are ignored so Open is
	/// not repeated.
	/// </summary>
	private void OnBaseEquipmentIconPressed()
	{
		if(m_ScrollViewInstance.gameObject.activeSelf)
		{
			return;
		}

		m_ScrollViewInstance.gameObject.SetActive(true);
		m_ScrollViewInstance.enabled = true;

		m_ScrollViewInstance.Open(this);
		m_ScrollViewInstance.ResizeViews();

		var baseEquipmentSelectionWindow = baseEquipmentSelectionWindowLocator.GetInstance<SingleEquipmentSelectionWindow>();
		// Stops the selection window's attraction animation and hides the plus sprite once the
		// list is shown.
		baseEquipmentSelectionWindow.StopAttractionAnimation();
		this.plusSprite.gameObject.SetActive(false);
	}

    private void OnBaseEquipmentSelected(EX2D_Button btn)
	{
        // Tapped button must carry a ListItemEquipment with its equipment set.
        EquipmentModel equipment = btn.GetComponent<ListItemEquipment>().equipment;

		// Equipment worn by any character is rejected with a dialog and nothing below runs.
		foreach( int id in m_EquipedIdList)
		{
            if( id == equipment.id )
            {
                Dialog.Open( "ScaleIn", "In Equiped", EX2D_DialogType.OK, null );
                return;
            }
		}

        // Closes the list, shows the compose group and OK button, and hides the selection window
        // before recording the choice.
        CloseListView();

		SetActiveItemList( true );
		groupCompo.SetActive(true);

		buttonOk.SetActive(true);

		baseEquipmentSelectionWindowLocator.gameObject.SetActive(false);
        // Stored so StartEvolve can remove this entry from the scroll view after the reduce.
        m_SelectEquipItem = btn.gameObject;

		this.BaseEquipment = equipment;
		m_BaseCompoEquipmentInfoPane.SetEquipmentItemInfo(BaseEquipment);

        // SetEquipmentItemInfo disables the icon's button for a real equipment, so it is
        // re-enabled here to keep the base icon tappable.
        m_BaseCompoEquipmentInfoPane.ListItem.ButtonEnable( true );

		RefreshCompoUI();
		// Called after BaseEquipment is assigned, since CompoRecommend reads BaseEquipment.items.
		CompoRecommend();

		GouseiItemSelectionScale itemSelectionScale = itemsSelectionScaleLocator.GetInstance<GouseiItemSelectionScale>();
		// Scale is reinitialised so it only shows items from the next reduce.
		itemSelectionScale.Init();
	}

	/// <summary>
	/// Closes the UI.
	/// </summary>
	private void CloseUI()
	{
		// objectをリストから削除しただけだったので destroy を追加
		foreach (GameObject obj in this.SelectedListItems)
		{
			// Objects are destroyed first and the lists cleared afterwards, so no GameObject is
			// left without a reference in a list.
			Destroy(obj);
		}
		
		foreach (GameObject obj in this.ListItems)
		{
			Destroy(obj);
		}
		
		foreach (GameObject obj in this.EvolveListItems)
		{
			Destroy(obj);
		}

		// 整理
		this.EvolveListItems.Clear();
		this.ListItems.Clear();
		this.SelectedListItems.Clear();
		
		// Hands rendering back to the GUI manager's perspective camera, undoing the swap made in
		// LoadAPIData.
		this.perspectiveCameraLocator.camera.enabled = false;
		Singleton<GUIManager>.I.GUIPerspectiveCamera.enabled = true;
	}

	/// <summary>
	/// リセットする。
	/// </summary>
	public void Reset()
	{
		// 武器や防具情報を切り替えるために、母体武器をリセットする。
		BaseEquipment = null;

		// Pane may be null here, so it is checked before resetting its icon to the placeholder.
		if(m_BaseCompoEquipmentInfoPane != null)
		{
			m_BaseCompoEquipmentInfoPane.SetEquipmentItemInfo(null);
		}
		
		// Closes the footer that LoadAPIData opened.
		GUIManager.CloseFooter();
	}

	/// <summary>
	/// 素材表示をリスト化。
	/// </summary>
	public void CompoRecommend()
	{
		// 素材表示をリセット.
		RemoveAllSelectedListItem();

		// BaseEquipment must be set before this runs; it lists every item of the base equipment,
		// after clearing what was shown before.
		List<ItemModel> capCompos = null;

        capCompos = BaseEquipment.items;

		foreach (ItemModel model in capCompos)
		{
			AddListItem(model);
		}
	}

	/// <summary>
	/// アイテムを選択リストに追加します(ID同一の場合は同じ位置に表示されます)
	/// </summary>
	/// <param name='itemModel'>
	/// 追加するアイテム
	/// </param>
	public void AddListItem(ItemModel itemModel)
	{
        // Items with a count of zero or less are skipped, so they never get an icon.
        if (itemModel.count <= 0)
        {
            // 0以下なら、追加リストが見えない。
            return;
        }
        
		// True when no selected entry shares this item's id; a repeated id then reuses the slot of
		// the first entry with that id.
		bool create = this.SelectedListItems.Where(c => c.GetComponent<ListItemEquipment>().item.id == itemModel.id).Count() == 0;

		var it = itemModel;

		//プレハブを作る
		GameObject go = Instantiate(ListItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
	    ListItemEquipment item = go.GetComponent<ListItemEquipment>();
		// Setting the component's name renames the GameObject; SetActiveItemList finds selected
		// entries by this name.
		item.name = "SelectedListItem";
		
		item.SetItemData(it);
		
		item.SetNoText();
		item.SetCountText();
		// Button is removed so the selected copy does not react to taps; Unity destroys it at the
		// end of the frame.
		Object.Destroy(item.GetComponent<EX2D_Button>());

		Vector3 position = Vector3.zero;

		item.transform.localScale = Vector3.one * 0.8f;

		item.transform.parent = SelectedArea;

		// リスト.
		item.gameObject.SetLayer(LayerMaskDef.GUIOverClip);
		item.SetSynergy(false);

		// 新規作成なら追加.
		if(create)
		{
			// Slots are 80 units apart starting at -160: the first item goes to x -160 and the
			// fifth to x 160, so MAX_SELECTABLE_KIND_NUM items span -160 to 160.
			position = new Vector3(SelectedListItems.Count * 80 - 160, 0, -1);
			// Only new ids are added to SelectedListItems; a repeated id gets a copy drawn at the
			// same slot without being added.
			SelectedListItems.Add(item.gameObject);

			item.gameObject.SetActive(true);
		}
		else
		{
			// 押下により取得したリスト番.
			var index = 0;

			// 現在作成されているアイテムリスト取得する.
			for(int i = 0; i < SelectedListItems.Count; i++)
			{
				// リストボックス.
				ListItemEquipment listItem = SelectedListItems[i].GetComponent<ListItemEquipment>();

				// リストボックスがアイテムに押下したものであれば.
				if(listItem.item.id == it.id)
				{
					// 選択されたアイテムは何番目か取得する。
					index = i;
					break;
				}
			}
			
			// Example: with ids A and B already selected, adding B again finds index 1 and places
			// the copy at x -80, on top of B.
			position = new Vector3(index * 80 - 160, 0, -1);
		}	

		item.gameObject.SetLayer(LayerMaskDef.GUIOverClip);
		item.transform.localPosition = position;

		// Label refresh happens after every added item.
		RefreshCompoUI();
	}

	/// <summary>
	/// 経験値を算出.
	/// </summary>
	/// <returns>The total add EXP.</returns>
	private int GetTotalAddExp()
	{
		// With no base, the type stays -1 and the bonus stays 1, so every item counts its plain
		// experience.
		int baseCompoType = -1;
        float sameTypeCompoBonus = 1f;
        
		if (BaseEquipment != null)
		{
			baseCompoType = BaseEquipment.material;
            sameTypeCompoBonus = BaseEquipment.sameMaterialCompoBonus;
		}

		int totalAddExp = 0;
		// 選んだ素材の経験値を算出.
		foreach (var go in SelectedListItems)
		{
			ListItemEquipment equipment = go.GetComponent<ListItemEquipment>();
			float bonus = 1f;
			// Same-material items get the base equipment's bonus multiplier; other items use 1.
			if (baseCompoType == equipment.item.material)
			{
                bonus = sameTypeCompoBonus;
			}

			// Truncated per unit before multiplying by count: experience 15, bonus 1.5, count 3
			// gives (int)22.5 = 22, then 66.
			totalAddExp += (int)(equipment.item.experience * bonus) * equipment.item.count;
		}

		return totalAddExp;
	}
	/// <summary>
	/// 武器や素材アイテム情報を最新にする。
	/// </summary>
	private void RefreshCompoUI()
	{
		// Without a base or player data the next-exp labels are hidden and the description asks
		// for a selection.
		if (BaseEquipment == null || m_MyModel == null)
		{
            TextNextExpCaption.gameObject.SetActive(false);
			TextNextExp.gameObject.SetActive(false);
			
			TextCompoDescription.text = GameString.GetString(Message.Common_msg.DISINT_MSG_SELECT);
		
			return;
		}

		// Total price is each selected entry's compoPrice times its count, summed: two entries
		// 100×2 and 50×1 give 250.
		int compoPrice = SelectedListItems.Sum(c => c.GetComponent<ListItemEquipment>().item.compoPrice * c.GetComponent<ListItemEquipment>().item.count);

		TextCompo.text = compoPrice.ToString();

		// 最大レベルに達しているか.
		bool isMaxLevel = BaseEquipment.maxLevel <= BaseEquipment.level;

		// お金がたりているか.
		bool hasMoney = m_MyModel.money >= BaseEquipment.evolvePrice;

		// レベル表記を赤か白色で点滅させる
		this.BlinkLabelIfNeeded(m_BaseCompoEquipmentInfoPane.GetLevelLabel(), new Color(1f, 1f, 1f, 1f), isMaxLevel);
		// Total label blinks black to red while money is short.
		this.BlinkLabelIfNeeded(TextCompo, new Color(0f, 0f, 0f, 1f), !hasMoney);

		// 必要経験値.
		TextNextExpCaption.gameObject.SetActive(!isMaxLevel);
		// Next-exp caption and value are hidden at maximum level.
		TextNextExp.gameObject.SetActive(!isMaxLevel);
		TextNextExp.text = BaseEquipment.GetNecessaryExpForNextLevel().ToString();

		TextCompoDescription.text = string.Empty;
		this.BlinkLabelIfNeeded(TextCompoDescription, new Color(1f, 1f, 1f, 1f), isMaxLevel);
	}

	/// <summary>
	/// Runs a looping linear ping-pong color tween from baseColor to red while blink is true,
	/// otherwise stops any tween and restores baseColor.
	/// </summary>
	private void BlinkLabelIfNeeded(TextMesh label, Color baseColor, bool blink)
	{
		if(blink)
		{
			// An existing iTween component means the blink is already running, so it is not
			// restarted on every refresh.
			if(label.GetComponent<iTween>() != null)
			{
				return;
			}

			iTween.Stop(label.gameObject);
			iTween.ValueTo(label.gameObject, iTween.Hash("from", baseColor, "to", Color.red, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "onupdate", (System.Action<Color>)((c)=>{ label.color = c; })));
		}
		else
		{
			iTween.Stop(label.gameObject);
			label.color = baseColor;
		}
	}

	/// <summary>
	/// Removes the selected list item.
	/// </summary>
	/// <param name="minusButton">Minus button.</param>
	public void RemoveSelectedListItem(EX2D_Button minusButton)
	{
		// Minus button must be a direct child of the list item it removes.
		ListItemEquipment inner_listItem = minusButton.transform.parent.GetComponent<ListItemEquipment>();
		RemoveSelectedListItem(inner_listItem);
	}
	
	/// <summary>
	/// Removes the Selected list item.(オーバーロード)
	/// </summary>
	/// <param name='listItem'>
	/// List item.
	/// </param>
	public void RemoveSelectedListItem(ListItemEquipment listItem)
	{
		// Moves one unit from the selected entry back to the ListItems entry with the same id;
		// First throws if ListItems has no such entry.
		listItem.AddItemCount(-1);
		
		var targetItem = this.ListItems.First(c => c.GetComponent<ListItemEquipment>().item.id == listItem.item.id).GetComponent<ListItemEquipment>();
		targetItem.AddItemCount(1);
		
		
		// When the selected count reaches zero the entry and its tween are destroyed and the
		// others move up to close the gap.
		if(listItem.item.count == 0)
		{
			Destroy(listItem.GetComponent<iTween>());
			
			this.SelectedListItems.Remove(listItem.gameObject);
			
			Destroy(listItem.gameObject);
			
			for(int i = 0; i < SelectedListItems.Count; i ++)
			{
				// Same slot formula as AddListItem: index 0 goes to x -160, each next one 80
				// further right.
				SelectedListItems[i].transform.localPosition = new Vector3(i *80 - 160, 0, -1);
			}
		}
		
		// 進化可能素材リストを最新にする。
		RefreshCompoUI();
	}

	/// <summary>
	/// 選択した素材アイテムをすべて削除します
	/// </summary>
	public void RemoveAllSelectedListItem()
	{

		// Destroys every selected and available item object and then empties both lists, leaving
		// nothing on screen.
		foreach (var go in SelectedListItems)
		{
			Destroy(go);
		}

		foreach (var go in ListItems)
		{
			Destroy(go);
		}

		ListItems.Clear();
		SelectedListItems.Clear();

		CreateItemScrollView();

		RefreshCompoUI();
	}

	private void HideUI()
	{
		var menu = GUIManager.GetMenu<Menu_Title>();
		// Title menu may be missing, so both helpers check it before closing or opening its panel.
		if(menu != null) menu.ClosePanel("None");
	}

	private void ShowUI()
	{
		var menu = GUIManager.GetMenu<Menu_Title>();
		if(menu != null) menu.OpenPanel("None", true);
	}

	/// <summary>
	/// Adds nothing of its own beyond the base update.
	/// </summary>
	protected override void OnUpdateSub()
	{
		base.OnUpdateSub();
	}

	/// <summary>
	/// Breaks the chosen equipment down on the server after a confirmation and shows the items it
	/// gave back.
	/// </summary>
	public void StartEvolve()
	{
        // Falling models from the previous reduce are destroyed first; entries may already be
        // null, so each is checked.
        if(m_DisintItemList.Count > 0)
        {
            foreach(ItemMaterial item in m_DisintItemList)
            {
                if(item != null)
                {
                    Destroy(item.gameObject);
                }
            }
            m_DisintItemList.Clear();
        }

        // Without a base, input is blocked while a prompt is open and unblocked when it closes.
        if (BaseEquipment == null)
		{
			// 母体未設定.
			ControllerEnabled = false;
			
			Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.DISINT_MSG_SELECT), EX2D_DialogType.OK, (buttonType) =>
	            {
					ControllerEnabled = true;
	        	});
			return;
		}

        int index = BaseEquipment.id;

        // Form sends a login token and the base equipment's id as "ids".
        var post_param = new Dictionary<string, string>();
        post_param.Add("token", LoginManager.I.GenerateToken());
        post_param.Add("ids", index.ToString());

		// Input stays blocked from the confirmation until the request returns or the player
		// declines.
		ControllerEnabled = false;

		Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.DISINT_MSG_START), EX2D_DialogType.YESNO, (button_type) =>
            {
				// Any answer other than YES cancels and unblocks input.
				if(button_type != EX2D_DialogButtonType.YES)
				{
					ControllerEnabled = true;
					return;
				}

                HTTPRequest2.I.RequestAPI<EquipmentReduceModel>("/equipment/reduce", post_param,
                    (result) =>
                    {
		                // Input is unblocked as soon as the response arrives, whether it succeeded
		                // or failed.
		                ControllerEnabled = true;

                        if (result.GetErrorCode() != ErrorCode.OK)
                        {
                            // On error a dialog is shown, and only ERR_UNKNOWN returns to the
                            // title; the local data is left as it was.
                            Dialog.ErrorDialog(result, (errorCode) =>
                                {
                                    switch (errorCode)
                                    {
                                        case ErrorCode.ERR_UNKNOWN:
                                            this.ReturnTitle(null);
                                            break;
                                    }
                                });

                            return;
                        }                    

                        // 対象の装備を消す。
                        m_EquipmentsModel.equipments.Remove(m_EquipmentsModel.equipments.Where(c => c.id == BaseEquipment.id).FirstOrDefault());
                        // Reduced equipment leaves the local model, the scroll view and the
                        // equipment cache, in that order.
                        m_ScrollViewInstance.RemoveItem(m_SelectEquipItem);
						Singleton<LocalCacheManager>.I.Equipments.Update(m_EquipmentsModel);

                        // 取得したリストを見て、アイテム追加。
                        foreach (var go in SelectedListItems)
                        {
                            // Items shown in SelectedListItems are the ones the reduce yields;
                            // this loop must run before RemoveAllSelectedListItem destroys those
                            // objects.
                            ItemModel itemData = go.GetComponent<ListItemEquipment>().item;

                            // アイテム欄にある時は加算し、ない時は追加する
                            ItemModel addItem = m_ItemModels.items.Find(c => c.id == itemData.id);
                            // Counts are added to an owned item with the same id; an item not
                            // owned yet is added to the list as it is.
                            if(addItem != null)
                            {
                                m_ItemModels.items.Find(c => c.id == itemData.id).count += itemData.count;
                            }
                            else
                            {
                                m_ItemModels.items.Add(itemData);
                            }

                            // One scale entry and one falling model are made per unit, so an item
                            // with count 3 spawns three models.
                            for(var i = 0; i < itemData.count ; ++i)
                            {
                                // 所持品のスケール表示
                                this.AddItemToScale(itemData);

                                GameObject itemPrefab = Instantiate(this.DisintItemPrefab.gameObject) as GameObject;
                                if (itemPrefab != null)
                                {
                                    itemPrefab.transform.parent = this.ModelsLocator;
                                    // X is random between the left and right fall locators; Y
                                    // climbs 10 per unit so models stack, e.g. count 3 gives
                                    // offsets 0, 10 and 20.
                                    itemPrefab.transform.localPosition = new Vector3(Random.Range(this.ItemFallLocatorL.localPosition.x, this.ItemFallLocatorR.localPosition.x), this.ItemFallLocatorL.localPosition.y + (i * 10.0f), this.ItemFallLocatorL.localPosition.z);
                                    itemPrefab.transform.localScale = Vector3.one * 50.0f;
                                    itemPrefab.AddComponent<Rigidbody>();
                                    itemPrefab.rigidbody.mass = 0.1f;
                                    // Velocity change gives every model the same downward speed of
                                    // 100 regardless of its 0.1 mass.
                                    itemPrefab.rigidbody.AddForce(Vector3.down * 100.0f, ForceMode.VelocityChange);
                                    // Random.value is in 0 to 1, so each spin component is between
                                    // 0 and 0.5.
                                    itemPrefab.rigidbody.angularVelocity = new Vector3(Random.value / 2.0f, Random.value / 2.0f, Random.value / 2.0f);

                                    ItemMaterial material = itemPrefab.GetComponent<ItemMaterial>();
                                    material.MaterialType = itemData.GetMaterialType();
                                    material.Rarity = itemData.GetRarity();
                                    material.RegistLayer(LayerMaskDef.GUIModel);
                                    // Kept so the next StartEvolve can destroy these models.
                                    m_DisintItemList.Add(material);
                                }
                            }
                        }

						// Item cache is updated once, after all counts are merged.
						Singleton<LocalCacheManager>.I.Items.Update(m_ItemModels);

                        //ゲームオブジェクトを料理モードのリストから削除
                        m_SelectEquipItem = null;

						//料理情報を消去
						BaseEquipment = null;
						// Clearing the base before refreshing puts the labels back to the select
						// prompt.
						m_BaseCompoEquipmentInfoPane.SetEquipmentItemInfo(BaseEquipment);

						//料理と素材をフリーモードの状態にして、素材リストを最新に
						RefreshCompoUI();
						
						//選択した素材情報を消去
						RemoveAllSelectedListItem();
                    });
            });
	}

	/// <summary>
	/// Plaies the open animation.
	/// </summary>
	/// <param name="animationName">Animation name.</param>
	protected override void PlayOpenAnimation(string animationName)
	{
		// Base animation runs first, then the transition for the same animation name on this
		// object.
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(this.gameObject, animationName);
	}

	/// <summary>
	/// Plaies the close animation.
	/// </summary>
	/// <param name="animationName">Animation name.</param>
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(this.gameObject, animationName);
	}

	public override void OnOpened()
	{
		// Tutorial objects for this menu open before the base handler.
		Singleton<UITutorialManager>.I.OpenTutObjects(this);
		base.OnOpened();
	}

	public override void OnClosed()
	{
		// Restores the GUI perspective camera, as CloseUI does.
		this.perspectiveCameraLocator.camera.enabled = false;
		Singleton<GUIManager>.I.GUIPerspectiveCamera.enabled = true;
		base.OnClosed();
	}

	/// <summary>
	/// Back closes the open list view first; only when it is closed does the menu transition to the
	/// equipment menu.
	/// </summary>
	public override void OnEscape()
	{
		// リストビューが開いている場合。
		if(m_GroupListView.activeInHierarchy)
		{
			CloseListView();
		}
		else
		{
			Singleton<GUIBgManager>.I.Transition(
				this,
				GUIManager.GetMenu<Menu_Equipment>(),
				delegate()
				{
					// Before leaving, the scroll view is closed and all selected items are
					// destroyed.
					if(m_ScrollViewInstance != null)
					{
						m_ScrollViewInstance.Close(true);
					}
					RemoveAllSelectedListItem();

				}, 
				delegate()
				{
				},
				"bg_party", false, true);
		}
	}

	private void OnReturnHome()
	{
		
	}

	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// Drags are sent to the equipment scroll view before the base handler sees them.
		m_ScrollViewInstance.scrollView.Scroll(inputPosition, deltaPosition);
		return base.OnTouchMoved(inputPosition, deltaPosition);
    }

	/// <summary>
	/// Raises the button long pressed event.
	/// </summary>
	/// <param name='iButton'>
	/// I button.
	/// </param>
	public override void OnButtonLongPressed(EX2D_Button iButton)
	{
		base.OnButtonLongPressed(iButton);
	}

	// リストを閉じる
	/// <summary>
	/// リストを閉じる
	/// </summary>
	private void CloseListView()
	{
		// 素材リストビューを閉じる.
		m_ScrollViewInstance.Close(true);
		// Closes the scroll view and hides the list group that OnEscape checks.
		m_GroupListView.SetActive(false);
	}

	/// <summary>
	/// リスト化した標準を表示非表示を操作.
	/// </summary>
	/// <param name="state">状態 TRUE:表示.</param>
	private void SetActiveItemList(bool state)
	{
		// Iterating a Transform visits only its direct children, so only entries named by
		// AddListItem are toggled.
		foreach( Transform t in SelectedArea )
		{
			if(t.name.Equals( "SelectedListItem" ))
			{
                t.gameObject.SetActive( state );
			}
		}
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// チュートリアル中の操作をマッチさせる.
		if (Singleton<UITutorialManager>.I.IsMatchMenu(GetType(), string.Empty))
		{
			// 次のボタンは許可されたボタンではありません
			if (!Singleton<UITutorialManager>.I.IsMatchButton(iButton.name))
			{
				return;
			}
			else
			{
				Singleton<UITutorialManager>.I.Next();
			}
		}

		// Buttons are told apart by GameObject name: "ButtonOK" starts the reduce and
		// "ButtonCancel" closes the list and shows the selected items again.
		switch(iButton.name)
		{
            case "ButtonOK":	// 進化
                this.StartEvolve();
	            break;

			case "ButtonCancel":	// リスト閉じるページ
					this.CloseListView();
					SetActiveItemList(true);
				break;
	            
	        default:
	            break;
        }
	}

	#region EquipmentInfoPaneInternalClass
	/// <summary>
	/// Serializable so Unity can assign its labels and icon in the inspector as part of
	/// Menu_Disintegration.
	/// </summary>
	[System.Serializable]
	public class EquipmentInfoPane
	{
		[SerializeField]
		private TextMesh textLevel;
		
		[SerializeField]
		private TextMesh textCost;
		
		[SerializeField]
		private TextMesh textParameterCaption;
		
		[SerializeField]
		private TextMesh textParameter;
		
		[SerializeField]
		private TextMesh textSkillLevel;

		[SerializeField]
		private Transform listItemLocator;

		[SerializeField]
		private ListItemEquipment listItemEquipment;

		public ListItemEquipment ListItem
		{
			get
			{
				return this.listItemEquipment;
			}
		}

		/// <summary>
		/// レベル表示ラベルを返却する。
		/// </summary>
		/// <returns>
		/// レベル表示ラベル
		/// </returns>
		public TextMesh GetLevelLabel()
		{
			return this.textLevel;
		}

		public void SetLevel(string level)
		{
			if (textLevel != null)
			{
				this.textLevel.text = level;
			}
		}

		public void SetCost(string cost)
		{
			if (this.textCost != null)
			{
				this.textCost.text = cost;
			}
		}

		public void SetParameterCaption(string parameterCaption)
		{
			if (this.textParameterCaption != null)
			{
				this.textParameterCaption.text = parameterCaption;
			}
		}

		public void SetParameter(string parameter)
		{
			if (this.textParameter != null)
			{
				this.textParameter.text = parameter;
			}
		}

		public void SetSkillLevel(string skillLevel)
		{
			if (this.textSkillLevel != null)
			{
				this.textSkillLevel.text = skillLevel;
			}
		}

		public void SetItemIconCaption(string caption)
		{

		}

		public void SetItemIconScale(Vector3 localScale)
		{
			if(this.listItemEquipment != null)
			{
				this.listItemEquipment.transform.localScale = localScale;
			}
		}

		/// <summary>
		/// Does nothing without an icon; null shows an empty placeholder, a model fills the icon
		/// and labels.
		/// </summary>
		public void SetEquipmentItemInfo(EquipmentModel equipmentModel)
		{
			if(this.listItemEquipment == null)
			{
				return;
			}

			if(equipmentModel == null)
			{
				this.listItemEquipment.DeactivateAllCaption();
				this.listItemEquipment.Reset();
				this.listItemEquipment.LoadingAnimation.SetActive(false);
				this.listItemEquipment.texture.gameObject.SetActive(false);
				// Equipment is replaced with a new empty model rather than left null.
				this.listItemEquipment.equipment = null;
				this.listItemEquipment.equipment = new EquipmentModel();
				this.SetLevel(string.Empty);
				this.SetParameter(string.Empty);
				this.SetCost(string.Empty);

				exSprite iconSprite = null;
				iconSprite = this.listItemEquipment.GetComponent<exSprite>();
				if(iconSprite != null)
				{
					iconSprite.SetSprite(iconSprite.atlas,
					                     iconSprite.atlas.GetIndexByName("thumb_common_010"), false);
				}
				
				// 背景.
				iconSprite = this.listItemEquipment.Background.GetComponent<exSprite>();
				if(iconSprite != null)
				{
					iconSprite.SetSprite(iconSprite.atlas,
					                     iconSprite.atlas.GetIndexByName("thumb_bg_c_010"), false);
				}
			}
			else
			{
				// Icon's button is disabled here; OnBaseEquipmentSelected re-enables it
				// afterwards.
				this.listItemEquipment.SetEquipmentData(null, equipmentModel, null, false);

				this.listItemEquipment.SetNoText();

				this.listItemEquipment.ButtonEnable(false);
				this.listItemEquipment.Mask.SetActive(false);

				// Level shows as "level/maxLevel", e.g. "3/10".
				this.SetLevel(equipmentModel.level.ToString() + "/" + equipmentModel.maxLevel.ToString());
				this.SetCost(equipmentModel.cost.ToString());
				this.SetSkillLevel(equipmentModel.skillLevel.ToString());

				// Attack is shown when atk is not -1, else defence when def is not -1; with both
				// at -1 the caption and value keep their old text.
				if(equipmentModel.atk > -1)
				{
					this.SetParameterCaption(GameString.GetString(Message.Common_msg.GOUSEI_ATTACK));
					this.SetParameter(equipmentModel.atk.ToString());
				}
				else if(equipmentModel.def > -1)
				{
					this.SetParameterCaption(GameString.GetString(Message.Common_msg.GOUSEI_DEFENCE));
					this.SetParameter(equipmentModel.def.ToString());
				}

				this.SetItemIconCaption("Lv " + equipmentModel.level.ToString());
			}
		}

		public void SetupItemIcon(GameObject ListItemPrefab, EX2D_GUIController controller, string itemName = "")
		{
			// Creates the icon at most once; later calls return while one exists.
			if(this.listItemEquipment != null)
			{
				return;
			}

			GameObject go = null;
			go = Instantiate(ListItemPrefab) as GameObject;
			// Icon is parented to the locator at local zero with unit scale.
			go.transform.parent = this.listItemLocator;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			if(!string.IsNullOrEmpty(itemName))
			{
				go.transform.name = itemName;
			}
			this.listItemEquipment = go.GetComponent<ListItemEquipment>();

			// Prefab must carry an EX2D_Button; its presses are routed to the controller's
			// GameObject.
			EX2D_Button button = go.GetComponent<EX2D_Button>();
			button.CallBackClass = controller.gameObject;
		}
	}
	#endregion

	private enum State
	{
		Menu = 0,
		Gousei = 1,
		GouseiUpdate = 2,
		Sinka = 3,
		Idle = 4,
		/// <summary>
		/// Max equals the number of states listed before it.
		/// </summary>
		Max = 5,
	}
}
