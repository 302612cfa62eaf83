/*
 * Lets the player browse characters one at a time and pick one for the equipment change menu.
 * LoadAPIData wires the buttons and requests "/chara/list", caching the reply in m_CharaModels.
 * OnOpened then draws the current character and slides its model in. An arrow press shifts a
 * wrapping index, slides the model out, redraws it, moves it to the opposite side and slides it
 * back in. Each redraw hides the 3D model until its load finishes, then shows it with a freshly
 * added MaskedObject.
 */
using System;
using UnityEngine;

public class Menu_SelectCharacterList : EX2D_GUIController {
	[SerializeField]
	private PrefabLocator _equipmentDetailModelLocator;
	[SerializeField]
	private TextMesh textCharacterName;
	[SerializeField]
	private TextMesh textDescription;
	[SerializeField]
	private EX2D_Button buttonRightArrow;
	[SerializeField]
	private EX2D_Button buttonLeftArrow;
	[SerializeField]
	private EX2D_Button buttonOk;
	[SerializeField]
	private GameObject freeCaption;
	[SerializeField]
	private TextMeshHelper textFreeCaption;

	private CharaModels m_CharaModels;
	/// <summary>
	/// Kept in 0..count-1 by the setter below, or 0 while no list is cached.
	/// </summary>
	private int _currentCharaIndex;

	private EquipmentDetailModel equipmentDetailModel {
		get {
			return _equipmentDetailModelLocator.GetInstance<EquipmentDetailModel>();
		}
	}
	private int currentCharaIndex {
		get {
			return _currentCharaIndex;
		}
		set {
			if ((m_CharaModels == null) || (m_CharaModels.charas.Count <= 0)) {
				_currentCharaIndex = 0;
				return;
			}
			// Adds the count until the value is non-negative, then wraps with modulo. With 3
			// characters, -1 becomes 2 and 3 becomes 0, so the arrows cycle without end.
			while(value < 0) { value += m_CharaModels.charas.Count; }
			_currentCharaIndex = value % m_CharaModels.charas.Count;
		}
	}

	private void Initialize() {
		buttonRightArrow.SetOnPressedDelegate(new OnButtonPressedDelegate(OnRightButtonPressed));
		buttonLeftArrow.SetOnPressedDelegate(new OnButtonPressedDelegate(OnLeftButtonPressed));
		// OK goes through RequestMyExt and continues only in its callback, passing
		// userMyExtModel.myExt along.
		buttonOk.SetOnPressedDelegate(new OnButtonPressedDelegate((EX2D_Button btn) => {
			RequestMyExt((UserMyExtModel userMyExtModel) => {
				OnButtonOkPressed(btn, userMyExtModel.myExt);
			});
		}));
		textDescription.text = string.Format(GameString.GetString(Message.Common_msg.CHARACTER_CHANGE_DESCRIPTION), MyExtModel.COST_TO_CHANGEC_CHARACTER);
		_equipmentDetailModelLocator.GetComponent<ToggleTransformTweener>().Init();
		// Initialize runs before the list request is sent, so on a first load the setter's guard
		// stores 0 here.
		currentCharaIndex = 0;
	}

	private void UpdateViews() {
		textCharacterName.text = GetCurrentCharacter().name;
		// The free caption is shown only while the character has free changes left. Its scale is
		// reset to one before the tween replays, and the remaining count is written into the
		// caption text.
		if(GetCurrentCharacter().freeCount > 0) {
			freeCaption.SetActive(true);
			freeCaption.transform.localScale = Vector3.one;
			freeCaption.GetComponent<iTweenEvent>().Play();
			textFreeCaption.SetText(string.Format(GameString.GetString(Message.Common_msg.CHARACTER_CHANGE_FREE), GetCurrentCharacter().freeCount.ToString()));
		} else {
			freeCaption.GetComponent<iTweenEvent>().Stop();
			freeCaption.SetActive(false);
		}
		// Stays hidden until the load callback below re-enables it, so the model appears only once
		// loading completes.
		equipmentDetailModel.gameObject.SetActive(false);
		equipmentDetailModel.SetModelInfo(
			GetCurrentCharacter(),
			null,
			null,
			null,
			GetCurrentCharacter().weapon.ToWeaponParameter().GetWeaponType()
		);
		equipmentDetailModel.StartLoad(
			EQUIPMENT_TYPE.HEAD,
			LayerMaskDef.GUI,
			(GameObject obj) => {
				equipmentDetailModel.gameObject.SetActive(true);
				SetMaskedObject(obj);
			}
		);
	}

	private void PlayTween(string tweenName, Action onAnimationFinished) {
		// Wraps the tweener's GameObject callback so that callers can pass a plain Action.
		_equipmentDetailModelLocator.GetComponent<ToggleTransformTweener>().PlayTween(tweenName, (GameObject obj) => {
			onAnimationFinished.Invoke();
		});
	}

