using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public enum BONUS_KIND
{
	NONE = -1,
	COIN = 0,
	MATE = 1,
	JEM = 2,
	ITEM_MAT_ICE_L = 110,
	ITEM_MAT_ICE_S = 111,
	ITEM_MAT_FUNGI_L = 120,
	ITEM_MAT_FUNGI_S = 121,
	ITEM_MAT_GRASS_L = 130,
	ITEM_MAT_GRASS_S = 131,
	ITEM_MAT_FOSSIL_L = 140,
	ITEM_MAT_FOSSIL_S  = 141,
	ITEM_MAT_FIRE_L = 150,
	ITEM_MAT_FIRE_S = 151,
	ITEM_MAT_WATER_L = 160,
	ITEM_MAT_WATER_S = 161,
	ITEM_MAT_THUNDER_L = 170,
	ITEM_MAT_THUNDER_S = 171,
	TIME_CRYSTAL_WHITE = 0,
	TIME_CRYSTAL_GREEN = 1,
	TIME_CRYSTAL_YELLOW = 2,
	TIME_CRYSTAL_RED = 3,
}

public enum BONUS_MATERIAL
{
	NONE = -1,
	ITEM = 0,
	EQUIP = 1,
}

public class Menu_LoginBonus : EX2D_GUIController {
	public enum LB_STATE {
		INIT = 0,
		CHECK,
		PRESENT,
		OPEN,
		MOVE,
		DIALOG,
		CLOSE,
	}

	#region const
	/// <summary>
	/// Vertical offset that lifts each reward model above its day locator when UpdateBonusObjects
	/// places it.
	/// </summary>
	private const float ItemLocatorOfsY = 0.7f;
	#endregion

	#region Api get数
	string m_Token;
	public LoginBonusModel data;
	/// <summary>
	/// Filled by LoadAPIData only when the login bonus request succeeds, otherwise left null; the
	/// CHECK, OPEN and MOVE states all read day and lap from it.
	/// </summary>
	public LoginBonusModel m_DataCache;
	public MyModel m_UserCache;
	#endregion

	#region 固定パーツ
	[SerializeField] private int m_RoundNum = 0;
	/// <summary>
	/// Template digit sprite kept hidden; SetNumSprite switches its sprite and clones it once per
	/// digit of the lap number.
	/// </summary>
	[SerializeField] private exSprite m_NumSprite	= null;
	[SerializeField] private Transform m_NumLocator = null;

	/// <summary>
	/// Captured in Awake so UpdateNumPos always lays out from the scene's original positions rather
	/// than from positions it moved earlier.
	/// </summary>
	private Vector3 m_NumLocFirstPos = Vector3.zero;
	[SerializeField] private Transform m_RoundLocator		= null;
	private Vector3 m_RoundLocFirstPos = Vector3.zero;
	[SerializeField] private GameObject m_LogoObj			= null;
	[SerializeField] private ScalePositionOrientationHandler m_LogoLocator	= null;

	[SerializeField] private GameObject m_BaseObj			= null;
	[SerializeField] private GameObject m_MotionObj			= null;
	[SerializeField] private Transform m_Models				= null;
	[SerializeField] private Transform m_BaseLocator		= null;
	[SerializeField] private Transform m_CharacterLocator	= null;
	private Animator m_CacheAnimator;
	private CharaModels m_Characters;
	private UIPlayer m_UIPlayer;

	#endregion

	public readonly string SPRITENUM_NAME 		= "DailyBonus_";
	public readonly string MODEL_ROOT			= "Prefabs/";
	public readonly string SUB_ROOT_ITEM		= "UI/";
	public readonly string CONTROLLER_ROOT		= "Model/Controller/";
	/// <summary>
	/// Indexed directly by BONUS_KIND for COIN, MATE and JEM; the empty entries make ids 3 to 9
	/// fall through to the material path, where they are skipped because they are below 110.
	/// </summary>
	private readonly string[] ITEM_NAMES = new string[] {"ItemGold", "ItemMate", "ItemJem", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty};
	/// <summary>
	/// Pads the id to three digits, so 130 becomes "ItemMat_130_" before the material suffix is
	/// appended.
	/// </summary>
	private readonly string MAT_NAME_FORMAT 	= "ItemMat_{0:D3}_";
	public readonly string MOTION_FBX_NAME 		= "BonusMotions";
	public readonly string BASE_NAME			= "BonusBase";
	public readonly string DAILY_LOCATOR_NAME	= "Locator_Day";
	/// <summary>
	/// Nine reward days; m_ItemLocatorsList holds ten entries because index 0 is the starting spot
	/// and days 1 to 9 use indices 1 to 9.
	/// </summary>
	public readonly int DAILY_COUNT				= 9;

