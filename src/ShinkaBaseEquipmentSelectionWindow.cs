/*
 * Shows a base and a target equipment side by side, with a progression arrow between them. It
 * highlights when evolution is possible. SetBaseEquipmentInfo, SetTargetEquipmentInfo and
 * SetProgression each cache their value and then re-run CheckCanEvolve, so they can be called in
 * any order after Init. The detail button opens the equipment detail menu for the base equipment.
 */
using UnityEngine;

public class ShinkaBaseEquipmentSelectionWindow : MonoBehaviour {
    [SerializeField] private PrefabLocator baseListItemEquipmentLocator;
    [SerializeField] private TextMesh textBaseEquipmentName;

    [SerializeField] private PrefabLocator targetListItemEquipmentLocator;
    [SerializeField] private TextMesh textTargetEquipmentName;

    [SerializeField] private exSprite spriteAvailableHalo;

    [SerializeField] private PrefabLocator LevelIconTextLocator;
    [SerializeField] private PrefabLocator progressionArrowLocator;

    [SerializeField] private EX2D_Button buttonDetail;
    private EX2D_GUIController ownerController;

    private EquipmentModel cachedBaseEquipmentModel;
    private EquipmentModel cachedTargetEquipmentModel;
    private float cachedProgression;

    public void Init() {
        var listItemEquipment = this.baseListItemEquipmentLocator.GetInstance<ListItemEquipment>();
        listItemEquipment.DeactivateAllCaption();
        listItemEquipment.SetCountText(string.Empty);
        listItemEquipment.SetEmptyEquipment();

        var inventoryListItemEquipment = this.targetListItemEquipmentLocator.GetInstance<ListItemEquipment>();
        inventoryListItemEquipment.DeactivateAllCaption();
        inventoryListItemEquipment.SetCountText(string.Empty);
        inventoryListItemEquipment.SetEmptyEquipment();
        // Only the target view is masked and has its button disabled. The base view stays tappable
        // through SetOnBaseWindowSelectedDelegate.
        inventoryListItemEquipment.SetMaskUnderFrame(true);
        inventoryListItemEquipment.ButtonEnable(false);

        this.LevelIconTextLocator.GetInstance<EquipmentStatusIconText>().Reset();

        this.spriteAvailableHalo.gameObject.SetActive(false);

        this.buttonDetail.SetOnPressedDelegate(OnButtonDetailPressed);
        // Cleared here and set again by SetBaseEquipmentInfo. The detail menu receives it as its
        // owner.
        this.ownerController = null;
    }

    public EquipmentModel GetBaseEquipmentInfo() {
        return this.cachedBaseEquipmentModel;
    }

    public EquipmentModel GetTargetEquipmentInfo() {
        return this.cachedTargetEquipmentModel;
    }

    public void SetBaseEquipmentInfo(EX2D_GUIController ownerController, EquipmentModel baseEquipment, Color colorLevelShort) {
        this.ownerController = ownerController;

        this.cachedBaseEquipmentModel = baseEquipment;
        var listItemEquipment = this.baseListItemEquipmentLocator.GetInstance<ListItemEquipment>();
        listItemEquipment.SetEquipmentData(null, baseEquipment, null);
        listItemEquipment.SetNoText();
        listItemEquipment.SetCountText(string.Empty);
        listItemEquipment.EnableStatusText(true);
        listItemEquipment.SwitchText(EQUIPMENT_SORT_TYPE.COST);

        this.textBaseEquipmentName.text = baseEquipment.name;

        var levelShortIconText = this.LevelIconTextLocator.GetInstance<EquipmentStatusIconText>();
        levelShortIconText.SetEquipmentInfo(baseEquipment, StatusIconIndex.LEVEL);
        // The level icon blinks while the base is below max level, and stops once it reaches max.
        if (baseEquipment.level < baseEquipment.maxLevel) {
            levelShortIconText.blinkToColor = Color.white;
            levelShortIconText.blinkFromColor = colorLevelShort;
            levelShortIconText.StartBlink();
        } else {
            levelShortIconText.blinkToColor = Color.white;
            levelShortIconText.StopBlink();
        }

        this.CheckCanEvolve();
    }

    public void SetTargetEquipmentInfo(EquipmentModel targetEquipment) {
        this.cachedTargetEquipmentModel = targetEquipment;
        var listItemEquipment = this.targetListItemEquipmentLocator.GetInstance<ListItemEquipment>();
        listItemEquipment.SetEquipmentData(null, targetEquipment, null);
        listItemEquipment.SetNoText();
        listItemEquipment.SetCountText(string.Empty);
        listItemEquipment.EnableStatusText(true);
        listItemEquipment.SwitchText(EQUIPMENT_SORT_TYPE.COST);

        this.textTargetEquipmentName.text = targetEquipment.name;

        this.CheckCanEvolve();
    }

    public void SetProgression(float progress) {
        this.cachedProgression = progress;
        var progressionArrow = this.progressionArrowLocator.GetInstance<ShinkaProgressionArrow>();
        progressionArrow.SetRatio(progress);

        this.CheckCanEvolve();
    }

    /// <summary>
    /// Wires a tap on the base equipment icon to onIconTapped. The button argument is ignored.
    /// </summary>
    public void SetOnBaseWindowSelectedDelegate(EX2D_GUIController controller, System.Action onIconTapped) {
        var button = this.baseListItemEquipmentLocator.GetInstance<ListItemEquipment>().GetComponent<EX2D_Button>();
        button.CallBackClass = controller.gameObject;
        button.SetOnPressedDelegate(
            (btn) => {
                onIconTapped();
            }
        );
    }

    void OnButtonDetailPressed(EX2D_Button btn) {
        var listItemEquipment = this.baseListItemEquipmentLocator.GetInstance<ListItemEquipment>();
        // Opens the detail menu only when the base view holds equipment. Until a base is set, the
        // button does nothing.
        if (listItemEquipment != null && listItemEquipment.equipment != null) {
            var detailMenu = GUIManager.GetMenu<Menu_EquipmentDetail>();
            detailMenu.SetEquipmentInfo(this.ownerController, listItemEquipment.equipment, true, false);
            detailMenu.OpenPanel("None", true);
        }
    }

    void CheckCanEvolve() {
        // Nothing is shown until a base is set. Progression starts at 0, so the halo stays off
        // until SetProgression passes at least 1.
        if (this.cachedBaseEquipmentModel == null) {
            return;
        }

        // Example: progress 1.0 with level 10 of max 10 gives true. Progress 0.8, or level 9 of
        // 10, gives false.
        bool canEvolve = this.cachedProgression >= 1.0f && this.cachedBaseEquipmentModel.level == this.cachedBaseEquipmentModel.maxLevel;

        spriteAvailableHalo.gameObject.SetActive(canEvolve);

        var progressionArrow = this.progressionArrowLocator.GetInstance<ShinkaProgressionArrow>();
        // The arrow receives the same flag as the halo, so both change together.
        progressionArrow.Scroll(canEvolve);
    }
}
