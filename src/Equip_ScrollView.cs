/*
 * Drives a scroll list of equipment or item icons inside a menu, and keeps the list's frame laid
 * out around it. Equipment lists are filtered here and passed to listItemCreator with two
 * callbacks: one sets up each item, and one matches items by id. The list is then ordered through
 * the sorter fetched from m_ScrollViewSorterLocator and loaded. Item lists are instead built
 * directly on a coroutine. Whether each equipment icon can be pressed depends on the exact type of
 * the owning menu controller. Whenever the scroll view's transform changes, ResizeViews moves the
 * masks, stretches the backgrounds and button row, and refreshes the clipper.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Equip_ScrollView : MonoBehaviour
{
	public EX2D_ScrollView scrollView;

	public const string SORT_BUTTON_NAME = "ButtonSort";

	public const string CONDITION_BUTTON_NAME = "ButtonCondition";

	const float defaultBgWidth = 432;
	
	/// <summary>
	/// Padding added on each side of the scroll view when sizing the backgrounds, so a 400-wide
	/// view gets 416-wide backgrounds.
	/// </summary>
	const float borderWidth = 8;
	
	[SerializeField]
	private EquipmentScrollViewListItemCreator listItemCreator;
	
	[SerializeField]
	private ListItemEquipment listItemEquipmentPrefab;
	
	[SerializeField]
	private BoxCollider collisionMaskHeader;

	[SerializeField]
	private BoxCollider collisionMaskFooter;

	[SerializeField]
	private exSpriteBorder backgroundBorder;

	[SerializeField]
	private exSprite[] backgroundSprites;

	[SerializeField]
	private GameObject buttonContainer;

	private List<CharaModel> m_ChacheCharaModels;
	
	private List<EquipmentModel> m_CacheEquipments;
	
	/// <summary>
	/// Looked up through the locator on every access rather than stored in a field.
	/// </summary>
	private EquipmentScrollViewSorter ScrollViewSorter {
		get { return m_ScrollViewSorterLocator.GetInstance<EquipmentScrollViewSorter>(); }
	}
	[SerializeField]
	private PrefabLocator m_ScrollViewSorterLocator;

	void Start ()
	{
		scrollView.Helper.UpdateClipper();
		// Layout runs again each time the scroll view's transform is modified, not only at
		// startup.
		scrollView.ScrollViewTransformModified += ResizeViews;
	}
	
	/// <summary>
	/// Filters run in sequence on the cached list. Plain equipment is always dropped. The position
	/// filter then runs unless cond is ALL, and the gender filter runs unless it is NONE or cond is
	/// WEAPON. For example, cond HEAD with a gender set keeps only non-plain head gear of that
	/// gender. onLoadEquipFinished is called synchronously right after StartLoad returns.
	/// </summary>
	public void LoadEquip(List<EquipmentModel> equipments, CharaModels charaModels, EX2D_GUIController controller, OnListItemEquipmentSelected icon_select_event = null, OnButtonPressedDelegate icon_tapped_event = null, EQUIPMENT_FILTER_TYPE cond = EQUIPMENT_FILTER_TYPE.ALL, GENDER_FILTER_TYPE filterGender = GENDER_FILTER_TYPE.NONE, Action onLoadEquipFinished = null)
	{
		m_CacheEquipments = equipments;
		m_ChacheCharaModels = charaModels.charas;

		m_CacheEquipments = m_CacheEquipments.FindAll(c => !c.IsPlain());
		
		if (cond != EQUIPMENT_FILTER_TYPE.ALL) {
			m_CacheEquipments = m_CacheEquipments.FindAll(c => c.position == (int)cond);
		}

		if (filterGender != GENDER_FILTER_TYPE.NONE && cond != EQUIPMENT_FILTER_TYPE.WEAPON) {
			m_CacheEquipments = m_CacheEquipments.FindAll(c => c.gender == (int)filterGender);	
		}

		// The first callback fills each created GameObject from its model; the second tells the
		// creator whether an existing item already shows a given equipment, by comparing ids.
		listItemCreator.Init(m_CacheEquipments, (GameObject item, EquipmentModel equipment) => {
			ApplyEquipmentModelToListItem(equipment, item.GetComponent<ListItemEquipment>(), controller, icon_tapped_event);
		}, (GameObject item, EquipmentModel equipment) => {
			return item.GetComponent<ListItemEquipment>().equipment.id == equipment.id;
		}, listItemEquipmentPrefab.gameObject);
		
		// The sorter receives the scroll view and creator here, so Init has to come before
		// SortByCurrentType.
		ScrollViewSorter.Init(scrollView, listItemCreator);
		ScrollViewSorter.SortByCurrentType();

		listItemCreator.StartLoad();

		if (onLoadEquipFinished != null) {
			onLoadEquipFinished();
		}
	}
	
	/// <summary>
	/// The branch is chosen by the controller's exact runtime type, so a subclass of one of the
	/// listed menus falls through to the final default branch.
	/// </summary>
	void ApplyEquipmentModelToListItem(EquipmentModel model, ListItemEquipment listItemEquipment, EX2D_GUIController controller, OnButtonPressedDelegate icon_tapped_event) {
		listItemEquipment.SetEquipmentData(model);
		listItemEquipment.EnableStatusText(true);
		// The status caption follows whichever sort type is active.
		listItemEquipment.SwitchText(ScrollViewSorter.currentSortType);
		
		// Clearing first leaves icon_tapped_event as the button's only handler.
		listItemEquipment.GetComponent<EX2D_Button>().RemovelAllDelegate();
		listItemEquipment.GetComponent<EX2D_Button>().SetOnPressedDelegate(icon_tapped_event);

		if (controller.GetType() == typeof(Menu_EquipmentChangeList))
		{
			listItemEquipment.ButtonEnable(true);
			// An equipCharaId above -1 marks gear worn by a character; every branch below uses
			// that test.
			if (listItemEquipment.equipment.equipCharaId > -1) {
				listItemEquipment.SetEquiped(false);
				listItemEquipment.Mask.SetActive(false);
			}
		}
		else if(controller.GetType() == typeof(Menu_Disintegration) || controller.GetType() == typeof(Menu_DisintMulti))
		{
			// 装備済み
			if (listItemEquipment.equipment.equipCharaId > -1) {
				listItemEquipment.SetEquiped(false);
				listItemEquipment.ButtonEnable(false);
			// 成長済み
			} else if (listItemEquipment.equipment.items.Count == 0) {
				// Worn gear is handled first, so this empty-items check only applies to unworn
				// gear.
				listItemEquipment.ButtonEnable(false);
				listItemEquipment.Mask.SetActive(true);
			} else {
				listItemEquipment.ButtonEnable(true);
			}
		}
		else if(controller.GetType() == typeof(Menu_Kyoka))
		{
			if (listItemEquipment.equipment.equipCharaId > -1) {
				listItemEquipment.SetEquiped(false);
			}

			// LvMaxは押せない
			bool buttonEnable = listItemEquipment.equipment.level < listItemEquipment.equipment.maxLevel;
			// Example: level 10 with maxLevel 10 gives false, so the icon is disabled, grayed and
			// masked; level 9 stays pressable.
			listItemEquipment.ButtonEnable(buttonEnable);
			listItemEquipment.SetGrayScale(!buttonEnable);
			listItemEquipment.Mask.SetActive(!buttonEnable);

		}
		else
		{
			// Outside the listed menus, the equipped mark is shown and every icon stays pressable
			// and in color.
			if (listItemEquipment.equipment.equipCharaId > -1) {
				listItemEquipment.SetEquiped(true);
			}

			listItemEquipment.ButtonEnable(true);
			listItemEquipment.SetGrayScale(false);
		}
	}
	
	public void LoadItem(ItemModels itemModels, EX2D_GUIController controller, OnListItemEquipmentSelected icon_select_event = null, OnButtonPressedDelegate icon_tapped_event = null)
	{
		scrollView.Helper.Clear(true, true);
		
		// The coroutine is owned by the GUIManager singleton, so deactivating this object does not
		// stop it.
		Singleton<GUIManager>.I.StartCoroutine(AddListItems(itemModels.items, controller, icon_select_event, icon_tapped_event));
	}
	
	/// <summary>
	/// Items are ordered by descending rarity: for rarities 5 and 3 the comparer returns -(5-3) =
	/// -2, so 5 comes first. The caller's list is sorted in place.
	/// </summary>
	public IEnumerator AddListItems(List<ItemModel> items, EX2D_GUIController controller, OnListItemEquipmentSelected icon_select_event = null, OnButtonPressedDelegate icon_tapped_event = null)
	{
		//キャラ選択時に取得した情報(itemIds)ではアイテム増加後やアイテム増加時の所持数が反映されないので、ここでソートする
		items.Sort((itemA, itemB) => -(itemA.rarity - itemB.rarity));

		for (int i = 0; i < items.Count; ++i) {
			var targetItem = items[i];

			// Items with no stock get no icon.
			if (targetItem.count <= 0) {
				continue;
			}

			var listItemEquipment = UnityEngine.Object.Instantiate(listItemEquipmentPrefab) as ListItemEquipment;
			listItemEquipment.Reset();
			listItemEquipment.SetItemData(targetItem);
			listItemEquipment.SetNoText();
			listItemEquipment.SetCountText();
			listItemEquipment.ButtonEnable(true);
			
			listItemEquipment.GetComponent<EX2D_Button>().RemovelAllDelegate();
			listItemEquipment.GetComponent<EX2D_Button>().SetOnPressedDelegate(icon_tapped_event);
			
			scrollView.Helper.AddItem(listItemEquipment.gameObject, false, true);
			
			// Indices 0 through 21 are added in one frame, since the first pause comes after
			// adding index 21. After that, one item is added per frame.
			if (i > 20) {
				yield return null;
			}
		}
		
		// Content size and start position are recomputed once, after all items are in, and the
		// scroll returns to its start.
		scrollView.Helper.UpdateScrollContentSize();
		scrollView.Helper.UpdateStartPosition();
		scrollView.Helper.ScrollView.ResetScrollPos();
	}

	/// <summary>
	/// The item is removed from the helper's layout and hidden, not destroyed.
	/// </summary>
	public void RemoveItem(GameObject ListItem) {
		scrollView.Helper.RemoveItem(ListItem, false);
		ListItem.gameObject.SetActive(false);
	}

	public void Open(EX2D_GUIController controller, bool use_sort = false, bool use_condition = false)
	{
		gameObject.SetActive(true);

		if(scrollView != null)
			scrollView.Panel = controller;

		if (scrollView.Helper != null) {
			scrollView.Helper.UpdateClipper();
		}

		if (ScrollViewSorter != null && use_sort) {
			ScrollViewSorter.SortByCurrentType();
		}
	}
	
	/// <summary>
	/// By default the helper's items are cleared as the view is hidden; pass false to keep them.
	/// </summary>
	public void Close(bool clear = true)
	{
		if (clear) {
			scrollView.Helper.Clear();
		}

		gameObject.SetActive(false);
	}
	
	public bool IsScroll()
	{
		// Reports no scrolling when no scroll view is assigned.
		if (scrollView == null) {
			return false;
		} else {
			return scrollView.IsScrolling();
		}
	}

	public void ShowDetail(EX2D_Button iButton, Action oncomplete)
	{
		
	}

	public void SetOffset(Vector3 offset)
	{
		// Each direct child moves by offset; the clipper is refreshed afterwards so clipping
		// matches the moved content.
		foreach(Transform child in transform) {
			child.localPosition += offset;
		}
		
		if(scrollView.Helper != null) {
			scrollView.Helper.UpdateClipper();
		}
	}

	public void AddAvailableFilterType(EQUIPMENT_FILTER_TYPE filterType)
	{
		ScrollViewSorter.AddAvailableFilterType(filterType);
	}

	public void AddAvailableSortType(EQUIPMENT_SORT_TYPE sortType)
	{
		ScrollViewSorter.AddAvailableSortType(sortType);
	}

	public void EnableButtonFilter(bool enable)
	{
		ScrollViewSorter.showFilterButton = enable;
	}
	
	public void EnableButtonSort(bool enable)
	{
		ScrollViewSorter.showSortButton = enable;
	}

	public void ResetSorter()
	{
		ScrollViewSorter.ResetSorter();
	}

	public void EnableSorter(bool filter, bool sort) 
	{
		ScrollViewSorter.EnableButton(filter, sort);
	}

	public void ResizeViews() 
	{
		ResizeViews(scrollView);
	}
	
	void ResizeViews(EX2D_ScrollView s)
	{
		Vector2 scrollViewSize = scrollView.ScrollViewSize;

		// The header sits just above the view and the footer just below. Example: a view at y 0,
		// 400 tall, with a 100-tall mask, puts the header at 0 + 200 + 50 = 250 and the footer at
		// -250.
		if (collisionMaskHeader != null) {
			var startPos = collisionMaskHeader.transform.localPosition;
			var maskSize = collisionMaskHeader.size;
			collisionMaskHeader.transform.localPosition = new Vector3(startPos.x, scrollView.transform.localPosition.y + scrollViewSize.y / 2 + maskSize.y / 2, startPos.z);
		}
		
		if (collisionMaskFooter != null) {
			var startPos = collisionMaskFooter.transform.localPosition;
			var maskSize = collisionMaskFooter.size;
			collisionMaskFooter.transform.localPosition = new Vector3(startPos.x, scrollView.transform.localPosition.y - scrollViewSize.y / 2 - maskSize.y / 2, startPos.z);
		}

		// Backgrounds are the view size plus borderWidth on both sides; a 400 by 300 view gives
		// 416 by 316.
		float width = scrollView.ScrollViewSize.x + borderWidth * 2;
		float height = scrollView.ScrollViewSize.y + borderWidth * 2;

		if (backgroundBorder != null) {

			backgroundBorder.width = width;
			backgroundBorder.height = height;
			backgroundBorder.Commit();
			
			var startPos = backgroundBorder.transform.localPosition;
			// The border is centered vertically on the scroll view and keeps its own x and z.
			backgroundBorder.transform.localPosition = new Vector3(startPos.x, scrollView.transform.localPosition.y, startPos.z);
		}

		foreach (var bgObj in backgroundSprites)
		{
			bgObj.width = width;
			bgObj.height = height;
			bgObj.Commit();
		}

		// The sorter's width follows the background width.
		ScrollViewSorter.UpdateSize(width);

		if (buttonContainer != null) {
			// The button row is pinned to the bottom edge of the background, e.g. y = -158 for a
			// height of 316.
			buttonContainer.transform.localPosition = new Vector3(0, -height / 2, buttonContainer.transform.localPosition.z);
		}

		// The clipper is refreshed last, after everything around it has moved.
		scrollView.Helper.UpdateClipper();
	}

	public void UpdateClipper(bool force = false)
	{
		scrollView.Helper.UpdateClipper(force);	
	}

	/// <summary>
	/// In edit mode only, layout is recomputed whenever gizmos draw, so the frame follows the
	/// scroll view in the scene without entering play mode.
	/// </summary>
	void OnDrawGizmos()
	{
		if (Application.isPlaying) {
			return;
		}

		ResizeViews(scrollView);
	}
}
