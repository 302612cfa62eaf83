/*
 * Shows one equipment with its icon, level, cost, one main stat and an exp gauge. Init puts the
 * window in an empty state with the selection prompt showing. SetEquipmentInfo fills it in, stores
 * the model and owner controller, and hides the prompt. SetExpectedExp updates the expected exp
 * text and gauge. Attraction animations pulse the icon and the prompt through iTween events, and
 * the detail button opens the detail menu for the displayed equipment.
 */
using UnityEngine;
using System;
using Message;

/// <summary>
/// 一枚目エクイップメント
/// </summary>
public class SingleEquipmentSelectionWindow : MonoBehaviour {

	[SerializeField] TextMesh textDescription;
	[SerializeField] PrefabLocator listItemEquipmentLocator;
	[SerializeField] PrefabLocator LevelIconTextLocator;
	[SerializeField] PrefabLocator equipmentStatusIconTextLocator;
	[SerializeField] PrefabLocator costIconTextLocator;
	[SerializeField] GameObject bgGroup;
	[SerializeField] TextMesh textExpectedExpValue;
	[SerializeField] TextMesh textNextExpValue;
	[SerializeField] GouseiExpGaugeController expGauge;
	[SerializeField] TextMesh textSelectBaseMessage;
	[SerializeField] GameObject[] initialDisabledObjects;
	[SerializeField] EX2D_Button buttonDetail;

	private EX2D_GUIController ownerController;
	private EquipmentModel cachedEquipmentModel;
	private float previousExp = 0f;

	public void Init() {
		// When listItemEquipmentLocator is null the whole reset is skipped, including binding the
		// detail button.
		if (listItemEquipmentLocator != null) {
			var listItemEquipment = listItemEquipmentLocator.GetInstance<ListItemEquipment>();
			listItemEquipment.Reset();
			listItemEquipment.DeactivateAllCaption();
			listItemEquipment.SetCountText(string.Empty);

			listItemEquipment.SetEmptyEquipment();

			LevelIconTextLocator.GetInstance<EquipmentStatusIconText>().Reset();
			equipmentStatusIconTextLocator.GetInstance<EquipmentStatusIconText>().Reset();
			costIconTextLocator.GetInstance<EquipmentStatusIconText>().Reset();

			expGauge.Init();

			textExpectedExpValue.text = "0";
			textNextExpValue.text = string.Empty;

			textSelectBaseMessage.gameObject.SetActive(true);

			// These stay hidden until SetEquipmentInfo activates them again.
			foreach (var item in initialDisabledObjects)
				item.SetActive(false);

			buttonDetail.SetOnPressedDelegate(OnButtonDetailPressed);
			// Until SetEquipmentInfo runs, the detail menu would receive a null owner.
			ownerController = null;
		}
	}

	public void SetDescription(string text) {
		textDescription.text = text;
	}
	
	public EquipmentModel GetEquipmentInfo() {
		return cachedEquipmentModel;
	}

	public void SetEquipmentInfo(EX2D_GUIController ownerController, EquipmentModel equipment) {
		this.ownerController = ownerController;
		cachedEquipmentModel = equipment;

		foreach (var item in initialDisabledObjects)
			item.SetActive(true);

		var listItemEquipment = listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		listItemEquipment.SetEquipmentData(null, equipment, null, false);
		listItemEquipment.SetNoText();
		listItemEquipment.SetCountText(string.Empty);

		LevelIconTextLocator.GetInstance<EquipmentStatusIconText>().SetEquipmentInfo(equipment, StatusIconIndex.LEVEL);
		costIconTextLocator.GetInstance<EquipmentStatusIconText>().SetEquipmentInfo(equipment, StatusIconIndex.COST);
		// Picks the first positive stat in ATK, DEF, HP order: atk 0, def 12, hp 50 gives DEF, and
		// all zero leaves NONE.
		var status = StatusIconIndex.NONE;
		if (equipment.atk > 0)
			status = StatusIconIndex.ATK;
		else if (equipment.def > 0)
			status = StatusIconIndex.DEF;
		else if (equipment.hp > 0)
			status = StatusIconIndex.HP;
		equipmentStatusIconTextLocator.GetInstance<EquipmentStatusIconText>().SetEquipmentInfo(equipment, status);

		textNextExpValue.text = equipment.GetNecessaryExpForNextLevel().ToString();
		// The gauge spans the current level: 40 exp acquired and 60 still needed give a max of
		// 100, with the fill at 40.
		expGauge.SetMaxExp(equipment.GetNecessaryExpForNextLevel() + equipment.GetCurrentAcquiredExpInCurrentLevel());
		expGauge.SetNextExp(equipment.GetCurrentAcquiredExpInCurrentLevel());

		textSelectBaseMessage.gameObject.SetActive(false);
	}

	public void SetExpectedExp(int expected) {
		textExpectedExpValue.text = expected.ToString();
		// previousExp starts at 0, so a first call with 0 counts as no change and plays no punch.
		bool isUpdated = previousExp != expected;
		previousExp = expected;

		if (isUpdated && gameObject.activeSelf) {
			// The text is made visible before the punch tween plays.
			textExpectedExpValue.gameObject.SetActive(true);
			textExpectedExpValue.GetComponent<PunchScaleTween>().Play();
		}
		expGauge.SetExpectedExp(expected);
	}

	public void SetSynergy(bool enable) {
		var listItemEquipment = listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		listItemEquipment.SetSynergy(enable);
	}
	
	public void SetOnIconTappedDelegate(EX2D_GUIController controller, Action onIconTapped) {
		var button = listItemEquipmentLocator.GetInstance<ListItemEquipment>().GetComponent<EX2D_Button>();
		button.CallBackClass = controller.gameObject;
		// Wraps the parameterless callback to fit the button's delegate, which passes the button.
		button.SetOnPressedDelegate(btn => onIconTapped());
	}
	
	public void StartAttractionAnimation() {
		// Invoke looks the method up by name after 0.3 seconds, so renaming
		// StartAttractionAnimationImpl stops it from running.
		Invoke("StartAttractionAnimationImpl", 0.3f);
	}
	private void StartAttractionAnimationImpl() {
		var listItemEquipment = listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		iTweenEvent.GetEvent(listItemEquipmentLocator.gameObject, "Attraction").Play();
		iTweenEvent.GetEvent(textSelectBaseMessage.gameObject, "Attraction").Play();
	}

	public void StopAttractionAnimation() {
		var listItemEquipment = listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		listItemEquipment.SetCountText(string.Empty);
		iTweenEvent.GetEvent(listItemEquipmentLocator.gameObject, "Attraction").Stop();
		iTweenEvent.GetEvent(textSelectBaseMessage.gameObject, "Attraction").Stop();
		// After 0.1 seconds, restores the icon and prompt to scale one, undoing any scale the
		// stopped tweens left behind.
		Invoke("StopAttractionAnimationImpl", 0.1f);
	}
	private void StopAttractionAnimationImpl() {
		listItemEquipmentLocator.transform.localScale = Vector3.one;
		textSelectBaseMessage.transform.localScale = Vector3.one;
	}

	private void OnButtonDetailPressed(EX2D_Button btn) {
		ListItemEquipment equipment = listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		// Opens the detail menu only when an equipment is shown.
		if (equipment != null && equipment.equipment != null) {
			var menu = GUIManager.GetMenu<Menu_EquipmentDetail>();
			menu.SetEquipmentInfo(ownerController, equipment.equipment, false, true, null);
			menu.OpenPanel("None", true);
		}
	}
}
