/*
 * Equipment screen for one character at a time, cycled by the arrow buttons through the ids of all
 * owned characters. LoadAPIData wires the buttons and tweens, then chains three requests
 * (/user/my, /equipment/list, /chara/list), each sent only after the previous one succeeds, and
 * stores the models and the local cache. OnOpened fills the status window, the three slot plates,
 * the 3D preview and the cost text from the current character, then slides the panels to the
 * centre. Tapping a slot plate opens Menu_EquipmentChangeList; a change there refetches the data
 * and redraws. UITutorialManager state gates most buttons.
 */
using System;
using UnityEngine;

public class Menu_Equipment : EX2D_GUIController
{
	#region Serialize
	[SerializeField] private PrefabLocator      _characterStatusWindowLocator;
	[SerializeField] private PrefabLocator      _bodySelectionPlateLocator;
	[SerializeField] private PrefabLocator      _headSelectionPlateLocator;
	[SerializeField] private PrefabLocator      _weaponSelectionPlateLocator;
	[SerializeField] private PrefabLocator      _equipmentDetailModelLocator;
	[SerializeField] private PrefabLocator      _costIconTextLocatorLocator;
	
	[SerializeField] private EX2D_Button buttonRightArrow;
	[SerializeField] private EX2D_Button buttonLeftArrow;
	[SerializeField] private EX2D_Button buttonEquipmentList;
	[SerializeField] private EX2D_Button buttonKyoka;
	[SerializeField] private EX2D_Button buttonShinka;
	[SerializeField] private EX2D_Button buttonDisintegration;
	[SerializeField] private EX2D_Button buttonItemList;
	[SerializeField] private EX2D_Button buttonRecipe;
	#endregion Serialize
	
	#region Private Fields
	private MyModel m_MyModel;
	private EquipmentsModel m_EquipmentsModel;
	private CharaModels m_CharaModels;
	/// <summary>
	/// Copied into m_currentCharacterId only by a load with initCharaId true, so it must be set
	/// before the first load's character list arrives.
	/// </summary>
	private int m_initialCharacterId;
	private int m_currentCharacterId;
	/// <summary>
	/// Character ids in /chara/list order; the arrows step through this order.
	/// </summary>
	private System.Collections.Generic.List<int> characterIdList = new System.Collections.Generic.List<int>();

	/// <summary>
	/// Each accessor resolves the instance through its locator on every call.
	/// </summary>
	private EquipmentCharacterStatusWindow  characterStatusWindow { get { return _characterStatusWindowLocator.GetInstance<EquipmentCharacterStatusWindow>(); } }
	private EquipmentSelectionPlate         bodySelectionPlate { get { return _bodySelectionPlateLocator.GetInstance<EquipmentSelectionPlate>(); } }
	private EquipmentSelectionPlate         headSelectionPlate { get { return _headSelectionPlateLocator.GetInstance<EquipmentSelectionPlate>(); } }
	private EquipmentSelectionPlate         weaponSelectionPlate { get { return _weaponSelectionPlateLocator.GetInstance<EquipmentSelectionPlate>(); } }
	private EquipmentDetailModel            equipmentDetailModel { get { return _equipmentDetailModelLocator.GetInstance<EquipmentDetailModel>(); } }
	private EquipmentStatusIconText         costIconText { get { return _costIconTextLocatorLocator.GetInstance<EquipmentStatusIconText>(); } }
	
	#endregion Private Fields
	
	#region Public Methods
	public void SetInitialCharacterId(int id) 
	{
		m_initialCharacterId = id;
	}
	
	#endregion Public Methods
	