	/// <summary>
	/// Gets today's reward appended each time the CHECK state finds valid data.
	/// </summary>
	public List<LoginBonusRewardModel> m_GrantList = new List<LoginBonusRewardModel>();

	/// <summary>
	/// Starting at MinValue makes the difference in CheckToOpen huge, so the first call always
	/// opens the panel.
	/// </summary>
	private DateTime m_LastDateTime = DateTime.MinValue;

	private List<Transform> m_RoundSpritesList = new List<Transform>();
	[SerializeField] private List<BONUS_KIND> m_BonusList = new List<BONUS_KIND>();
	[SerializeField] private List<int> m_BonusIdList = new List<int>();
	public List<Transform> m_BonusObjectsList = new List<Transform>();
	public List<Transform> m_ItemLocatorsList = new List<Transform>();
	/// <summary>
	/// Hidden template model per bonus kind, cloned into day locators by UpdateBonusObjects.
	/// </summary>
	private Dictionary<BONUS_KIND, Transform> m_ItemObjectsDict = new Dictionary<BONUS_KIND, Transform>();

	protected StateManager<LB_STATE, Menu_LoginBonus> m_State;
	/// <summary>
	/// Built lazily on first access, registering all seven state classes with this controller as
	/// their owner.
	/// </summary>
	private StateManager<LB_STATE, Menu_LoginBonus> State {
		get {
			if (m_State == null) {
				m_State = new StateManager<LB_STATE, Menu_LoginBonus> ();
				m_State.AddState(LB_STATE.INIT, typeof(LBState_Init), this);	
				m_State.AddState(LB_STATE.CHECK, typeof(LBState_Check), this);	
				m_State.AddState(LB_STATE.PRESENT, typeof(LBState_Present), this);	
				m_State.AddState(LB_STATE.OPEN, typeof(LBState_Open), this);	
				m_State.AddState(LB_STATE.MOVE, typeof(LBState_Move), this);
				m_State.AddState(LB_STATE.DIALOG, typeof(LBState_Dialog), this);
				m_State.AddState(LB_STATE.CLOSE, typeof(LBState_Close), this);
			} 
			return m_State; 
		}
	}

	/// <summary>
	/// Forces the state machine into INIT and records locator positions, then hides the panel until
	/// CheckToOpen shows it.
	/// </summary>
	private void Awake() {
		if (m_State == null) {
			this.State.Change(LB_STATE.INIT);
		}
		m_NumSprite.gameObject.SetActive(false);
		m_NumLocFirstPos = m_NumLocator.localPosition;
		m_RoundLocFirstPos = m_RoundLocator.localPosition;
		gameObject.SetActive(false);
	}

	// ボーナスまわり
	public bool CheckToOpen()
	{
		var currentTime = DateTime.Now;
		var lastTime = m_LastDateTime;
		
		// Opens when more than five minutes have passed or the day or hour changed; for example,
		// last 10:58 and now 11:01 is only three minutes but the hour differs, so it opens.
		if ((currentTime - lastTime).TotalMinutes > 5f ||
		    (lastTime.Day != currentTime.Day) ||
		    (lastTime.Hour != currentTime.Hour)) {
			m_LastDateTime = currentTime; // 最後にログをつけた時間を記録（アプリがゲームをやらずにどのぐらい時間が経っているかを判定するため）
			OpenPanel("None", true);
			gameObject.SetActive(true);
			return true;
		}
		gameObject.SetActive(false);
		return false;
	}