	private void SetTweenTransform(string tweenName) {
		_equipmentDetailModelLocator.GetComponent<ToggleTransformTweener>().Set(tweenName);
	}

	protected override void LoadAPIData ()
	{
		Initialize ();
		// The buttons are wired and the index is reset before the list request goes out.
		RequiestAndCacheModels ();
	}

	protected override void OnLoadedData ()
	{
	}

	public override void OnEscape()
	{
		ReturnToShopCategory();
	}

	public override void OnOpened ()
	{
		base.OnOpened ();
		// UpdateViews reads m_CharaModels, which is set only by a successful list reply.
		UpdateViews();
		PlayTween("Show", () => {

		});
		GUIManager.GetMenu<Menu_Face>().Open("None");
		GUIManager.GetMenu<Menu_Title>().Open("None");
		// The footer's back action matches OnEscape and returns to the shop category, and its
		// other action goes home.
		GUIManager.OpenFooter(this, ReturnToShopCategory, GoHome);
		GUIManager.SetFooterKey("CharacterSelect");
	}

	public override void OnClosed ()
	{
		base.OnClosed ();
	}
	
	private void RequiestAndCacheModels (Action onRequestAPIFinished = null)
	{
		// Each request raises m_ConnectCount, and its reply raises exactly one of
		// m_LoadFailedCount or m_LoadSuccessCount.
		++m_ConnectCount;
		Singleton<HTTPRequest2>.I.RequestAPI<CharaModels> ("/chara/list", (CharaModels chara_model) => {
			if (chara_model.IsError ()) {
				// Only ERR_UNKNOWN leads back to the title, and other codes take no action here.
				Dialog.ErrorDialog (chara_model, delegate(ErrorCode errorCode) {
					switch (errorCode) {
					case ErrorCode.ERR_UNKNOWN:
						ReturnTitle();
						break;
					}
				});

				++m_LoadFailedCount;
				return;
			}

			m_CharaModels = chara_model;
			++m_LoadSuccessCount;

			if (onRequestAPIFinished != null) {
				onRequestAPIFinished ();
			}
		});
	}

	private void OnRightButtonPressed(EX2D_Button btn) {
		// The index changes first, but UpdateViews waits until the "Right" slide ends. The old
		// model leaves, the new one is drawn, placed at "Left" and brought back to "Show".
		currentCharaIndex++;
		PlayTween("Right", () => {
			UpdateViews();
			SetTweenTransform("Left");
			PlayTween("Show", () => {
			});
		});
	}

	private void OnLeftButtonPressed(EX2D_Button btn) {
		currentCharaIndex--;
		PlayTween("Left", () => {
			UpdateViews();
			SetTweenTransform("Right");
			PlayTween("Show", () => {
			});
		});
	}

	private CharaModel GetCurrentCharacter() {
		// With no list cached there is no character, and null is returned.
		if(m_CharaModels == null) {
			return null;
		}
		return m_CharaModels.charas[currentCharaIndex];
	}

	private void OnButtonOkPressed(EX2D_Button btn, MyExtModel myExtModel) {
		var equipmentChange =  GUIManager.GetMenu<Menu_EquipmentChange>();
		// The chosen charaId is handed to the equipment change menu before the transition to it
		// with the party background.
		equipmentChange.SelectedCharacterID = GetCurrentCharacter().charaId;
		Singleton<GUIBgManager>.I.Transition(this, equipmentChange, () => {
			}, null, "bg_party", false, true);
	}

	private void ReturnToShopCategory()
	{
		var nextCategory = GUIManager.GetMenu<Menu_ShopCategory>();
		Singleton<GUIBgManager>.I.Transition(this, nextCategory, null, null, "bg_02", true, true);
	}

	private void GoHome()
	{
		ShowHome();
	}

	private void GoShop()
	{
		var shop = GUIManager.GetMenu<Menu_Shop>();
		shop.EnableBackground(false);

		GUIManager.CloseFooter();
		// The footer is reopened for the shop on the GUIOverClip layer, and its back action routes
		// to shop.OnEscape.
		GUIManager.OpenFooter(shop, LayerMaskDef.GUIOverClip, ()=>{
			shop.OnEscape();
		});

		// Leaving the shop transitions back to this menu instead of the shop's own default.
		shop.EscapeEvent = ()=>{
			Singleton<GUIBgManager>.I.Transition( shop, this, ()=>{
				}, null, "bg_02", true,true );
		};

		Singleton<GUIBgManager>.I.Transition( this, shop, ()=>{ }, null, "bg_02", true,true );
	}

	private void SetMaskedObject(GameObject obj) {
		// Any MaskedObject already on the loaded model is replaced by a newly added one, so each
		// load gets a fresh component.
		MaskedObject objMask = obj.GetComponent<MaskedObject>();
		if(objMask != null) {
			Destroy(objMask);
		}

		obj.AddComponent<MaskedObject>();
	}
}