	#region Private Methods
	private void Initialize()
	{
		characterStatusWindow.Init();
		
		// Handlers are bound per button, so presses reach these methods rather than
		// OnButtonPressed, whose switch has only a default.
		buttonRightArrow   .SetOnPressedDelegate(OnRightButtonPressed);
		buttonLeftArrow    .SetOnPressedDelegate(OnLeftButtonPressed);
		buttonEquipmentList.SetOnPressedDelegate(OnButtonEquipmentListPressed);
		buttonKyoka        .SetOnPressedDelegate(OnButtonKyokaPressed);
		buttonShinka       .SetOnPressedDelegate(OnButtonShinkaPressed);
		buttonDisintegration.SetOnPressedDelegate(OnButtonDisintegrationPressed);
		buttonItemList     .SetOnPressedDelegate(OnButtonItemListPressed);
		buttonRecipe       .SetOnPressedDelegate(OnButtonRecipePressed);
		
		InitializeTween();
	}
	private void UpdateViews()
	{
		// Needs the character list to be loaded. Each GetCurrentCharacter call may fall back to
		// the first character, and then every later call in this method returns that same
		// fallback.
		characterStatusWindow.SetCharacterInfo(GetCurrentCharacter(), m_CharaModels.CalculateTotalCost(), m_MyModel.maxCost);
		
		// Each plate's callback ignores the model it receives and opens the change list for its
		// own fixed slot.
		weaponSelectionPlate.SetEquipmentInfo(GetCurrentCharacter().weapon.ToEquipmentModel(), (EquipmentModel e) => 
		{
			OnEquipmentTypeSelected(EQUIPMENT_TYPE.WEAPON);
		});
		
		headSelectionPlate.SetEquipmentInfo(GetCurrentCharacter().head.ToEquipmentModel(), (EquipmentModel e) => 
		{
			OnEquipmentTypeSelected(EQUIPMENT_TYPE.HEAD);
		});
		
		bodySelectionPlate.SetEquipmentInfo(GetCurrentCharacter().body.ToEquipmentModel(), (EquipmentModel e) => 
		{
			OnEquipmentTypeSelected(EQUIPMENT_TYPE.BODY);
		});
		
		equipmentDetailModel.SetModelInfo(GetCurrentCharacter(), null, null, null, GetCurrentCharacter().weapon.ToWeaponParameter().GetWeaponType());
		equipmentDetailModel.StartLoad(EQUIPMENT_TYPE.HEAD, LayerMaskDef.GUI, (GameObject obj) =>
		{
		});
		
		costIconText.SetIconIndex(StatusIconIndex.COST);
		// Shows the list's total cost over the user's maximum, e.g. 12 and 30 give "12/30".
		costIconText.SetText(m_CharaModels.CalculateTotalCost().ToString() + "/" + m_MyModel.maxCost.ToString());
	}
	
	
	private void InitializeTween() 
	{
		_characterStatusWindowLocator.GetComponent<ToggleTransformTweener>().Init();
		_weaponSelectionPlateLocator.GetComponent<ToggleTransformTweener>().Init();
		_headSelectionPlateLocator.GetComponent<ToggleTransformTweener>().Init();
		_bodySelectionPlateLocator.GetComponent<ToggleTransformTweener>().Init();
		_equipmentDetailModelLocator.GetComponent<ToggleTransformTweener>().Init();
	}
	/// <summary>
	/// "Right", "Left" and "Show" are tween names passed to every panel's ToggleTransformTweener.
	/// </summary>
	private void PlayTweenToRight(Action onAnimationFinished) 
	{
		PlayTween("Right", onAnimationFinished);
	}
	private void PlayTweenToLeft(Action onAnimationFinished) 
	{
		PlayTween("Left", onAnimationFinished);
	}
	private void PlayTweenToCenter(Action onAnimationFinished) 
	{
		PlayTween("Show", onAnimationFinished);
	}
	
	/// <summary>
	/// Places the panels at once, without animating, so they can slide in from that side.
	/// </summary>
	private void SetToRight() 
	{
		SetTweenTransform("Right");
	}
	private void SetToLeft() 
	{
		SetTweenTransform("Left");
	}
	
