/*
 * Lets the player choose a new weapon, head or body item for one character and submits the change
 * to the server. The caller sets the slot and character with SetSelectionInfo before the menu
 * loads. LoadAPIData then fetches the user, character list and equipment list in a chain, and
 * OnLoadedData resolves which items are currently worn. OnOpened then builds the scroll list
 * through ShowViews. Picking a row updates the detail and status windows through UpdateView. OK
 * runs RequestChangeEquipment, which patches the cached equipment and character data before
 * EquipmentChanged fires, and Closing reopens the title menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Menu_EquipmentChangeList : EX2D_GUIController {
	/// <summary>
	/// Found by matching the worn item's id against the loaded equipment list, so each of these
	/// stays null when no owned item has that id.
	/// </summary>
	private EquipmentModel currentEquipedWeapon;
	private EquipmentModel currentEquipedHead;
	private EquipmentModel currentEquipedBody;
	/// <summary>
	/// Row the player currently has picked; OK acts on it, and it is null when nothing can be
	/// submitted.
	/// </summary>
	private EquipmentModel currentSelectedEquipment;
	private CharaModel currentCharacter;
	private EQUIPMENT_TYPE equipmentType;

	/// <summary>
	/// Marks the "take off" row appended to the list; OnEquipmentSelected checks equipmentId
	/// against this value to recognise it.
	/// </summary>
	public static readonly int EMPTY_ITEM_ID = -1;

	/// <summary>
	/// One shared sentinel row whose gender and position are overwritten on every ShowViews so the
	/// scroll view's filters keep it visible for the current slot and character.
	/// </summary>
	private EquipmentModel emptyItem = new EquipmentModel() { equipmentId = EMPTY_ITEM_ID };

	/// <summary>
	/// When set through IsInEquipmentTutorial, ShowViews skips opening the synergy description
	/// window even if the tutorial matches this menu.
	/// </summary>
	private bool m_IsInEquipmentTutorial = false;

	/// <summary>
	/// Raised only after the server accepts a change and the connecting overlay has been removed.
	/// </summary>
	public event Action EquipmentChanged;

    /// <summary>
    /// Runs at the start of LoadAPIData, so every load starts from an empty scroll list and a
    /// hidden synergy window.
    /// </summary>
    private void Initialize(){
		this.buttonOk.SetOnPressedDelegate(OnButtonOkPressed);
		this.buttonCancel.SetOnPressedDelegate(OnButtonCancelPressed);
		equipmentChangeDetailSelected.Init();
		equipmentChangeStatusWindow.Init();
		equipmentScrollView.scrollView.Helper.Clear(true,true);
		synergyDescriptionWindow.gameObject.SetActive(false);
    }

	private void ShowViews(){
		// ACCESSORY, or any type not listed below, keeps the ALL filter.
		EQUIPMENT_FILTER_TYPE filter = EQUIPMENT_FILTER_TYPE.ALL;
		if (this.equipmentType == EQUIPMENT_TYPE.WEAPON) {
			filter = EQUIPMENT_FILTER_TYPE.WEAPON;
		} else if (this.equipmentType == EQUIPMENT_TYPE.HEAD){
			filter = EQUIPMENT_FILTER_TYPE.HEAD;
		} else if (this.equipmentType == EQUIPMENT_TYPE.BODY){
			filter = EQUIPMENT_FILTER_TYPE.BODY;
		}

		GENDER_FILTER_TYPE gender = currentCharacter.IsMan() ? GENDER_FILTER_TYPE.MAN : GENDER_FILTER_TYPE.WOMEN;
		emptyItem.gender = (int)gender;
		emptyItem.position = (int)filter;

		CreateScrollView(filter);
		var eqList = new List<EquipmentModel>(m_EquipmentsModel.equipments);

		// The take-off row is offered only when the slot currently holds a non-plain item. For
		// ACCESSORY no case applies, so the row is always added.
		bool isAddEmptyBtn = true;
		switch (equipmentType)
		{
			case EQUIPMENT_TYPE.WEAPON:
				if(currentCharacter.weapon.ToEquipmentModel().IsPlain()){
					isAddEmptyBtn = false;
				}
				break;
			case EQUIPMENT_TYPE.HEAD:
				if(currentCharacter.head.ToEquipmentModel().IsPlain()){
					isAddEmptyBtn = false;
				}
				break;
			case EQUIPMENT_TYPE.BODY:
				if(currentCharacter.body.ToEquipmentModel().IsPlain()){
					isAddEmptyBtn = false;
				}
				break;
		}

		if(isAddEmptyBtn){
			eqList.Add(emptyItem);
		} 
		// OnLoadScrollViewFinished is passed as the completion callback and highlights the row for
		// currentSelectedEquipment.
		equipmentScrollView.LoadEquip(eqList, m_CharaModels, this, null, OnEquipmentSelected, filter, gender, OnLoadScrollViewFinished);
		equipmentScrollView.Open(this, true, false);
		equipmentScrollView.ResizeViews();
		UpdateView();

		// The synergy hint opens only while a tutorial step targets this menu. Its material type
		// stays UNKNOWN when nothing is selected.
		if (Singleton<UITutorialManager>.I.Current != null &&
		    Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType(), string.Empty) && !m_IsInEquipmentTutorial) {
			MATERIAL_TYPE type = MATERIAL_TYPE.UNKNOWN;
			if (currentSelectedEquipment != null){
				type = currentSelectedEquipment.GetMaterialType();
			}

			synergyDescriptionWindow.gameObject.SetActive(true);
			synergyDescriptionWindow.Init(type);
		}

		// The title menu is hidden while this list is open; Closing opens it again.
		var titleMenu = GUIManager.GetMenu<Menu_Title>();
		titleMenu.Close();
	}

	/// <summary>
	/// Pushes the current selection to both side windows. The projected total cost comes from
	/// CalculateTotalCost with the selected item in this character's slot, shown against the user's
	/// maxCost.
	/// </summary>
	private void UpdateView(){
		this.equipmentChangeDetailSelected.SetEquipmentInfo(
			GUIManager.GetMenu<Menu_Equipment>(), 
			this.currentSelectedEquipment, 
			Closing
		);
		this.equipmentChangeStatusWindow.SetEquipmentInfo(
			this.currentSelectedEquipment, 
			this.currentEquipedWeapon, 
			this.currentEquipedHead, 
			this.currentEquipedBody,
			this.currentCharacter,
			this.m_CharaModels.CalculateTotalCost(this.currentSelectedEquipment, this.currentCharacter.charaId),
			this.m_MyModel.maxCost,
			this.m_EquipmentsModel.synergyRate
		);
	}

	/// <summary>
	/// Must be called before the menu loads, because OnLoadedData and ShowViews read both values.
	/// </summary>
	public void SetSelectionInfo(EQUIPMENT_TYPE equipmentType, CharaModel currentCharacter){
		this.equipmentType = equipmentType;
		this.currentCharacter = currentCharacter;
	}

	public void CloseEquipmentChangeList(){
		this.Closing();
	}

	private void RequestChangeEquipment(Action onRequestAPISucceeded){
		if (currentSelectedEquipment == null){
			return;
		}

		// Works on a clone so currentCharacter keeps the old slot ids; the success handler reads
		// them to find the item being replaced.
		var modifiedCharacter = currentCharacter.Clone();
		switch (equipmentType) {
			case EQUIPMENT_TYPE.WEAPON:
				modifiedCharacter.weapon = this.currentSelectedEquipment.ToWeaponModel();
				break;
			case EQUIPMENT_TYPE.HEAD:
				modifiedCharacter.head = this.currentSelectedEquipment.ToHeadModel();
				break;
			case EQUIPMENT_TYPE.BODY:
				modifiedCharacter.body = this.currentSelectedEquipment.ToBodyModel();
				break;
		}

		// The cost limit is checked locally before any request. OnButtonOkPressed already disabled
		// input and showed the overlay, so both are undone here.
		if (this.m_CharaModels.CalculateTotalCost(this.currentSelectedEquipment, this.currentCharacter.charaId) > this.m_MyModel.maxCost){
			Dialog.ErrorDialog(global::Message.error_msg.ERR_CHARA_EQUIPMENT_COST_OVER);
			this.ControllerEnabled = true;
			Singleton<GUIManager>.I.DispConnecting(false);
			return;
		}

		// All four slot ids are posted, with only the chosen slot differing from the character's
		// current loadout.
		Dictionary<string, string> postData = new Dictionary<string, string>();
		postData ["charaId"] = modifiedCharacter.charaId.ToString();
		postData ["armyId"] = modifiedCharacter.weapon.id.ToString();
		postData ["headId"] = modifiedCharacter.head.id.ToString();
		postData ["bodyId"] = modifiedCharacter.body.id.ToString();
		postData ["accessoryId"] = modifiedCharacter.accessory.id.ToString();

		Singleton<HTTPRequest2>.I.RequestAPI<ChangeEquipment>("/chara/changeequipment", postData, (ChangeEquipment changeEquipment) => {

			ErrorCode code = changeEquipment.GetErrorCode();
			if (code == ErrorCode.OK)
			{
				if(this.currentSelectedEquipment.IsPlain()){
					Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.EqiupOff, 1.0f, 1.0f);
				} else {
					Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.EqiupOn, 1.0f, 1.0f);
				}

				// Stays -1 when the type matches no case. The old slot id comes from
				// currentCharacter, not the modified clone.
				int beforeEquipmentId = -1;

				switch (equipmentType) {
					case EQUIPMENT_TYPE.WEAPON:
						beforeEquipmentId = currentCharacter.weapon.id;
						break;
					case EQUIPMENT_TYPE.HEAD:
						beforeEquipmentId = currentCharacter.head.id;
						break;
					case EQUIPMENT_TYPE.BODY:
						beforeEquipmentId = currentCharacter.body.id;
						break;
					case EQUIPMENT_TYPE.ACCESSORY:
						beforeEquipmentId = currentCharacter.accessory.id;
						break;
						default:
						break;
				}

				//cache操作
		        EquipmentModel equipment = m_EquipmentsModel.equipments.Find(e => e.id == currentSelectedEquipment.id);
		        // The new item is tagged with this character and the replaced item is freed with
		        // -1, matching the rule OnButtonOkPressed uses to detect items worn by someone
		        // else.
		        if (equipment != null)
		        {
		            equipment.equipCharaId = modifiedCharacter.charaId;
		        }

			    EquipmentModel beforeEquipment = m_EquipmentsModel.equipments.Find(e => e.id == beforeEquipmentId);
			    if (beforeEquipment != null)
			    {
			        beforeEquipment.equipCharaId = -1;
			    }

				// The local cache is rewritten from the patched list instead of being refetched.
				Singleton<LocalCacheManager>.I.Equipments.Update(m_EquipmentsModel);

				// The server's returned character list replaces the local one, so later cost
				// calculations see the new loadout.
				m_CharaModels.charas = changeEquipment.charas;
				Singleton<LocalCacheManager>.I.UserChara.Update(m_CharaModels);

				if(onRequestAPISucceeded != null){
					onRequestAPISucceeded();
				}
			}
			else
			{
				// On failure, input is restored before the error dialog. ERR_UNKNOWN sends the
				// player back to the title.
				this.ControllerEnabled = true;
				Singleton<GUIManager>.I.DispConnecting(false);
				Dialog.ErrorDialog(changeEquipment, errorCode => {

					if (errorCode == ErrorCode.ERR_UNKNOWN)
					{
						ReturnTitle(null);
					}
				});
			}
		}, null, false);
	}

	/// <summary>
	/// Three requests run strictly one after another: user, then characters, then equipment.
	/// m_LoadSuccessCount is incremented only at the end of the chain. A character-list error
	/// increments m_LoadFailedCount, and the other two errors go through
	/// ReturnTitleWhenErrorOccured.
	/// </summary>
	protected override void LoadAPIData() {
		Initialize();
		this.m_ConnectCount ++;

		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel> ("/user/my", (mymodel) => {
			if (ReturnTitleWhenErrorOccured(mymodel)) return;
			this.m_MyModel = mymodel.my;

			Singleton<HTTPRequest2>.I.RequestAPI<CharaModels> ("/chara/list", (chara_model) => {
					if (chara_model.IsError())
					{
						Dialog.ErrorDialog(chara_model, errorCode => {
							switch(errorCode)
							{
								case ErrorCode.ERR_UNKNOWN:
									ReturnTitle(null);
									break;
								default:
									break;
							}
						});
						this.m_LoadFailedCount ++;
						return;
					}

					this.m_CharaModels = chara_model;

					Singleton<HTTPRequest2>.I.RequestAPI<EquipmentsModel> ("/equipment/list", (equipments) => {
						if (ReturnTitleWhenErrorOccured(equipments)) return;

						this.m_EquipmentsModel = equipments;
						this.m_LoadSuccessCount ++;
					});
			});

		});
	}

	/// <summary>
	/// The default selection is the item already worn in the chosen slot. For ACCESSORY the switch
	/// leaves currentSelectedEquipment unchanged.
	/// </summary>
	protected override void OnLoadedData()
	{
		this.currentEquipedWeapon = m_EquipmentsModel.equipments.Find(e => e.id == currentCharacter.weapon.id);
		this.currentEquipedHead = m_EquipmentsModel.equipments.Find(e => e.id == currentCharacter.head.id);
		this.currentEquipedBody = m_EquipmentsModel.equipments.Find(e => e.id == currentCharacter.body.id);
		switch (this.equipmentType) {
			case EQUIPMENT_TYPE.WEAPON:
				this.currentSelectedEquipment = this.currentEquipedWeapon;
				break;
			case EQUIPMENT_TYPE.HEAD:
				this.currentSelectedEquipment = this.currentEquipedHead;
				break;
			case EQUIPMENT_TYPE.BODY:
				this.currentSelectedEquipment = this.currentEquipedBody;
				break;
		}	
	}

	/// <summary>
	/// The user's tutorial state is checked only when no step is active. ShowViews runs last so the
	/// tutorial objects exist before the list is built.
	/// </summary>
	public override void OnOpened(){
		base.OnOpened();
		if(Singleton<UITutorialManager>.I.Current == null){
			Singleton<UITutorialManager>.I.CheckUserState(this, null, null, null);
		}
		Singleton<UITutorialManager>.I.OpenTutObjects(this);
		this.ShowViews();
	}
	
	public override void OnClosed(){
		base.OnClosed();
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
			default:
				break;
		}
	}

	public bool IsInEquipmentTutorial {
		set { m_IsInEquipmentTutorial = value; }
	}
	
	/// <summary>
	/// Marks a touch only outside the tutorial, so OnTouchEnded can close the synergy window on the
	/// next tap.
	/// </summary>
	protected override bool OnTouchBegan(Vector3 inputPosition)
    {
		if(Singleton<UITutorialManager>.I.Current == null){
			this.isScreenTouched = true;
		}
		return true;
    }

	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition) {
		if(Singleton<UITutorialManager>.I.Current == null){
			this.isScreenTouched = true;
		}

		// Small drags are ignored. A delta of (1,1) has sqrMagnitude 2 and does not scroll; (2,1)
		// gives 5 and does.
		if (deltaPosition.sqrMagnitude < 5){
			return false;
		}
		equipmentScrollView.scrollView.Scroll (inputPosition, deltaPosition);
		return base.OnTouchMoved(inputPosition, deltaPosition);
	}

	/// <summary>
	/// The flag is always cleared, so a touch started during a tutorial step never closes the
	/// window later.
	/// </summary>
	protected override bool OnTouchEnded(Vector3 inputPosition) {
		if(Singleton<UITutorialManager>.I.Current == null){
			if(this.isScreenTouched){
				this.synergyDescriptionWindow.gameObject.SetActive(false);
			}
		}
		this.isScreenTouched = false;
	    return true;
    }
    
	private bool isScreenTouched = false;

	public override void OnEscape(){
		OnBackButtonPressed();
	}

	private void OnBackButtonPressed(){
		Closing();
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		this.equipmentScrollView.ResizeViews();
		base.OnOrientationChanged(orientation);
	}

	private ListItemEquipment previousSelected;
	/// <summary>
	/// Highlights the row whose item id matches the selection, falling back to the first row. The
	/// result is stored in previousSelected so the next pick can unhighlight it.
	/// </summary>
	private void OnLoadScrollViewFinished(){
		if (this.equipmentScrollView.scrollView.Helper.Items.Count <= 0){
			return;
		}
		if(currentSelectedEquipment == null){
			previousSelected = null;
			return;
		}
		
		var gameObj = this.equipmentScrollView.scrollView.Helper.Items.Find(
			e => {
				ListItemEquipment eqItem = e.GetComponent<ListItemEquipment>();
				return eqItem.equipment.id == currentSelectedEquipment.id;
			}
		);
		
		ListItemEquipment litEqIt = null;
		if (gameObj != null){
			litEqIt = gameObj.GetComponent<ListItemEquipment>();
		}
		else if(this.equipmentScrollView.scrollView.Helper.Items.Count > 0)
		{
			litEqIt = this.equipmentScrollView.scrollView.Helper.Items[0].GetComponent<ListItemEquipment>();
		}

		if (litEqIt != null){
			litEqIt.SetSelected(true);
		}
		
		this.previousSelected = litEqIt;
		
	}



	/// <summary>
	/// During a matching tutorial step, if the tutorial arrow sits on a list row, taps on any other
	/// row are ignored. Tapping that row advances the tutorial.
	/// </summary>
	private void OnEquipmentSelected(EX2D_Button btn)
	{
		var litEqIt = btn.GetComponent<ListItemEquipment>();

		if(Singleton<UITutorialManager>.I.Current != null 
		   && Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType(),string.Empty)){
			var arrow = Singleton<UITutorialManager>.I.Arrow;
			if(arrow != null){
				if(arrow.transform.parent != null){
					var listEqpt = arrow.transform.parent.GetComponent<ListItemEquipment>();
					if(listEqpt != null){
						if(listEqpt.equipment.id != litEqIt.equipment.id){
							return;
						} else {
							Singleton<UITutorialManager>.I.Next();
						}
					}
				}
			}
		}

		if (this.previousSelected != null)
		{
			this.previousSelected.SetSelected(false);
		}
		this.currentSelectedEquipment = litEqIt.equipment;
		
		
		// The take-off row is swapped for a plain item built by GetDummyPlainEquipment and is not
		// highlighted. If no plain item exists for the slot, the selection becomes null and OK
		// then does nothing.
		if(currentSelectedEquipment.equipmentId == EMPTY_ITEM_ID){
			this.currentSelectedEquipment = GetDummyPlainEquipment(currentSelectedEquipment.position,currentSelectedEquipment.gender);
			UpdateView();
		}
		else{
			litEqIt.SetSelected(true);
			this.previousSelected = litEqIt;
			UpdateView();
		}
	}

	/// <summary>
	/// Copies stats from the first plain owned item with the same position. It uses id 0 and the
	/// current character's gender rather than the source item's, and returns null when none
	/// matches.
	/// </summary>
	private EquipmentModel GetDummyPlainEquipment(int position, int gender){
		var model = new EquipmentModel();
		model.id = 0;

		foreach(var equipment in m_EquipmentsModel.equipments){
			if(equipment.IsPlain() && equipment.position == position){
				model.atk = equipment.atk;
				model.cost = equipment.cost;
				model.def = equipment.def;
				model.equipmentId = equipment.equipmentId;
				model.hp = equipment.hp;
				model.level = equipment.level;
				model.model = equipment.model;
				model.position = equipment.position;
				model.type = equipment.type;
				model.gender = currentCharacter.IsMan() ? (int)GENDER_FILTER_TYPE.MAN : (int)GENDER_FILTER_TYPE.WOMEN;
				return model;
			}
		}
		return null;
	}

	/// <summary>
	/// OK is ignored while the synergy window is showing, or while a tutorial step on this menu
	/// expects a different button.
	/// </summary>
	private void OnButtonOkPressed(EX2D_Button btn){
		if(synergyDescriptionWindow.gameObject.activeSelf){
			return;
		}
		
		if(Singleton<UITutorialManager>.I.Current != null 
		   && Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType(),string.Empty)
		   && !Singleton<UITutorialManager>.I.IsMatchButton(buttonOk.name)){
			return;
		}

		if (this.currentSelectedEquipment == null){
			return;
		}
		Singleton<GUIManager>.I.DispConnecting(true);
		this.ControllerEnabled = false;
		int charaId = currentCharacter.charaId;
		// equipCharaId above -1 means another character already holds the item; -1 is written back
		// here when an item is taken off, so the check treats it as free. The connecting overlay
		// and ControllerEnabled = false are set before this branch, and every path that ends the
		// change, whether it succeeds or stops early, turns them back on.
		if(currentSelectedEquipment.equipCharaId > -1){
			// The item is already worn by this same character, so only a notice is shown and no
			// request is made.
			if(charaId == currentSelectedEquipment.equipCharaId){
				Dialog.OKDialog(Message.Common_msg.EQUIPMENT_EQUIPED_ALREADY);
				this.ControllerEnabled = true;
				Singleton<GUIManager>.I.DispConnecting(false);
				return;
			}
			// The item is worn by another character, so the player must confirm moving it from
			// that character, whose name is shown.
			var chara = m_CharaModels.GetCharaForId(currentSelectedEquipment.equipCharaId);
			string msg = string.Format(GameString.GetString(Message.Common_msg.EQUIPMENT_SWITCH), chara.name);
			Dialog.YesNoDialog(msg, buttonType=>{
				if(buttonType == EX2D_DialogButtonType.YES){
				    this.RequestChangeEquipment(() => {
					    this.ControllerEnabled = true;
						Singleton<GUIManager>.I.DispConnecting(false);
					    if (this.EquipmentChanged != null){
					    	this.EquipmentChanged();
					    }
				    });
				}else{
					this.ControllerEnabled = true;
					Singleton<GUIManager>.I.DispConnecting(false);
				}
			});
		}else{
			this.RequestChangeEquipment(() => {
				this.ControllerEnabled = true;
				Singleton<GUIManager>.I.DispConnecting(false);
				if (this.EquipmentChanged != null){
					this.EquipmentChanged();
				}
			});
		}
	}

	/// <summary>
	/// Uses the same guards as OK: blocked by the synergy window and by a tutorial step targeting
	/// another button.
	/// </summary>
	private void OnButtonCancelPressed(EX2D_Button btn)
	{
		if(synergyDescriptionWindow.gameObject.activeSelf){
			return;
		}

		if(Singleton<UITutorialManager>.I.Current != null 
		   && Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType(),string.Empty)
		   && !Singleton<UITutorialManager>.I.IsMatchButton(buttonCancel.name)){
			return;
		}
		Closing();
	}
	 
	/// <summary>
	/// Clears the row highlight so a reopened list starts unselected, then reopens the title menu
	/// and closes this panel.
	/// </summary>
	private void Closing(){
		if (this.previousSelected != null)
		{
			this.previousSelected.SetSelected(false);
		}
		previousSelected = null;
		var titleMenu = GUIManager.GetMenu<Menu_Title>();
		titleMenu.Open("None");
		this.ClosePanel("None");
	}

	/// <summary>
	/// The filter button is disabled and only the given filter is registered, so the list cannot
	/// leave the current slot. Five sort keys are offered.
	/// </summary>
	private void CreateScrollView(EQUIPMENT_FILTER_TYPE filter)
	{
		equipmentScrollView.EnableButtonFilter(false);

		equipmentScrollView.ResetSorter();
		equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.ATK);
		equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.DEF);
		equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.HP);
		equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.LEVEL);
		equipmentScrollView.AddAvailableSortType(EQUIPMENT_SORT_TYPE.RARITY);

		equipmentScrollView.AddAvailableFilterType(filter);
	}
	public EquipmentModel CurrentSelectedEquipment
	{
		get{ return this.currentSelectedEquipment; }
	}

	public CharaModel CurrentCharaModel
	{
		get{ return this.currentCharacter; }
	}

	public EQUIPMENT_TYPE EquipmentType
	{
		get{ return this.equipmentType; }
	}

	[SerializeField] private EquipmentSynergyDescriptionWindow synergyDescriptionWindow;

	#region GUI value
	/// <summary>
	/// Each of these properties resolves the prefab instance through its locator on every access
	/// instead of caching it.
	/// </summary>
	[SerializeField] private PrefabLocator _equipmentChangeDetailSelectedLocator;
	private EquipmentChangeDetailSelected equipmentChangeDetailSelected
	{
		get { return _equipmentChangeDetailSelectedLocator.GetInstance<EquipmentChangeDetailSelected>(); }
	}
	[SerializeField] private PrefabLocator _equipmentChangeStatusWindowLocator;
	private EquipmentChangeStatusWindow equipmentChangeStatusWindow
	{
		get { return _equipmentChangeStatusWindowLocator.GetInstance<EquipmentChangeStatusWindow>(); }
	}
	[SerializeField] private PrefabLocator _equipmentScrollViewLocator;
	private Equip_ScrollView equipmentScrollView
	{
		get { return _equipmentScrollViewLocator.GetInstance<Equip_ScrollView>(); }
	}

	[SerializeField] private EX2D_Button buttonOk;
	[SerializeField] private EX2D_Button buttonCancel;
	#endregion

	#region common value
	/// <summary>
	/// Filled by the LoadAPIData chain; ShowViews, UpdateView and RequestChangeEquipment assume the
	/// load has finished.
	/// </summary>
	private MyModel m_MyModel = null;
	private EquipmentsModel m_EquipmentsModel = null;
	private CharaModels m_CharaModels;

	private CharaModels cachedCharaModels;
	#endregion
}
