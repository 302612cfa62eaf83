/*
 * A list row that shows a base equipment beside its evolution target, with a progression arrow
 * between them. Pressing the row raises ShinkaEquipmentSelected with the base equipment.
 * SetEquipmentInfo and SetProgression each store their input and then call CheckCanEvolve.
 * CheckCanEvolve shows the halo and scrolls the arrow only when progression has reached 1 and the
 * base equipment is at its max level. Awake assigns the button, so it must run before
 * SetGUIControllerToDelegate.
 */
using UnityEngine;
using System;

public class ListItemShinkaEquipment : MonoBehaviour {
    [SerializeField] PrefabLocator baseListItemEquipmentLocator;
    [SerializeField] TextMesh textBaseEquipmentName;
    [SerializeField] PrefabLocator baseEquipmentLevelIconTextLocator;
    [SerializeField] PrefabLocator targetListItemEquipmentLocator;
    [SerializeField] TextMesh textTargetEquipmentName;
    [SerializeField] exSprite spriteAvailableHalo;
    [SerializeField] PrefabLocator progressionArrowLocator;

    public event Action<EquipmentModel> ShinkaEquipmentSelected;

    private EquipmentModel cachedBaseEquipmentModel;
    private float cachedProgression;
    private EX2D_Button button;

    #region MonoBehaviour functions(Awake)

    void Awake() {
        button = GetComponent<EX2D_Button>();
        button.resetTransfromOnEnable = false;
        // The handler reads cachedBaseEquipmentModel at press time. It sends whatever
        // SetEquipmentInfo last stored, or null if SetEquipmentInfo has not run yet.
        button.SetOnPressedDelegate((btn) => {
            if (ShinkaEquipmentSelected != null) {
                ShinkaEquipmentSelected(cachedBaseEquipmentModel);
            }
        });
    }

    #endregion

    #region Public functions

    public EquipmentModel GetBaseEquipmentInfo() {
        return cachedBaseEquipmentModel;
    }

    public void SetEquipmentInfo(EquipmentModel baseEquipmentModel, EquipmentModel targetEquipmentModel) {
        cachedBaseEquipmentModel = baseEquipmentModel;
        SetupListItemEquipment(baseListItemEquipmentLocator, baseEquipmentModel, enable:true);
        textBaseEquipmentName.text = baseEquipmentModel.name;

        var baseLevelIcon = baseEquipmentLevelIconTextLocator.GetInstance<EquipmentStatusIconText>();
        baseLevelIcon.SetEquipmentInfo(baseEquipmentModel, StatusIconIndex.LEVEL);

        // The target is set up with enable false, which turns on the mask under its frame, while
        // the base is shown unmasked.
        SetupListItemEquipment(targetListItemEquipmentLocator, targetEquipmentModel, enable:false);
        textTargetEquipmentName.text = targetEquipmentModel.name;

        CheckCanEvolve();
    }

    public void SetProgression(float progress) {
        cachedProgression = progress;

        ShinkaProgressionArrow arrow = progressionArrowLocator.GetInstance<ShinkaProgressionArrow>();
        arrow.SetRatio(progress);

        CheckCanEvolve();
    }

    public void SetGUIControllerToDelegate(EX2D_GUIController controller) {
        button.CallBackClass = controller.gameObject;
    }

    /// <summary>
    /// Both conditions must hold. Progress 1.0 at level 40 of max 50 returns false, and so does
    /// progress 0.8 at max level. cachedProgression starts at 0, so the result is false until
    /// SetProgression is called.
    /// </summary>
    public bool CanEvolve() {
        if (cachedBaseEquipmentModel == null) {
            return false;
        }
        return cachedProgression >= 1.0f && cachedBaseEquipmentModel.level == cachedBaseEquipmentModel.maxLevel;
    }

    #endregion

    #region Private functions

    void CheckCanEvolve() {
        var canEvolve = CanEvolve();
        spriteAvailableHalo.gameObject.SetActive(canEvolve);

        ShinkaProgressionArrow arrow = progressionArrowLocator.GetInstance<ShinkaProgressionArrow>();
        arrow.Scroll(canEvolve);
    }

    /// <summary>
    /// The inner item has its text cleared and its own button turned off. The enable flag is
    /// inverted into the mask state.
    /// </summary>
    void SetupListItemEquipment(PrefabLocator listItemEquipmentLocator, EquipmentModel equipmentModel, bool enable) {
        var equipment = listItemEquipmentLocator.GetInstance<ListItemEquipment>();
        equipment.SetNoText();
        equipment.SetEquipmentData(null, equipmentModel, null, false);
        equipment.ButtonEnable(false);
        equipment.SetMaskUnderFrame(!enable);
    }

    #endregion
}
