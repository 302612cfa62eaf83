/*
 * Lays equipment list items out on a stepped display stand and feeds them to the base class's
 * appear animation. SetEquipmentsData must come before GenarateListItems. Items are reused by
 * index, each newly created one is added to displayObjects, and every item gets a staggered appear
 * delay. SetStandStepDefinitions overwrites the serialized step layout field by field.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>ガチャ演出用の、装備リストの表示クラス</summary>
public partial class GachaEquipmentListDisplay : GachaDisplayObjectHandlerBase
{
    List<EquipmentModel> m_DisplayedEquipmentModels;

    Action<EquipmentModel> m_OnPressedDelegate;

    [SerializeField] private List<GachaDisplayStandStepDefinition> standStepDefaultDefinitions;
    [SerializeField] private Transform displayStandCenterPosition;
    [SerializeField] private ListItemGachaEquipment listItemPrefab;
    List<ListItemGachaEquipment> m_listItems = new List<ListItemGachaEquipment>();
    [SerializeField]
    private float listItemAppearTweenInterval = 0.1f;
    [SerializeField]
    private float listItemAppearTweenDelay = 0.25f;

    /// <summary>
    /// Extra definitions are ignored. Too few logs an error and returns, leaving the earlier steps
    /// already overwritten.
    /// </summary>
    public void SetStandStepDefinitions(List<GachaDisplayStandStepDefinition> definitions)
    {
        for (int i = 0; i < standStepDefaultDefinitions.Count; ++i)
        {
            if (definitions.Count <= i)
            {
                Debug.LogError("[GachaEquipmentListDisplay] given GachaDisplayStandStepDefinition is not enough!! Need " + standStepDefaultDefinitions.Count + " defs exactly.");
                return;
            }

            var defaultDef = standStepDefaultDefinitions[i];
            var customDef = definitions[i];

            defaultDef.rowCount = customDef.rowCount;
            defaultDef.itemScale = customDef.itemScale;
            defaultDef.intervalX = customDef.intervalX;
            defaultDef.offsetY = customDef.offsetY;
        }
    }

    public void SetEquipmentsData(List<EquipmentModel> equipments, Action<EquipmentModel> onPressedDelegate)
    {
        m_DisplayedEquipmentModels = equipments;

        m_OnPressedDelegate = onPressedDelegate;
    }

    /// <summary>
    /// Items at indices past the current model count are left untouched; they are neither hidden
    /// nor destroyed.
    /// </summary>
    public void GenarateListItems()
    {
        if (m_DisplayedEquipmentModels == null)
        {
            Debug.LogError("[GachaEquipmentListDisplay] m_EquipmentModels is null!!");
            return;
        }

        for (int i = 0; i < m_DisplayedEquipmentModels.Count; ++i)
        {
            var equipmentModel = m_DisplayedEquipmentModels[i];

            ListItemGachaEquipment listItem;
            if (m_listItems.Count <= i)
            {
                listItem = Instantiate(listItemPrefab) as ListItemGachaEquipment;
                m_listItems.Add(listItem);

                // Appear演出用のチェック (1つでもついていないと演出されない)
                var displayObj = listItem.GetComponent<GachaShowCaseDisplayObject>();

                // Added only when the item is created, so reused items are not listed twice in
                // displayObjects.
                displayObjects.Add(displayObj);
            }
            else
            {
                listItem = m_listItems[i];
            }

            SetListItemTransform(listItem, i);
            listItem.SetEquipmentData(equipmentModel, m_OnPressedDelegate);

            // レイヤー設定
            listItem.gameObject.SetLayer(gameObject.layer);

            // delay設定
            listItem.GetComponent<GachaShowCaseDisplayObject>().SetDelay(listItemAppearTweenDelay + i * listItemAppearTweenInterval);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void ClearListItems()
    {
        for (int i = 0; i < m_listItems.Count; ++i)
        {
            var listItem = m_listItems[i];
            Destroy(listItem.gameObject);
        }
        m_listItems.Clear();
    }

    /// <summary>
    /// The item is parented to the stand centre so the computed local position is measured from it.
    /// </summary>
    private void SetListItemTransform(ListItemGachaEquipment listItem, int index)
    {
        Vector3 localPosition;
        Vector3 scale;
        CalculateListItemTransform(
            index,
            out localPosition,
            out scale);

        // 装備リストの中点を基準に配置したいので、Parentを経由して設定する
        listItem.transform.parent = displayStandCenterPosition;
        listItem.transform.localPosition = localPosition;
        listItem.transform.localScale = scale;
    }

    /// <summary>
    /// Items fill the stand steps in order, rowCount to a step, centred at intervalX apart at the
    /// step's offsetY; items beyond the last step carry on along it.
    /// </summary>
    private void CalculateListItemTransform(int index, out Vector3 localPosition, out Vector3 scale)
    {
        var step = standStepDefaultDefinitions[standStepDefaultDefinitions.Count - 1];
        foreach (var def in standStepDefaultDefinitions)
        {
            if (index < def.rowCount || def == step)
            {
                step = def;
                break;
            }
            index -= def.rowCount;
        }
        localPosition = new Vector3((index - (step.rowCount - 1) * 0.5f) * step.intervalX, step.offsetY, 0f);
        scale = Vector3.one * step.itemScale;
    }
}
