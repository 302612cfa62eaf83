/*
 * Shows the user's equipment in a sortable and filterable scroll list. LoadAPIData requests the
 * character list and then the equipment list, and counts one success only after both succeed.
 * OnLoadedData sets up the footer and title position, closes the Menu_Face panel, configures the
 * sorter and filters, and fills the scroll view. Tapping an item opens Menu_EquipmentDetail, while
 * back, escape and load failure all return to Menu_Equipment. ShowShop moves to the shop and back,
 * rebuilding the footer each way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Menu_EquipmentList : EX2D_GUIController
{
	#region SerializeFields
	[SerializeField] private PrefabLocator _equipmentScrollViewLocator;
	[SerializeField] private PrefabLocator _boxExtendLocator;
	#endregion

	#region Properties
	private Equip_ScrollView equipmentScrollView { get { return _equipmentScrollViewLocator.GetInstance<Equip_ScrollView>(); } }
    private BoxExtend boxExtend { get { return _boxExtendLocator.GetInstance<BoxExtend>(); } }
    #endregion

    #region Member Variables
    private CharaModels m_CharaModels;
    private EquipmentsModel m_EquipmentsModel;
    #endregion

    #region Overrides
    protected override void LoadAPIData()
    {
        // One connection is counted for two chained requests. An error in either one goes to
        // LoadingErrorOccured and stops the chain, so m_LoadSuccessCount rises only when both
        // lists are stored.
        ++m_ConnectCount;
        Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>(
            "/chara/list",
            (chara_model) =>
            {
                if (chara_model.IsError())
                {
                    LoadingErrorOccured(chara_model);
                    return;
                }
                this.m_CharaModels = chara_model;

                // キャラクタリストが正常に読み込めればキャラクタリストデータで装備リストを読み込む
                Singleton<HTTPRequest2>.I.RequestAPI<EquipmentsModel>(
                    "/equipment/list",
                    (equipments) =>
                    {
                        if (equipments.IsError())
                        {
                            LoadingErrorOccured(equipments);
                            return;
                        }
                        this.m_EquipmentsModel = equipments;
                        ++m_LoadSuccessCount;
                    }
                );
            }
        );
    }

    // ゲームデータが正しくロードできなかったらhomeに飛ばす
    protected override bool OnLoadDataFailed()
    {
        // Starts the transition back to Menu_Equipment and returns true.
        OnBackButtonPressed();
        return true;
    }

    // ゲームデータが正常にロード出来たとき
    protected override void OnLoadedData()
    {
        // The footer key is "List" here, while OnOpened sets "EquipmentList".
        GUIManager.SetFooterKey("List");

        // フッター開く
        GUIManager.OpenFooter(this, this.OnEscape, GoHome);

        // ずっと動かし続けてるとゲームが動かなくなるので止める
        GUIManager.GetMenu<Menu_Face>().ClosePanel();

        // Pairs with SetPositionLower in OnPreClose.
        GUIManager.GetMenu<Menu_Title>().SetPositionUpper();

        // 一覧に装備をロード
        equipmentScrollView.ResetSorter();
        equipmentScrollView.EnableSorter(true, true);
        equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.ATK);
        equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.DEF);
        equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.HP);
        equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.LEVEL);
        equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.RARITY);
        equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.GENDER);

        // 一覧のフィルター用ボタンの設定
        equipmentScrollView.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.ALL);
        equipmentScrollView.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.WEAPON);
        equipmentScrollView.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.BODY);
        equipmentScrollView.AddAvailableFilterType(EQUIPMENT_FILTER_TYPE.HEAD);

        // スクロールビューセットアップ
        equipmentScrollView.LoadEquip( m_EquipmentsModel.equipments, m_CharaModels, this, null, OnEquipmentSelected, EQUIPMENT_FILTER_TYPE.ALL, GENDER_FILTER_TYPE.ALL, () => { } );
        // Taps on list items go to OnEquipmentSelected, which is passed to LoadEquip just above.
        equipmentScrollView.Open(this);

        boxExtend.ShowText( this );
    }

    /// <summary>
    /// Before leaving, the shop's escape is set to come back here; on that return the stack is
    /// cleared, Menu_Face is closed and this menu's footer is reopened. Going to the shop invokes
    /// complete_fade_out, clears the stack, opens Menu_Face and opens a GUIOverClip footer whose
    /// escape goes to the shop.
    /// </summary>
    public override void ShowShop(Action complete_fade_out = null)
    {
       Menu_Shop m = GUIManager.GetMenu<Menu_Shop>();
       m.EscapeEvent = () =>
       {
           Singleton<GUIBgManager>.I.Transition(m, this, () =>
           {
               Singleton<GUIManager>.I.ClearStack();
               GUIManager.GetMenu<Menu_Face>().ClosePanel();
               GUIManager.CloseFooter();
               // フッターを開く
               GUIManager.OpenFooter(this, this.OnEscape, GoHome);
           }, () => { });
       };
       m.EnableBackground(false);

       Singleton<GUIBgManager>.I.Transition(this, m, () =>
       {
           if(complete_fade_out != null) complete_fade_out();

           Singleton<GUIManager>.I.ClearStack();
           GUIManager.GetMenu<Menu_Face>().OpenPanel();
           GUIManager.CloseFooter();
           GUIManager.OpenFooter(m, LayerMaskDef.GUIOverClip, () => { m.OnEscape(); }, null);
       }, () => { });
    }
    #endregion
    #region EX2D_GUICOntroller
    public override void OnOpened()
    {
        base.OnOpened();
        this.equipmentScrollView.ResizeViews();
        GUIManager.SetFooterKey("EquipmentList");
    }

    protected override void OnPreClose()
    {
        GUIManager.GetMenu<Menu_Title>().SetPositionLower();
        base.OnPreClose();
    }
    #endregion

    #region EX2D_GUIController
    public override void OnButtonPressed(EX2D_Button iButton)
    {
        switch (iButton.name)
        {
            default:
                break;
        }
    }

    protected override bool OnTouchBegan(Vector3 inputPosition)
    {
        return true;
    }

    protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
    {
        // Small drags are ignored. A delta of (2,0) has sqrMagnitude 4 and returns false, while
        // (2,1) gives 5, which scrolls the list.
        if (deltaPosition.sqrMagnitude < 5)
        {
            return false;
        }

        //更新無いかにScrollするか
        equipmentScrollView.scrollView.Scroll(inputPosition, deltaPosition);

        return base.OnTouchMoved(inputPosition, deltaPosition);
    }

    protected override bool OnTouchEnded(Vector3 inputPosition)
    {
        return true;
    }

    public override void OnEscape()
    {
        OnBackButtonPressed();
    }
    #endregion

    #region Button Events
    private void OnBackButtonPressed()
    {
        Singleton<GUIBgManager>.I.Transition( this, GUIManager.GetMenu<Menu_Equipment>(), () => { }, () => { });
    }
    #endregion

    #region Overrides
    public override void OnOrientationChanged(OrientationManager.Orientation orientation)
    {
        this.equipmentScrollView.ResizeViews();
        base.OnOrientationChanged(orientation);
    }
    #endregion

    #region 機能メソッド

    private void OnEquipmentSelected(EX2D_Button btn)
    {
        // 動いてたら(タッチに反応してスクロールに反応していなかったらチェックしてる
        if (this.equipmentScrollView.IsScroll()){
            return;
        }


        EquipmentModel equipment = btn.GetComponent<ListItemEquipment>().equipment;

        Menu_EquipmentDetail menu = GUIManager.GetMenu<Menu_EquipmentDetail>();
        // The short overload marks the item as user-owned, shows both buttons and sets no
        // transition callback.
        menu.SetEquipmentInfo(this, equipment);

        menu.OpenPanel();
    }

    // ホーム
    private void GoHome()
    {
        // ShowHome gets an empty completion callback.
        ShowHome(() => { });
    }
    #endregion
}
