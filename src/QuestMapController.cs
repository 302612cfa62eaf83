/*
 * Runs the quest map screen: a globe that can be spun, with one button per town, a camera zoom
 * into a chosen town, and the town's pop-up animation with its balloons. OpenArea rebuilds the
 * town buttons and their NEW and cleared effects from a world parameter and the list of unlocked
 * dungeon ids. SetMapPlayerLocatorParent rebuilds the numbered path locators that GetRoot walks. A
 * press on a town (OnPressDungeon) starts a texture load, moves the map character and hooks the
 * parent's character-moved event; that handler fetches the dungeon data and runs ZoomAndOpenTowm,
 * which waits for the load, then zooms through SetZoomArea and pops the town up through OpenTown.
 * Reset and CloseTown undo this and restore the camera pose saved at zoom time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class QuestMapController : EX2D_GUIController {
	/// <summary>
	/// 画面の向きごとのパラメータ
	/// </summary>
	[Serializable]
	public class OrientationSetting {
		/// <summary>
		/// Per-orientation settings: field of view and near clip for the default and zoomed views,
		/// plus per-axis freeze flags and min/max bounds that OnOrientationChanged copies into the
		/// flick rotator; CurrentOrSt picks the portrait or landscape instance.
		/// </summary>
		public float		m_DefFieldOfView	= 50.0f;
		public float		m_ZoomFieldOfView	= 40.0f;
		public float		m_DefClipNear		= 100.0f;
		public float		m_ZoomClipNear		= 1.0f;
		
		public bool			m_FreezeX		= true;
		public float		m_MinX			= 356.0f;
		public float		m_MaxX			= 365.0f;
		public bool			m_FreezeY		= true;
		public float		m_MinY			= 350.0f;
		public float		m_MaxY			= 370.0f;
		public bool			m_FreezeZ		= true;
		public float		m_MinZ			= 359.7f;
		public float		m_MaxZ			= 360.3f;
	}

	/// <summary>
	/// Cleared at the start of OnPressDungeon and set by the texture-load callback; ZoomAndOpenTowm
	/// polls it every frame and does not zoom until it is true.
	/// </summary>
	private						bool				loadedAsset;

	//----------------
	//- 外部パーツ類 -
	//----------------
	[SerializeField]	Menu_Quest					m_ParentController;
	
	//---------------
	//- マップ移動系 -
	//---------------
	[SerializeField]	Transform					m_TownLocator;
	/// <summary>
	/// QuestTown component of the town prefab instance, set only when OpenTown instantiates the
	/// prefab; used to apply the town textures.
	/// </summary>
	private				QuestTown					m_QuestTownCache;


	//球体マップ操作系
	[SerializeField]	EL_FlickRotation			m_FlickRotate;
	[SerializeField]	Transform					m_SphereMap;

	
	//--------------------
	//- カメラ関連パラメータ -
	//--------------------
	[SerializeField]	float						m_InitFieldOfView;
	/// <summary>
	/// When AssignCamera finds the camera it overwrites m_DefFieldOfView with 55 and m_DefClipNear
	/// with the camera's near plane, and m_InitFieldOfView keeps the camera's starting FOV for
	/// ClearCameraSeting.
	/// </summary>
	[SerializeField]	float						m_DefFieldOfView;
	[SerializeField]	float						m_ZoomFieldOfView;
	[SerializeField]	float						m_DefClipNear;
	[SerializeField]	float						m_ZoomClipNear;


	
	//-----------------
	//- スクリーン比率 -
	//-----------------
	// 比率ごとのパラメータ
	[SerializeField]	OrientationSetting			m_PortraitOrStg;
	[SerializeField]	OrientationSetting			m_LandscapeOrStg;

	
	
	//-------------------------
	//- ダンジョンオブジェクト関連 -
	//-------------------------
	[SerializeField]	List<EX2D_Button>			m_ButtonDungeonList				= new List<EX2D_Button>();
	/// <summary>
	/// m_MapPlayerLocatorParent is replaced on each SetMapPlayerLocatorParent call, which also
	/// rebuilds m_MapPlayerLocatorAreaDef and m_MapPlayerLocatorList under it.
	/// </summary>
	[SerializeField]	GameObject					m_ButtonDungeonPrefab;
	[SerializeField]	Transform					m_MapPlayerLocatorParent;
	[SerializeField]	Transform					m_MapPlayerLocatorAreaDef;
	[SerializeField]	List<Transform>				m_MapPlayerLocatorList				= new List<Transform>();
	
	//隠しルートの出現プレハブ
	[SerializeField]	QuestHidenRoot				m_HidenRoot;
	
	//開放パーティクル等生成用プレハブ
	[SerializeField]	GameObject					m_RootOpenParticlePrefab;
	
	//ダミーオブジェクト設定
	[SerializeField]	Transform					m_FogLocator;
	[SerializeField]	GameObject					m_FogPrefab;
						GameObject					m_FogObj;
						
						/// <summary>
						/// Effect templates loaded from Resources in Awake; OpenArea clones one of
						/// each for every town button it creates, and stays null-safe when a
						/// template failed to load.
						/// </summary>
						EffectBase					m_TownBrandnew;
						EffectBase					m_TownOpened;
						
						/// <summary>
						/// Filled in the same per-town loop of OpenArea that fills
						/// m_ButtonDungeonList; SetEnableDungeonButton and OpenArea's display pass
						/// read them with a button index.
						/// </summary>
						List<EffectBase>			m_TownBrandnewList				= new List<EffectBase>();
						List<EffectBase>			m_TownOpenedList				= new List<EffectBase>();
						List<GameObject>			m_ClearLabelObjList				= new List<GameObject>();
						List<GameObject>			m_NewLabelObjList				= new List<GameObject>();
	
	//エリアマップで開かれてた時のカメラ位置
						Vector3						m_BeforePos;
						Vector3						m_TargetPos;
						
						/// <summary>
						/// With m_BeforePos, the camera pose captured just before a zoom into a
						/// town; Reset returns the camera to it unless m_BeforePos is still zero,
						/// and zoom-out tweens the position back to it.
						/// </summary>
						Vector3						m_BeforeRotate;
						Vector3						m_TargetRotate;
						
						/// <summary>
						/// Button transform shrunk by zoom-in; zoom-out scales it back and clears
						/// it on completion.
						/// </summary>
						Transform					m_ZoomTarget;
						
						Menu_Footer					m_Footer;
	
	//--------------------------
	//- ダンジョンタウン表示関連 -
	//--------------------------

						List<GameObject>			m_OpenTagetObjectList				= new List<GameObject>();
						/// <summary>
						/// Children of the town prefab that matched a pick object in the last
						/// OpenTown call; cleared at the start of each open.
						/// </summary>
						List<Transform>				m_TownFloatTransList				= new List<Transform>();
	[SerializeField]	UITownPartsParam			m_CurrentTownParam;
						/// <summary>
						/// Number of ScaleDown animations still running in CloseTown; the close
						/// callback fires when it returns to zero.
						/// </summary>
						int							m_ScaleCount;
						
						/// <summary>
						/// Unlocked dungeon ids from the last OpenArea call; its count decides
						/// which buttons are enabled, which one shows NEW and which paths GetRoot
						/// refuses.
						/// </summary>
						DungeonidsModel				m_DungeonsIdList;
						
						List<QuestBalloonModel>		m_CurrentBalloonList				= new List<QuestBalloonModel>();
						
						/// <summary>
						/// Rebuilt on each GetRoot call with the hidden-root indices of every
						/// unlocked town.
						/// </summary>
						List<int>					m_OpenRootIdxList					= new List<int>();
						List<Transform>				m_ActiveBalloonLocatorList			= new List<Transform>();
	
	//対象の吹き出しLocatorを探したくないのでキャッシュ
						Transform					m_BalloonLocatorsTransCache;

	/// <summary>
	/// Resource name of the town prefab under Prefabs/UI/Quest/, and the name its instance is
	/// given, so OpenTown, CloseTown and SetTownLocalPos can find it in m_OpenTagetObjectList.
	/// </summary>
	private const		string						LOAD_TOWN_PREFAB					= "QuestTown_R";


	//------------------
	//- コンストラクタ関連 -
	//------------------
	void Awake () {
		// Finds the GUI camera and records its starting field of view and near plane before
		// anything changes them.
		AssignCamera();
		
		m_BeforePos = Vector3.zero;
		m_BeforeRotate = Vector3.zero;

		GameObject effGO = null;
		EffectBase eff = null;
		// Only the EffectBase component of each prefab is kept; a missing prefab or component
		// leaves the matching field null.
		effGO = Resources.Load("Prefabs/UI/Quest/Town_Brandnew") as GameObject;
		if(effGO != null){
			eff = effGO.GetComponent<EffectBase>();
			if(eff != null){
				m_TownBrandnew = eff;
			}
		}
		effGO = Resources.Load("Prefabs/UI/Quest/Town_Opened") as GameObject;
		if(effGO != null){
			eff = effGO.GetComponent<EffectBase>();
			if(eff != null){
				m_TownOpened = eff;
			}
		}
		
		// The fog is created once, placed 1000 units along the locator's local x axis, turned so
		// its forward points along -x back toward the locator, scaled by 10 and put on the
		// locator's layer.
		if(m_FogPrefab != null && m_FogObj == null){
			effGO = GameObject.Instantiate(m_FogPrefab) as GameObject;
			if(effGO != null){
				effGO.transform.parent = m_FogLocator;
				effGO.transform.localPosition = new Vector3(1000f,0,0);
				effGO.transform.localRotation = Quaternion.LookRotation(Vector3.left);
				effGO.transform.localScale = Vector3.one * 10f;
				effGO.SetLayer(m_FogLocator.gameObject.layer);
				m_FogObj = effGO;
			}
		}
	}
	
	//--------------------------------------------
	//- 各種ボタントリガー
	//--------------------------------------------
	public void OnPressDungeon(EX2D_Button iButton, float moveTime, float zoomTime, float openTime, bool isOpenSe, System.Action callback = null){
		// Clearing m_CurrentTownParam lets the null check below detect a button that is not in
		// m_ButtonDungeonList, and clearing loadedAsset makes the zoom wait for this press's
		// texture load.
		loadedAsset = false;
		m_CurrentTownParam = null;

		// The button's position in m_ButtonDungeonList is used as the town index into the world's
		// TownList.
		for (int i = 0; i < m_ButtonDungeonList.Count; ++i)
		{
			if (iButton.Equals(m_ButtonDungeonList[i]))
			{
				SetCurrentParam(i);
				break;
			}
		}

		// Unknown button or invalid town index: nothing moves, but the callback still runs so the
		// caller is not left waiting.
		if(m_CurrentTownParam == null){
			if(callback != null){
				callback();
			}
			return;
		}

		// Created on demand so the dungeon id below always has somewhere to go.
		if(m_ParentController.SelectedDungeonInfo == null) m_ParentController.SelectedDungeonInfo = new Menu_Quest.CurrentDungeonInfo();

		m_ParentController.CurrentPage = Menu_Quest.Page.MOVING;
		m_ParentController.SelectedDungeonInfo.dungeon_id = iButton.id;
		
		m_ParentController.Balloon.DestryBalloons();

		// Added with +=, so one handler is attached per press; when the parent reports the map
		// character has arrived, it fetches the dungeon data, stores it in m_NormalQuest and
		// starts the zoom-and-open coroutine.
		m_ParentController.OnMovedCharacterEvent += () => {
			if(m_CurrentTownParam != null){
				m_ParentController.GetDungeonData(iButton.id, result => {
					m_ParentController.m_NormalQuest = result;
					StartCoroutine(ZoomAndOpenTowm(
						iButton,
						moveTime,
						zoomTime,
						openTime,
						isOpenSe,
						()=>{
							//報酬があったらここで取れます
							m_ParentController.RecieveReward(result.rewardItemType, result.rewardItemAttributes, result.questName);
							// 設定
							SceneSettingModel sceneSettingModel = SceneManager.I.SceneSettingModel;
							// 初回ボーナス報酬がある場合
							if(sceneSettingModel != null && sceneSettingModel.Reward != null) {
								// A first-clear bonus reward exists: map input is locked while the
								// gift dialog is open. On close, the map is re-enabled and the
								// page returns to the dungeon select map only if the area now has
								// more dungeons than the previous visit recorded or the previous
								// quest name is empty; otherwise the page goes to balloon select.
								// The caller's callback runs after the dialog closes.
								m_ParentController.MapCtrl.ControllerEnabled        = false;
								m_ParentController.MapCtrl.FlickRotate.Enable       = false;
								m_ParentController.MapCtrl.enabled                  = false;
								m_ParentController.OpenGiftItem(Menu_GiftItem.TYPE.FIRST_CLEAR_GIFT, () => {
									if(Menu_Quest.PreviousDungeonInfo != null) {
										if(Menu_Quest.PreviousDungeonInfo.prev_dungeon_count < m_ParentController.m_AreaModel.dungeonids.Count //ダンジョン数が1つ前よりも増えていれば
										   || String.IsNullOrEmpty(Menu_Quest.PreviousDungeonInfo.quest_name) //クエスト名が取れていない場合
										   ) {
											m_ParentController.MapCtrl.ControllerEnabled        = true;
											m_ParentController.MapCtrl.FlickRotate.Enable       = true;
											m_ParentController.MapCtrl.enabled                  = true;
											m_ParentController.CurrentPage = Menu_Quest.Page.DUNGEONSELECTMAP;
										} else {
											m_ParentController.CurrentPage = Menu_Quest.Page.BALLOON_SELECT;
										}
									} else {
										m_ParentController.CurrentPage = Menu_Quest.Page.BALLOON_SELECT;
									}
									if(callback != null){
										callback();
									}
								});
							}
							else {
								if(callback != null){
									callback();
								}
							}
						})
					);
				});
			}
		};

		// The texture load runs alongside the map move; its callback sets loadedAsset whatever the
		// success flag says, so the zoom is never held by a failed load.
		m_ParentController.LoadTownTextureAsset(m_ParentController.WorldPartsParam.ID, iButton.id, (success)=>{
			loadedAsset = true;
		});

		// Both objects are activated before the move so this component can run the coroutine the
		// event handler starts.
		m_ParentController.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
		// When MoveMapModel accepts the move, input on both controllers is turned off and the
		// globe turns back to the town's default rotation, instantly when zoomTime is 0 and over
		// 1.2 seconds otherwise, whatever moveTime is.
		if ( m_ParentController.MoveMapModel(
					m_ParentController.PlayersLocator_Map.position,
					iButton.transform.position,
					moveTime
				) ) {
			m_ParentController.ControllerEnabled = false;
			ControllerEnabled                    = false;
			SetRotateToCurrent(zoomTime <= 0 ? 0.0f : 1.2f, null);
		}

	}

	/// <summary>
	/// During a tutorial on the parent menu only the button the tutorial names is handled. A town
	/// button acts only when the globe is not being flicked and no character move is pending, with
	/// move 1 s, zoom 0.5 s, open 1 s and the open sound; MapFriend is forwarded to the parent,
	/// also only when not flicking.
	/// </summary>
	public override void OnButtonPressed(EX2D_Button iButton)
	{

		//チュートリアル中の挙動
		if (Singleton<UITutorialManager>.I.IsMatchMenu(m_ParentController.GetType()))
		{
			//チュートリアルに対象外のボタンが来たら抜ける
			if (Singleton<UITutorialManager>.I.IsMatchButton(iButton.name) == false)
			{
				return;
			}
		}


		// null check
		if(m_ParentController != null){
			// ダンジョンボタン押下
			if(iButton.name.StartsWith("ButtonDungeon")){
				if(!IsFlick() && m_ParentController.OnMovedCharacter == null){
					OnPressDungeon(iButton, 1.0f, 0.5f, 1.0f, true);
				}
			}
			// ダンジョンマップボタン押下
			else if(iButton.GetAliasNameOrObjectName().Equals("MapFriend") && !IsFlick()){
				// フレンドボタン押下
				m_ParentController.OnButtonPressed(iButton);
			}
		}
	}

	//----------------
	//- フリック系処理 -
	//----------------
	protected override void OnUpdateSub() {
		// Per-frame input is ignored while the parent controller is off, while moving to a
		// dungeon, or while the globe spins above the flick threshold.
		if ( !m_ParentController.ControllerEnabled ) {
			return;
		}

		// ダンジョン移動中はfalse
		if(m_ParentController.CurrentPage == Menu_Quest.Page.MOVING){
			return;
		}

		if ( IsFlick() ) {
			return;
		}

		//地名ラベルをタッチしたとき、その場所に移動する処理
		if( InputPhase == TouchPhase.Ended && m_ParentController.CurrentPage == Menu_Quest.Page.DUNGEONSELECTMAP){
			var ray = GUICamera.ScreenPointToRay(mPrevInputPosition);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, 3000, GUILayerMask.value)){
				if (hit.transform.name.Contains("map_b")){
					m_ParentController.MoveMapModel(
						m_ParentController.PlayersLocator_Map.position,
						hit.point,
						1.0f
					);
				}
			}
		}
	}
	
	/**
	 * こっちにもフリッククラスからフラグ取得するとこ作った。
	 */
	public bool IsFlick(){
		// The globe counts as flicked while the rotator's magnitude is 15 or more.
		return m_FlickRotate.GetMagnitude() >= 15.0f;
	}

	//---------------------
	//- パラメータ設定 / ゲッター -
	//---------------------
	public void SetCurrentParam(int id = -1) {
		// -1, the default, selects the first town. An out-of-range index, a missing world
		// parameter or a town without parts param leaves m_CurrentTownParam unchanged, which
		// OnPressDungeon relies on after nulling it.
		if(id == -1){
			id = 0;
		}

		var worldParam = m_ParentController.WorldPartsParam;
		if(worldParam == null){
			return;
		}
		if(id >= worldParam.TownList.Count || id < 0){
			return;
		}
		var townParam = worldParam.TownList[id].m_PartsParam;
		if(townParam == null){
			return;
		}
		m_CurrentTownParam = townParam;
	}

	//-----------------------------------
	//- 現在扱っているワールド上の情報をリセット -
	//-----------------------------------
	public void Reset() {
		//毎回ビルボードがめんどくさいので再設定
		SetBillboardCamera();
		//触れないように
		EnableMapButton(false);
		
		// The camera's FOV and near plane go back to the default values; its pose is restored only
		// if a zoom captured one, that is when m_BeforePos is not zero.
		if(GUICamera != null){
			//ズームしているときのカメラ位置の初期化
			GUICamera.fieldOfView = m_DefFieldOfView;
			GUICamera.nearClipPlane = m_DefClipNear;
			if(m_BeforePos != Vector3.zero){
				GUICamera.transform.position = m_BeforePos;
				GUICamera.transform.eulerAngles = m_BeforeRotate;
			}
		}
		
		m_FlickRotate.enabled = true;
		m_FlickRotate.Enable = true;
		
		// ゲッターが面倒くさいので代入します〜
		if(m_Footer == null) {
			// The footer menu is looked up once and cached for later calls.
			m_Footer = GUIManager.GetMenu<Menu_Footer>();
		}
		m_Footer.ControllerEnabled = true;

		// An open town is closed with time 0, after an instant rotation back to its default angle;
		// with zero time CloseTown runs its callback before returning, so m_CurrentTownParam is
		// null by the next line.
		if(m_CurrentTownParam != null){
			SetRotateToCurrent(0.0f, null);
			CloseTown(m_CurrentTownParam, 0.0f, () => { m_CurrentTownParam = null; });
		}
		// Runs last, so the camera ends at its initial FOV (not the default set above) with its
		// local position at zero.
		ClearCameraSeting();
	}
	
	public void ReleaseDungeonList()
	{
		// Each button's TownSprite texture is unloaded and detached before the button is
		// destroyed, then the list is emptied.
		m_ButtonDungeonList.ForEach(btn =>
		{
			if (btn != null && btn.gameObject != null)
			{
				Transform top = btn.transform.FindChild("TownSprite");
				if (top != null)
				{
					Renderer renderer = top.renderer;
					if (renderer != null && renderer.material != null && renderer.material.mainTexture != null)
					{
						Resources.UnloadAsset(renderer.material.mainTexture);
						renderer.material.mainTexture = null;
					}
				}
				GameObject.Destroy(btn.gameObject);
			}
		});
		m_ButtonDungeonList.Clear();
	}

	public void OpenArea(int areaNum, DungeonidsModel model, UIWorldPartsParam param, Dictionary<string, Texture2D> texturesDict = null) {
		// Stored first, because SetEnableDungeonButton, called later in this method, reads the
		// unlocked count from it.
		m_DungeonsIdList = model;

		m_HidenRoot.DestroyRootAll();
		//何かボタンが残ってたら回避
		if(m_ParentController.TownBgSky != null){
			// The sky backdrop used by the town zoom is made fully transparent before the new area
			// is built.
			m_ParentController.TownBgSky.color = Color.clear;
			m_ParentController.TownBgSky.Commit();
		}

		// Buttons and both effect lists from the previous area are destroyed; the label lists are
		// only cleared, their objects being children of the destroyed effects.
		m_ButtonDungeonList.ForEach(btn=>{
			if(btn != null && btn.gameObject != null){
				GameObject.Destroy(btn.gameObject);
			}
		});
		m_ButtonDungeonList.Clear();
		
		m_TownBrandnewList.ForEach(eff=>{
			if(eff != null && eff.gameObject != null){
				GameObject.Destroy(eff.gameObject);
			}
		});
		m_TownBrandnewList.Clear();
		
		m_TownOpenedList.ForEach(eff=>{
			if(eff != null && eff.gameObject != null){
				GameObject.Destroy(eff.gameObject);
			}
		});
		m_TownOpenedList.Clear();
		m_ClearLabelObjList.Clear();
		m_NewLabelObjList.Clear();
		
		if (texturesDict != null)
		{
			Texture2D tex = null;
			// The sphere's texture key is the world id as text followed by BgTextureName; a
			// missing key leaves the texture as it was. The shared material is changed, so every
			// renderer using it changes too.
			if (texturesDict.TryGetValue(param.ID.ToString() + param.BgTextureName, out tex))
			{
				m_SphereMap.renderer.sharedMaterial.mainTexture = tex;
			}
		}

		if (ButtonDungeonPrefab != null){
			param.TownList.ForEach( townParam=>{
					// Towns with an empty texture name get no button. The texture is looked up
					// under world id plus texture name; without a match, or without a dictionary,
					// the button is given the name instead.
					if(!String.IsNullOrEmpty(townParam.m_TextureName)){
					GameObject obj = GameObject.Instantiate(ButtonDungeonPrefab) as GameObject;
					if(obj != null){
						obj.name = "ButtonDungeon";
						QuestButtonDungeon comp = obj.GetComponent<QuestButtonDungeon>();
						Texture2D tex = null;
						if(texturesDict != null){
							if(texturesDict.TryGetValue(param.ID.ToString() + townParam.m_TextureName, out tex)){
								comp.SetData(tex, townParam.m_SpriteSize);
							}else{
								comp.SetData(townParam.m_TextureName, townParam.m_SpriteSize);
							}
						}else{
							comp.SetData(townParam.m_TextureName, townParam.m_SpriteSize);
						}
						// オブジェクトの生成と設定、ボタン追加
						obj.transform.parent = m_MapPlayerLocatorParent.parent;
						// Each button sits beside the player locator parent, under that parent's
						// own parent, at the town's local position with unit scale.
						obj.transform.localPosition = townParam.m_LocalPos;
						obj.transform.localScale = Vector3.one;
						m_ButtonDungeonList.Add(comp.m_Button);


						// Larger of the backing sprite's x and y local scale, enlarged by 30%: a
						// scale of (80, 60) gives 104. It sizes the effect quads and the label
						// bounce.
						float sprite_size = Mathf.Max(comp.m_BgMaterial.transform.localScale.x, comp.m_BgMaterial.transform.localScale.y) * 1.3f;


						//ブランニュ
						EffectBase eff = null;
						Transform eff_trans = null;
						if(m_TownBrandnew != null){
							eff = GameObject.Instantiate(m_TownBrandnew) as EffectBase;
							if(eff != null){
								eff_trans = eff.transform;
								eff_trans.parent = m_SphereMap;
								eff_trans.ClearLocal();
								// The NEW effect sits off the button by (0, bg local y / 10,
								// sprite_size / 32) divided by 3; for bg y 30 and sprite_size 96
								// that is (0, 3, 3) / 3 = (0, 1, 1).
								eff_trans.position = obj.transform.position + new Vector3(
									0,
									comp.m_BgMaterial.transform.localPosition.y / 10,
									sprite_size / 32
								) / 3;
								eff.gameObject.SetLayer(LayerMaskDef.GUIModel);
								Transform child = null;
								child = eff.transform.FindChild("Quad");
								if(child != null){
									child.localScale = new Vector3(sprite_size,sprite_size,1);
								}
								child = eff.transform.FindChild("BonusGet");
								if(child != null){
									// The BonusGet child sits 5 units along world -z from the
									// button and is tipped to 270 degrees on x, keeping its y and
									// z angles.
									child.position = obj.transform.position + Vector3.back * 5;
									child.localRotation = Quaternion.Euler(270f, child.localEulerAngles.y, child.localEulerAngles.z);
								}
								child = eff.transform.FindChild("Label");
								if(child != null){
									// The label is unrotated, moved over the button in x and y
									// keeping its own z, then its local z is halved.
									child.rotation = Quaternion.identity;
									child.position = new Vector3(obj.transform.position.x, obj.transform.position.y, child.position.z);
									child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y, child.localPosition.z * 0.5f);
									// The bounce tween is added only if the label has no iTween
									// yet. It loops 0 to 1 and back every 0.5 s, lifting the label
									// from half the sprite size to 30 units more above its base:
									// with sprite_size 104 the offset swings between 52 and 82.
									if(child.gameObject.GetComponent<iTween>() == null){
										Vector3 label_base_pos = child.localPosition;
										iTween.ValueTo(child.gameObject, iTween.Hash(
											"from", 0.0f,
											"to", 1.0f,
											"onupdate",(Action<float>)((float value)=>{
												child.localPosition = label_base_pos + Vector3.up * sprite_size / 2 + Vector3.up * value * 30f;
											}),
											"time", 0.5f,
											"islocal", true,
											"easetype", iTween.EaseType.easeOutCubic,
											"looptype", iTween.LoopType.pingPong
										));
									}
									// Added only when the effect has a Label child.
									m_NewLabelObjList.Add(child.gameObject);
								}
								m_TownBrandnewList.Add(eff);
							}
						}
						//オープン
						if(m_TownOpened != null){
							eff = GameObject.Instantiate(m_TownOpened) as EffectBase;
							if(eff != null){
								eff_trans = eff.transform;
								eff_trans.parent = m_SphereMap;
								eff_trans.ClearLocal();
								// The cleared effect sits exactly on the button, and its label
								// billboards toward the GUI camera.
								eff_trans.position = obj.transform.position;
								eff.gameObject.SetLayer(LayerMaskDef.GUIModel);
								Transform child = null;
								child = eff.transform.FindChild("Quad");
								if(child != null){
									child.localScale = new Vector3(sprite_size,sprite_size,1);
								}
								child = eff.transform.FindChild("Label");
								if(child != null){
									m_ClearLabelObjList.Add(child.gameObject);
									Billboard label = child.GetComponent<Billboard>();
									if(label != null){label.TargetCamera = GUICamera;}
								}
								m_TownOpenedList.Add(eff);
							}
						}
					}
				}
			});

			// 表示状態の制御
			List <EX2D_Button> buttonList = m_ButtonDungeonList;
			// The first model.dungeonids.Count buttons are unlocked and take the dungeon ids in
			// order; the rest get id -1, are disabled and greyed. The last unlocked button shows
			// the NEW label, earlier ones the cleared label: with 5 buttons and 3 ids, buttons 0
			// and 1 show cleared, 2 shows NEW and 3 and 4 are grey.
			for ( int i = 0; i < buttonList.Count; ++i ) {
				QuestButtonDungeon questButtonDungeon = buttonList[i].GetComponent<QuestButtonDungeon>();
				if ( i < model.dungeonids.Count ) {
					// 使用可能なダンジョン
					buttonList[i].id = model.dungeonids[i];

					// ボタンの有効化
					SetEnableDungeonButton( i, true );

					// マテリアル適用
					questButtonDungeon.m_BgMaterial.sharedMaterial.color = Color.white;
					if(m_ClearLabelObjList[i] != null){
						m_ClearLabelObjList[i].SetActive(i != model.dungeonids.Count - 1);
					}
					if(m_NewLabelObjList[i] != null){
						m_NewLabelObjList[i].SetActive(i == model.dungeonids.Count - 1);
					}
				}else {
					// 使用不可能なダンジョン
					buttonList[i].id = -1;

					// ボタンの無効化
					SetEnableDungeonButton( i, false );

					// マテリアルを暗く
					questButtonDungeon.m_BgMaterial.sharedMaterial.color = Color.grey;
					if(m_ClearLabelObjList[i] != null){
						m_ClearLabelObjList[i].SetActive(false);
					}
					if(m_NewLabelObjList[i] != null){
						m_NewLabelObjList[i].SetActive(false);
					}
				}
			}
		}

		if(m_HidenRoot != null){
			m_HidenRoot.SetRootObjects(m_RootOpenParticlePrefab);
		}
		// The path locators are rebuilt for this world after the buttons exist.
		SetMapPlayerLocatorParent(MapPlayerLocatorParent, param);
	}

	/// <summary>
	/// An out-of-range index is ignored. Enabling shows the NEW effect if idx is the last unlocked
	/// index (count - 1) and the cleared effect otherwise; disabling hides both. Both effect lists
	/// need an entry at idx.
	/// </summary>
	public void SetEnableDungeonButton(int idx, bool state){
		if(idx < 0 || idx >= m_ButtonDungeonList.Count){
			return;
		}
		SetEnableDungeonButton(m_ButtonDungeonList[idx], state);

		if(state){
			// 次のダンジョンがある場合
			if(m_DungeonsIdList.dungeonids.Count - 1 == idx) {
				// 「NEW」を表示
				m_TownBrandnewList[idx].Play();
				m_TownBrandnewList[idx].gameObject.SetActive(true);
				m_TownOpenedList[idx].gameObject.SetActive(false);
			}
			// オープン済みの場合
			else {
				// 「クリア」を表示
				m_TownOpenedList[idx].Play();
				m_TownOpenedList[idx].gameObject.SetActive(true);
				m_TownBrandnewList[idx].gameObject.SetActive(false);
			}
		}else{
			m_TownBrandnewList[idx].gameObject.SetActive(false);
			m_TownOpenedList[idx].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Turning off the collider as well as the flag keeps raycasts from reaching a disabled button.
	/// </summary>
	public void SetEnableDungeonButton(EX2D_Button button, bool state){
		button.ButtonEnable = state;
		button.collider.enabled = state;
	}

	/// <summary>
	/// Shows or hides only the NEW effect at idx; the button itself is untouched.
	/// </summary>
	public void SetEnableBrandnew(int idx, bool state){
		m_TownBrandnewList[idx].gameObject.SetActive(state);
	}

	public void SetBillboardCamera() {
		if(GUICamera != null){
			// Every active Billboard under this object is pointed at the GUI camera.
			Billboard[] army = this.gameObject.GetComponentsInChildren<Billboard>();
			foreach (var army_elem in army){
				army_elem.TargetCamera = GUICamera;
			}
		}
	}
	/// <summary>
	/// カメラをインスタンス時の位置に戻して、
	/// ダンジョンマップから離れるためのメソッド
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="target">Target.</param>
	/// <param name="time">Time.</param>
	/// <param name="completeCallback">Complete callback.</param>
	public void SetZoomArea(bool state, Transform target, float time, System.Action completeCallback) {
		
		// MapFriend and its balloon child follow the zoom: MapFriend scales with it and the
		// balloon is pinned at (-50, 350, 0) on each step.
		Transform mapfriend_trans = m_ParentController.MapFriend.transform;
		Transform mapfriend_balloon = mapfriend_trans.FindChild("MapFriendBalloon");
		Color sky_color = Color.white;
		
		// パラメータセット
		if(state) {
			// 操作無効
			ControllerEnabled = false;
			
			// 回していたら止める
			m_FlickRotate.Enable = false;
			m_FlickRotate.Stop();
			m_Footer.ControllerEnabled = false;

			EnableMapButton(false);
			
			// デザイン更新
			if(time <= 0) {
				
				// With no time, the tween's end state is applied in one step at val 1: FOV becomes
				// the zoom FOV (50 - 1 × (50 - 40) = 40 with the defaults), target and player
				// locator scale to 0, MapFriend to 0.0001, sky alpha to 1.
				float val = 1.0f;
				
				// 画角
				GUICamera.fieldOfView = CurrentOrSt.m_DefFieldOfView - val * (CurrentOrSt.m_DefFieldOfView - CurrentOrSt.m_ZoomFieldOfView);
				GUICamera.nearClipPlane = CurrentOrSt.m_ZoomClipNear;
				// ダンジョンサイズ
				target.localScale = Vector3.one * (1.0f - val);
				// footerのUI
				m_Footer.ControllerEnabled = true;
				// コールバック
				if(completeCallback != null){
					// In this branch the callback runs before the camera pose is saved and moved.
					completeCallback();
				}
				// カメラ座標操作
				m_BeforePos    = GUICamera.transform.position;
				m_BeforeRotate = GUICamera.transform.eulerAngles;
				
				// The camera goes 100 units back along the target's forward axis, and the town
				// locator to its local origin.
				GUICamera.transform.position = target.position + target.forward * (-100.0f);
				TownLocator.localPosition = Vector3.zero;
				
				m_ParentController.PlayersLocator_Map.localScale = Vector3.one * (1.0f - val);
				mapfriend_trans.localScale = Vector3.one * (1.0f - val) + Vector3.one * 0.0001f;
				mapfriend_balloon.localPosition = new Vector3(-50f,350f,0);
				
				sky_color.a = val;
				m_ParentController.TownBgSky.color = sky_color;
				m_ParentController.TownBgSky.Commit();
			}
			// 時間がある場合
			else {
				// ズームイン
				iTween.ValueTo (
					GUICamera.gameObject,
					iTween.Hash (
						"from", 0.0f,
						"to", 1.0f,
						"time", time,
						"easetype", iTween.EaseType.easeOutBack,
						"onupdate" , (Action<float>)((float val)=>{
							// 画角
							GUICamera.fieldOfView = CurrentOrSt.m_DefFieldOfView - val * (CurrentOrSt.m_DefFieldOfView - CurrentOrSt.m_ZoomFieldOfView);
							// The near plane moves from default to zoom value and is held at 1 or
							// more. val is capped at 1 only after the FOV is set, because
							// easeOutBack overshoots: the FOV may overshoot, but at val 1.05 the
							// scales would otherwise reach -0.05.
							GUICamera.nearClipPlane = CurrentOrSt.m_DefClipNear - val * (CurrentOrSt.m_DefClipNear - CurrentOrSt.m_ZoomClipNear);
							if(GUICamera.nearClipPlane < 1.0f) {
								GUICamera.nearClipPlane = 1.0f;
							}
							// ダンジョンサイズ
							if(val > 1) val = 1;
							target.localScale = Vector3.one * (1.0f - val);
							m_ParentController.PlayersLocator_Map.localScale = Vector3.one * (1.0f - val);
							mapfriend_trans.localScale = Vector3.one * (1.0f - val) + Vector3.one * 0.0001f;
							mapfriend_balloon.localPosition = new Vector3(-50f,350f,0);
							sky_color.a = val;
							m_ParentController.TownBgSky.color = sky_color;
							m_ParentController.TownBgSky.Commit();
						}),
						"oncomplete", (Action)(() => {
							// footerのUI
							m_Footer.ControllerEnabled = true;
							// コールバック
							if(completeCallback != null){
								completeCallback();
							}
						})
					)
				);
				
				// カメラ座標操作
				m_BeforePos = GUICamera.transform.position;
				m_BeforeRotate = GUICamera.transform.eulerAngles;

				// Unlike the instant branch, the tween aims at the target's world position 100
				// units lower on world z, not along the target's forward axis.
				iTween.MoveTo (
					GUICamera.gameObject,
					iTween.Hash (
						"x", target.position.x,
						"y", target.position.y,
						"z", target.position.z - 100.0f,
						"time", time
					)
				);

				// The town locator slides to its local origin over the same time with easeInQuad.
				iTween.MoveTo (
					TownLocator.gameObject,
					iTween.Hash (
						"position", Vector3.zero,
						"islocal", true,
						"time", time,
						"easetype", iTween.EaseType.easeInQuad
					)
				);
			}
			
			// Remembered so zoom-out can grow the same transform back.
			m_ZoomTarget = target;
		}
		else {
			
			// Zoom-out runs val from 1 to 0: FOV returns toward the default, scales regrow and the
			// sky fades; the near plane is not animated. On completion input, flick and map
			// buttons come back, FOV and near plane are set to the current orientation's defaults,
			// and the callback runs.
			m_Footer.ControllerEnabled = false;
			// ズームアウト
			iTween.ValueTo (
				GUICamera.gameObject,
				iTween.Hash (
					"from", 1.0f,
					"to", 0.0f,
					"time", time,
					"easetype", iTween.EaseType.easeOutBack,
					"onupdate" , (Action<float>)(
						(float val) => {
							// 画角
							GUICamera.fieldOfView = CurrentOrSt.m_DefFieldOfView - val * (CurrentOrSt.m_DefFieldOfView - CurrentOrSt.m_ZoomFieldOfView);
							// ダンジョンサイズ
							if(m_ZoomTarget != null){ m_ZoomTarget.localScale = Vector3.one * (1.0f - val); }
							m_ParentController.PlayersLocator_Map.localScale = Vector3.one * (1.0f - val);
							mapfriend_trans.localScale = Vector3.one * (1.0f - val) + Vector3.one * 0.0001f;
							mapfriend_balloon.localPosition = new Vector3(-50f,350f,0);
							sky_color.a = val;
							m_ParentController.TownBgSky.color = sky_color;
							m_ParentController.TownBgSky.Commit();
						}
					),
					"oncomplete", (Action)(() => {
						m_FlickRotate.Enable = true;
						ControllerEnabled = true;
						m_Footer.ControllerEnabled = true;
						m_ZoomTarget = null;
						
						EnableMapButton(true);
						
						GUICamera.fieldOfView = CurrentOrSt.m_DefFieldOfView;
						GUICamera.nearClipPlane = CurrentOrSt.m_DefClipNear;
						
						// コールバック
						if(completeCallback != null){
							completeCallback();
						}
					})
				)
			);
			
			// カメラの座標を戻す
			iTween.MoveTo (
				GUICamera.gameObject,
				iTween.Hash (
					"position", m_BeforePos,
					"time", time
				)
			);

			// The camera tweens back to the saved position, the town locator drops to local (0,
			// -256, 0), and the globe turns back to the current town's default rotation, all over
			// the same time.
			iTween.MoveTo (
				TownLocator.gameObject,
				iTween.Hash (
					"position", new Vector3(0.0f,-256.0f,0.0f),
					"islocal", true,
					"time", time
				)
			);
			
			// 地球回転を戻す
			SetRotateToCurrent(time, null);
		}
	}



	//----------------
	//- 地球回転 -
	//----------------
	public void SetEarthRotate(Vector3 eulerAngle, float time, System.Action callback) {
		// とんでこい
		if(time <= 0) {
			// Zero or negative time sets this object's rotation at once and runs the callback
			// before returning; otherwise an easeInOutQuad tween runs and calls back when done.
			transform.rotation = Quaternion.Euler(eulerAngle);
			
			if(callback != null){
				callback();
			}
			return;
		}
		iTween.RotateTo(
			this.gameObject,
			iTween.Hash(
				"rotation", eulerAngle,
				"time", time,
				"easetype", iTween.EaseType.easeInOutQuad,
				"oncomplete", (Action) (() => {
					if(callback != null){
						callback();
					}
				})
			)
		);
	}
	
	/// <summary>
	/// 地球を今のダンジョンタウンの向きに戻すメソッド
	/// </summary>
	/// <param name="time">回転にかける時間</param>
	public void SetRotateToCurrent(float time, System.Action callback = null) {
		// Without a current town or world parameter nothing happens and the callback is not
		// called.
		if(m_CurrentTownParam == null){
			return;
		}
		if(m_ParentController.WorldPartsParam == null){
			return;
		}
		// The TownList entry whose parts param equals the current one supplies the globe's default
		// rotation.
		var townparam = m_ParentController.WorldPartsParam.TownList.Find(t => t.m_PartsParam.Equals(m_CurrentTownParam));
		if(townparam != null) {
			SetEarthRotate(townparam.DefaultEarthRotate, time, callback);
		}
	}
	
	// アニメーション開始
	public void OpenTown(UITownPartsParam param, int dungeonId, float time, bool isOpenSe, System.Action callback = null) {
		GameObject obj = null;
		Transform root = null;
		
		// スケールすごい大きいプレハブ
		string prefab_name = LOAD_TOWN_PREFAB;
		
		// The single town prefab instance is reused when present; otherwise it is loaded,
		// instantiated, renamed without "(Clone)" so name lookups match LOAD_TOWN_PREFAB, put on
		// the GUI layer and its QuestTown cached.
		if(m_OpenTagetObjectList.Count > 0){
			obj = m_OpenTagetObjectList.Find(o => o.name == prefab_name);
		}
		if(obj == null){
			obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/Quest/" + prefab_name) as GameObject) as GameObject;
			if(obj == null) {
				return;
			}
			// Cloneが本番では入らない
			obj.name = obj.name.Replace("(Clone)",string.Empty);
			obj.SetLayer(LayerMaskDef.GUI);
			m_OpenTagetObjectList.Add(obj);
			m_QuestTownCache = obj.GetComponent<QuestTown>();
		}
		
		
		root = obj.transform;
		
		// とりあえずでかい図形を持ってくる
		root.parent = TownLocator;
		// It is reattached under TownLocator, reset, then placed and scaled from the town param's
		// base values with z scale 1.
		root.ClearLocal();
		root.localPosition = param.BaseLocalPos;
		root.localScale = new Vector3(param.BaseLocalScale.x, param.BaseLocalScale.y, 1);
		
		m_ScaleCount = 0;
		m_TownFloatTransList.Clear();
		
		List <Transform > children = new List<Transform>();
		
		// 上に乗せるやつらを検索
		var pickupList = param.ObjList;

		var balloonList = param.BalloonPosList;
		
		var townList = m_ParentController.WorldPartsParam.TownList;
		
		//テクスチャーは後回しにロードするので
		if(m_QuestTownCache != null){
			for(int i = 0; i < townList.Count; i++){
				if(param.Equals(townList[i].m_PartsParam)){
					// The texture key is the world param asset name without its
					// "UIWorldPartsParam_" prefix plus the town's 1-based index in two digits: an
					// asset named UIWorldPartsParam_X with the third town gives X03.
					m_QuestTownCache.SetTexture(m_ParentController.TownTextureDict, ((UnityEngine.Object)m_ParentController.WorldPartsParam).name.Replace("UIWorldPartsParam_",string.Empty) + (i+1).ToString("D2"), param);
					break;
				}
			}
		}
		
		
		// ダンジョンが存在するかチェック
		var dtm = m_ParentController.m_NormalQuest.dungeons.Find(d => d.id == dungeonId);
		
		//ダンジョンが存在しなかったら、NormalDungeonModelにはnullが落ちる
		
		m_CurrentBalloonList = dtm.balloons.Clone();
		
		// m_CurrentBalloonList has just taken the balloons of the dungeon with this id from
		// m_NormalQuest.
		m_ParentController.gameObject.SetActive(true);
		
		TownLocator.localPosition = Vector3.zero;
		
		// A copy sorted by id gives the lowest balloon id. Locators named Balloon_N match the
		// balloon whose id minus that lowest id is N: ids 1200 to 1203 map to Balloon_0 to
		// Balloon_3. First() needs at least one balloon.
		List <QuestBalloonModel> tmp_list = new List<QuestBalloonModel>(m_CurrentBalloonList);
		tmp_list.Sort((a,b) => { return a.id - b.id;});

		var first_ballon = tmp_list.First();
		
		// BalloonLocators is pulled forward to local z -50 and cached; each numbered locator is
		// shown only if a balloon matches it, placed at that balloon's x and y with z -5. Every
		// locator, matched or not, is collected for OpenBalloons.
		foreach(Transform child in root) {
			//吹き出しロケータ
			if(child.name.Equals("BalloonLocators")) {
				//位置の調整
				child.localPosition = new Vector3(0,0,-50);
				//キャシュパス
				m_BalloonLocatorsTransCache = child;

				foreach(Transform locator in child) {
					QuestBalloonModel target_balloon = null;
					int sid=-1;
					if(int.TryParse(locator.name.Replace("Balloon_", string.Empty), out sid)) {
						if(m_CurrentBalloonList != null && m_CurrentBalloonList.Count > 0) {
							foreach(var balloon in m_CurrentBalloonList) {
								if((balloon.id - first_ballon.id) == sid) {
									target_balloon = balloon;
									break;
								}
							}
						}
						locator.gameObject.SetActive(target_balloon != null);
						if(target_balloon != null) {
							locator.localPosition = new Vector3((float)target_balloon.x, (float)target_balloon.y, -5);
						}
					}
					children.Add(locator);
				}
			}
			// Children without a pick object go to the local origin. Matched ones are recorded as
			// floating parts and placed at the pick position; a textured Background moves down by
			// half its texture height (512 tall gives -256) so it is anchored at its bottom edge.
			var child_job = pickupList.Find (o => o.Name.Equals(child.name));
			if(child_job == null) {
				child.localPosition = Vector3.zero;
			}
			else {
				m_TownFloatTransList.Add (child);
				Vector3 shift = Vector3.zero;
				//アンカー位置を合わせる
				if(child.renderer != null && child.renderer.material != null && child.renderer.material.mainTexture != null) {
					switch(child.name){
					case "Background":
						//背景だけおっきいから調整するよ
						shift = Vector3.up * child.renderer.material.mainTexture.height / 2.0f * -1;
						break;
					default:
						break;
					}
				}
				child.localPosition = child_job.Pos + shift;
				
				// Each completed scale-up checks the locator list: the first to finish opens the
				// balloons and clears the list, so later ones skip it. OpenTown's callback is
				// passed on to the balloon opening.
				ScaleUp(child.gameObject, ClonePickObj(child_job), time,()=>{
					if(children.Count > 0){
						OpenBalloons(children, callback);
						
						children.Clear();
					}
				});
			}
		}
		// The open sound plays as the animation starts, not when it ends.
		if(isOpenSe){
			Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.DungeonOpen);
		}
	}
	
	/// <summary>
	/// Each locator is activated and its children destroyed; iterating a Transform yields only its
	/// children. Locators named Balloon_ are then sorted by their number in descending order
	/// (ascending sort, then Reverse) and handed to the balloon controller. Each such name must end
	/// in an integer, or int.Parse throws.
	/// </summary>
	private void OpenBalloons(List<Transform> locators, System.Action callback = null){
		
		var ary = locators;
		foreach(var locator in ary) {
			locator.gameObject.SetActive(true);
			//ロケータの空のgameObjectを消します
			foreach(Transform l in locator){
				if(!l.Equals(locator)){
					GameObject.Destroy(l.gameObject);
				}
			}
		}
		var balloons = ary.FindAll(c => c.name.StartsWith("Balloon_"));
		balloons.Sort((a, b) => {
			int i = int.Parse(a.name.Replace("Balloon_", string.Empty));
			int j = int.Parse(b.name.Replace("Balloon_", string.Empty));
			return i - j;
		});
		balloons.Reverse();
		m_ParentController.Balloon.OpenBalloons(balloons, m_CurrentBalloonList, "Balloon_", callback);
	}



	// アニメーション終了
	public void CloseTown(UITownPartsParam param, System.Action callback = null) {
		// Closes with the default time of 0.3 seconds.
		CloseTown(param, 0.3f, callback);
	}
	
	// アニメーション終了
	public void CloseTown(UITownPartsParam param, float time, System.Action callback = null) {
		// Nothing happens and the callback is not called when param is null or the town prefab was
		// never opened.
		if(param == null) {
			return;
		}
		
		GameObject obj = null;
		Transform root = null;
		
		// スケールすごい大きいプレハブ
		string prefab_name = LOAD_TOWN_PREFAB;
		
		if(m_OpenTagetObjectList.Count > 0){
			obj = m_OpenTagetObjectList.Find(o => o.name == prefab_name);
		}
		if(obj == null) {
			return;
		}
		
		root = obj.transform;
		
		// まとめて閉じてあげます
		m_ScaleCount = 0;
		// For each child matching a pick object, the whole root gets a linear scale-to-zero tween
		// and balloons are destroyed with the same time. With time above 0 each child's ScaleDown
		// raises m_ScaleCount, and the last to finish resets NEW label scales and calls back, so
		// with no matching child the callback is not reached. With time 0 each child scales to (0,
		// 0, 1) at once.
		var pickup_list = param.ObjList;
		foreach(Transform child in root) {
			var child_job = pickup_list.Find(o => o.Name.Equals(child.name));
			if(child_job == null) {
				continue;
			}
			iTween.ScaleTo(
				obj,
				iTween.Hash(
					"x", 0.0f,
					"y", 0.0f,
					"islocal", true,
					"time", time,
					"easetype", iTween.EaseType.linear,
					"oncomplete", (Action)(() => {})
				)
			);
			m_ParentController.Balloon.DestryBalloons(time);
			if(time > 0){
				m_ScaleCount ++;
				ScaleDown(child.gameObject, ClonePickObj(child_job), () => {
					m_ScaleCount --;
					if(m_ScaleCount == 0) {
						m_NewLabelObjList.ForEach(o=>{
							if(o != null){
								o.transform.localScale = Vector3.one;
							}
						});
						if(callback != null) {
							callback();
						}
					}
				});
			}else{
				child.localScale = new Vector3(0,0,1);
			}
		}
		// The zero-time path finishes here: balloons destroyed, root scaled to (0, 0, 1), NEW
		// labels back to unit scale, callback run before returning.
		if(time <= 0) {
			m_ParentController.Balloon.DestryBalloons();
			
			root.localScale = new Vector3(0.0f,0.0f,1.0f);
			m_NewLabelObjList.ForEach(o=>{
				if(o != null){
					o.transform.localScale = Vector3.one;
				}
			});
			
			if(callback != null) {
				callback();
			}
		}
	}
	
	/// <summary>
	/// 現在登録されている画像を開放するメソッド
	/// </summary>
	public void DestroyTown() {
		// Each instance's QuestTown textures are unloaded and detached before the instance is
		// destroyed; the cleared list makes the next OpenTown instantiate again.
		if(m_OpenTagetObjectList.Count <= 0){
			return;
		}


		foreach(var o in m_OpenTagetObjectList) {
			// テクスチャの回収
			QuestTown town = o.GetComponent<QuestTown>();
			if(town != null) {
				foreach(Transform t in town.TransList) {
					Resources.UnloadAsset(
						t.renderer.material.mainTexture
					);
					t.renderer.material.mainTexture = null;
				}
			}
			// 破棄
			GameObject.Destroy(o);
		}
		m_OpenTagetObjectList.Clear();
	}
	
	/// <summary>
	/// One frame of the town-part animation. The base scale is the texture's pixel size for plain
	/// textured renderers (not exSprite) and 1 otherwise; the object starts at from times that
	/// size. The SCALE_UP flags apply the eased scale, the JUMP flags add an arc, FLAT forces full
	/// size, and the z position is always reset to the pick's z.
	/// </summary>
	private void ProcScaleTo(GameObject obj, float from, float to, float val, UITownPartsParam.PickObj param) {
		Vector3 scale = Vector3.one;
		Texture2D texture = null;
		
		// サイズがあるかどうか
		if(obj.renderer != null && obj.GetComponent<exSprite>() == null 
			&& obj.renderer.material != null 
				&& obj.renderer.material.mainTexture != null) {
			// 画像サイズに応じたオブジェクトサイズ
			texture = obj.renderer.material.mainTexture as Texture2D;
			scale.x = texture.width;
			scale.y = texture.height;
		}

		obj.transform.localScale = new Vector3(
			from * scale.x,
			from * scale.y,
			1.0f * scale.z
		);
		
		// 拡大アニメーション
		if((param.AppearType & UITownPartsParam.APPEAR_TYPE.SCALE_UP) == UITownPartsParam.APPEAR_TYPE.SCALE_UP
		   || (param.AppearType & UITownPartsParam.APPEAR_TYPE.SCALE_UPnJUMP) == UITownPartsParam.APPEAR_TYPE.SCALE_UPnJUMP) {
			// easeOutQuad from 0 to 1 at val 0.5 gives 0.75, so the part reaches 75% of its size
			// halfway through.
			float expNumber = easeOutQuad(from, to, val);
			obj.transform.localScale = new Vector3(
				expNumber * scale.x,
				expNumber * scale.y,
				1.0f * scale.z
			);
		}
		// ジャンプアニメーション
		if((param.AppearType & UITownPartsParam.APPEAR_TYPE.JUMP) == UITownPartsParam.APPEAR_TYPE.JUMP
		   || (param.AppearType & UITownPartsParam.APPEAR_TYPE.SCALE_UPnJUMP) == UITownPartsParam.APPEAR_TYPE.SCALE_UPnJUMP) {
			// 飛ぶ距離
			Vector3 shift = Vector3.zero;
			// さ、背景だけおっきいから
			if(texture != null){
				switch(obj.name){
				case "Background":
					shift = Vector3.up * texture.height / 2.0f * -1;
					break;
				default:
					shift = Vector3.up * texture.height / 2.0f;
					break;
				}
			}
			
			// The arc height is 200 × min(val, 1 - val): 50 units at val 0.25, a peak of 100 at
			// 0.5, and 0 at the ends. The shift moves Background down and other textured parts up
			// by half their texture height.
			obj.transform.localPosition = param.Pos + (Vector3.up * 200 * (val >= 0.5f ? 1 - val : val)) + shift;
		}
		// 固定状態
		if((param.AppearType & UITownPartsParam.APPEAR_TYPE.FLAT) == UITownPartsParam.APPEAR_TYPE.FLAT){
			obj.transform.localScale = scale;
		}
		// 奥行きの変更
		Vector3 pos = obj.transform.localPosition;
		pos.z = param.Pos.z;
		obj.transform.localPosition = pos;
		
		
	}
	
	/// <summary>
	/// 大きさを変更するメソッド
	/// </summary>
	/// <param name="obj">対象とするゲームオブジェクト</param>
	/// <param name="from">変更前の拡大率</param>
	/// <param name="to">変更後の拡大率</param>
	/// <param name="param">変更時のパラメータクラス</param>
	/// <param name="callback">終了時のコールバック</param>
	private IEnumerator ScaleTo(GameObject obj, float from, float to, UITownPartsParam.PickObj param, System.Action callback = null) {
		// A null object ends the coroutine without calling back.
		if (obj == null)
		{
			yield break;
		}
		
		// After the pick's delay, a linear 0-to-1 tween over param.Time drives ProcScaleTo; the
		// easing curve comes from ProcScaleTo, not from iTween.
		yield return new WaitForSeconds(param.DelaySec);
		iTween.ValueTo (
			obj, iTween.Hash (
				"from", 0, "to", 1,
				"time", param.Time,
				"easetype", iTween.EaseType.linear,
				"onupdate", (Action<float>)((float val) => {
					ProcScaleTo(obj, from, to, val, param);
				}),
				"oncomplete", (Action)(() => {
					if(callback != null) {
						callback();
					}
				})
			));
	}
	
	/// <summary>
	/// 対象オブジェクトの拡大
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="param">Parameter.</param>
	/// <param name="callback">Callback.</param>
	private void ScaleUp(GameObject obj, UITownPartsParam.PickObj param, float time, System.Action callback = null) {
		// The time argument only picks the path; an animated scale-up lasts param.Time.
		param.EaseType = iTween.EaseType.easeOutBack;
		// アクティブ時しか拡大しない
		if(obj.activeInHierarchy && time > 0f) {
			// An active object with time above 0 starts at zero scale and animates.
			obj.transform.localScale = new Vector3(0, 0, 1);
			StartCoroutine(ScaleTo(obj, 0.0f, 1.0f, param, callback));
		}
		else {
			// Otherwise the final frame is applied at once and the callback runs before returning.
			ProcScaleTo(obj, 0.0f, 1.0f, 1.0f, param);
			if(callback != null){
				callback();
			}
		}
	}
	
	/// <summary>
	/// 対象オブジェクトの縮小
	/// ※似たような処理だけど、消すときは引数つまんない
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="param">Parameter.</param>
	private void ScaleDown(GameObject obj, UITownPartsParam.PickObj param, System.Action callback = null) {
		// A scale-down takes half the pick's time and skips its delay.
		param.Time /= 2.0f;
		param.DelaySec = 0.0f;
		StartCoroutine(ScaleTo(obj, 1.0f, 0.0f, param, callback));
	}
	
	/// <summary>
	/// てきとー！
	/// </summary>
	/// <returns>The out quad.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="value">Value.</param>
	private float easeOutQuad(float start, float end, float value) {
		// Equals start + (end - start) × value × (2 - value): start 0, end 1, value 0.5 gives
		// 0.75.
		end -= start;
		return -end * value * (value - 2) + start;
	}

	private void AssignCamera() {
		// Runs only while no camera is assigned: finds the object named GUIPerspectiveCamera,
		// records its FOV and near plane, fixes the default FOV at 55, and hands the camera to the
		// flick rotator and the billboards.
		if(GUICamera == null){
			GUICamera = GameObject.Find("GUIPerspectiveCamera").camera;

			m_InitFieldOfView = GUICamera.fieldOfView;
			m_DefFieldOfView = 55.0f;
			m_DefClipNear = GUICamera.nearClipPlane;

			m_FlickRotate.m_TargetCamera = GUICamera;
			
			SetBillboardCamera();
		}
	}
	
	public void ClearCameraSeting(){
		// Restores the camera's initial FOV and default near plane, and zeroes its local position.
		GUICamera.fieldOfView = m_InitFieldOfView;
		GUICamera.nearClipPlane = m_DefClipNear;
		
		// カメラを元に戻す
		GUICamera.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Field-by-field copy handed to ScaleUp and ScaleDown, which write EaseType, Time and DelaySec
	/// on what they receive.
	/// </summary>
	private UITownPartsParam.PickObj ClonePickObj(UITownPartsParam.PickObj pick) {
		return new UITownPartsParam.PickObj() {
			Name = pick.Name,
			Pos = pick.Pos,
			Time = pick.Time,
			EaseType = pick.EaseType,
			DelaySec = pick.DelaySec,
			AppearType = pick.AppearType,
		};
	}
	
	/// <summary>
	/// ボタンの無効化
	/// </summary>
	/// <param name="state">有効化フラグ</param>
	private void EnableMapButton(bool state) {
		// Sets only ButtonEnable on every active button under this object; colliders stay as they
		// are, unlike SetEnableDungeonButton.
		EX2D_Button[] buttons = transform.GetComponentsInChildren<EX2D_Button>();
		foreach(var button in buttons) {
			button.ButtonEnable = state;
		}
	}
	
	
	/// <summary>
	/// ダンジョンタウンのオフセットをいじる
	/// </summary>
	/// <param name="param">対象とするパラメータ</param>
	/// <param name="offset">位置</param>
	private void SetTownLocalPos(UITownPartsParam param, Vector3 offset) {
		// Nothing happens before the town prefab has been opened once.
		if(m_OpenTagetObjectList.Count == 0) {
			return;
		}
		GameObject obj = m_OpenTagetObjectList.Find(o => o.name == LOAD_TOWN_PREFAB);
		// オブジェクトがあったら
		if(obj != null) {
			// The town moves to its base position plus offset.
			obj.transform.localPosition = param.BaseLocalPos + offset;
			// プレイヤー位置去した判断を加える
			Vector3 pos = m_ParentController.PlayersLocator_Town.localPosition;
			// The town's player locator is kept 50 units nearer in z than the town: town z 200
			// puts the player at 150.
			pos.z = obj.transform.localPosition.z - 50.0f;
			m_ParentController.PlayersLocator_Town.localPosition = pos;
		}
	}
	
	/// <summary>
	/// 現在接している街の位置を変更する
	/// </summary>
	/// <param name="offset">位置</param>
	public void SetTownLocalPosCurrent(Vector3 offset) {
		SetTownLocalPos(m_CurrentTownParam, offset);
	}
	
	//ワールドが切り替わったら呼び出し直す必要があるよ
	public void SetMapPlayerLocatorParent(Transform trans, UIWorldPartsParam worldParam){
		m_MapPlayerLocatorParent = trans;
		m_MapPlayerLocatorAreaDef = null;
		m_MapPlayerLocatorList.Clear();

		// ダミーの子GameObjectをすべて削除
		Transform[] tarr = m_MapPlayerLocatorParent.GetComponentsInChildren<Transform>(true);
		// Every descendant, inactive ones included, is destroyed except the parent and any object
		// whose name contains MapPlayerRoot_Def.
		for (int i = 0; i < tarr.Length; ++i)
		{
			if (tarr[i].Equals(m_MapPlayerLocatorParent)){continue;}
			if (tarr[i].name.Contains ("MapPlayerRoot_Def")) {continue;}

			GameObject.Destroy(tarr[i].gameObject);
		}

		// One empty locator per world entry, named MapPlayerRoot_00, _01 and so on, placed at that
		// entry with zero scale.
		for(int i = 0; i < worldParam.PlayerRootLocatorList.Count; i++){
			// GameObjectにしないとダメかもしれないのでして
			GameObject obj = new GameObject();
			obj.name = "MapPlayerRoot_" +  i.ToString("D2");
			Transform objTrans = obj.transform;
			objTrans.parent = m_MapPlayerLocatorParent;
			objTrans.localPosition = worldParam.PlayerRootLocatorList[i];
			objTrans.localRotation = Quaternion.identity;
			objTrans.localScale = Vector3.zero;
		}

		// The MapPlayerRoot_Def child is moved to the world's default position; other children are
		// kept only if their name after MapPlayerRoot_ parses as an integer.
		foreach(Transform child in m_MapPlayerLocatorParent) {
			if(child.name.Contains("MapPlayerRoot_Def")) {
				m_MapPlayerLocatorAreaDef = child;
				// ここで地名ロケーターの位置を決めちゃっていいよね
				m_MapPlayerLocatorAreaDef.localPosition = worldParam.PlayerRootLocatorDef;
			}
			else {
				int index = 0;
				// 数字以外のものは書かない
				if(!int.TryParse(child.name.Replace("MapPlayerRoot_",string.Empty), out index)) {
					continue;
				}
				// 子
				if(child != null) {
					m_MapPlayerLocatorList.Add(child);
				}
			}
		}
		
		// sort
		m_MapPlayerLocatorList.Sort((a, b) => {
			// Numeric sort, so MapPlayerRoot_10 follows MapPlayerRoot_09.
			return int.Parse(a.name.Replace("MapPlayerRoot_",string.Empty)) - int.Parse(b.name.Replace("MapPlayerRoot_",string.Empty));
		});
	}

	/// <summary>
	/// 移動プレイヤーの位置を決めるのに必要なメソッド
	/// </summary>
	/// <returns>The root.</returns>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public List<Transform> GetRoot(Vector3 from, Vector3 to) {
		//ワールドのルートをチェック
		var root = MapPlayerLocatorList;
		// Returns null when no parent or locators exist. Otherwise the result runs from the
		// locator nearest from to the locator nearest to, with numbered locators between, or null
		// if that path crosses a locked town.
		if(root == null || root.Count == 0) {
			return null;
		}

		// Destroyed locators compare equal to null and are removed from the shared list in place;
		// --i rechecks the index that moved down.
		for(int i = 0; i < root.Count; ++i)
		{
			if (root[i] == null)
			{
				root.Remove(root[i]);
				--i;
			}
			else if (root[i].GetComponent<Transform>() == null)
			{
				root.Remove(root[i]);
				--i;
			}
		}

		List <Transform > rl = new List<Transform>();

		// とりあえず距離でソートしていこう
		var from_root = root.OrderBy(r => (r.position - from).sqrMagnitude).FirstOrDefault();
		// The nearest locators to each end are found by squared distance.
		var to_root   = root.OrderBy(r => (r.position   - to).sqrMagnitude).FirstOrDefault();

		// The locator numbers give the direction and length of the walk.
		int fni = int.Parse(from_root.name.Replace("MapPlayerRoot_", string.Empty));
		int tni = int.Parse(to_root.name.Replace  ("MapPlayerRoot_", string.Empty));

		// fromとtoのインデックスから、フラグを立てていこう〜
		int df  = tni - fni;
		// ddi is the step direction (-1, 0 or 1); df the signed number of steps.
		int ddi = Mathf.Clamp(df, -1, 1);
		
		// Intermediate locators are added only when the numbers differ by more than 1.
		rl.Add(from_root);

		if(Mathf.Abs(df) > 1) {
			// index探そう
			int current_index = -1;
			for(int i = 0; i < root.Count; i++) {
				if(root[i].Equals(from_root)) {
					current_index = i;
					break;
				}
			}
			// ここから加算していくよ！
			if (current_index != -1)
			{
				// The walk starts at from's list index, taking |df| steps in direction ddi and
				// skipping the endpoints: from _02 at index 2 to _05 gives df 3, indices 2
				// (skipped), 3 and 4, so the route is 2, 3, 4, 5.
				for (int i = 0; i < Mathf.Abs(df); ++i)
				{
					if (root[current_index + (ddi * i)].Equals(from_root) || root[current_index + (ddi * i)].Equals(to_root))
					{
						continue;
					}
					rl.Add(root[current_index + (ddi * i)]);
				}
			}
		}

		// The destination closes the route.
		rl.Add(to_root);

		//ワールドの情報を持ってきて
		var wp = m_ParentController.WorldPartsParam;
		var tl = wp.TownList;

		//町情報をチェックして、開放地点に基づいて非表示とする
		m_OpenRootIdxList.Clear();
		// A town past the unlocked count makes the whole route null if any of its unlock locator
		// indices, taken into the sorted list, is on the route. Unlocked towns add their
		// hidden-root indices to m_OpenRootIdxList when a hidden-root component exists.
		for(int i = 0; i < tl.Count; i++) {
			//開いていないエリアのパスは通さないように
			if (i >= m_DungeonsIdList.dungeonids.Count)
			{
				var upl_list = tl[i].m_UnlockPlayerLocatorList;
				for (int j = 0; j < upl_list.Count; ++j)
				{
					if (rl.Find(rt => rt.Equals(root[upl_list[j]])) != null)
					{
						return null;
					}
				}
			}
			else
			{
				//開いているエリアだったら、開いているルートをチェックして
				var hrl_list = tl[i].m_UnlockHidenRootList;
				for(int j = 0; j < hrl_list.Count; j++) {
					if(m_HidenRoot != null) {
						//隠しルートのインデックスを記録
						m_OpenRootIdxList.Add(hrl_list[j]);
					}
				}
			}
		}

		return rl;
	}

	//ひたすら外から叩かれて使われるやつです
	public void OpenRoot(int idx, float time, System.Action callback) {
		// Without the hidden-root component nothing happens and the callback is not called.
		if(m_HidenRoot != null) {
			m_HidenRoot.OpenRoot(idx, time, callback);
		}
	}
	

	public override void OnOrientationChanged(OrientationManager.Orientation orientation) {

		// The matching orientation setting is always copied into the flick rotator's freeze flags
		// and bounds.
		OrientationSetting stg = null;
		
		if(orientation == OrientationManager.Orientation.PORTRAIT){
			
			stg = m_PortraitOrStg;

		}else{
			
			stg = m_LandscapeOrStg;
			
		}
		
		// パラメーターセット
		m_FlickRotate.m_FreezeX = stg.m_FreezeX;
		// Freeze flags first, then the min and max for each axis.
		m_FlickRotate.m_FreezeY = stg.m_FreezeY;
		m_FlickRotate.m_FreezeZ = stg.m_FreezeZ;
		
		m_FlickRotate.m_MinX = stg.m_MinX;
		m_FlickRotate.m_MaxX = stg.m_MaxX;
		m_FlickRotate.m_MinY = stg.m_MinY;
		m_FlickRotate.m_MaxY = stg.m_MaxY;
		m_FlickRotate.m_MinZ = stg.m_MinZ;
		m_FlickRotate.m_MaxZ = stg.m_MaxZ;

		// カメラのパラメータをセットします
		if(m_ParentController.CurrentPage == Menu_Quest.Page.DUNGEONSELECTMAP) {
			// On the dungeon select page the camera takes the default FOV and near plane; on
			// balloon or quest select in normal mode it takes the zoom values. Other pages keep
			// the camera as it is.
			GUICamera.fieldOfView 	= stg.m_DefFieldOfView;
			GUICamera.nearClipPlane = stg.m_DefClipNear;
		}else if(m_ParentController.CurrentMode == Menu_Quest.Mode.NORMAL){
			if(m_ParentController.CurrentPage == Menu_Quest.Page.BALLOON_SELECT || m_ParentController.CurrentPage == Menu_Quest.Page.QUESTSELECT) {
				GUICamera.fieldOfView	= stg.m_ZoomFieldOfView;
				GUICamera.nearClipPlane = stg.m_ZoomClipNear;
			}
		}
	}
	#region クエストタウンを表示します
	/// <summary>
	/// クエストボタンを押したときに、拡大して移動して、たたーっと開く処理
	/// （このアニメーション終了後に背景が表示されるのでダンジョンが開く）
	/// </summary>
	private IEnumerator ZoomAndOpenTowm(EX2D_Button iButton, float moveTime, float zoomTime, float openTime, bool isOpenSe, System.Action callback) {
		// Waits one frame at a time until the texture-load callback has run.
		while(!loadedAsset){
			yield return null;
		}

		// Zoom and town opening start together; when the zoom completes, the button press is
		// forwarded to the parent menu.
		SetZoomArea(
			true,
			iButton.transform,
			zoomTime,
			(System.Action)(()=>{
				m_ParentController.OnButtonPressed(iButton);
			})
		);
		// When the town has opened, the parent gets input back and switches to balloon select,
		// then the town pans to the first balloon holding a quest whose userStatus is not 9.
		OpenTown(m_CurrentTownParam, iButton.id, openTime, isOpenSe, (() => {
			// マップアニメーション終了
			m_ParentController.ControllerEnabled = true;
			m_ParentController.CurrentPage = Menu_Quest.Page.BALLOON_SELECT;
			// クエストがある最初のバルーンの位置へ移動
			var dungeon = m_ParentController.m_NormalQuest.dungeons.Find(d => d.id == iButton.id);
			if(dungeon != null){
				bool is_first_quest = true;
				// first_index is that balloon's position in dungeon.balloons and is matched
				// against the Balloon_N number: the third balloon gives Balloon_2.
				int first_index = -1;
				foreach(var b in dungeon.balloons) {
					var quest = b.quests.FindAll(q => q.userStatus != 9).FirstOrDefault();
					if(quest != null){
						is_first_quest = false;
						first_index = dungeon.balloons.IndexOf(b);
						break;
					}
				}
				if(!is_first_quest) {
					// At most one locator is collected, the first whose number equals first_index.
					m_ActiveBalloonLocatorList.Clear();
					foreach(Transform child in m_BalloonLocatorsTransCache) {
						int sid=-1;
						if(!int.TryParse(child.name.Replace("Balloon_", string.Empty), out sid)) { continue;}
						else if(sid == first_index) {
							m_ActiveBalloonLocatorList.Add(child);
							break;
						}
					}

					if(m_ActiveBalloonLocatorList != null && m_ActiveBalloonLocatorList.Count > 0){
						// The pan offset is the locator's world position minus the camera's.
						var move_target_pos = m_ActiveBalloonLocatorList.LastOrDefault().position;
						// x and y of the offset are negated before MoveAuto, z is passed
						// unchanged; the pan takes 0.5 s and balloon labels fade in over the same
						// time.
						Vector3 diff = move_target_pos - m_ParentController.GUICamera.transform.position;
						diff.x = diff.x * -1;
						diff.y = diff.y * -1;
						m_ParentController.DragTown.MoveAuto(diff, 0.5f, iTween.EaseType.easeInOutQuad);
						m_ParentController.Balloon.SetActiveLabels(true, 0.5f);
					}
				}
			}
			// コールバック
			if(callback != null){
				callback();
			}
		}));
	}
	#endregion
	
	/// <summary>
	/// 地球
	/// </summary>
	/// <value>The town locator.</value>
	public Transform TownLocator			{ get { return m_TownLocator; } }
	/// <summary>
	/// 帰ってきたフリック
	/// </summary>
	/// <value>The flick rotate.</value>
	public EL_FlickRotation FlickRotate		{ get { return m_FlickRotate; } }
	/// <summary>
	/// 球体マップ
	/// </summary>
	/// <value>The sphere map.</value>
	public Transform SphereMap				{ get { return m_SphereMap; } }
	/// <summary>
	/// 現在選択されている(見られている)モードのパラメータを返却する
	/// </summary>
	public OrientationSetting CurrentOrSt	{ get {
		// Reads the global orientation manager, not the last orientation passed to
		// OnOrientationChanged.
		if(Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT){
			return m_PortraitOrStg;
		}else{
			return m_LandscapeOrStg;
		}
	}}
	/// <summary>
	/// ダンジョン選択ボタン
	/// </summary>
	/// <value>The button dungeon list.</value>
	public List<EX2D_Button> ButtonDungeonList	{ get { return m_ButtonDungeonList; } }
	
	/// <summary>
	/// 開放するダンジョンのボタンのクローンを作成するためのオブジェクト
	/// </summary>
	/// <value>The button dungeon prefab.</value>
	public GameObject ButtonDungeonPrefab		{ get { return m_ButtonDungeonPrefab; } }
	
	/// <summary>
	/// ダンジョンプレイヤーの移動先を決定するボタンの親オブジェクト
	/// </summary>
	/// <value>The map player locator parent.</value>
	public Transform MapPlayerLocatorParent		{ get { return m_MapPlayerLocatorParent; } }
	/// <summary>
	/// プレイヤーの移動先のリストを取得する
	/// </summary>
	public List<Transform> MapPlayerLocatorList	{ get {
		// Null while no parent is set, even if the list still holds entries; GetRoot treats null
		// as no route.
		if(MapPlayerLocatorParent == null) {
			return null;
		}
		else {
			return m_MapPlayerLocatorList;
		}
	} }
	/// <summary>
	/// マップのデフォルト表示位置
	/// </summary>
	/// <value>The map player locator area def.</value>
	public Transform MapPlayerLocatorAreaDef	{ get { return m_MapPlayerLocatorAreaDef; } }
	
	/// <summary>
	/// 「NEW」表示エフェクトのリスト
	/// </summary>
	/// <value>The town brandnew list.</value>
	public List<EffectBase> TownBrandnewList		{get{ return this.m_TownBrandnewList; }}
	
	/// <summary>
	/// 現在見えているダンジョンの町
	/// </summary>
	/// <value>The current Town parts param.</value>
	public UITownPartsParam CurrentTownParam		{get{ return this.m_CurrentTownParam; }}


	/// <summary>
	/// 現在見えているダンジョンの町で出現演出をするパーツ
	/// </summary>
	/// <value>The town float trans list.</value>
	public List<Transform> TownFloatTransList		{get{ return this.m_TownFloatTransList; }}

	/// <summary>
	/// 現在見えているダンジョンのバルーン情報を取得存在を確かめる
	/// </summary>
	/// <value>The current balloon list.</value>
	public List<QuestBalloonModel> CurrentBalloonList		{get{ return this.m_CurrentBalloonList; }}
	
	public DungeonidsModel DungeonsIdList						{get{ return this.m_DungeonsIdList; }}
						
	public List<int> OpenRootIdxList 								{get{ return this.m_OpenRootIdxList; }}
}