	private void PlayTween(string tweenName, Action onAnimationFinished) 
	{
		// Only the status window's tween reports completion. The other panels play the same tween
		// with no callback, so onAnimationFinished runs once, when the status window finishes.
		_characterStatusWindowLocator  .GetComponent<ToggleTransformTweener>().PlayTween(tweenName, (GameObject obj) => 
		{
			onAnimationFinished();
		});
		_weaponSelectionPlateLocator   .GetComponent<ToggleTransformTweener>().PlayTween(tweenName, null);
		_headSelectionPlateLocator     .GetComponent<ToggleTransformTweener>().PlayTween(tweenName, null);
		_bodySelectionPlateLocator     .GetComponent<ToggleTransformTweener>().PlayTween(tweenName, null);
		_equipmentDetailModelLocator   .GetComponent<ToggleTransformTweener>().PlayTween(tweenName, null);
	}
	
	
	private void SetTweenTransform(string tweenName) 
	{
		_characterStatusWindowLocator  .GetComponent<ToggleTransformTweener>().Set(tweenName);
		_weaponSelectionPlateLocator   .GetComponent<ToggleTransformTweener>().Set(tweenName);
		_headSelectionPlateLocator     .GetComponent<ToggleTransformTweener>().Set(tweenName);
		_bodySelectionPlateLocator     .GetComponent<ToggleTransformTweener>().Set(tweenName);
		_equipmentDetailModelLocator   .GetComponent<ToggleTransformTweener>().Set(tweenName);
	}
	
	/// <summary>
	/// Each call adds one to m_ConnectCount. Only the third request adds to m_LoadSuccessCount or
	/// m_LoadFailedCount. An error in either of the first two ends the chain through
	/// ReturnTitleWhenErrorOccured.
	/// </summary>
	private void RequiestAndCacheModels(bool initCharaId = true, Action onRequestAPIFinished = null) 
	{
		m_ConnectCount++;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>(
			"/user/my",
		    (UserMyModel mymodel) => 
			{
				if (ReturnTitleWhenErrorOccured(mymodel)) 
				{
					return;
				}
				
				m_MyModel = mymodel.my;
				Singleton<HTTPRequest2>.I.RequestAPI<EquipmentsModel>(
					"/equipment/list",
			        (EquipmentsModel equipments) => 
					{
						if (ReturnTitleWhenErrorOccured(equipments)) 
						{
							return;
						}
						
						m_EquipmentsModel = equipments;
						Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>(
							"/chara/list",
					        (CharaModels chara_model) => 
							{
								// On a character-list error a dialog is shown, and ERR_UNKNOWN
								// returns to the title. A refresh (initCharaId false) re-enables
								// input that OnEquipmentChanged turned off. onRequestAPIFinished
								// is not called here.
								if (chara_model.IsError()) 
								{
									Dialog.ErrorDialog(chara_model, (ErrorCode errorCode) => 
									{
										switch (errorCode) 
										{
										case ErrorCode.ERR_UNKNOWN:
											ReturnTitle(null);
											break;
										}
									});
									m_LoadFailedCount++;
									if (!initCharaId) 
									{
										ControllerEnabled = true;
									}
									return;
								}
								
								m_CharaModels = chara_model;
								
								// Only the first load resets the selection and the id list;
								// refreshes keep the character being viewed.
								if (initCharaId) 
								{
									m_currentCharacterId = m_initialCharacterId;
									characterIdList = m_CharaModels.charas.ConvertAll<int>((CharaModel c) => 
									                                                       {
										return c.charaId;
									});
								}
								
								m_LoadSuccessCount++;
								
								// The cache is updated only after all three requests succeed.
								Singleton<LocalCacheManager>.I.Equipments.Update(m_EquipmentsModel);
								Singleton<LocalCacheManager>.I.UserChara.Update(m_CharaModels);
								
								if (onRequestAPIFinished != null) 
								{
									onRequestAPIFinished();
								}
							}
						);
					}
				);
			}
		);
	}
	#endregion Private Methods
	
	#region Overriding
	override protected void LoadAPIData()
	{
		Initialize();
		RequiestAndCacheModels();
	}
	
	override protected void OnLoadedData()
	{
	}
	
	override public void OnOpened()
	{
		// Unused assets are unloaded before the base open and before the 3D preview loads.
		UnityEngine.Resources.UnloadUnusedAssets();

		base.OnOpened();
		
		UpdateViews();
		
		// Empty callback: nothing waits for the slide to finish.
		PlayTweenToCenter(() => 
		{
		});
		
		GUIManager.GetMenu<Menu_Face>().Open();
		GUIManager.GetMenu<Menu_Title>().Open();
		// Both footer callbacks lead home.
		GUIManager.OpenFooter(this, GoHome, GoHome);
		GUIManager.SetFooterKey("Equipment");

        // The user's tutorial state is checked only when no step is active; tutorial objects for
        // this menu are opened in either case.
        if (null == Singleton<UITutorialManager>.I.Current)
        {
            Singleton<UITutorialManager>.I.CheckUserState(this);
        }
        
        Singleton<UITutorialManager>.I.OpenTutObjects(this);
	}
	
