/*
 * Shows equipment models in a scroll view, lets the player sort and filter them, and raises
 * BaseEquipmentSelected when an item is tapped while the view is not scrolling. Call Init first:
 * it registers the resize handler and the sort and filter types on a sorter that has no item
 * creator yet. SetEquipments then gives the sorter the list item creator, sorts, installs the
 * CanEvolve check and starts loading. TouchBegan and TouchRelease set and clear a flag, and Scroll
 * forwards drags only while that flag is set and the input lies inside the view's screen
 * rectangle. ResizeViews keeps the colliders, background and buttons aligned to the scroll view's
 * size.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShinkaEquipmentScrollView : MonoBehaviour {

	private const float defaultBgWidth = 432f;
	/// <summary>
	/// Added to each side of the scroll view, so a 424-wide view gets a 424 + 4 * 2 = 432-wide
	/// background.
	/// </summary>
	private const float borderWidth = 4f;

	[SerializeField] private EX2D_ScrollView scrollView;
	[SerializeField] private PrefabLocator _scrollViewSorterLocator;
	[SerializeField] private EquipmentScrollViewListItemCreator listItemCreator;
	[SerializeField] private BoxCollider collisionMaskHeader;
	[SerializeField] private BoxCollider collisionMaskFooter;
	[SerializeField] private exSpriteBorder backgroundBorder;
	[SerializeField] private exSprite[] backgroundSprites;
	[SerializeField] private GameObject buttonContainer;
	[SerializeField] private ListItemShinkaEquipment listItemShinkaEquipmentPrefab;

	public event System.Action<EquipmentModel> BaseEquipmentSelected;

	private bool isTouched = false;

	/// <summary>
	/// Resolved through the locator on every access rather than cached in a field.
	/// </summary>
	private ShinkaEquipmentScrollViewSorter scrollViewSorter {
		get { return _scrollViewSorterLocator.GetInstance<ShinkaEquipmentScrollViewSorter>(); }
	}

	public void Init() {
		// Removing before adding keeps ResizeViews subscribed at most once when Init runs more
		// than once.
		scrollView.ScrollViewTransformModified -= ResizeViews;
		scrollView.ScrollViewTransformModified += ResizeViews;

		// The sorter starts with no item creator; SetEquipments initializes it again with
		// listItemCreator once items exist.
		scrollViewSorter.Init(scrollView, null);
		scrollViewSorter.ResetSorter();
		scrollViewSorter.AddAvailableSortType(EQUIPMENT_SORT_TYPE.ATK);
		scrollViewSorter.AddAvailableSortType(EQUIPMENT_SORT_TYPE.DEF);
		scrollViewSorter.AddAvailableSortType(EQUIPMENT_SORT_TYPE.HP);
		scrollViewSorter.AddAvailableSortType(EQUIPMENT_SORT_TYPE.LEVEL);
		scrollViewSorter.AddAvailableSortType(EQUIPMENT_SORT_TYPE.RARITY);
		scrollViewSorter.AddAvailableSortType(EQUIPMENT_SORT_TYPE.GENDER);
		scrollViewSorter.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.ALL);
		scrollViewSorter.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.CAN_EVOLVE);
		scrollViewSorter.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.WEAPON);
		scrollViewSorter.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.BODY);
		scrollViewSorter.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.HEAD);
	}

	public void SetParentController(EX2D_GUIController controller) {
		scrollView.Panel = controller;
	}

	public void SetEquipments(List<EquipmentModel> equipmentModels, Dictionary<EquipmentModel, float> progressions, EX2D_GUIController controller) {
		// The first callback reads progressions[equipment], so every model in equipmentModels
		// needs a key in progressions or the Dictionary indexer throws KeyNotFoundException. The
		// second callback matches an existing item to a model by id.
		listItemCreator.Init(
			equipmentModels,
			(item, equipment) => ApplyEquipmentModelToListItem(equipment, item.GetComponent<ListItemShinkaEquipment>(), progressions[equipment], controller),
			(item, equipment) => item.GetComponent<ListItemShinkaEquipment>().GetBaseEquipmentInfo().id == equipment.id,
			listItemShinkaEquipmentPrefab.gameObject
		);

		scrollViewSorter.Init(scrollView, listItemCreator);
		scrollViewSorter.SortByCurrentType();
		// The sorter's CAN_EVOLVE filter calls this delegate, which looks up progression in the
		// same dictionary.
		scrollViewSorter.CanEvolve = equipment => CanEvolve(equipment, progressions[equipment]);

		// Loading starts only after the sorter knows the creator and the sort type.
		listItemCreator.StartLoad();
	}

	private void ApplyEquipmentModelToListItem(EquipmentModel equipment, ListItemShinkaEquipment listItemShinkaEquipment, float progression, EX2D_GUIController controller) {
		listItemShinkaEquipment.SetEquipmentInfo(equipment, equipment.nextEquipment.ToEquipmentModel());
		listItemShinkaEquipment.SetProgression(progression);
		listItemShinkaEquipment.SetGUIControllerToDelegate(controller);

		// Items can be set up more than once, so the handler is removed first to avoid firing
		// OnListItemSelected twice.
		listItemShinkaEquipment.ShinkaEquipmentSelected -= OnListItemSelected;
		listItemShinkaEquipment.ShinkaEquipmentSelected += OnListItemSelected;
	}

	private void OnListItemSelected(EquipmentModel equipmentModel) {
		// A tap is dropped while the list is still scrolling, so a drag that ends on an item does
		// not select it.
		if (!IsScroll() && BaseEquipmentSelected != null)
			BaseEquipmentSelected(equipmentModel);
	}
	
	private bool CanEvolve(EquipmentModel equipmentModel, float progression) {
		// Both conditions must hold: progression 1.0 at level 30 of maxLevel 30 gives true, while
		// progression 0.99, or level 29, gives false.
		return (progression >= 1f) && (equipmentModel.level >= equipmentModel.maxLevel);
	}

	public bool IsScroll() {
		return scrollView.IsScrolling();
	}

	public void TouchBegan(Vector3 inputPosition) {
		isTouched = true;
	}

	public void Scroll(Vector3 inputPosition, Vector3 deltaPosition) {
		if (isTouched && IsInScrollArea(inputPosition)) {
				scrollView.Scroll(inputPosition, deltaPosition);
		}
	}

	public void TouchRelease(Vector3 inputPosition) {
		isTouched = false;
	}

	public bool IsInScrollArea(Vector3 inputPosition) {
		return IsInScrollAreaWidth(inputPosition) && IsInScrollAreaHeight(inputPosition);
	}

	public bool IsInScrollAreaHeight(Vector3 inputPosition) {
		Vector3 leftTop, rightBottom;
		GetScrollAreaPositions(out leftTop, out rightBottom);
		// Screen y grows upward, so the bottom edge has the smaller y; both bounds are inclusive.
		return rightBottom.y <= inputPosition.y && inputPosition.y <= leftTop.y;
	}

	public bool IsInScrollAreaWidth(Vector3 inputPosition) {
		Vector3 leftTop, rightBottom;
		GetScrollAreaPositions(out leftTop, out rightBottom);
		return leftTop.x <= inputPosition.x && inputPosition.x <= rightBottom.x;
	}

	private void GetScrollAreaPositions(out Vector3 leftTop, out Vector3 rightBottom)	{
		// Builds a world rectangle centered on the scroll view's position with size
		// ScrollViewSize; center (0,0) and size (400,600) give xMin -200 and yMax 300. The GUI
		// camera then turns the two corners into screen points for comparison with input.
		Rect rect = new Rect(scrollView.transform.position.x - scrollView.ScrollViewSize.x / 2.0f, scrollView.transform.position.y - scrollView.ScrollViewSize.y / 2.0f, scrollView.ScrollViewSize.x, scrollView.ScrollViewSize.y);
		leftTop = Singleton<GUIManager>.I.GUICamera.WorldToScreenPoint(new Vector3(rect.xMin, rect.yMax));
		rightBottom = Singleton<GUIManager>.I.GUICamera.WorldToScreenPoint(new Vector3(rect.xMax, rect.yMin));
	}

	public void UpdateClipper() {
		scrollView.Helper.UpdateClipper(true);
		// Items are repositioned after the clipper is refreshed.
		listItemCreator.RepositionItems();
	}

	public void ResizeViews() {
		ResizeViews(scrollView);
	}

	private void ResizeViews(EX2D_ScrollView s) {
		Vector2 scrollViewSize = scrollView.ScrollViewSize;
		if (collisionMaskHeader != null) {
			Vector3 headerPosition = collisionMaskHeader.transform.localPosition;
			Vector3 headerSize = collisionMaskHeader.size;
			// Places the header directly above the view: center y plus half the view height plus
			// half the collider height, e.g. 0 + 300 + 20 = 320 for a 600-high view and a 40-high
			// header.
			collisionMaskHeader.transform.localPosition = new Vector3(
				headerPosition.x,
				scrollView.transform.localPosition.y + scrollViewSize.y / 2.0f + headerSize.y / 2.0f,
				headerPosition.z
			);
		}
		if (collisionMaskFooter != null) {
			Vector3 footerPosition = collisionMaskFooter.transform.localPosition;
			Vector3 footerSize = collisionMaskFooter.size;
			// Mirrors the header below the view; with the same numbers the footer lands at -320.
			collisionMaskFooter.transform.localPosition = new Vector3(
				footerPosition.x,
				scrollView.transform.localPosition.y - scrollViewSize.y / 2.0f - footerSize.y / 2.0f,
				footerPosition.z
			);
		}
		float newBgWidth = scrollView.ScrollViewSize.x + borderWidth * 2.0f;
		float newBgHeight = scrollView.ScrollViewSize.y + borderWidth * 2.0f;
		if (backgroundBorder != null) {
			backgroundBorder.width = newBgWidth;
			backgroundBorder.height = newBgHeight;
			// Commit applies the new width and height to the sprite.
			backgroundBorder.Commit();
			Vector3 localPosition = backgroundBorder.transform.localPosition;
			backgroundBorder.transform.localPosition = new Vector3(
				localPosition.x,
				scrollView.transform.localPosition.y,
				localPosition.z
			);
		}

		foreach (var item in backgroundSprites) {
			item.width = newBgWidth;
			item.height = newBgHeight;
			item.Commit();
		}

		// The sorter is sized to the background width, border included.
		scrollViewSorter.UpdateSize(newBgWidth);

		if (buttonContainer != null) {
			// Centers the button container horizontally on the background's bottom edge; a
			// background 608 high puts it at y -304.
			buttonContainer.transform.localPosition = new Vector3(
				0,
				-newBgHeight / 2.0f,
				buttonContainer.transform.localPosition.z
			);
		}

		scrollView.Helper.UpdateClipper(false);
	}
}
