/*
 * Shows the equipment currently chosen in the change screen: its name, list icon, cost, one main
 * stat, and a detail button. Init blanks the display and registers the button handler.
 * SetEquipmentInfo fills the display and stores the owner controller and transition callback.
 * OnButtonDetailPressed later forwards both to Menu_EquipmentDetail. The three display parts are
 * fetched from prefab locators on each access.
 */
using UnityEngine;
using System;

public class EquipmentChangeDetailSelected : MonoBehaviour {

	[SerializeField]
	private TextMesh textSelectedEquipmentName;

	[SerializeField]
	private PrefabLocator _selectedListItemEquipmentLocator;
	private ListItemEquipment selectedListItemEquipment {
		get { return _selectedListItemEquipmentLocator.GetInstance<ListItemEquipment>(); }
	}

	[SerializeField]
	private PrefabLocator _selectedCostIconTextLocator;
	private EquipmentStatusIconText selectedcostIconText {
		get { return _selectedCostIconTextLocator.GetInstance<EquipmentStatusIconText>(); }
	}
	
	[SerializeField]
	private PrefabLocator _selectedParameterIconTextLocator;
	private EquipmentStatusIconText selectedParameterIconText {
		get { return _selectedParameterIconTextLocator.GetInstance<EquipmentStatusIconText>(); }
	}

	[SerializeField]
	private EX2D_Button buttonDetail;
	
	private EX2D_GUIController ownerController;

	private Action onTransitionToOtherMenu;

	/// <summary>
	/// Call this before the detail button is used, since the press delegate is attached only here.
	/// </summary>
	public void Init()
	{
		textSelectedEquipmentName.text = string.Empty;
		selectedListItemEquipment.Reset();
		selectedListItemEquipment.SetCountText(string.Empty);
		selectedListItemEquipment.SetSynergy(false);
		selectedListItemEquipment.SetEmptyEquipment();
		selectedcostIconText.gameObject.SetActive(false);
		selectedParameterIconText.gameObject.SetActive(false);

		buttonDetail.SetOnPressedDelegate(OnButtonDetailPressed);
		buttonDetail.ButtonEnable = false;
		buttonDetail.SetGrayScale(true);

		// Cleared so that no earlier owner is kept until SetEquipmentInfo supplies one.
		ownerController = null;
	}

	public void SetEquipmentInfo(EX2D_GUIController ownerController, EquipmentModel selectedEquipment, Action onTransitionToOtherMenu)
	{
		this.ownerController = ownerController;
		this.onTransitionToOtherMenu = onTransitionToOtherMenu;

		// With no selection, the button is disabled, both icon texts are hidden, and nothing
		// further is set.
		if (selectedEquipment == null) {
			textSelectedEquipmentName.text = string.Empty;
			selectedListItemEquipment.DeactivateAllCaption();
			// 詳細を押せないので、以下表示考慮不要
			selectedListItemEquipment.SetEmptyEquipment();
			selectedcostIconText.gameObject.SetActive(false);
			selectedParameterIconText.gameObject.SetActive(false);

			buttonDetail.ButtonEnable = false;
			return;
		}

		// Plain equipment is still shown, but its detail button is disabled and grayed and its
		// name is left blank.
		bool buttonEnable = selectedEquipment != null && !selectedEquipment.IsPlain();
		buttonDetail.ButtonEnable = buttonEnable;
		buttonDetail.SetGrayScale(!buttonEnable);

		if (selectedEquipment.IsPlain()) {
			textSelectedEquipmentName.text = string.Empty;
		} else {
			textSelectedEquipmentName.text = selectedEquipment.name;
		}
		selectedListItemEquipment.SetEquipmentData(selectedEquipment);
		
		selectedcostIconText.gameObject.SetActive(true);
		selectedcostIconText.SetIconIndex(StatusIconIndex.COST);
		selectedcostIconText.SetText(selectedEquipment.cost.ToString());
		
		selectedParameterIconText.gameObject.SetActive(true);
		// One stat is shown per slot: WEAPON shows atk, HEAD hp and BODY def. Any other type
		// leaves the parameter icon active with whatever icon and text it last had.
		switch (selectedEquipment.GetEquipmentType()) {
		case EQUIPMENT_TYPE.WEAPON:
			selectedParameterIconText.SetIconIndex(StatusIconIndex.ATK);
			selectedParameterIconText.SetText(selectedEquipment.atk.ToString());
			break;
			
		case EQUIPMENT_TYPE.HEAD:
			selectedParameterIconText.SetIconIndex(StatusIconIndex.HP);
			selectedParameterIconText.SetText(selectedEquipment.hp.ToString());
			break;
			
		case EQUIPMENT_TYPE.BODY:
			selectedParameterIconText.SetIconIndex(StatusIconIndex.DEF);
			selectedParameterIconText.SetText(selectedEquipment.def.ToString());
			break;
		}
	}

	void OnButtonDetailPressed(EX2D_Button btn)
	{
		// A press with no equipment shown, or with plain equipment, opens nothing.
		if (selectedListItemEquipment == null || selectedListItemEquipment.equipment == null) {
			return;
		}

		if (selectedListItemEquipment.equipment.IsPlain()) {
			return;
		}

		Menu_EquipmentDetail menu = GUIManager.GetMenu<Menu_EquipmentDetail>();
		// The owner and callback stored by SetEquipmentInfo are forwarded here.
		menu.SetEquipmentInfo(ownerController, selectedListItemEquipment.equipment, true, true, onTransitionToOtherMenu);
		menu.OpenPanel("None", true);
	}
}