	/// <summary>
	/// Chains three requests, each started only from the previous callback, so the login bonus is
	/// fetched only after the user and character list have arrived.
	/// </summary>
	protected override void LoadAPIData() {
		++m_ConnectCount;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/my", (mymodel) => {
			m_UserCache = mymodel.my;
			Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>("/chara/list", (chara_model) => {
				if(chara_model.IsError()) {
					Dialog.ErrorDialog(chara_model,(errorCode) => {
						// Only ERR_UNKNOWN sends the player back to the title; other codes just
						// count as a failed load.
						switch(errorCode){
						case ErrorCode.ERR_UNKNOWN:
							ReturnTitle();
							break;
						default:
							break;
						}
					});
					++m_LoadFailedCount;
					return;
				}
				m_Characters = chara_model;
				Singleton<HTTPRequest2>.I.RequestAPI<LoginBonusModel>("/user/loginbonus", (model) => {
					// Counted when the response arrives, before its error code is checked;
					// m_DataCache is reset so a failed response leaves CHECK with null data and it
					// goes straight to CLOSE.
					++m_LoadSuccessCount;
					m_DataCache = null;
					if(this.ReturnTitleWhenErrorOccured(model)) { return; }
					if(model.GetErrorCode() == ErrorCode.SUCCESS) {
						m_DataCache = model;
					}
					return;
				});
			});
		});
	}


	public override void OnOpened() {
		base.OnOpened();
		// Starts the presentation sequence as soon as the panel finishes opening.
		Change(LB_STATE.CHECK);
	}

	/// <summary>
	/// The animation name is ignored; closing always goes through _ClosePanel.
	/// </summary>
	public override void Close(string animationName) {
		_ClosePanel();
	}

	public override void OnClosed() {
		base.OnClosed();
		gameObject.SetActive(false);
	}

	public override void OnEscape() {}

	public override void OnButtonLongPressed(EX2D_Button iButton) {
		base.OnButtonLongPressed(iButton);
	}

	public override void OnButtonPressed(EX2D_Button iButton) {
		base.OnButtonTouched(iButton);
		
		switch(iButton.name){
			case "ListItemEquipment":
				break;

			case "ButtonBoxExtend":
				break;
				
			default:			
				break;
		}
	}

	/// <summary>
	/// Toggles only the direct children, leaving this object's own active flag unchanged.
	/// </summary>
	public void SetActiveObj(bool state)
	{
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(state);
		}
	}
	
	/// <summary>
	/// Builds the base model, reward templates, locator list and logo, then hides the children
	/// again so nothing shows until OPEN reactivates them; returns early if no Models child exists
	/// and no base locator is set.
	/// </summary>
	public void CreateObjects() {
		SetActiveObj(true);

		if(m_Models == null) {
			m_Models = transform.FindChild("Models");
		}
		
		if(m_BaseLocator == null) {
			if(m_Models != null) {
				m_BaseLocator = m_Models.FindChild("BaseModelLocator");
			} else {
				return;
			}
		}

		//モデル作成
		//BaseObj
		GameObject baseObj = Instantiate(Resources.Load(MODEL_ROOT + SUB_ROOT_ITEM + BASE_NAME)) as GameObject;
		baseObj.transform.parent = m_BaseLocator;
		baseObj.transform.localPosition = Vector3.zero;
		baseObj.transform.localRotation = Quaternion.identity;
		baseObj.layer = m_Models.gameObject.layer;
		baseObj.SetLayer(LayerMaskDef.GUIModel);

		if(m_BaseObj!=null) {
			Destroy(m_BaseObj);
		}
		m_BaseObj = baseObj;
		
		//MotionObj
		GameObject motionObj = Instantiate(Resources.Load(MODEL_ROOT + SUB_ROOT_ITEM + MOTION_FBX_NAME)) as GameObject;
		motionObj.transform.parent = this.transform;
		m_MotionObj = motionObj;

		if(m_MotionObj!=null) {
			Destroy(m_MotionObj);
		}
		
		//ItemOjbs
		for(int itemId = (int)BONUS_KIND.COIN; itemId < 181; ++itemId) {
			string itemName = string.Empty;
			
			// アイテム
			if(itemId < ITEM_NAMES.Length) {
				itemName = ITEM_NAMES[itemId];
			}
			if(string.IsNullOrEmpty(itemName)) {
				if( (int)BONUS_KIND.ITEM_MAT_ICE_L > itemId ) {
					continue;
				}else if( 181 <= itemId ) {
					break;
				}

				int id = itemId;
				itemName = string.Format(MAT_NAME_FORMAT, id);
				// The ones digit picks the BONUS_MATERIAL suffix. For example, 111 gives 111 % 10
				// = 1, which is EQUIP, so the path ends "ItemMat_111_EQUIP".
				string tail = ((BONUS_MATERIAL)(id % 10)).ToString();
				if(string.IsNullOrEmpty(tail) || tail.Equals("NONE")) {
					continue;
				}
				if(string.IsNullOrEmpty(itemName)) {
					continue;
				}				
				itemName += tail;
			}
			
			string modelPath = MODEL_ROOT + SUB_ROOT_ITEM + itemName;
			GameObject objResource = Resources.Load(modelPath) as GameObject;
			// Ids without a prefab are skipped, so the dictionary only holds kinds that have a
			// model.
			if(objResource == null) {
				continue;
			}
			GameObject obj = Instantiate(objResource) as GameObject;
			if(obj != null) {
				obj.transform.parent = m_Models;
				obj.gameObject.SetActive(false);
				obj.SetLayer(LayerMaskDef.GUIModel);
				// Dictionary.Add throws on an existing key, so DestroyObjects must empty the
				// dictionary before another call; the CHECK state does that before OPEN.
				m_ItemObjectsDict.Add((BONUS_KIND)itemId, obj.transform);
			}
		}
		
		//ロケータ作成
		if(m_ItemLocatorsList.Count() <= 0) {
			for(int dayId = 0; dayId < DAILY_COUNT + 1; ++dayId) {
				Transform locator = m_BaseLocator.FindChild(DAILY_LOCATOR_NAME + dayId.ToString());
				m_ItemLocatorsList.Add(locator);}
		}

		//数字

		GameObject logo = Instantiate(Resources.Load(MODEL_ROOT + SUB_ROOT_ITEM + m_NumSprite.transform.parent.name)) as GameObject;
		if(logo != null) {
			logo.transform.parent		= m_LogoLocator.transform;
			logo.transform.localPosition 	= Vector3.zero;
			m_LogoObj						= logo;
			m_LogoObj.SetActive(false);
		}
		SetActiveObj(false);
	}
	/// <summary>
	/// Reverses CreateObjects, UpdateBonusObjects and SetNumSprite; every step checks for null or
	/// an empty list, so calling it when nothing exists, as CHECK does first, does nothing.
	/// </summary>
	public void DestroyObjects() {
		//Base
		if(m_BaseObj!=null) {
			Destroy(m_BaseObj);
			m_BaseObj = null;
		}
		//Motion
		if(m_MotionObj!=null) {
			Destroy(m_MotionObj);
			m_MotionObj = null;
		}
		//Item
		for(int itemId = (int)BONUS_KIND.COIN; itemId < 181; ++itemId) {
			if(m_ItemObjectsDict.ContainsKey((BONUS_KIND)itemId)) {
				Destroy(m_ItemObjectsDict[(BONUS_KIND)itemId].gameObject);
				m_ItemObjectsDict.Remove((BONUS_KIND)itemId);
			}
		}
		m_ItemObjectsDict.Clear();
		
		//ボーナスオブジェクト
		if(m_BonusObjectsList.Count() > 0) {
			foreach(Transform bonus in m_BonusObjectsList) {
				Destroy(bonus.gameObject);
			}
			m_BonusObjectsList.Clear();
		}

		//ロゴ
		if(m_LogoObj!=null) {
			Destroy(m_LogoObj);
			m_LogoObj = null;
		}
		//数字
		if(m_RoundSpritesList.Count() > 0) {
			foreach(Transform sprite in m_RoundSpritesList) {
				Destroy(sprite.gameObject);
			}
			m_RoundSpritesList.Clear();
		}

		DestroyCharacter();
		SetActiveObj(false);
	}

	public void DataCache(LoginBonusModel model) {
		// day is 1-based, so day 3 reads index 2.
		m_GrantList.Add(model.currentLoginBonus[model.day-1]);
	}

	/// <summary>
	/// Maps each server reward to a BONUS_KIND; for "item" the server id is used as the enum value,
	/// so it must match a loaded material model or the dictionary lookup below throws.
	/// </summary>
	public void UpdateBonusObjects(LoginBonusModel param) {
		SetNumSprite(param.lap);
		CreateCharacter();
		m_BonusList.Clear();
		m_BonusIdList.Clear();

		foreach(var _b in param.currentLoginBonus) {
			BONUS_KIND kind = BONUS_KIND.NONE;
			switch(_b.type) {
			case "money":
				kind = BONUS_KIND.COIN;
				break;
			case "mate":
				kind = BONUS_KIND.MATE;
				break;
			case "gold":
				kind = BONUS_KIND.JEM;
				break;
			case "item":
				kind = (BONUS_KIND)_b.id;
				break;
			default:
				kind = BONUS_KIND.NONE;
				break;
			}

			m_BonusList.Add(kind);
			m_BonusIdList.Add(_b.id);
		}

		// Needs at least DAILY_COUNT rewards; day i+1 uses locator i+1 because locator 0 is the
		// start point.
		for(int i = 0; i < DAILY_COUNT; ++i) {
			Transform locator = m_ItemLocatorsList[i+1];
			
			if(m_BonusList[i] == BONUS_KIND.NONE) { continue; }
			
			Transform obj = Instantiate(m_ItemObjectsDict[m_BonusList[i]]) as Transform;
			obj.parent = locator;
			obj.localPosition = new Vector3(0, Menu_LoginBonus.ItemLocatorOfsY, 0);
			// With day 3, slots 1 and 2 stay hidden and slots 3 to 9 are shown.
			obj.gameObject.SetActive(param.day <= (i+1)); // 今日以降の分を表示
			obj.gameObject.layer = m_Models.gameObject.layer;
			m_BonusObjectsList.Add(obj);
		}
	}

	/// <summary>
	/// Walks the lap text from its last character, so lap 12 clones "DailyBonus_2" then
	/// "DailyBonus_1", leaving the list ones-digit first.
	/// </summary>
	private void SetNumSprite(int num) {
		m_RoundNum = num;
		m_NumSprite.gameObject.SetActive(true);
		foreach(Transform sprite in m_RoundSpritesList) {
			Destroy(sprite.gameObject);
		}
		m_RoundSpritesList.Clear();

		string roundText = m_RoundNum.ToString();
		for(int i = 0; i < roundText.Count(); ++i) {
			m_NumSprite.SetSprite (m_NumSprite.atlas, m_NumSprite.atlas.GetIndexByName(SPRITENUM_NAME + roundText[(roundText.Length-1) - i]));
			Transform obj = Instantiate(m_NumSprite.transform) as Transform;
			obj.parent = m_NumLocator.transform;
			m_RoundSpritesList.Add(obj);
		}
		m_NumSprite.gameObject.SetActive(false);
		// Needs the logo created by CreateObjects, which is why OPEN builds objects before calling
		// UpdateBonusObjects.
		m_LogoObj.SetActive(true);
	}

	/// <summary>
	/// Places the digit sprites side by side and centres them on their locator; without a
	/// LocalizationManager both bases stay zero and the round locator is not moved.
	/// </summary>
	public void UpdateNumPos() {
		Vector3 firstNumPos = Vector3.zero;
		Vector3 firstRoundPos = Vector3.zero;

		if(Singleton<LocalizationManager>.I != null) {
			switch(Singleton<LocalizationManager>.I.GetSystemLanguage()) {
			case Language.JA:
				firstNumPos = m_NumLocFirstPos;
				firstRoundPos = m_RoundLocFirstPos;
				break;
			case Language.EN:
				// English swaps the bases: the round label starts 20 right of the number's
				// original spot and the number 10 left of the round label's.
				firstRoundPos = m_NumLocFirstPos + Vector3.right * 20;
				firstNumPos = m_RoundLocFirstPos - Vector3.right * 10;
				break;
			default:
				firstNumPos = m_NumLocFirstPos;
				firstRoundPos = m_RoundLocFirstPos;
				break;
			}
			m_RoundLocator.localPosition = firstRoundPos;
		}

		List<Transform> trList = m_RoundSpritesList;
		// Reverse works in place on m_RoundSpritesList, turning ones-first order into
		// left-to-right order.
		trList.Reverse();
		var listCount = trList.Count();
		float LocX = 0;
		for(int i = 0; i < listCount; ++i) {
			exSprite sprite = trList[i].GetComponent<exSprite>();
			if(sprite == null) {
				continue;
			}

			float txtOfsX = sprite.width * sprite.scale.x;
			float lastOfsX = 0;

			lastOfsX = txtOfsX;
			// Each digit sits at its scaled centre; two digits 10 wide at scale 1 land at 4 and
			// 12, and LocX ends at 20.
			sprite.transform.localPosition = Vector3.right * (LocX + (lastOfsX / 2.0f)) * 0.8f;
			LocX += txtOfsX;
		}
		m_LogoLocator.Reposition ();
		
		Transform[] trs = m_LogoLocator.transform.GetComponentsInChildren<Transform> ();
		foreach (Transform tr in trs) {
			if(tr.Equals(m_LogoLocator.transform)){
				continue;
			}
			tr.localScale = Vector3.one;
		}

		// Shifts the number left by half the summed width, so the 20-wide example moves 10 left of
		// its base.
		m_NumLocator.localPosition = firstNumPos - Vector3.right * LocX / 2.0f;
	}

	/// <summary>
	/// Replaces any previous character with one built from the first leader in m_Characters; it
	/// needs a leader in that list and picks the "m" or "f" controller by its gender check.
	/// </summary>
	private void CreateCharacter() {
		DestroyCharacter();
		// キャラクター描画処理
		GameObject resource = Instantiate(Resources.Load(CharacterGenerator.UIPlayerPrefabPath)) as GameObject;
		if(resource != null) {
			m_UIPlayer = resource.GetComponent<UIPlayer>();
			Transform tr = m_UIPlayer.transform;
			tr.parent = CharacterLocator;
			tr.localPosition = Vector3.zero;
			tr.localScale = Vector3.one;
			tr.localRotation = Quaternion.identity;
		}
		CharaModel characterModel = null;
		for(int i = 0; i < m_Characters.charas.Count(); ++i) {
			characterModel = m_Characters.charas[i];
			if(characterModel.leader) { break; }
			characterModel = null;
		}
		string motionName = CONTROLLER_ROOT + "UI_LB_" + (characterModel.IsMan() ? "m" : "f");
		RuntimeAnimatorController animatorController = Instantiate(Resources.Load(motionName)) as RuntimeAnimatorController;
		m_UIPlayer.Init(characterModel, LayerMaskDef.GUIModel);
		m_CacheAnimator = m_UIPlayer.CacheGenerator.SkeletonClone.GetComponent<Animator>();
		m_CacheAnimator.runtimeAnimatorController = animatorController;
		// 初期値入れ込みを兼ねてSetMotionしてやる
		m_UIPlayer.SetMotion(m_CacheAnimator.runtimeAnimatorController);
		// Hides the first descendant whose name contains "(Clone)", other than the skeleton root,
		// and stops there.
		foreach(Transform childTransform in m_UIPlayer.CacheGenerator.SkeletonClone.GetComponentsInChildren<Transform>(true)) {
			if(childTransform.name.IndexOf("(Clone)") < 0) { continue; }
			if(childTransform.name.Equals(m_UIPlayer.CacheGenerator.SkeletonClone.name)) { continue; }
			childTransform.gameObject.SetActive(false);
			break;
		}
	}
	public void DestroyCharacter() {
		if(m_UIPlayer != null) {
			// The controller is detached before the player object is destroyed; everything is
			// keyed on m_UIPlayer, so a second call does nothing.
			m_CacheAnimator.runtimeAnimatorController = null;
			m_CacheAnimator = null;
			Destroy(m_UIPlayer.gameObject);
			m_UIPlayer = null;
		}
	}

	/// <summary>
	/// パフォーマンスの登録
	/// </summary>
	/// <param name="name">パフォーマンス名</param>
	/// <param name="state">オン・オフ</param>
	public void SetMotion(string name, bool state) {
		if(m_CacheAnimator != null) {
			m_CacheAnimator.SetBool(name, state);
		}
	}

	
	/// <summary>
	/// SetIdle and SetWalk drive the same animator bool, so whichever is called last sets it.
	/// </summary>
	public void SetIdle(bool state) {
		SetMotion("walk2walk2idle",state);
	}

	public void SetWalk(bool state) {
		SetMotion("walk2walk2idle",state);
	}

	
	public void ShowDialog(Action callback = null) {
		// Input stays off until the dialog's OK callback turns it back on.
		ControllerEnabled = false;
		Dialog.OKDialog (
			GameString.GetString (Message.Common_msg.LOGINBONUS_TITLE) + "\n\n" +
			GameString.GetString (Message.Common_msg.LOGINBONUS_BODY),
			() => {
				ControllerEnabled = true;
				if(callback != null){ callback();}
			}
		);
	}

	// プロパティ
	public int RoundNum {get {return m_RoundNum;}}
	public exSprite NumSprite {get {return m_NumSprite;}}
	public GameObject LogoObj {get {return m_LogoObj;}}
	public Transform CharacterLocator {get {return m_CharacterLocator;}}

	// ステート
	public LB_STATE CurrectState {
		get {
			// Reads as INIT until the state machine exists.
			if(m_State == null) { return LB_STATE.INIT; }
			return m_State.CurrentStateNo;
		}
	}

	public void Change(LB_STATE state) {
		this.State.Change(state);
	}
	/// <summary>
	/// Returns a coroutine, so it only takes effect when run with StartCoroutine, as the MOVE state
	/// does.
	/// </summary>
	public IEnumerator Change(LB_STATE state, float delay) {
		yield return new WaitForSeconds(delay);
		this.State.Change(state);
	}
	public bool IsRest() {
		return CurrectState == LB_STATE.INIT;
	}
}