	override public void OnClosed()
	{
		base.OnClosed();
	}
	
	override public void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
		default:
			break;
		}
	}
	
    override protected bool OnTouchBegan(Vector3 inputPosition)
	{
		return true;
	}
	
	override protected bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// モデル回転
		if (deltaPosition.sqrMagnitude < 5) return false;
		// Drags with sqrMagnitude below 5 are dropped and not passed to base. For example, delta
		// (2,1) gives 5 and rotates; (2,0) gives 4 and is dropped. A rightward drag turns the
		// preview by negative degrees about world up.
		_equipmentDetailModelLocator.transform.Rotate(Vector3.up, deltaPosition.x * -1, Space.World);
		
		return base.OnTouchMoved(inputPosition, deltaPosition);
	}
	
    override protected bool OnTouchEnded(Vector3 inputPosition)
	{
		return true;
	}
	
	override public void OnEscape()
	{
        // Back or escape does nothing while a tutorial step is active.
        if(Singleton<UITutorialManager>.I == null || Singleton<UITutorialManager>.I.Current == null)
        {
            OnBackButtonPressed();
        }
	}
	
	private void OnBackButtonPressed()
	{
		GoHome();
	}
	
	override public void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		base.OnOrientationChanged(orientation);
	}
	
	
	#endregion Overriding
	
	/// <summary>
	/// During a tutorial, only the body or head slot named by the current step opens the list and
	/// advances the step. Any other slot, or a step that belongs to another menu, returns without
	/// opening. Outside tutorials every slot opens the list.
	/// </summary>
	private void OnEquipmentTypeSelected(EQUIPMENT_TYPE equipmentType) 
	{
		var menu = GUIManager.GetMenu<Menu_EquipmentChangeList>();

        if (Singleton<UITutorialManager>.I.Current != null)
        {
            if (Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType()))
            {
                if (equipmentType == EQUIPMENT_TYPE.BODY && Singleton<UITutorialManager>.I.IsMatchButton("BodyListItemEquipment"))
                {
                    Singleton<UITutorialManager>.I.Next();
                }
                else if (equipmentType == EQUIPMENT_TYPE.HEAD && Singleton<UITutorialManager>.I.IsMatchButton("HeadListItemEquipment"))
                {
                    Singleton<UITutorialManager>.I.Next();
                }
                else
                {
                    return;
                }

                menu.IsInEquipmentTutorial = true;
            }
            else
            {
                menu.IsInEquipmentTutorial = false;
                return;
            }
        }

		menu.SetSelectionInfo(equipmentType, GetCurrentCharacter());
		
		// Removing before adding keeps exactly one subscription across repeated openings.
		menu.EquipmentChanged -= OnEquipmentChanged;
		menu.EquipmentChanged += OnEquipmentChanged;
		
		menu.OpenPanel();
	}
	
	private void OnEquipmentChanged()
	{
		var menu = GUIManager.GetMenu<Menu_EquipmentChangeList>();

		menu.CloseEquipmentChangeList();
		
		// Input stays off until the refresh succeeds or the character list fails.
		ControllerEnabled = false;
		
		RequiestAndCacheModels(false, () => 
		{
			UpdateViews();
			
			ControllerEnabled = true;

            var tempMenu = GUIManager.GetMenu<Menu_EquipmentChangeList>();
            // If the active step belongs to the change list, it advances and the EQUIP tutorial
            // flag is set if not already on.
            if (Singleton<UITutorialManager>.I.Current != null && Singleton<UITutorialManager>.I.IsMatchMenu(tempMenu.GetType()) && Singleton<UITutorialManager>.I.IsMatchButton(Singleton<UITutorialManager>.I.Current.targetButtonName))
            {
                Singleton<UITutorialManager>.I.Next();

                //フラグオン
                if (!Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.EQUIP))
                    Singleton<LoginManager>.I.SetTutorialOn(TUTORIAL_FLAG.EQUIP);
            }
		});
	}
	
	private void OnRightButtonPressed(EX2D_Button btn)
	{
		// The id changes first. The views are rebuilt only after the panels slide out to the
		// right; then they jump to the left and slide back to the centre.
		SetNextCharacterId();
		PlayTweenToRight(() => 
		{
			UpdateViews();
			SetToLeft();
			PlayTweenToCenter(() => 
			{
			});
		});
	}
	
	private void OnLeftButtonPressed(EX2D_Button btn)
	{
		SetPreviousCharacterId();
		PlayTweenToLeft(() => 
		{
			UpdateViews();
			SetToRight();
			PlayTweenToCenter(() => 
			{
			});
		});
	}

    private bool CheckTutorialButton(string name)
    {
        // Instantiated prefabs carry "(Clone)" in their names; it is stripped so the names match
        // tutorial button names.
        return Singleton<UITutorialManager>.I.CheckTutorialButton(this, name.Replace("(Clone)", string.Empty));
    }

	private void OnButtonEquipmentListPressed(EX2D_Button btn)
	{
        if (CheckTutorialButton(btn.name) == false) return;

		this.GoMenu<Menu_EquipmentList>("bg_party");
	}
	
	private void OnButtonKyokaPressed(EX2D_Button btn)
	{
        var result = CheckTutorialButton(btn.name);
        if (result == false) return;

        // This button also advances the tutorial when it is the step's target, before leaving.
        if (Singleton<UITutorialManager>.I.IsMatchButton(btn.name))
        {
            Singleton<UITutorialManager>.I.Next();
        }
		this.GoMenu<Menu_Kyoka>("bg_party");
	}
	
	private void OnButtonShinkaPressed(EX2D_Button btn)
	{
        if (CheckTutorialButton(btn.name) == false) return;

		this.GoMenu<Menu_Shinka>("bg_party");
	}
	
	private void OnButtonDisintegrationPressed(EX2D_Button btn)
	{
        if (CheckTutorialButton(btn.name) == false) return;

		this.GoMenu<Menu_DisintMulti>("bg_party");
	}
	
	private void OnButtonItemListPressed(EX2D_Button btn)
	{
        if (CheckTutorialButton(btn.name) == false) return;

		this.GoMenu<Menu_ItemList>("bg_party");
	}
	
	private void OnButtonRecipePressed(EX2D_Button btn)
	{
        if (CheckTutorialButton(btn.name) == false) return;

		this.GoMenu<Menu_Recipe>("bg_party");
	}
	
	private void GoMenu<T>(string bgName = "bg_party") where T : EX2D_GUIController
	{
		EX2D_GUIController menu = GUIManager.GetMenu<T>();
		// The screen switch runs through GUIBgManager with the given background name.
		Singleton<GUIBgManager>.I.Transition(this, menu, null, null, bgName, false, true);
	}
	
	
	private void GoHome()
	{
		// Input is turned off so no further presses land while going home.
		ControllerEnabled = false;
		ShowHome(null);
	}
	
	private void SetNextCharacterId()
	{
		var currentIndex = characterIdList.FindIndex((int id) => id == m_currentCharacterId);
		// Wraps forward: with 4 ids and the current one at index 3, ++3 % 4 = 0. An id not in the
		// list gives -1, which becomes index 0.
		m_currentCharacterId = characterIdList[++currentIndex % characterIdList.Count];
	}
	
	private void SetPreviousCharacterId()
	{
		var currentIndex = characterIdList.FindIndex((int id) => id == m_currentCharacterId);
		// Wraps back: index 0 becomes Count - 1. An id missing from the list gives -1 - 1 = -2,
		// which also maps to the last id.
		var index = currentIndex - 1;
		if (index < 0) 
		{
			index = characterIdList.Count - 1;
		}
		m_currentCharacterId = characterIdList[index];
	}
	
	private CharaModel GetCurrentCharacter()
	{
		if (m_CharaModels == null) return null;
		// If the id is not found, the first character is used and m_currentCharacterId is reset to
		// the first listed id.
		CharaModel model = m_CharaModels.charas.Find((CharaModel e) => e.charaId == m_currentCharacterId);
		if (model == null) 
		{
			m_currentCharacterId = characterIdList[0];
			model = m_CharaModels.charas[0];
		}
		return model;
	}
}
