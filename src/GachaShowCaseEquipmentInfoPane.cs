/*
 * Fills item windows with equipment for the showcase ad pane. It moves the pane between the "Show"
 * and "Hide" states of a ToggleTransformTweener, either at once (Show, Hide) or animated
 * (ShowTween, HideTween).
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GachaShowCaseEquipmentInfoPane : MonoBehaviour
{
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private PrefabLocator[] _gachaEquipmentItemWindowLocators;
    private GachaEquipmentItemWindow[] _gachaEquipmentItemWindows;
    [SerializeField]
    private ToggleTransformTweener tween;

    public void SetActive(bool active)
    {
        // Toggles the root child rather than this component's own GameObject.
        root.SetActive(active);
    }

    public void Show()
    {
        // Set applies a named state at once, while PlayTween animates it and passes onFinished
        // along.
        tween.Set("Show");
    }

    public void Hide()
    {
        tween.Set("Hide");
    }

    public void ShowTween(System.Action<GameObject> onFinished = null)
    {
        tween.PlayTween("Show", onFinished);
    }

    public void HideTween(System.Action<GameObject> onFinished = null)
    {
        tween.PlayTween("Hide", onFinished);
    }

    public void SetItems(List<EquipmentModel> items, List<EQUIPMENT_TYPE> equipmentTypes)
    {
        for (var i = 0; i < items.Count; i++)
        {
            // Items past the number of windows or of given types are skipped, not reported.
            if (this.gachaEquipmentItemWindows.Length <= i)
            {
                continue;
            }
            if (equipmentTypes.Count <= i)
            {
                continue;
            }

            var item = items[i];
            var equipmentType = equipmentTypes[i];
            var gachaEquipmentItemWindow = this.gachaEquipmentItemWindows[i];

            SkillModel firstSkill = null;
            // A null or empty skill list gives a null first skill.
            if (item.skills != null && item.skills.Count > 0)
            {
                firstSkill = item.skills[0];
            }

            gachaEquipmentItemWindow.SetAdEquipment(item, firstSkill, equipmentType);
        }
    }

    private GachaEquipmentItemWindow[] gachaEquipmentItemWindows
    {
        get
        {
            if (this._gachaEquipmentItemWindows == null)
            {
                // Windows are instanced from the locators on first use and cached.
                this._gachaEquipmentItemWindows = Array.ConvertAll<PrefabLocator, GachaEquipmentItemWindow>(this._gachaEquipmentItemWindowLocators, delegate (PrefabLocator locator)
                    {
                        return locator.GetInstance<GachaEquipmentItemWindow>();
                    });
            }
            return this._gachaEquipmentItemWindows;
        }
    }
}