//-------------------
// 初期化
public class LBState_Init : State<Menu_LoginBonus> 
{
	public override void OnEnter() {}

	public override void OnExit() {}
}

//-------------------
// チェック
public class LBState_Check : State<Menu_LoginBonus> 
{
	/// <summary>
	/// Tears down leftovers, then presents only when data exists with a positive lap; null data or
	/// lap 0 goes straight to CLOSE.
	/// </summary>
	static private LocalCacheOneCallback<UserHomeModel> clc = null;

	public override void OnEnter() {
		Owner.DestroyObjects();

		var data = Owner.m_DataCache;
		if(data != null && 0 < data.lap) {
			Owner.DataCache(data); // ボーナスの取得順を記録
			// インクリメント
			Singleton<LocalCacheManager>.I.UserHome
				.get(
					(user_home) => {
						if(user_home != null) {
							// The cached home model is cloned before its count is raised, then the
							// copy is written back through Update.
							var model = user_home.Clone();
							model.count += 1;
							Singleton<LocalCacheManager>.I.UserHome.Update(model);
						}
					},
					null
				);

			Owner.Change(Menu_LoginBonus.LB_STATE.PRESENT);
		}else{
			Owner.Change(Menu_LoginBonus.LB_STATE.CLOSE);
		}
	}

	public override void OnExit() {}
}

//-------------------
// 報酬演出
public class LBState_Present : State<Menu_LoginBonus> 
{
	public override void OnEnter() {
		// Blocks input for the whole presentation; ShowDialog restores it later.
		Owner.ControllerEnabled = false;
		Owner.Change(Menu_LoginBonus.LB_STATE.OPEN);
	}

	public override void OnExit() {}
}

//-------------------
// 開く
public class LBState_Open : State<Menu_LoginBonus> 
{
	
	/// <summary>
	/// Order matters: CreateObjects builds the templates and locators that UpdateBonusObjects
	/// needs, and SetActiveObj undoes the hiding done at the end of CreateObjects.
	/// </summary>
	public override void OnEnter() {
		Owner.CreateObjects();
		gameObject.SetActive(true);
		Owner.SetActiveObj(true);
		Owner.UpdateBonusObjects(Owner.m_DataCache);
		Owner.Change(Menu_LoginBonus.LB_STATE.MOVE);
	}
	
	public override void OnExit() {
		// Runs when MOVE is entered, after the digit sprites exist, to lay them out.
		Owner.UpdateNumPos();
	}
}

//-------------------
// 移動
public class LBState_Move : State<Menu_LoginBonus> 
{
	public override void OnEnter() {
		// The character walks from the previous locator to today's; on day 3 it goes from
		// Locator_Day2 to Locator_Day3, and on day 1 from the start locator.
		int[] dayIndex = new int[2] {Owner.m_DataCache.day - 1, Owner.m_DataCache.day };
		Transform[] ts = new Transform[2] {Owner.m_ItemLocatorsList[dayIndex[0]], Owner.m_ItemLocatorsList[dayIndex[1]]};
		float moveTime = 1.0f;
		Owner.CharacterLocator.transform.localPosition = ts[0].localPosition;
		// Start minus end points backward, so the negated vector faces the character toward its
		// target.
		Vector3 VecStartToEnd = (ts[0].position - ts[1].position).normalized;
		
		// 1つ前のボーナスに向かって先に回転
		Owner.CharacterLocator.transform.rotation = Quaternion.LookRotation(VecStartToEnd * -1);
		// しばしの間キャラクター待機アニメ
		Owner.SetWalk(false);

		iTween.MoveTo(Owner.CharacterLocator.gameObject, iTween.Hash("x", ts[1].localPosition.x, "y", ts[1].localPosition.y, "z", ts[1].localPosition.z,
		                                             "islocal", true, "time", moveTime , "easetype", iTween.EaseType.linear, "oncomplete", (Action)(() => {
			// Once the walk ends, the dialog is scheduled 1.5 seconds later, with moveTime plus
			// 0.5.
			StartCoroutine(Owner.Change(Menu_LoginBonus.LB_STATE.DIALOG, moveTime + 0.5f));
			Owner.SetIdle(true);
			Owner.SetWalk(true);
			// Index day-1 matches today's object only when no earlier slot was NONE, since NONE
			// slots add nothing to m_BonusObjectsList.
			BonusItem bonusItem = Owner.m_BonusObjectsList[Owner.m_DataCache.day - 1].GetComponent<BonusItem>();
			bonusItem.Emit();
			iTween.RotateTo(Owner.CharacterLocator.gameObject, iTween.Hash("y", 180f, "time", 0.5f));
		}), "oncompletetarget", this.gameObject));
	}
	
	public override void OnExit() {
	}
}

//-------------------
// ダイアログ表示
public class LBState_Dialog : State<Menu_LoginBonus> 
{
	public override void OnEnter() {
		Owner.ShowDialog(()=>{
			// Closing happens only after the player dismisses the dialog.
			Owner.Change( Menu_LoginBonus.LB_STATE.CLOSE );
		});
	}

	public override void OnExit() {
	}
}

//-------------------
// 閉じる
public class LBState_Close : State<Menu_LoginBonus> 
{
	/// <summary>
	/// Tears everything down, closes the panel and returns to INIT so IsRest reports true again.
	/// </summary>
	public override void OnEnter() {
		Owner.DestroyCharacter();
		Owner.DestroyObjects();
		Owner.Close("None");
		Owner.Change(Menu_LoginBonus.LB_STATE.INIT);
		GUIManager.GetMenu<Menu_Home>().ResetBanner();
	}
	
	public override void OnExit() {
	}
}
