/*
 * Runs the quest menu: on load it chains server requests for equipment, characters, the dungeon
 * list and the friend list, then builds the globe map, places the player and a friend model, loads
 * world textures and restores where the last quest left off. m_CurrentPage is the state that
 * drives navigation. Button handlers move it forward through the map, town balloons, quest list,
 * special dungeons and confirm pages, and BackButtonLogic steps it back one page at a time.
 * Starting a quest runs action and box checks, optional stamina recovery, /quest/battle, deck
 * reordering, battle asset loading and thumbnail capture before the battle scene loads. The static
 * m_PreviousDungeonInfo outlives the menu and the battle scene, and load and open logic compare it
 * with the current dungeon count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Menu_Quest : EX2D_GUIController
{
	/// <summary>
	/// Direction for ScrollCellAnimation. The two *_TO_CENTER values first place the cells two
	/// screen widths off to one side and then slide them back to their current x. The two
	/// CENTER_TO_* values slide the cells from their current x to two screen widths off to one
	/// side.
	/// </summary>
	private enum CELL_SCROLL_TYPE
	{
		RIGHT_TO_CENTER,
		CENTER_TO_LEFT,
		LEFT_TO_CENTER,
		CENTER_TO_RIGHT
	}

	/// <summary>
	/// Signature of the arrival callback raised by MoveMapModel. MoveMapModel invokes the event and
	/// then sets it to null, so each subscription fires at most once.
	/// </summary>
	public delegate void UIPlayerMovedDelegate ();

	/// <summary>
	/// Values held by m_CurrentPage. BackButtonLogic, OnTouchMoved and SetBgMask all switch on the
	/// page. MOVING is set during transitions, and BackButtonLogic returns early for it, so back
	/// does nothing mid-animation.
	/// </summary>
	public enum Page
	{
		TOP,
		WORLDSELECT, // 使ってない
		DUNGEONSELECTMAP,
		SPECIAL_DUNGEONS,
		QUESTSELECT,
		CONFIRM,
		BALLOON_SELECT,
		MOVING
	}

	/// <summary>
	/// Chooses which model GetQuestDataModel reads. NORMAL looks up m_NormalQuest by dungeon id and
	/// balloon index. SPECIAL looks up m_SpecialQuest by dungeon list index. This class only ever
	/// assigns NORMAL or SPECIAL to m_CurrentMode.
	/// </summary>
	public enum Mode
	{
		NORMAL,
		SPECIAL,
		MULTI
	}

	/// <summary>
	/// True while a /gold/use request is in flight. UseCristalForStamina logs and ignores any
	/// further call until the response clears the flag.
	/// </summary>
	private bool m_StaminaReqLock = false;

	private Vector3 m_LastMoveTarget = Vector3.zero;

    /// <summary>
    /// Backing field of the public event. MoveMapModel nulls it after invoking it, which drops all
    /// subscribers at once rather than one at a time.
    /// </summary>
    private event UIPlayerMovedDelegate m_OnMovedCharacter = null;
    public event UIPlayerMovedDelegate OnMovedCharacterEvent { add { m_OnMovedCharacter += value; } remove { m_OnMovedCharacter -= value; } }

    private System.Action m_RecievedCallback = null;
    // Menu_Questのページ番号
    Page m_CurrentPage = Page.DUNGEONSELECTMAP;

    // 現在のモードを取得(通常スペシャル);
    Mode m_CurrentMode = Mode.NORMAL;

    // ページのtarget
    Page m_TargetPage = Page.TOP;

    // ゲームのメインメニュー
    public GameObject m_QuestSelect;    // クエストタブ（右側）
    public GameObject m_HelpSelect;     // ヘルプタブ（右側）
    public GameObject m_Confirm;        // Confirmの時のオブジェクト
    public GameObject m_BackGround;     // BGイメージ
    public GameObject m_SpecialButton;  // SPECIALボタン
    public GameObject m_SpecialDungeon; // 特殊クエストキャプション

    [SerializeField] private QuestCaption m_QuestTitle = null;	// Menu_Questタイトルオブジェクト
    /// <summary>
    /// Active only when no quest in any balloon of the selected dungeon has a userStatus other than
    /// 9. The check is repeated in OnPressButtonDungeon and in the first-clear gift close callback.
    /// </summary>
    [SerializeField] private exSprite m_LabelSpriteClear = null;
    [SerializeField] private QuestCaption m_SpecialQuestTitle = null;  // Menu_Quest特殊クエスト用タイトルオブジェクト
    public TextMesh m_QuestTitleText = null;                        // Menu_Questタイトルテキスト
    public EX2D_ScrollView_Helper m_QuestScrollViewHelper = null;   // クエストスクロールビューのヘルパー
    public EX2D_ScrollView_Helper m_HelpScrollViewHelper = null;    // ヘルプスクロールビューのヘルパー
    public GameObject m_ListItemQuestPrefab = null;                 // クエストスクロールビューのアイテム
    public GameObject m_ListItemHelpPrefab = null;                  // ヘルプスクロールビューのアイテム
    public GameObject m_ListItemDungeonPrefab = null;               // ダンジョンリストビューのアイテム
    public GameObject m_ListItemDungeonMapPrefab = null;            // ダンジョンマップビューのアイテム
    // リストデータ
    public List<GameObject> m_DungeonListItems = new List<GameObject>();    // ダンジョンリスト
    public List<GameObject> m_QuestListItems = new List<GameObject>();      // クエストリスト
    public List<GameObject> m_HelpListItems = new List<GameObject>();       // ヘルプリスト
    // API Model
    public UserNormalQuestModel m_NormalQuest = null;   // 通常クエスト一覧
    /// <summary>
    /// Replaced on each /quest/speciallist response. Special dungeon buttons carry their list index
    /// in this model as their id, not a dungeon id.
    /// </summary>
    public UserSpecialQuestModel m_SpecialQuest = null; // 特殊クエスト一覧
    /// <summary>
    /// Friend list from /quest/friendlist. CreateFriendOnMap draws one random entry from it, and
    /// OnPressMapFriend passes the full list to the friend panel.
    /// </summary>
    public UserQuestFriendModel m_QuestFriend = null;    // ヘルプフレンド
    /// <summary>
    /// Result of /quest/dungeonlist. Its dungeonids.Count is compared against prev_dungeon_count to
    /// detect a newly unlocked dungeon, and Count-1 is used as the town index and id of the newest
    /// dungeon.
    /// </summary>
    public DungeonidsModel m_AreaModel = null;
    public NormalDungeonModel m_SelectDungeonModel = null;

    /// <summary>
    /// One confirm select button is instantiated per locator on the first LoadAPIData. Later loads
    /// reuse the buttons that already exist.
    /// </summary>
    [SerializeField]
	private Transform[]				m_ConfirmPlayers_Locator	= null;

	/// <summary>
	/// Filled once in locator order. The integers in m_PartySelectedIndex are indexes into this
	/// list, and DrawPlayerModels assigns each button's charaId and model.
	/// </summary>
	List<QuestPartyConfirmSelectButton>	m_ConfirmPlayers = new List<QuestPartyConfirmSelectButton>();

	/// <summary>
	/// The map player is reparented between the globe and town locators by SetMapModelLocator.
	/// BackButtonLogic checks which locator is its parent to decide where back should go.
	/// </summary>
	[SerializeField]private QuestMapCharacter	m_MapPlayer = null;
	[SerializeField]private QuestMapCharacter	m_MapFriend = null;
	[SerializeField]private Transform			m_PlayersLocator_Map = null;
	[SerializeField]private Transform			m_PlayersLocator_Town = null;

	[SerializeField]private ListItemCharacterConfirm m_FriendLocator = null;
	/// <summary>
	/// Set to a clone of the chosen friend only after that friend's resources finish loading. It
	/// stays null when no friend is displayed.
	/// </summary>
	private QuestFriendModel	m_CurrentFriend = null;

	/// <summary>
	/// Copied from the friend list reward. While non-null, the friend bonus effect is shown. The
	/// friend panel's close callback clears it.
	/// </summary>
	private QuestFriendRewardModel	m_QuestFriendReward = null;

	// プレイヤーの並び順を記憶.
	List<int>	m_PartySelectedIndex = new List<int>() { 0, 1, 2 };
	/// <summary>
	/// Prefab that CaptureCharacter instantiates for each capture. Each capture creates its own
	/// instance.
	/// </summary>
	public GameObject ThumbnailCreator;

	/// <summary>
	/// SetBgMask shows this only on the QUESTSELECT, SPECIAL_DUNGEONS and CONFIRM pages.
	/// OnPressButtonRecipe also shows it for as long as the recipe detail panel is open.
	/// </summary>
	[SerializeField]private GameObject bgMask;

	/// <summary>
	/// When set, DrawPlayerModels appends this object's character to the characters it loads for
	/// the confirm ring.
	/// </summary>
	GameObject m_CurrentHelpPlayer = null;
	/// <summary>
	/// ResetValues calls ResetPlayerModels only when this is true. Both OnLoadedData and
	/// ResetValues clear it.
	/// </summary>
	bool m_IsHelp = false;

	/// <summary>
	/// Equipment list from the first request of the load chain. CheckAndWarningFullOfItem compares
	/// the user's box size against its WithoutPlainCount.
	/// </summary>
	private EquipmentsModel	m_EquipmentsModel = null;

	/// <summary>
	/// Character list from /chara/list. It supplies the confirm ring in DrawPlayerModels and the
	/// leader model shown on the map in DrawPlayerModelsMap.
	/// </summary>
	private CharaModels m_CharaModel = null;

	/// <summary>
	/// Built up as the user drills down: dungeon id, then balloon index, then quest id and name.
	/// /quest/battle sends its quest_id and partner_id, and on success this same object becomes
	/// m_PreviousDungeonInfo.
	/// </summary>
	CurrentDungeonInfo m_SelectedDungeonInfo = new CurrentDungeonInfo();

	/// <summary>
	/// Static, so it survives this menu closing and the battle scene loading. LoadAPIData fills it
	/// on first open and uses it to restore the map. HomeButtonLogic and SetTargetPage clear it.
	/// </summary>
	private static CurrentDungeonInfo m_PreviousDungeonInfo = null;

	/// <summary>
	/// Only its id is used. It holds the last pressed town dungeon id so that backing out of
	/// special dungeons inside a town can restore m_SelectedDungeonInfo.dungeon_id.
	/// </summary>
	public EX2D_Button m_PrevButtonDungeon = null;

	/// <summary>
	/// Holds one selection. prev_dungeon_count records the unlocked dungeon count at the time of
	/// the selection, so the next load can tell whether a new dungeon was unlocked since then.
	/// </summary>
	public class CurrentDungeonInfo
	{
		public int dungeon_id;
		public string dungeon_name;
		public int quest_id;
		public string quest_name;
		public int partner_id;
		public int balloon_id;
		public int prev_dungeon_count;

		public CurrentDungeonInfo()
		{
		}

		/// <summary>
		/// Sets partner_id to 0 explicitly and leaves prev_dungeon_count at its default of 0.
		/// </summary>
		public CurrentDungeonInfo( int _dungeon_id, string _dungeon_name, int _quest_id, string _quest_name, int _balloon_id )
		{
			dungeon_id = _dungeon_id;
			dungeon_name = _dungeon_name;
			quest_id = _quest_id;
			quest_name = _quest_name;
			balloon_id = _balloon_id;
			partner_id = 0;
		}
	}

    /// <summary>
    /// Data 
    /// </summary>
    protected override void LoadAPIData()
    {
        // Frees unused assets first, then runs requests strictly nested: equipment, then
        // characters, then dungeon list, then friend list, then map drawing. Each step starts only
        // after the previous one succeeds. On an error LoadingErrorOccured is called and the
        // remaining steps never run. Every m_ConnectCount increment is matched by an
        // m_LoadSuccessCount increment in a later callback.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

		// Dirty対応 初期化時にちょっとずれてる？
		this.transform.localPosition = Vector3.zero;
		// The face menu is opened only if it is not already open, so its header is up before the
		// map appears.
		Menu_Face face = GUIManager.GetMenu<Menu_Face>();
		if (face.CurrentState != State.Opened)
		{
			face.OpenPanel("None");
		}
		// Runs only on the first load. Each button is turned 180 degrees about Y and parked 2000
		// units out on every local axis until DrawPlayerModels fills it.
		if(m_ConfirmPlayers.Count == 0)
		{
			GameObject prefab = Resources.Load("Prefabs/UI/QuestPartyConfirmSelectButton") as GameObject;
			foreach(Transform locator in m_ConfirmPlayers_Locator)
			{
				GameObject obj = Object.Instantiate(prefab)as GameObject;
				obj.name = locator.gameObject.name;
				Transform obj_tf = obj.transform;
				obj_tf.parent = locator;
				obj_tf.ClearLocal();
				m_ConfirmPlayers.Add( obj.GetComponent<QuestPartyConfirmSelectButton>() );
                obj.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
				obj_tf.localPosition = Vector3.one * 2000;
			}
		}

		// リストペインの準備.
		if( m_QuestListDialog == null )
		{
			// The list dialog is created once. It is parented under its locator when one is
			// assigned, otherwise under this menu. Its scroll helper then replaces
			// m_QuestScrollViewHelper, and that scroll view's Panel is set to this controller.
			GameObject s_dialog_list = Instantiate( Resources.Load("Prefabs/UI/Quest/QuestListDialog") as GameObject ) as GameObject;

			if( s_dialog_list != null )
			{
				if( m_QuestListDialogLocator != null )
				{
					s_dialog_list.transform.parent = m_QuestListDialogLocator;
				}
				else
				{
					s_dialog_list.transform.parent = this.transform;
				}

				s_dialog_list.transform.ClearLocal();

				m_QuestListDialog = s_dialog_list.GetComponent<QuestListDialog>();
				m_QuestListDialog.gameObject.SetActive( true );

				if( m_QuestListDialog != null )
				{
					m_QuestScrollViewHelper = m_QuestListDialog.QuestListScrollViewHelper;

					if (m_QuestScrollViewHelper != null)
					{
						m_QuestScrollViewHelper.ScrollView.Panel = this;
					}
				}
			}
		}

        Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Quest_DL);

        // フェース用データの取得
        if( m_FaceParam == null )
        {
			// Loaded once. CreateNormalQuestScrollView maps a balloon's charaId through its
			// QuestCharactreIdList to get the speaker id.
			m_FaceParam = Resources.Load( "Data/UI/UICharaFaceParam" ) as UICharaFaceParam;
        }

        // デフォルトページに戻す
        m_CurrentPage = Page.DUNGEONSELECTMAP;
		// Page and player locator are reset before any request, so every load begins on the globe
		// regardless of where the last session ended.
		SetMapModelLocator( m_PlayersLocator_Map );

		m_QuestTitle.SetActive( false );
        m_ConnectCount++;
		// Equipment is requested first. Its result is only stored here and is read later by
		// CheckAndWarningFullOfItem.
		Singleton<HTTPRequest2>.I.RequestAPI<EquipmentsModel>("/equipment/list", new APISuccess<EquipmentsModel>
			(
	        	( equipments )=>{
					if( equipments.IsError() == true )
					{
						LoadingErrorOccured( equipments );
						return;
					}

					m_EquipmentsModel = equipments;

					Singleton<HTTPRequest2>.I.RequestAPI< CharaModels >("/chara/list", new APISuccess<CharaModels>
						(
				        	( chara_result )=>{
								if( chara_result.IsError() == true )
								{
									LoadingErrorOccured( chara_result );
									return;
								}

								m_CharaModel = chara_result;

						        // ダンジョンリストの取得
						        Singleton<HTTPRequest2>.I.RequestAPI<DungeonidsModel>("/quest/dungeonlist", new APISuccess<DungeonidsModel>
						            (
						            (DungeonidsModel result) =>
						            {
						                var error = result.GetErrorCode();

						                if (error == ErrorCode.NON_ERROR)
						                {
											m_AreaModel = result;

											// The friend list must have arrived before
											// CreateFriendOnMap reads m_QuestFriend, which is why
											// the rest of the setup runs inside this callback.
											GetHelpDataOnce( ()=>{

												CreateFriendOnMap();

						                        // ダンジョンマップの表示
						             			m_MapCtrl.gameObject.SetActive(true);
												m_MapCtrl.Reset();

						                   		// The background is changed only after the leader
						                   		// model has been built, so m_CacheAnimator is set
						                   		// before any MoveMapModel call below.
						                   		DrawPlayerModelsMap( ()=>{

													string bg_str = "01_sky";
						                            Singleton<GUIBgManager>.I.ChangeBGWithNoFade( bg_str, ()=>
						                            {
														// area_num is fixed at 1, so the "D2" format always
														// loads the "_01" world parameter and OpenArea
														// always opens area 1.
														int area_num = 1;
														UIWorldPartsParam world_param = Resources.Load( "Data/UIQuestMap/UIWorldPartsParam_" + area_num.ToString("D2")) as UIWorldPartsParam;

														// The stored parameter is replaced only when a
														// different asset comes back. If a friend is
														// showing, the friend locator then moves to the new
														// parameter's position.
														if( world_param.Equals( m_WorldPartsParam ) == false )
														{
															m_WorldPartsParam = world_param;

						   									// フレンドの配置情報は待機時と街の中で違う = 街の中でフレンドを表示するときにリセットする.
						   									// （フレンドを退避させる場所が無いので）
                                                            if (m_CurrentFriend != null && m_FriendLocator.gameObject.activeSelf == true)
                                                            {
						   										m_FriendLocator.transform.localPosition = m_WorldPartsParam.FriendLocatorPos;
						   									}
						   								}

														m_LoadSuccessCount ++;
                                                        m_ConnectCount++;

														// Must finish before OpenArea, which receives the
														// loaded texture dictionary as its last argument.
														LoadWorldTextureAsset(
															m_WorldPartsParam,
															(  textures )=>
															{
																m_LoadSuccessCount ++;

																// ここまででMenu_Questの表示は終了し読み込みステップへ移行する。
																m_MapCtrl.OpenArea(
																	area_num,
																	m_AreaModel,
																	m_WorldPartsParam,
																	textures );
			                            						m_MapCtrl.SetCurrentParam(-1);
						                            			m_MapCtrl.SetRotateToCurrent( 0.0f );

                                                                SceneSettingModel ssm = Singleton<SceneManager>.I.SceneSettingModel;

                                                                // The number of unlocked dungeons in this response.
                                                                // It is compared with the count saved at the last
                                                                // quest selection.
                                                                int current_dungeon_count = m_AreaModel.dungeonids.Count;

                                                                // 次のクエストを選択した際の描写を開くクエストId
                                                                List<int> target_dungeon_id_list = new List<int>(m_AreaModel.dungeonids);
                                                                // Sorting ascending makes LastOrDefault return the
                                                                // highest id. For example, ids {4,1,3} sort to
                                                                // {1,3,4}, so a first open records dungeon_id 4 with
                                                                // prev_dungeon_count 3. Setting ssm to null then
                                                                // forces the non-restore branch.
                                                                target_dungeon_id_list.Sort( (a,b)=>a-b );
                                                                
                                                                if( m_PreviousDungeonInfo == null )
                                                                {
                                                                    m_PreviousDungeonInfo = new CurrentDungeonInfo();
                                                                    m_PreviousDungeonInfo.dungeon_id = target_dungeon_id_list.LastOrDefault();
                                                                    m_PreviousDungeonInfo.prev_dungeon_count = current_dungeon_count;
                                                                    ssm = null;
                                                                }

                                                                //次のクエスト解放時の状態を開く
																if( m_PreviousDungeonInfo != null &&
                                                                    m_PreviousDungeonInfo.prev_dungeon_count == current_dungeon_count && 
                                                                    ssm != null && ssm.DispPanel == DISP_PANEL_TYPE.QUEST_MENU)
                                                                {
                                                                    // BGの位置を前回のボス位置に変更
                                                                    m_ConnectCount++;
                                                                    // Restore branch, taken only when no dungeon was
                                                                    // unlocked since the last selection and the scene
                                                                    // setting asks for the quest menu. It presses the
                                                                    // previous dungeon's button in code, and the press
                                                                    // callback moves the player into the town.
                                                                    EX2D_Button btn = m_MapCtrl.ButtonDungeonList.Find( (ex)=>ex.id == m_PreviousDungeonInfo.dungeon_id );

                                                                    if( btn != null )
                                                                    {
                                                                        // ボタン行動
                                                                        m_MapCtrl.OnPressDungeon(btn, 0, 0, 0, false, ()=>{
                                                                            m_LoadSuccessCount++;
                                                                            SetMapModelLocator( m_PlayersLocator_Town );  
                                                                        } );

                                                                        //  抑止を入れる.
                                                                        m_MapCtrl.FlickRotate.Enable = false;

                                                                        // The town drag collider is enabled only when there
                                                                        // is no pending reward. With a reward, the gift
                                                                        // dialog below opens first.
                                                                        if( ssm.Reward == null )
                                                                        {
                                                                        	m_DragTown.collider.enabled = true;
                                                                        }
                                                                        else
                                                                        {
                                                                            m_DragTown.collider.enabled = false;
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // When the count grew, the marker at index count-1
                                                                    // is turned off. For example, a previous count of 3
                                                                    // and a current count of 4 disable marker 3.
                                                                    if( m_PreviousDungeonInfo != null &&
                                                                        current_dungeon_count > m_PreviousDungeonInfo.prev_dungeon_count )
                                                                    {
                                                                        m_MapCtrl.SetEnableBrandnew( current_dungeon_count-1, false);
                                                                    }

                                                                   if( m_PreviousDungeonInfo != null )
                                                                   {
                                                                       // Town m_LocalPos is relative to the map locator's
                                                                       // parent, so the parent's position is added. A time
                                                                       // of 0 snaps the player there with no walk.
                                                                       UIQuestTown town = m_WorldPartsParam.TownList.Find( (t)=>t.m_Id == m_PreviousDungeonInfo.dungeon_id );

                                                                       if( town != null )
                                                                       {
                                                                          MoveMapModel(
                                                                              m_PlayersLocator_Map.position,
                                                                              town.m_LocalPos + m_PlayersLocator_Map.parent.position, 0.0f );

                                                                          m_MapCtrl.SetEarthRotate( town.DefaultEarthRotate, 0.0f, null );
                                                                       }
                                                                   }
                                                                   else
                                                                   {
                                                                       MoveMapModel(m_PlayersLocator_Map.position,m_PlayersLocator_Map.position, 0.0f );
                                                                   }
                                                                }

                                                                // リワードデータから、デバイス上での保存データを作成

                                                                RecieveReward( result.rewardItemType, result.rewardItemAttributes, result.questName );
                                                                // Read again after RecieveReward, which may have set
                                                                // a reward on the scene setting.
                                                                ssm = Singleton<SceneManager>.I.SceneSettingModel;

                                                                if( ssm != null && ssm.Reward != null )
                                                                {
                                                                    // All map input stays off while the first-clear gift
                                                                    // dialog is open. The close callback decides which
                                                                    // input comes back.
                                                                    this.ControllerEnabled = false; // 各ページコントローラonChecked up action
                                                            	    m_MapCtrl.FlickRotate.enabled = false;
                                                                    m_MapCtrl.enabled = false;
                                                                    // 報酬
                                                                    OpenGiftItem( Menu_GiftItem.TYPE.FIRST_CLEAR_GIFT, ()=>{

                                                                        // リザルトに飛ぶ場合はコントローラを戻さない
                                                                        if (m_PreviousDungeonInfo != null)
                                                                        {
                                                                            // After a new unlock, or when the previous selection
                                                                            // has no quest name, only the map and flick are
                                                                            // re-enabled and the page returns to the globe. The
                                                                            // menu controller stays disabled on this path.
                                                                            if (m_PreviousDungeonInfo.prev_dungeon_count < current_dungeon_count  || string.IsNullOrEmpty(m_PreviousDungeonInfo.quest_name))
                                                                            {
                                                                                m_MapCtrl.FlickRotate.enabled = true;
                                                                                m_MapCtrl.enabled = true;

                                                                                m_CurrentPage = Page.DUNGEONSELECTMAP;
                                                                                return;
                                                                            }
                                                                        }

                                                                		// Otherwise the player is still in the previous
                                                                		// town, so the controller comes back, the dungeon
                                                                		// title is set and the page becomes BALLOON_SELECT.
                                                                		this.ControllerEnabled = true; // 各ページコントローラonChecked up action
                                                                		m_MapCtrl.enabled = true;

                                                                        var dmdl = m_NormalQuest.dungeons.Find(dmdl_ => dmdl_.id == m_PreviousDungeonInfo.dungeon_id);
                                                                        if( dmdl != null )
                                                                        {
                                                                            // TitleにNextボスである旨を表記なので１ルーチン早い行動を実行する.
                                                                            m_QuestTitle.Text.text = dmdl.name;
                                                                            m_QuestTitle.SetActive( true );

                                                                            m_LabelSpriteClear.gameObject.SetActive(true);
                                                                            foreach( var bll in dmdl.balloons ){
                                                                                var tar = bll.quests.Find(qdm => qdm.userStatus != 9);
                                                                                if(tar != null){
                                                                                    m_LabelSpriteClear.gameObject.SetActive(false);
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }

                                                                    	m_CurrentPage = Page.BALLOON_SELECT;
                                                                    } );
                                                                }

                                                                // m_TargetPage is a one-shot request set before
                                                                // loading. SPECIAL_DUNGEONS opens the special list
                                                                // right after the map is ready, and the request is
                                                                // then reset to TOP so it does not repeat.
                                                                if( m_TargetPage != Page.TOP )
                                                                {
                                                                    if( m_TargetPage == Page.SPECIAL_DUNGEONS )
                                                                    {
                                                                        OnPressSpecialQuestStart();
                                                                    }

                                                                    m_TargetPage = Page.TOP;
                                                                }

																return;
															}
														);
						                            });
					                     		});
											});

											return;
										}

										// Reached only when the dungeon list response carries an
										// error code. The friend list and map steps are skipped.
										LoadingErrorOccured( result );
									}
						    	)
						    );
							}
						)
					);
				}
			)
		);

        // 背景をWorldMapDragController.csのために表示する。
        this.gameObject.SetActive(true);

        // 裏に隠しておく。
        this.gameObject.SetActive(false);
    }

	/// <summary>
	/// Sends the player home when loading fails, running ResetValues once the transition finishes.
	/// </summary>
	protected override bool OnLoadDataFailed()
	{
		ShowHome( ResetValues );
		return true;
	}

    /// <summary>
    /// Unloads every cached world texture, empties the cache and disposes the bundle holder. It
    /// runs before each world load and in ResetValues.
    /// </summary>
    public void ClearWorldTextures()
    {
        if (m_WorldTextureDict.Count > 0)
        {
            // ToList iterates over a copy of the values before the dictionary is cleared.
            m_WorldTextureDict.Values.ToList().ForEach( ( texture ) =>
            {
                if (texture != null)
                {
                    Resources.UnloadAsset(texture);
                    texture = null;
                }
            });
            m_WorldTextureDict.Clear();
        }

        if (m_WorldAssetHold != null)
        {
            m_WorldAssetHold.Dispose();
            m_WorldAssetHold = null;
        }
    }

    /// <summary>
    /// Same cleanup for town textures. The holder dictionary is set to null afterwards, and
    /// LoadTownTextureAsset assigns the loader's result to it again.
    /// </summary>
    public void ClearTownTextures()
    {
        if( m_TownTextureDict.Count > 0 )
        {
            m_TownTextureDict.Values.ToList().ForEach( ( texture ) =>
            {
                if (texture != null)
                {
                    Resources.UnloadAsset(texture);
                    texture = null;
                }
            });
            m_TownTextureDict.Clear();
        }

        if (m_TownAssetHoldDict != null)
        {
            m_TownAssetHoldDict.Values.ToList().ForEach((holder) =>
            {
                if (holder != null)
                {
                    holder.Dispose();
                    holder = null;
                }
            });
            m_TownAssetHoldDict = null;
        }
    }

    /// <summary>
    /// A null parameter calls back with null. Otherwise the cache is cleared, the parameter's
    /// bundle is loaded, and the cache is filled with the bundle's main texture plus every town
    /// texture the bundle contains. When the bundle path is empty nothing is queued, so onComplete
    /// is not invoked.
    /// </summary>
    public void LoadWorldTextureAsset(UIWorldPartsParam param, System.Action<Dictionary<string, Texture2D>> onComplete)
    {
		if( param == null) {
			if (onComplete != null) {
				onComplete (null);
			}
			return;
        }

		ClearWorldTextures();

		List< LoadCommand > loadCommands = new List<LoadCommand>();

        // World
        string bundle_dir = param.AssetBundlePath;
        if (!string.IsNullOrEmpty(bundle_dir))
        {
            loadCommands.Add(new LoadCommand(bundle_dir, 1));
        }

        //Load
        if (loadCommands.Count > 0)
        {
            Singleton<ResourceManager>.I.Load(
                loadCommands,
            (newResources) =>
            {
                // The loader result is keyed by the same bundle path that was queued.
                m_WorldAssetHold = newResources[bundle_dir];
                string key = param.ID.ToString();

                Texture2D tex = m_WorldAssetHold.Resource as Texture2D;

                if (tex != null)
                {
                    // Keys are the parameter ID followed by the texture name. For example, ID 1
                    // with texture "sky" gives "1sky". No duplicate check is needed because the
                    // dictionary was just cleared.
                    m_WorldTextureDict.Add( key + tex.name, tex);
                }

                for (int i = 0; i < param.TownList.Count; ++i)
                {
                    var townData = param.TownList[i];
                    if (m_WorldAssetHold.Contains(townData.m_TextureName))
                    {
                        var texture = m_WorldAssetHold.Load(townData.m_TextureName) as Texture2D;
                        // A town texture that shares a name already in the dictionary is skipped
                        // rather than overwriting the first entry.
                        if (texture && !m_WorldTextureDict.ContainsKey(key+townData.m_TextureName))
                        {
                            m_WorldTextureDict.Add(key +  townData.m_TextureName, texture);
                        }
                    }
                }

                if (onComplete != null)
                {
                    onComplete(m_WorldTextureDict);
                }
            }
            );
        }
    }

    /// <summary>
    /// Calls back false when no world parameter is loaded or no town has this dungeon id. It calls
    /// back true without reloading when the area and dungeon match the last load. When the callback
    /// is null, that early return is not taken and the town is cleared and loaded again.
    /// </summary>
    public void LoadTownTextureAsset(int area_id, int dungeon_id, System.Action<bool> onComplate )
    {
		if( m_WorldPartsParam == null ) {
			if (onComplate != null) {
				onComplate(false);
			}
			return;
		}

        List<LoadCommand> loadCommands = new List<LoadCommand>();

        // Town bundle paths are stored relative to this prefix.
        string bundle_dir = "world/";

        UIQuestTown town_param = m_WorldPartsParam.TownList.Find( (t)=>t.m_Id == dungeon_id );
        if( town_param == null ){
            if (onComplate != null) {
                onComplate(false);
            }
            return;
        }

        // Areaやクエストが変わっていない場合
        if (m_PrevLoadedAreaId == area_id &&
            m_PrevLoadedDungeonId == dungeon_id)
        {
            if (onComplate != null)
            {
                onComplate(true);
                return;
            }
        }

        // The ids are recorded before the bundle loads, so a second call for the same town during
        // the load reports true at once.
        m_PrevLoadedAreaId = area_id;
        m_PrevLoadedDungeonId = dungeon_id;

        ClearTownTextures();

        UITownPartsParam town = town_param.m_PartsParam;

        if (!string.IsNullOrEmpty(town.TargetBundlePath))
        {
            loadCommands.Add(new LoadCommand(bundle_dir + town.TargetBundlePath, 1));
        }

        //Load
        if (loadCommands.Count > 0)
        {
            Singleton<ResourceManager>.I.Load(
                loadCommands,
            (newResources) =>
            {
                m_TownAssetHoldDict = newResources;

                if (!string.IsNullOrEmpty(town.TargetBundlePath))
                {
                    // The first object whose texture name contains "main" is treated as the
                    // bundle's main resource. Every other object is loaded from the bundle by its
                    // own name.
                    UITownPartsParam.PickObj mainTexture
                        = town.ObjList.Find((obj) => obj.TextureName.IndexOf("main") >= 0);

                    ResourceHolder townAssetHolder = newResources[bundle_dir + town.TargetBundlePath];
                    for (int i = 0; i < town.ObjList.Count; ++i)
                    {

                        // Keys are the two-digit area, then the two-digit dungeon, then the
                        // texture name. For example, area 1, dungeon 3 and "main_bg" give
                        // "0103main_bg".
                        string area_key = area_id.ToString("D2");
                        string dungeon_key = dungeon_id.ToString("D2");
                        if( town.ObjList[i].Equals(mainTexture))
                        {
                            Texture2D tex = townAssetHolder.Resource as Texture2D;
                            if (tex != null)
                            {
                                if (!m_TownTextureDict.ContainsKey(area_key + dungeon_key + town.ObjList[i].TextureName))
                                {
                                    m_TownTextureDict.Add(area_key + dungeon_key + town.ObjList[i].TextureName, tex);
                                }
                            }
                            continue;
                        }

                        if (townAssetHolder.Contains(town.ObjList[i].TextureName))
                        {
                            var town_tex = townAssetHolder.Load(town.ObjList[i].TextureName) as Texture2D;
                            if (town_tex && !m_TownTextureDict.ContainsKey(area_key + dungeon_key + town.ObjList[i].TextureName))
                            {
                                m_TownTextureDict.Add(area_key + dungeon_key + town.ObjList[i].TextureName, town_tex);
                            }
                        }
                    }
                }

                if (onComplate != null)
                {
                    onComplate(true);
                }
            }
            );
        }
    }

    /// <summary>
    /// Runs after the load chain finishes. It hides every sub-panel, sets up the footer and special
    /// button, places the map locator and camera, opens the unlocked routes and pops in the
    /// new-dungeon markers.
    /// </summary>
    protected override void OnLoadedData()
    {
		Singleton<GUIManager>.I.DispLoadingTips(false, null);

        // 非選択状態にしておく
        m_Confirm.SetActive(false);
        m_HelpSelect.SetActive(false);
        m_QuestSelect.SetActive(false);
        m_SpecialButton.SetActive(false);
        m_SpecialQuestTitle.SetActive(false);

        SetTitle();
        SetBgMask();

        // TownのBGの初期化
        Material sky_mat = new Material(m_TownBgSky.renderer.sharedMaterial);
        // A new Material copied from the shared one is assigned, so later changes to the sky
        // affect only this renderer and not the shared asset.
        m_TownBgSky.renderer.material = sky_mat;

        GUIManager.SetFooterKey("Quest");
        // The footer's back button routes to BackButtonLogic and its home button to
        // HomeButtonLogic.
        GUIManager.OpenFooter(this, BackButtonLogic, () => HomeButtonLogic());

		// 選択項目サムネイルの初期化.
		m_IsHelp = false;

        ShowSpecialButton();

        bgMask.SetActive(false);

        Singleton<DataTransferManager>.I.BattleType = DataTransferManager.BATTLE_TYPE.NORMAL;

        // リスタート時
        if (m_PlayersLocator_Map.name.Equals("MapPlayer"))
        {
			// The rename makes this block run only once per locator object. Later loads keep
			// whatever position the locator has.
			m_PlayersLocator_Map.name = "MapPlayer_moved";
			m_PlayersLocator_Map.position = m_MapCtrl.MapPlayerLocatorAreaDef.position;
			m_PlayersLocator_Map.transform.localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, 180f, 0));
        }
		// The map locator is shown and the town locator is scaled to zero, so the town model stays
		// hidden until a town is entered.
		m_PlayersLocator_Map.transform.localScale = Vector3.one;
		m_PlayersLocator_Town.transform.localScale = Vector3.zero;


		// The camera's default position is saved before it moves to the open position. Close puts
		// it back.
		m_PCameDefPos = m_MapCtrl.GUICamera.transform.localPosition;

		// 地球開いた状態で表示する
		m_MapCtrl.GUICamera.transform.localPosition = m_PCameOpenPos;
		m_MapCtrl.GetRoot(Vector3.zero,Vector3.zero); // 最後のボスの位置が分からないので見通しを開く
		OnOrientationChanged( Singleton<OrientationManager>.I.CurrentMode );

        // エリアを開ける
        var current_dungeon_count = m_AreaModel.dungeonids.Count;
        // Each index is opened at idx-1 when there is no previous info, when the count is
        // unchanged, or when idx is below the count. For example, with count 4 and previous count
        // 3, indexes 2 and 3 open and index 4 stays shut.
        m_MapCtrl.OpenRootIdxList.ForEach( (idx)=>{
			if (m_PreviousDungeonInfo == null || ( m_PreviousDungeonInfo != null && ( m_PreviousDungeonInfo.prev_dungeon_count == current_dungeon_count || idx < current_dungeon_count )))
			{
				m_MapCtrl.OpenRoot( idx - 1, 0.0f, null);
			}
        });

        // 最初のクエストを一時非表示にしておく
        foreach (var tne in m_MapCtrl.TownBrandnewList)
        {
            // Markers start with zero x and y scale and grow to 1 over 0.5 seconds with an
            // overshoot ease.
            tne.transform.localScale = new Vector3(0, 0, 1);
            iTween.ScaleTo(tne.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.5f, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeOutBack));
        }

		// The friend bonus effect is created once, attached to the map friend and tilted 270
		// degrees about X. CreateFriendOnMap and OnPressMapFriend toggle it afterwards.
		if( m_MapFriendEff == null )
		{
			GameObject eff_prefab = Resources.Load("Effects/UI_Eff/FriendBonus_UI_Eff")as GameObject;
			if( eff_prefab != null)
			{
				GameObject eff = Object.Instantiate( eff_prefab) as GameObject;
				if( eff != null )
				{
					Transform eff_trf = eff.transform;
					eff_trf.parent = m_MapFriend.transform;
					eff_trf.localPosition = Vector3.zero;
					eff_trf.localRotation = Quaternion.AngleAxis( 270f, Vector3.right );
					eff_trf.localScale = Vector3.one;

					m_MapFriendEff = eff;
				}
			}
		}
    }

	/// <summary>
	/// Acts only when the previous dungeon id is at least 0, the previous count is positive and the
	/// count has grown. The globe turns halfway from the previous town to the newest town (count-1)
	/// over one second with input locked. Then the root from the previous dungeon opens, the new
	/// marker is enabled and the player walks to the newest town.
	/// </summary>
	private void OpenRootToDungeon()
	{
		var current_dungeon_count = m_AreaModel.dungeonids.Count;

		if(m_PreviousDungeonInfo.dungeon_id >= 0&&
			m_PreviousDungeonInfo.prev_dungeon_count>0&&
			current_dungeon_count > m_PreviousDungeonInfo.prev_dungeon_count)
		{
			UIWorldPartsParam param = WorldPartsParam;
			UIQuestTown t_1 = param.TownList.Find( (t)=>t.m_Id == m_PreviousDungeonInfo.dungeon_id );
			UIQuestTown t_2 = param.TownList.Find( (t)=>t.m_Id == current_dungeon_count-1 );
			//地球ごとぐるぐるさせていい感じになるように見せる

			Vector3 t_1_rot = t_1.DefaultEarthRotate;
			Vector3 t_2_rot = t_2.DefaultEarthRotate;

			Vector3 move_rot = t_2_rot - t_1_rot;

			//  2点間の距離が180度以上ならよそから回りこむ
			if( move_rot.x > 180 ) move_rot.x -= 360;
			if( move_rot.y > 180 ) move_rot.y -= 360;
			if( move_rot.z > 180 ) move_rot.z -= 360;

			this.ControllerEnabled = false;
			m_MapCtrl.ControllerEnabled = false;
			m_MapCtrl.FlickRotate.Enable = false;

			// 地球回す
			m_MapCtrl.SetEarthRotate(  t_1_rot + (move_rot/2.0f), 1.0f, ()=>{
				this.ControllerEnabled = true;
				m_MapCtrl.ControllerEnabled = true;
				m_MapCtrl.FlickRotate.Enable = true;

				m_MapCtrl.OpenRootIdxList.ForEach( (idx)=>{
					if( idx - 1 == m_PreviousDungeonInfo.dungeon_id )
					{
						m_MapCtrl.OpenRoot( idx-1,0.5f, ()=>{
							m_MapCtrl.SetEnableBrandnew( m_AreaModel.dungeonids.Count-1, true );
							MoveMapModel(
								m_PlayersLocator_Map.position,
								t_2.m_LocalPos + m_PlayersLocator_Map.parent.position, 1f );
						});
					}
				});
				// The list is cleared right after the loop, so each root opens only once.
				m_MapCtrl.OpenRootIdxList.Clear();
			});
		}
	}

    #region Show / Hide Interface

    /// <summary>
    /// Places the player instantly at the newest town (index count-1) and makes that town current.
    /// It also resets the town drag with its collider off. Flicking is turned on unless the scene
    /// setting asks for the quest menu, which is the restore case.
    /// </summary>
    public override void OnOpened()
	{
        // Read before base.OnOpened runs.
        int current_dungeon_count = m_AreaModel.dungeonids.Count;

        base.OnOpened();
		Singleton<GUIManager>.I.DispLoadingTips(false, null);

        base.StartCoroutine(Singleton<UITutorialManager>.I.OpenTutObjects(this, 0.5f));

        SceneSettingModel ssm = Singleton<SceneManager>.I.SceneSettingModel;
        if (ssm == null || ssm.DispPanel != DISP_PANEL_TYPE.QUEST_MENU)
        {
        	m_MapCtrl.FlickRotate.Enable = true;
        }

		m_MapCtrl.ControllerEnabled =true;

		MoveMapModel(
			m_PlayersLocator_Map.position,
			WorldPartsParam.TownList[current_dungeon_count-1].m_LocalPos + m_PlayersLocator_Map.parent.position, 0f );

		m_MapCtrl.SetCurrentParam(current_dungeon_count-1);
        m_MapCtrl.SetRotateToCurrent( 0.0f );
		m_DragTown.Reset();
		m_DragTown.collider.enabled = false;
		m_DragTown.gameObject.SetActive(true);
    }

    /// <summary>
    /// If the gift menu cannot be found, onClose runs immediately, so callers continue either way.
    /// </summary>
    public void OpenGiftItem( Menu_GiftItem.TYPE type, System.Action onClose )
    {
        Menu_GiftItem menu = GUIManager.GetMenu<Menu_GiftItem>();
        if (menu != null)
        {
            menu.OpenPanel(type, () =>
            {
                if (onClose != null)
                {
                    onClose();
                }
            });
            return;
        }

        if (onClose != null)
        {
            onClose();
        }
    }

    /// <summary>
    /// Also calls Close, which restores the camera position, destroys the map player's generator
    /// and closes the footer.
    /// </summary>
    public override void ClosePanel(string animationName = "None")
    {
        base.ClosePanel(animationName);
        Close(animationName);
    }

    public override void Close(string animationName)
    {
		base.Close(animationName);
		m_MapCtrl.GUICamera.transform.localPosition = m_PCameDefPos;
		m_MapPlayer.DestryCharacterGenerator();
        GUIManager.CloseFooter();
    }

    /// <summary>
    /// ResetValues runs after the base close, so every list and texture is dropped once the menu is
    /// closed.
    /// </summary>
    public override void OnClosed()
    {
        base.OnClosed();
        ResetValues();
    }

	public override void OnEscape()
	{
		BackButtonLogic();
	}

    #endregion

	/// <summary>
	/// Drags are ignored and false is returned while the gift menu is visible. On the balloon page
	/// the drag moves the town; on any other page pinch is turned off. The quest list scrolls on
	/// the QUESTSELECT and SPECIAL_DUNGEONS pages, and the help list scrolls whenever it is
	/// visible.
	/// </summary>
	protected override bool OnTouchMoved (Vector3 inputPosition, Vector3 aDeltaPosition)
	{
		if( CacheGift != null )
		{
			if( CacheGift.gameObject.activeSelf == true )
			{
				return false;
			}
		}

		// ドラッグ処理
		if( m_CurrentPage == Page.BALLOON_SELECT )
		{

			m_DragTown.Drag( aDeltaPosition );

		}else{
			m_Pinch.Enable = false;
		}

		// スクロールビュー
		if (m_QuestSelect.activeSelf)
		{
			switch (m_CurrentPage)
			{
			case Page.QUESTSELECT:
			case Page.SPECIAL_DUNGEONS:
				{
                    m_QuestScrollViewHelper.ScrollView.Scroll(inputPosition, aDeltaPosition);
                    break;
				}
			}

		}

		if (m_HelpSelect.activeSelf)
		{
			m_HelpScrollViewHelper.ScrollView.Scroll(inputPosition, aDeltaPosition);
		}

		return true;
	}

    /// <summary>
    /// The button appears only when the quest tutorial is done or skipped and the dungeon list has
    /// specialFlag set. It then pops from zero to full scale over 0.3 seconds.
    /// </summary>
    public void ShowSpecialButton()
    {
        bool amari_panel_check = Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.QUEST) || Singleton<UITutorialManager>.I.m_IsSkip;
        if (amari_panel_check == false)
        {
            m_SpecialButton.SetActive(false);
            return;
        }

        if (m_AreaModel == null || m_AreaModel.specialFlag == false)
        {
            m_SpecialButton.SetActive(false);
            return;
        }

        m_SpecialButton.SetActive(true);
        m_SpecialButton.transform.localScale = Vector3.zero;
        iTween.ScaleTo(m_SpecialButton, iTween.Hash("scale", Vector3.one, "islocal", true, "easetype", iTween.EaseType.easeInOutQuart, "time", 0.3f));
    }

    /// <summary>
    /// Shrinks the button over 0.2 seconds and deactivates it at the end. Without specialFlag it
    /// deactivates at once with no animation.
    /// </summary>
    public void HideSpecialButton()
    {
        if (m_AreaModel == null || m_AreaModel.specialFlag == false)
        {
            m_SpecialButton.SetActive(false);
            return;
        }

        iTween.ScaleTo(m_SpecialButton, iTween.Hash("scale", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeInOutQuart, "time", 0.2f, "oncomplete", (System.Action)(() => m_SpecialButton.SetActive(false))));
    }

	/// <summary>
	/// Clears the battle request lock first. If the gift menu is open, home only closes it.
	/// Otherwise the previous dungeon is forgotten so the next open starts at the highest dungeon,
	/// input is locked, the town tween stops and ResetValues runs when the transition to Home ends.
	/// </summary>
	void HomeButtonLogic()
	{
		LockQuestBattleRequest = false;
		if( GUIManager.GetMenu<Menu_GiftItem>().gameObject.activeInHierarchy == true )
		{
			GUIManager.GetMenu<Menu_GiftItem>().OnEscape();
			return;
		}
	    // リストをクリアしてホームに戻る
	    m_PreviousDungeonInfo = null;

		this.ControllerEnabled = false;
		m_MapCtrl.ControllerEnabled = false;
		m_MapCtrl.FlickRotate.Enable = false;
		//フリックまわりを停止
		iTween.Stop( m_PlayersLocator_Town.gameObject);
		m_MapCtrl.SetTownLocalPosCurrent(Vector3.zero);

		Singleton<GUIBgManager>.I.Transition
			(
				this,
				GUIManager.GetMenu<Menu_Home>(),
				() => { ResetValues(); },
				null,
				"bg_02",
				false
			);
	}

	/// <summary>
	/// Returns the menu to TOP and destroys the generated list objects. It also releases the map,
	/// town and textures, and sets the load ids to -1 and the world parameter to null so the next
	/// load rebuilds everything.
	/// </summary>
	public void ResetValues()
	{
        m_CurrentPage = Page.TOP;

		if (m_IsHelp)
		{
			ResetPlayerModels();
		}

		m_IsHelp = false;

		ClearDungeonMap();

        // メニューリストに生成したオブジェクトを削除する
        foreach (GameObject obj in m_QuestListItems)
        {
            Destroy(obj);
        }

        foreach (GameObject obj in m_HelpListItems)
        {
            Destroy(obj);
        }

        // リストの初期化
		m_DungeonListItems.Clear();
		m_QuestListItems.Clear();
		m_HelpListItems.Clear();

		m_HelpScrollViewHelper.Clear( true, false );

		m_QuestScrollViewHelper.Clear( true, false );

		HideSpecialButton();

        m_MapCtrl.ReleaseDungeonList();
        m_MapCtrl.DestroyTown();

		// ここでリセット.
		m_MapCtrl.Reset();


        m_MapCtrl.ControllerEnabled = true;
		m_MapCtrl.ClearCameraSeting();

        ClearWorldTextures();
        ClearTownTextures();

        // リセットして保存する
        m_PrevLoadedAreaId = -1;
        m_PrevLoadedDungeonId = -1;
        m_WorldPartsParam = null;
	}

    public override void OnButtonLongPressed(EX2D_Button iButton)
    {
    }

	/// <summary>
	/// NORMAL mode finds the dungeon by id, takes the balloon by index and then the quest by id.
	/// SPECIAL mode takes the dungeon by list index. Returns null when no quest has the given id.
	/// </summary>
	QuestDataModel GetQuestDataModel (Mode mode, int dungeonId, int balloonId, int questId)
	{
		List<QuestDataModel> quests = null;
		switch( mode )
		{
		case Mode.NORMAL:
			quests = m_NormalQuest.dungeons.Find(d=>d.id == dungeonId).balloons[balloonId].quests;
			break;

		case Mode.SPECIAL:
			quests = m_SpecialQuest.dungeons[dungeonId].quests;
			break;
		}

		var questData = quests.Where(q=>q.id==questId).FirstOrDefault();

		return questData;
	}

    /// <summary>
    /// Ignores every press while the gift menu is visible. During a tutorial only the expected
    /// button passes. The press is then routed by alias name, and any button whose object name
    /// contains "Player" is also treated as a confirm party slot.
    /// </summary>
    public override void OnButtonPressed(EX2D_Button iButton)
    {
		if (CacheGift != null)
		{
			if (CacheGift.gameObject.activeSelf == true )
			{
				return;
			}
		}

		// チュートリアル中で、指定のメニュー以外+指定のボタン以外押せなくする処理
		if( Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType(), string.Empty) == true )
		{
			// Quest and help buttons are ignored while their list is scrolling. The balloon and
			// quest tutorial steps are advanced in their own handlers, and every other expected
			// button advances the tutorial here.
			if( Singleton<UITutorialManager>.I.IsMatchButton( iButton.name ) == false )
			{
				// 指定のボタン以外は無視する
				return;
			}
			else
			{
				// 指定のボタン
				if( iButton.name.Equals("ButtonQuest") == true )
				{
					if( this.m_QuestScrollViewHelper.ScrollView.IsScrolling() == true )
					{
						return;
					}
				}
				else if( iButton.name.Equals("ButtonHelp") == true )
				{
					if( this.m_HelpScrollViewHelper.ScrollView.IsScrolling() == true )
					{
						return;
					}
				}
				else if( iButton.name.Equals("ButtonBalloon") == true )
				{

				}
				else{
					Singleton<UITutorialManager>.I.Next();
				}
			}
		}

        string btnAliasName = iButton.GetAliasNameOrObjectName();

        switch (btnAliasName)
        {
            case "MapFriend":
                {
                    OnPressMapFriend();
                }
                break;

            case "ButtonQuestStart":
                {
                    OnPressButtonQuestStart();
                    break;
                }

            case "SpecialQuestStart":
                {
                    OnPressSpecialQuestStart();
                    break;
                }

            case "ButtonSpecialDungeon":
				{
                    OnPressButtonSpecialDungeon(iButton);
                    break;
                }

			case "ButtonDungeon":
				{
					OnPressButtonDungeon(iButton);
					break;
				}

			case "ButtonBalloon":
				{
                    OnPressButtonBalloon(iButton);
		            break;
				}

            case "ButtonQuest":
                {
                    OnPressButtonQuest(iButton);

					break;
				}

            case "ButtonRecipe":
                {

                    OnPressButtonRecipe();
                    break;
                }
            default:
                break;
        }

        // This check is on the object name and runs after the alias switch, independent of which
        // case matched.
        if (iButton.name.Contains("Player"))
        {
			OnPressButtonConfirmPlayerSelect( iButton.name );
		}
    }

    /// <summary>
    /// Locks map and menu input and hides the bonus effect while the friend panel is open. Closing
    /// the panel restores input and clears the friend reward.
    /// </summary>
    void OnPressMapFriend()
    {
        var menu = GUIManager.GetMenu<Menu_MapFriend>();
        if (menu != null)
        {
            this.ControllerEnabled = false;
            m_MapCtrl.ControllerEnabled = false;
            m_MapCtrl.FlickRotate.Enable = false;
            m_MapFriendEff.SetActive(false);
            menu.OpenPanel(this, m_CurrentFriend, m_QuestFriend.friends, m_QuestFriendReward, () =>
            {
                this.ControllerEnabled = true;
                m_MapCtrl.ControllerEnabled = true;
                m_MapCtrl.FlickRotate.Enable = true;
                m_QuestFriendReward = null;
            });
        }
    }

    /// <summary>
    /// Refreshes the user's data first and rejects a quest that needs more action than the user's
    /// maximum. It then fetches the extended data, repeats the maximum check with a different
    /// message and hands off to GetBattleData.
    /// </summary>
    void OnPressButtonQuestStart()
    {
		Singleton<GUIManager>.I.DispConnecting(true,true,LayerMaskDef.GUI);

		RequestMy( (UserMyModel userMyModel)=>{
			Singleton<GUIManager>.I.DispConnecting(true,true,LayerMaskDef.GUI);

			var quest = GetQuestDataModel (m_CurrentMode, m_SelectedDungeonInfo.dungeon_id, m_SelectedDungeonInfo.balloon_id, m_SelectedDungeonInfo.quest_id);

			if( quest.requiredAction > userMyModel.my.maxAction){
				Dialog.OKDialog( Message.Common_msg.QUEST_OVER_MAX_ACTION );
				return;
			}

			RequestMyExt(  (UserMyExtModel userMyExtModel)=>{
				if( userMyModel.my.maxAction < quest.requiredAction )
				{
					Dialog.Open( "ScaleIn", GameString.GetString(Message.Common_msg.ERROR_012004), EX2D_DialogType.OK, null, null );
					return;
				}
                GetBattleData(quest, userMyModel.my, userMyExtModel.myExt);
			});
		});
    }

    /// <summary>
    /// Locks input and parks the page on MOVING while /quest/speciallist is requested. On success
    /// it replaces the dungeon list with special dungeons and switches to SPECIAL mode. An
    /// ERR_UNKNOWN error goes to the opening menu.
    /// </summary>
    void OnPressSpecialQuestStart()
    {
		this.ControllerEnabled = false;

        if (m_MapCtrl != null)
		{
			m_MapCtrl.ControllerEnabled = false;
			m_Balloon.SetActiveBalloons( false );
			m_MapCtrl.SetTownLocalPosCurrent( m_TownOffset );
		}

		m_CurrentPage = Page.MOVING;

        Singleton<HTTPRequest2>.I.RequestAPI<UserSpecialQuestModel>( "/quest/speciallist",new APISuccess<UserSpecialQuestModel>
	        	(
	            ( result )=>
	            {
					// The controller is re-enabled on any response, whether it succeeded or
					// failed.
					this.ControllerEnabled = true;
                    var error = result.GetErrorCode();

                    if (error == ErrorCode.NON_ERROR)
                    {
						m_SpecialQuest = result;

						foreach ( var dw in m_DungeonListItems)
						{
							Destroy(dw);
						}

			            m_DungeonListItems.Clear();
			            m_CurrentPage = Page.SPECIAL_DUNGEONS;
			            m_CurrentMode = Mode.SPECIAL;


			            m_QuestSelect.SetActive(true);
						string sp_just_msg = string.Empty;
						if( !string.IsNullOrEmpty(m_SpecialQuest.msg))
						{
							sp_just_msg = m_SpecialQuest.msg;
						}

						m_QuestListDialog.SetData( QuestListDialog.HEAD_CM_EVENT,string.Empty, sp_just_msg, 9);

			            m_QuestTitle.gameObject.SetActive(false);

			            // Both the flag and the component are turned off, so the globe cannot
			            // rotate while the special list is up.
			            m_MapCtrl.FlickRotate.Enable = false;
            			m_MapCtrl.FlickRotate.enabled = false;

						CreateSpecialDungeonScrollView(m_SpecialQuest);

                        // 特殊クエストボタンを隠す
                        HideSpecialButton();

                        SetTitle();
                        SetBgMask();
                    }
                    else
                    {
                        Dialog.ErrorDialog(result, (errorCode) =>
                        {
                            if (errorCode == ErrorCode.ERR_UNKNOWN)
                            {
                				Singleton<GUIBgManager>.I.Transition( this, GUIManager.GetMenu<Menu_Opening>(),ResetValues );
                            }
                        });
                    }
            	}
			)
        );
    }

    /// <summary>
    /// iButton.id is the dungeon's index in m_SpecialQuest.dungeons, set from the loop counter in
    /// CreateSpecialDungeonScrollView. balloon_id is -1 because special quests have no balloons.
    /// </summary>
    private void OnPressButtonSpecialDungeon(EX2D_Button iButton)
    {
		// A press that lands while the list is still scrolling is ignored.
		if( this.m_QuestScrollViewHelper.ScrollView.IsScrolling() == true )
		{
			return;
		}

		SetTitle();
		SetBgMask();
		SetCaption( true, GameString.GetString(Message.Common_msg.QUEST_SPECIAL) ); // Special
		foreach (GameObject dw in m_DungeonListItems)
		{
			Destroy(dw);
		}
		m_DungeonListItems.Clear();

		m_CurrentPage = Page.QUESTSELECT;

		m_QuestSelect.SetActive(true);

		if( !string.IsNullOrEmpty( m_SpecialQuest.dungeons[iButton.id].msg ) )
		{
			m_QuestListDialog.SetSpeechText( m_SpecialQuest.dungeons[iButton.id].msg );
		}

		CreateSpecialQuestScrollView( m_SpecialQuest.dungeons[iButton.id].quests , m_SpecialQuest.dungeons[iButton.id].name);

		m_SelectedDungeonInfo = new CurrentDungeonInfo();
        m_SelectedDungeonInfo.dungeon_id = iButton.id;
        m_SelectedDungeonInfo.dungeon_name = m_SpecialQuest.dungeons[iButton.id].name;
		m_SelectedDungeonInfo.balloon_id = -1;
        m_SelectedDungeonInfo.prev_dungeon_count = 0;

        HideSpecialButton();

		m_MapCtrl.ControllerEnabled = false;
		m_MapCtrl.FlickRotate.Enable = false;
    }

	/// <summary>
	/// iButton.id is a dungeon id here. It is kept in m_PrevButtonDungeon, the page moves to
	/// BALLOON_SELECT, the player goes to the town locator and the title shows the dungeon's name.
	/// </summary>
	private void OnPressButtonDungeon(EX2D_Button iButton)
	{
		m_PrevButtonDungeon.id = iButton.id;
		foreach (GameObject dw in m_DungeonListItems)
		{
			Destroy(dw);
		}
		m_DungeonListItems.Clear();

        m_CurrentPage = Page.BALLOON_SELECT;
        m_CurrentMode = Mode.NORMAL;


		if( m_SelectedDungeonInfo == null )
		{
			m_SelectedDungeonInfo = new CurrentDungeonInfo();
		}

		// A fresh list replaces the old reference. The old objects are not destroyed here.
		m_QuestListItems = new List<GameObject>();

		m_QuestSelect.SetActive(false);

		m_QuestTitle.SetActive( true );

		m_MapCtrl.FlickRotate.Enable = false;
		SetMapModelLocator( m_PlayersLocator_Town );

		NormalDungeonModel dmdl = m_NormalQuest.dungeons.Find(dmdl_ => dmdl_.id == iButton.id);

		if( dmdl != null )
		{
			m_QuestTitle.Text.text = dmdl.name;
			m_QuestTitle.SetActive( true );

			m_LabelSpriteClear.gameObject.SetActive(true);
			foreach( var bll in dmdl.balloons ){
				var tar = bll.quests.Find(qdm => qdm.userStatus != 9);
				if(tar != null){
					m_LabelSpriteClear.gameObject.SetActive(false);
					break;
				}
			}
		}

        // The town locator stays at zero scale until later steps show it.
        m_PlayersLocator_Town.localScale = Vector3.zero;
        SetTitle();
        SetBgMask();
    }

	/// <summary>
	/// Counts as a tap only if the pointer moved at most 10 times (aspect ratio / 0.5625). For
	/// example, a 1080x1920 screen allows 10 units and a 1920x1080 screen about 31.6. Taps are also
	/// ignored while the walk flag AttackWait is set.
	/// </summary>
	private void OnPressButtonBalloon(EX2D_Button iButton)
	{
		if( ( this.mPrevInputPosition - this.mBeginInputPosition).magnitude > 10 * (( (float)Screen.width/(float)Screen.height)/0.5625f))
		{
			return;
		}

		// キャラが反対になるのを防ぐ
		if( m_CacheAnimator.GetBool("AttackWait") == true )
		{
			return;
		}

        m_CurrentPage = Page.QUESTSELECT;
        m_CurrentMode = Mode.NORMAL;

		int dungeon_id = m_SelectedDungeonInfo.dungeon_id;

		if( dungeon_id>= m_NormalQuest.dungeons.Count)
		{
			dungeon_id=0;
		}

		ListItemQuestBalloon item_balloon = iButton.GetComponent<ListItemQuestBalloon>();

		// The balloon index comes from the list item, and the dungeon count is saved so the next
		// load can spot a new unlock.
		m_SelectedDungeonInfo.balloon_id = item_balloon.BalloonId;
		m_SelectedDungeonInfo.prev_dungeon_count = m_AreaModel.dungeonids.Count;

		m_QuestTitle.SetActive( false );
		m_SpecialQuestTitle.SetActive( false );

		this.ControllerEnabled = false;
		m_MapCtrl.ControllerEnabled = false;

		GUIManager.GetMenu<Menu_Footer>().ControllerEnabled = false;

		Vector3 vec1 = m_PlayersLocator_Town.position;
		Vector3 vec2 = iButton.transform.position;
		Vector3 target_vec =  vec2 + (vec2-vec1).normalized * -80.0f;

		target_vec.y = vec2.y - 100f;
		target_vec.z = vec2.z - 30.0f;

		//リストを開く前に屋敷が開かないように。
		m_PlayersLocator_Town.localScale = Vector3.zero;

        HideSpecialButton();

        // Both actions are invoked immediately below, close first and then open, so the list
        // builds in the same frame as the tap.
        System.Action CloseAction = ( ()=>{

			this.ControllerEnabled = true;
			m_MapCtrl.ControllerEnabled = false;

			GUIManager.GetMenu<Menu_Footer>().ControllerEnabled = true;

			m_PlayersLocator_Town.localScale = Vector3.zero;
			m_PlayersLocator_Town.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));

			m_CacheAnimator.SetBool("AttackWait",false);
			m_CacheAnimator.SetBool("IsMoving",false);

        });

		System.Action OpenAction = ( ()=>{

			m_QuestSelect.SetActive(true);
			m_MapCtrl.SetTownLocalPosCurrent( m_TownOffset );
			m_Balloon.SetActiveBalloons( false );
            // BalloonId is an index into the map controller's current balloon list.
            var balloon = m_MapCtrl.CurrentBalloonList[item_balloon.BalloonId];
            CreateNormalQuestScrollView( balloon.quests, balloon.name, balloon.msg, balloon.charaId);

			// 吹き出しタッチで購読チュートリアル
			if( Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType(), string.Empty) == true )
			{
				if( Singleton<UITutorialManager>.I.IsMatchButton( iButton.name ) == true )
				{
					Singleton<UITutorialManager>.I.Next();
				}
			}
        });

		CloseAction.Invoke();
		OpenAction.Invoke();

        SetBgMask();
	}

	/// <summary>
	/// Ignored while scrolling. Quest names containing the coming-soon text only show a dialog, and
	/// quests with enableFlag false offer the app store. Otherwise the cell is lifted out of the
	/// list and animated to the dialog's locator, and the confirm page opens when it arrives.
	/// </summary>
	private void OnPressButtonQuest(EX2D_Button iButton )
	{
		if( this.m_QuestScrollViewHelper.ScrollView.IsScrolling() == true )
		{
			return;
		}

		if( Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType(), string.Empty) == true )
		{
			if( Singleton<UITutorialManager>.I.IsMatchButton( "ButtonQuest" ) == true )
			{
				// 大クエスト選択時にチュートリアル
				Singleton<UITutorialManager>.I.Next();
			}
		}

		// リストアイテムからデータを設定
		string quest_name = iButton.GetComponent<ListItemQuest>().TextQuestName.text;

        // batoya対応のためのクエスト名チェック.
        if(quest_name.Contains(GameString.GetString(Message.Common_msg.COMING_SOON_QUESTNAME))){
			Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.COMING_SOON_MSG),
				    EX2D_DialogType.OK, (ret)=>{}, null);
			return;
		}
		else
		{
			var dmdl = GetQuestDataModel(m_CurrentMode, m_SelectedDungeonInfo.dungeon_id, m_SelectedDungeonInfo.balloon_id, iButton.id);

			// アプリのバージョンが古いかどうかを判定
			if( dmdl.enableFlag == false )
			{
				Dialog.Open("None", GameString.GetString(Message.Common_msg.QUEST_VERSION_NOT_AVAILABLE),
				            EX2D_DialogType.YESNO,(ret)=>{

					if( ret == EX2D_DialogButtonType.YES )
					{
						// Answering YES opens the app's store page.
						Native.LaunchMyselfMarket();
					}
				}, null);
			}else{

				m_SelectedDungeonInfo.quest_id = iButton.id;
				m_SelectedDungeonInfo.quest_name = iButton.GetComponent<ListItemQuest>().TextQuestName.text;


				// MOVING makes back do nothing until the tween callback sets CONFIRM.
				m_CurrentPage = Page.MOVING;

				this.ControllerEnabled = false;

				m_SelectQuestItem = iButton.transform;
				// All other cells slide off to the left. ScrollCellAnimation leaves
				// m_SelectQuestItem in place, so it must be set before this call.
				ScrollCellAnimation( m_QuestListItems , CELL_SCROLL_TYPE.CENTER_TO_LEFT);

				ScrollViewOrientationHandler sc2orientation = m_QuestScrollViewHelper.GetComponent<ScrollViewOrientationHandler>();
				if( sc2orientation != null)
				{
					// Stops the orientation handler from re-laying out the list while the selected
					// cell sits outside it. Backing out of CONFIRM turns it back on.
					sc2orientation.EnableHelperChange = false;
				}

				// 親をチェンジしてアニメーションさせる。
				m_SelectQuestItem.parent = m_QuestListDialog.SelectQuestItemLocator;
				m_SelectQuestItem.gameObject.SetLayer(m_QuestListDialog.SelectQuestItemLocator.gameObject.layer);
				Transform TF = m_QuestListDialog.SelectQuestItemLocator;
				iTween.MoveTo( m_SelectQuestItem.gameObject, iTween.Hash("x",TF.position.x,"y",TF.position.y,"time",0.25f, "easetype", iTween.EaseType.easeInOutQuart, "oncomplete",
				  (System.Action)(()=>{
					// コンファームコントロールの初期化
					ConfirmSetting();

					this.ControllerEnabled = true;

					m_SelectQuestItem.collider.enabled = false;

					// 選択確認フェーズ
					m_CurrentPage = Page.CONFIRM;

					SetBgMask();
				}) ));

				m_QuestListDialog.transform.FindChild("Description").localPosition = new Vector3(0,0,-650);
				m_QuestTitle.SetActive(false);
				m_HelpSelect.SetActive( true );
				SetTitle();
				this.HideSpecialButton();
                Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click, 1f, 1f);
			}
		}
    }

    /// <summary>
    /// Does nothing unless the selected dungeon is in m_NormalQuest. While the recipe panel is
    /// open, input is locked, the mask is shown and the town is pushed back by m_TownOffset. The
    /// close callback undoes all three.
    /// </summary>
    private void OnPressButtonRecipe()
    {
		NormalDungeonModel dmdl = m_NormalQuest.dungeons.Find(model => model.id == m_SelectedDungeonInfo.dungeon_id);
		if( dmdl == null )
		{
			return;
		}
		this.ControllerEnabled = false;
		bgMask.SetActive( true );
		m_MapCtrl.SetTownLocalPosCurrent( m_TownOffset );

		GUIManager.GetMenu<Menu_RecipeDetail>().init(dmdl.recipe, ()=>{
			this.ControllerEnabled = true;
			bgMask.SetActive( false );
			m_MapCtrl.SetTownLocalPosCurrent( Vector3.zero );
		}, true);
    }

	/// <summary>
	/// A name "PlayerN" becomes button index N-1, which is then moved to the front of the order.
	/// For example, order {0,1,2} and "Player3" give index 2; it is removed and inserted first,
	/// giving {2,0,1}.
	/// </summary>
	private void OnPressButtonConfirmPlayerSelect( string btnName)
	{
		int playerIndex = -1;

		if( int.TryParse(btnName.Replace("Player", string.Empty), out playerIndex) == false )
		{
			Debug.LogError( "Can't parse confirm player button index : " + btnName );
			return;
		}

		playerIndex--;

		if( playerIndex > 2 )
		{
			Debug.LogError( "Can't parse confirm player button index : " + btnName );
			return;
		}

		int check = m_PartySelectedIndex.FindIndex((e) => e == playerIndex);

		if( check < m_ConfirmPlayers.Count )
		{
			m_PartySelectedIndex.RemoveAt(check);
			m_PartySelectedIndex.Insert(0,playerIndex);

		}

		SetConfirmSelectionIcons();
	}
    
    /// <summary>
    /// Rebuilds the party order from the saved first and second character ids. For example, with
    /// button charaIds [10,20,30], first 30 and second 10, the order becomes [2,0,_] and the third
    /// slot becomes 1. If the first id is missing and the second is on button 0, slot 0 becomes 1.
    /// </summary>
    private void SetSelectedIndex( int firstCharaId, int secondCharaId )
    {
        // At most three buttons are searched.
        int player_number = m_ConfirmPlayers.Count < 3 ? m_ConfirmPlayers.Count : 3;

        for(int i = 0; i < 3; i++)
        {
            m_PartySelectedIndex[i] = -1;
        }

        bool isContainNoIndex = false;
        for(int i = 0; i < player_number; ++i )
        {
            if(m_ConfirmPlayers[i].charaId == firstCharaId )
            {
                m_PartySelectedIndex[0] = i;
                isContainNoIndex = true;
                break;
            }
        }
        if(!isContainNoIndex)
        {
            m_PartySelectedIndex[0] = 0;
        }

        bool isContainFirst = isContainNoIndex;
        isContainNoIndex = false;
        for(int i = 0; i < player_number; ++i )
        {
            if(m_ConfirmPlayers[i].charaId == secondCharaId )
            {
                m_PartySelectedIndex[1] = i;

                if(!isContainFirst && i == 0)
                {
                    m_PartySelectedIndex[0] = 1;
                }

                isContainNoIndex = true;
                break;
            }
        }

        if(!isContainNoIndex)
        {
            if(m_PartySelectedIndex[0] == 0)
            {
                m_PartySelectedIndex[1] = 1;
            }
            else
            {
                m_PartySelectedIndex[1] = 0;
            }
        }

        // After the loop, the third slot holds whichever of 0 or 1 is absent from the first two
        // slots, or 2 when both are present.
        for(int i = 0; i < 3; ++i)
        {
            if(!m_PartySelectedIndex.Contains(0) )
            {
                m_PartySelectedIndex[2] = 0;
            }
            else if( !m_PartySelectedIndex.Contains(1))
            {
                m_PartySelectedIndex[2] = 1;
            }
            else
            {
                m_PartySelectedIndex[2] = 2;
            }
        }
    }

	// 初期化と
    private void ConfirmSetting()
    {
        DrawPlayerModels();
        SetSelectedIndex( Singleton<UserSettings>.I.FirstCharacterId , Singleton<UserSettings>.I.SecondCharacterId);

		m_HelpSelect.SetActive(false);
		m_Confirm.SetActive( true );
		m_Confirm.SetLayer( LayerMaskDef.GUIOverClip );

		//コンファームのプレイヤー選択を再起動
		SetConfirmSelectionIcons();

		HideTitle();
       	m_QuestTitle.SetActive(false);
    }


	/// <summary>
	/// Clears every icon, then marks the first and second slots and saves their charaIds as the
	/// user's first and second characters. Slot indexes not below the button count are skipped.
	/// </summary>
	private void SetConfirmSelectionIcons()
	{
		foreach (QuestPartyConfirmSelectButton button in m_ConfirmPlayers)
		{
			button.SetSelected( QuestPartyConfirmSelectButton.STATUS.NONE);
		}
		for (int i = 0; i < m_PartySelectedIndex.Count; ++i)
		{
			int party_index	= m_PartySelectedIndex[i];
			if (m_ConfirmPlayers.Count > party_index)
			{
				switch (i)
				{
					case 0:
						m_ConfirmPlayers[party_index].SetSelected( QuestPartyConfirmSelectButton.STATUS.ONE);
		                Singleton<UserSettings>.I.FirstCharacterId = m_ConfirmPlayers[party_index].charaId;
						break;
					case 1:
						m_ConfirmPlayers[party_index].SetSelected( QuestPartyConfirmSelectButton.STATUS.TWO);
		                Singleton<UserSettings>.I.SecondCharacterId = m_ConfirmPlayers[party_index].charaId;
						break;
					default:
						m_ConfirmPlayers[party_index].SetSelected( QuestPartyConfirmSelectButton.STATUS.NONE);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Only clears TitleText.
	/// </summary>
	public void SetTitle()
	{
		TitleText = null;	// Reset
	}

	/// <summary>
	/// The mask is shown only on the QUESTSELECT, SPECIAL_DUNGEONS and CONFIRM pages, in NORMAL or
	/// SPECIAL mode. It is hidden on every other page.
	/// </summary>
	private void SetBgMask()
	{
		switch( m_CurrentPage )
        {
		case Page.QUESTSELECT:
		case Page.SPECIAL_DUNGEONS:
		case Page.CONFIRM:
			break;
		default:
			bgMask.SetActive(false);
			return;
		}
		switch( m_CurrentMode )
        {
		case Mode.NORMAL:
			bgMask.SetActive(true);
			break;
		case Mode.SPECIAL:
			bgMask.SetActive(true);
			break;
		default:
			bgMask.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Moves back one page. An open gift menu is closed first and nothing else happens.
	/// </summary>
	void BackButtonLogic()
	{
		if( GUIManager.GetMenu<Menu_GiftItem>().gameObject.activeInHierarchy == true )
		{
			GUIManager.GetMenu<Menu_GiftItem>().OnEscape();
			return;
		}

        switch(m_CurrentPage)
        {
        // From the globe, back clears the dungeon list and goes home.
        case Page.DUNGEONSELECTMAP:
			foreach (GameObject dw in m_DungeonListItems)
			{
				Destroy(dw);
			}
			m_DungeonListItems.Clear();
        	HomeButtonLogic();
            break;

		// An open recipe panel only closes. Otherwise the player returns to the globe locator, the
		// special button is disabled during the zoom out, and the page becomes DUNGEONSELECTMAP
		// when the zoom finishes.
		case Page.BALLOON_SELECT:

			if( GUIManager.GetMenu<Menu_RecipeDetail>().gameObject.activeInHierarchy == true )
			{
				GUIManager.GetMenu<Menu_RecipeDetail>().OnEscape();
				return;
			}


			if( m_MapCtrl != null )
			{
				m_QuestTitle.SetActive( false );
				SetMapModelLocator( m_PlayersLocator_Map );

				EX2D_Button btn = m_SpecialButton.GetComponent<EX2D_Button>();
				btn.ButtonEnable = false;

				m_MapCtrl.CloseTown(m_MapCtrl.CurrentTownParam, ()=>{
				});
    			m_MapCtrl.SetZoomArea(false, null, 0.5f, ()=>{

			        m_CurrentPage = Page.DUNGEONSELECTMAP;
			        SetBgMask();
					m_PlayersLocator_Town.localPosition = Vector3.zero;
					m_Balloon.SetActiveBalloons( false );
					btn.ButtonEnable = true;
					m_MapCtrl.FlickRotate.enabled = true;
					m_MapCtrl.enabled = true;
				});
			}	

            break;

        // In SPECIAL mode, back returns to the special dungeon list. In NORMAL mode it returns to
        // the balloons. DUNGEONSELECTMAP is set briefly and then replaced by BALLOON_SELECT
        // whenever the map controller exists.
        case Page.QUESTSELECT:

			if( m_CurrentMode == Mode.SPECIAL )
			{
				CreateSpecialDungeonScrollView( m_SpecialQuest );
				m_CurrentPage = Page.SPECIAL_DUNGEONS;
			}
			else
			{
				m_QuestListItems = new List<GameObject> ();

	            m_CurrentPage = Page.DUNGEONSELECTMAP;

	            m_QuestSelect.SetActive(false);

				if( m_MapCtrl != null )
				{
			        m_CurrentPage = Page.BALLOON_SELECT;
					iTween.Stop(m_PlayersLocator_Town.gameObject);
					m_MapCtrl.SetTownLocalPosCurrent( Vector3.zero );
					m_QuestTitle.SetActive( true );
					m_Balloon.SetActiveBalloons( true );
					ShowSpecialButton();
				}

			}
            break;

		// Leaves special mode and restores either the town's balloons or the free globe, depending
		// on where the map player is parented.
		case Page.SPECIAL_DUNGEONS:

			m_QuestListItems = new List<GameObject> ();

			m_CurrentPage = Page.DUNGEONSELECTMAP;
			m_CurrentMode = Mode.NORMAL;

			m_QuestSelect.SetActive(false);

			m_QuestTitle.gameObject.SetActive(false);

			ShowSpecialButton();

			// マップ再表示
			if( m_MapCtrl != null )
			{
				// The map model's parent is checked to see whether the player came from inside a
				// town, so back returns to the balloon page and not the globe.
				if( m_MapPlayer.transform.parent == PlayersLocator_Town )
				{
			        m_CurrentPage = Page.BALLOON_SELECT;
					m_Balloon.SetActiveBalloons( true );
					m_MapCtrl.SetTownLocalPosCurrent( Vector3.zero );
					m_QuestTitle.SetActive( true );

					if( m_PrevButtonDungeon != null )
					m_SelectedDungeonInfo.dungeon_id = m_PrevButtonDungeon.id;
				}
				else{

	        		m_MapCtrl.ControllerEnabled = true;
					m_MapCtrl.FlickRotate.Enable = true;
					m_MapCtrl.enabled = true;
				}
			}

            break;

		// Puts the lifted quest cell back. Its world position is remembered, it is reparented into
		// the list, the layout gives it a slot position, and then it is put back at the old spot
		// and tweened into the slot. Input is locked until it arrives.
		case Page.CONFIRM:

			// 選択確認モードを解除して移動する
			m_HelpSelect.SetActive(false);
			m_Confirm.SetActive( false );
			m_CurrentPage = Page.QUESTSELECT;

			m_QuestSelect.SetActive( true );
       		m_QuestTitle.gameObject.SetActive(false);
			HideSpecialButton();
			// 戻る位置を保存
			Vector3 vec = m_SelectQuestItem.position;
			Vector3 pos = Vector2.zero;

			m_SelectQuestItem.parent = m_QuestScrollViewHelper.ScrollView.LocatorTransform;
			m_SelectQuestItem.ClearLocal();
			m_SelectQuestItem.gameObject.SetLayer(LayerMaskDef.GUIClip);
			ScrollViewOrientationHandler sc2orientation = m_QuestScrollViewHelper.GetComponent<ScrollViewOrientationHandler>();
			if( sc2orientation != null)
			{
				sc2orientation.EnableHelperChange = true;
				sc2orientation.Reposition();
			}
			pos = m_SelectQuestItem.position;
			this.OnOrientationChanged( Singleton<OrientationManager>.I.CurrentMode );
			// 右リストを再編成
			m_QuestScrollViewHelper.UpdateScrollContentSize(0f, 0f);

			m_QuestScrollViewHelper.RepositionItems(m_SelectQuestItem);
			ScrollCellAnimation( m_QuestListItems, CELL_SCROLL_TYPE.RIGHT_TO_CENTER );


			// 移動時だけ入力を外す
			this.ControllerEnabled = false;

			m_SelectQuestItem.position = vec;
			iTween.MoveTo( m_SelectQuestItem.gameObject, iTween.Hash("position",pos, "time",0.25f, "easetype", iTween.EaseType.easeInOutQuart, "oncomplete",
				  (System.Action)(()=>{
					this.ControllerEnabled = true;
					m_SelectQuestItem.collider.enabled = true;
					m_SelectQuestItem = null;
				  }) ));

            break;

        case Page.MOVING:
            // 特に何もしない
            // backボタンが押された場合は、OnButtonPressedが呼ばれないためここに処理を持ってくる
            return;

        default:
            break;

        }

        // Runs after every case except MOVING and the early returns for the gift and recipe
        // panels.
        SetTitle();
        SetBgMask();

    }

	/// <summary>
	/// Destroys the generated dungeon list objects and empties the list.
	/// </summary>
	private void ClearDungeonMap()
	{
        // ダンジョンリストに生成したオブジェクトを削除する
        foreach (GameObject obj in m_DungeonListItems)
        {
            Destroy(obj);
        }
        m_DungeonListItems.Clear();
	}

	/// <summary>
	/// A charaId of 0 or more is mapped through the face parameter to choose the speaker, and a
	/// negative one gives -1. Quests are added in reverse order. Each cell is named "ButtonQuest",
	/// carries the quest id and reports presses to this menu. The list is then laid out, scrolled
	/// to its start and slid in from the right.
	/// </summary>
	private void CreateNormalQuestScrollView( List<QuestDataModel> quests, string dungeonname, string msg, int charaId )
    {
		m_QuestScrollViewHelper.Clear( true, false );

		m_QuestListItems.Clear();

		string speak_just_msg = string.Empty;
		int teller_id = 0;
		speak_just_msg = msg;

		if( charaId >= 0 )
		{
			teller_id = (int)m_FaceParam.QuestCharactreIdList[charaId]; 
		}
		else
		{
			teller_id = -1;
		}

		m_QuestListDialog.SetData( dungeonname,string.Empty, speak_just_msg, teller_id );

		// リストは前後反対にしてスクロールビューに渡す。
		List<QuestDataModel> temp_quests = quests.Clone();
		temp_quests.Reverse();

        // クエストのスクロールビューを生成
        for (int i = 0; i < temp_quests.Count; i++)
        {
            var quest_data = temp_quests[i];
            GameObject obj = Instantiate(m_ListItemQuestPrefab) as GameObject;

            obj.gameObject.name = "ButtonQuest";

            obj.GetComponent<EX2D_Button>().CallBackClass = this.gameObject;
            obj.GetComponent<EX2D_Button>().id = quest_data.id;
			ListItemQuest list_item = obj.GetComponent<ListItemQuest>();
			list_item.SetData( Mode.NORMAL, quest_data, string.Empty );
            m_QuestScrollViewHelper.AddItem(obj, false, true);
            m_QuestListItems.Add(obj);
            //ボタンにスケールすセッティング
            EX2D_Button btn = obj.GetComponent<EX2D_Button>();
            if (btn) btn.SetScaleSetting(btn.transform.localScale, btn.PressedScale);
        }

        
        OnOrientationChanged( Singleton<OrientationManager>.I.CurrentMode );
        m_QuestScrollViewHelper.UpdateScrollContentSize(0f, 0f);
        m_QuestScrollViewHelper.ScrollView.ResetScrollPos();
		m_QuestScrollViewHelper.RepositionItems(null);
		ScrollCellAnimation( m_QuestListItems, CELL_SCROLL_TYPE.RIGHT_TO_CENTER );
	}

	/// <summary>
	/// Each dungeon cell is named "ButtonSpecialDungeon" with its loop index as id. A dungeon with
	/// an empty texture name gets the other Setup overload. The list slides in from the right and
	/// the speech text is set to the list's message.
	/// </summary>
	private void CreateSpecialDungeonScrollView( UserSpecialQuestModel special )
    {
		m_QuestScrollViewHelper.Clear( true, false );

		m_QuestListItems.Clear();
		SetCaption( true, GameString.GetString(Message.Common_msg.QUEST_SPECIAL) ); // Special

		for( int i = 0; i < special.dungeons.Count; ++i )
		{
			var dungeon_data = special.dungeons[i];
			ListItemDungeon item = ((GameObject)GameObject.Instantiate(m_ListItemDungeonPrefab)).GetComponent<ListItemDungeon>();
			item.gameObject.transform.parent = m_QuestScrollViewHelper.ScrollView.transform;
			// 画像が解決してないところはボヤけたボタンで代替
			if(string.IsNullOrEmpty(dungeon_data.texture)){
				item.Setup(dungeon_data.name,this.gameObject,"ButtonSpecialDungeon",i,0); // モンスター画像
			}else{
				item.Setup(dungeon_data.name,dungeon_data.texture,this.gameObject,"ButtonSpecialDungeon",i);
			}
            m_QuestScrollViewHelper.AddItem(item.gameObject, false, true);
			m_QuestListItems.Add(item.gameObject);
		}

        
        OnOrientationChanged( Singleton<OrientationManager>.I.CurrentMode );
        m_QuestScrollViewHelper.UpdateScrollContentSize(0f, 0f);

        
        m_QuestScrollViewHelper.ScrollView.ResetScrollPos();
		m_QuestScrollViewHelper.RepositionItems(null);
		ScrollCellAnimation( m_QuestListItems, CELL_SCROLL_TYPE.RIGHT_TO_CENTER );

		m_QuestListDialog.SetSpeechText( special.msg );
	}
	
	/// <summary>
	/// Always hides the special title first. In NORMAL mode the quest title is shown or hidden per
	/// active, and its text is replaced only by non-empty text. In any other mode the quest title
	/// is hidden.
	/// </summary>
	void SetCaption( bool active, string text = null )
	{
		if( m_SpecialQuestTitle.gameObject.activeInHierarchy )
		{
			m_SpecialQuestTitle.SetActive( false );
		}

		if( m_CurrentMode == Mode.NORMAL )
		{
            m_QuestTitle.SetActive(active);

            if (!string.IsNullOrEmpty(text))
                m_QuestTitle.Text.text = text;
		}
		else
		{
            m_QuestTitle.SetActive(false);
		}
		
	}

    /// <summary>
    /// Unlike the normal list, quests keep their given order and RepositionItems is not called
    /// before the slide-in.
    /// </summary>
    private void CreateSpecialQuestScrollView( List<QuestDataModel> quests, string dungeonName  )
    {
		m_QuestScrollViewHelper.Clear( true, false );

		m_QuestListItems.Clear();

		SetCaption( true, dungeonName );

        for (int i = 0; i < quests.Count; i++)
        {
			
			var quest_data = quests[i];
		    GameObject obj = Instantiate(m_ListItemQuestPrefab) as GameObject;

            obj.gameObject.name = "ButtonQuest";

            obj.GetComponent<EX2D_Button>().CallBackClass = this.gameObject;
            obj.GetComponent<EX2D_Button>().id = quest_data.id;
			obj.transform.parent = m_QuestScrollViewHelper.ScrollView.transform;

			obj.GetComponent<ListItemQuest>().SetData( Mode.SPECIAL, quests[i], string.Empty );
            m_QuestScrollViewHelper.AddItem(obj, false, true);
            m_QuestListItems.Add(obj);
            EX2D_Button btn = obj.GetComponent<EX2D_Button>();
            if (btn) btn.SetScaleSetting(btn.transform.localScale, btn.PressedScale);
        }

		OnOrientationChanged( Singleton<OrientationManager>.I.CurrentMode );
        m_QuestScrollViewHelper.UpdateScrollContentSize(0f, 0f);
        m_QuestScrollViewHelper.ScrollView.ResetScrollPos();

		ScrollCellAnimation( m_QuestListItems, CELL_SCROLL_TYPE.RIGHT_TO_CENTER );

	}

    /// <summary>
    /// If ReturnTitleWhenErrorOccured reports an error, nothing is stored and the callback does not
    /// run. Otherwise the model is stored and the town drag area is sized from the town's scroll
    /// length. With exactly one dungeon, its recipe textures are preloaded.
    /// </summary>
    public void GetDungeonData(int dungeonid, System.Action<UserNormalQuestModel> onComplete)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<UserNormalQuestModel>("/quest/normallist", HTTP.MakePostParams2("dungeonId", dungeonid.ToString()),
        (result) =>
        {
            if (ReturnTitleWhenErrorOccured(result, CloseFaceUI))
			{
                return;
			}

            m_NormalQuest = result;

			if( (dungeonid != -1) && ( m_WorldPartsParam != null ) )
			{
				UIQuestTown townParam = m_WorldPartsParam.TownList.Find((t)=>t.m_Id == dungeonid);
				if( townParam != null )
				{
					m_DragTown.GetComponent<BoxCollider>().size = new Vector3( townParam.m_PartsParam.ScrollLength.x, townParam.m_PartsParam.ScrollLength.y,1.0f );
					m_DragTown.ObjectSize = townParam.m_PartsParam.ScrollLength;
					m_DragTown.Reset();
				}
			}

			if( result.dungeons.Count == 1 )
			{
				GUIManager.GetMenu<Menu_RecipeDetail>().loadTextureInit(result.dungeons[0].recipe);
			}

            if( onComplete != null ) onComplete(result);
        }
        );
    }

	/// <summary>
	/// An existing scene reward is left untouched. Null attributes clear the reward and the
	/// previous quest name. Otherwise a new reward and the quest name are set on the scene setting.
	/// </summary>
	public void RecieveReward( int rewardItemType, string rewardItemAttributes, string questName )
	{
		SceneSettingModel sceneSetting = Singleton<SceneManager>.I.SceneSettingModel;

        // 報酬が入って入るのに通信経路で直ってくると、ここの情報が消えますorz
        if (sceneSetting != null && sceneSetting.Reward != null)
            return;

		if( rewardItemAttributes == null )
		{
			if( sceneSetting != null)
			{
				sceneSetting.Reward = null;
				sceneSetting.PreviousQuest = string.Empty;
			}
			return;
		}

		if( sceneSetting == null ) sceneSetting = new SceneSettingModel();

		sceneSetting.Reward = new RewardModel( rewardItemType, rewardItemAttributes );
		sceneSetting.PreviousQuest = questName;
	}

	/// <summary>
	/// The callback runs only on success. ERR_UNKNOWN returns to the title and closes the face UI.
	/// Any other error sends the player home.
	/// </summary>
	public void GetHelpDataOnce( System.Action finishedCallback )
    {
		Singleton<HTTPRequest2>.I.RequestAPI<UserQuestFriendModel>("/quest/friendlist",
			(result)=>{
				var error = result.GetErrorCode();

				if( error == ErrorCode.NON_ERROR )
                {
                    m_QuestFriend = result;

					if( finishedCallback != null ) finishedCallback();
					return;
				}

				Dialog.ErrorDialog(result, (errorCode) =>
				{
					if (errorCode == ErrorCode.ERR_UNKNOWN)
					{
						ReturnTitle(() =>
						{
							CloseFaceUI();
							ResetValues();
						});
					}
					else
					{
						// フレンド情報が受けれなかった場合はホームに戻す。
						ShowHome( ResetValues);
					}
				});
			}
		);

	}

	/// <summary>
	/// All friend state is reset first, so the friend stays hidden if any check below fails. It
	/// needs at least one friend and a finished multi tutorial. One friend is picked at random from
	/// a shuffled copy, their resources load, and the model is built at scale 180.
	/// </summary>
	private void CreateFriendOnMap()
	{
		m_CurrentFriend = null;
		m_QuestFriendReward = m_QuestFriend.reward;
		m_FriendLocator.gameObject.SetActive( false);
		m_MapFriend.gameObject.SetActive( false );
		m_MapFriend.transform.parent = m_MapCtrl.SphereMap.parent;

		if( m_QuestFriend == null )
			return;

		if( m_QuestFriend.friends.Count <= 0)
			return;

		if( Singleton<LoginManager>.I.CheckTutorial( TUTORIAL_FLAG.MULTI ) == false )
		{
			return;
		}

		List<QuestFriendModel> models = m_QuestFriend.friends;
		models = models.Shuffle().ToList();
		QuestFriendModel help = models.First();

		if( help == null)
			return;

		// ヘルプフレンド取得
		GameObject pfb = Resources.Load( CharacterGenerator.UIPlayerPrefabPath) as GameObject;
		// ヘルプUIモデルのLoad（レイヤに注意)
		if( pfb == null)
			return;

		GameObject ui_obj = Instantiate(pfb )as GameObject;
		pfb = null;

		// ヘルプUIモデルの初期化
		if( ui_obj != null)
		{
			UIPlayer ui_player = ui_obj.GetComponent<UIPlayer>();

			if( ui_player != null)
			{
				List<LoadCommand> loadCommands = new List<LoadCommand>();
                loadCommands.AddRange(help.chara.GetLoadCommandList());

				Singleton<ResourceManager>.I.Load( loadCommands,
				( holders )=>
				{
					ui_player.Init( help.chara, LayerMaskDef.GUIModel, null, null );

					m_FriendLocator.SetCharacterGenerator( ui_obj, false );
					m_FriendLocator.gameObject.SetLayer(LayerMaskDef.GUIModel);
					m_FriendLocator.transform.localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, 180f, 0));
					ui_obj.transform.localScale = Vector3.one * 180;

                    m_CurrentFriend = help.Clone();
					m_FriendLocator.gameObject.SetActive( true);
					m_FriendLocator.GetComponent<EX2D_Button>().ButtonEnable = true;

					m_MapFriend.gameObject.SetActive( true );
				});

				// ここでもローカル位置を再設定
		        if(WorldPartsParam != null)
		        {
					// The locator position is set immediately, before the character's resources
					// finish loading.
					m_FriendLocator.transform.localPosition = WorldPartsParam.FriendLocatorPos;
		        }
			}
		}

		// The bonus effect is visible only while a friend reward exists.
		if( m_MapFriendEff != null )
		{
			m_MapFriendEff.SetActive( m_QuestFriendReward != null );
		}
	}

    // トークンを生成する
    public void GetBattleData(QuestDataModel questData, MyModel myModel, MyExtModel myExtModel)
    {
        // A null quest shows an error. A cost above the maximum is rejected. A cost above the
        // current action offers stamina recovery and then requests the battle. Otherwise a full
        // box stops the start. The box check is skipped on the recovery path; a server-side
        // overflow is handled in RequestQuestBattle.
        if (questData == null)
        {
            Dialog.ErrorDialog(Message.error_msg.ERR_UNKNOWN);
            return;
        }

        if ( questData.requiredAction > myModel.maxAction)
        {
        	Dialog.OKDialog( Message.Common_msg.QUEST_OVER_MAX_ACTION );
        	return;
        }

        if ( questData.requiredAction > myModel.CurrentAction )
        {
            RecoverStaminaOrGuideToPurchaseGoldIfNeeded( questData, myExtModel, ()=>{
                RequestQuestBattle(questData);
            }, null);
        }
        else
        {
			if( CheckAndWarningFullOfItem(myModel) == true )
			{
				return;
			}

			RequestQuestBattle(questData);
        }
    }


	/// <summary>
	/// The lock drops repeated presses while a request is in flight. Input and the lock come back
	/// on any response. ERR_QUEST_LACK_ACTION offers recovery and calls this method again, which
	/// resends the same cached token.
	/// </summary>
	private void RequestQuestBattle( QuestDataModel questData )
	{
		if( LockQuestBattleRequest == true )
		{
			return;
		}

		Singleton<GUIManager>.I.DispConnecting(true,true,LayerMaskDef.GUI);
		LockQuestBattleRequest = true;
		// Comes from GetQuestBattleToken, so every request from this menu instance sends the same
		// token.
		string token = GetQuestBattleToken();
		Singleton<DataTransferManager>.I.BattleToken = token;

		this.ControllerEnabled = false;

		Singleton<HTTPRequest2>.I.RequestAPI<UserBattleModel>("/quest/battle", HTTP.MakePostParams2( "token" ,token, "questId", m_SelectedDungeonInfo.quest_id.ToString(), "partnerId", m_SelectedDungeonInfo.partner_id.ToString()), (result)=>{

			Singleton<GUIManager>.I.DispConnecting(false,false, LayerMaskDef.Default);
			LockQuestBattleRequest = false;
			this.ControllerEnabled = true;

			switch( result.GetErrorCode() )
			{
				// On success the token, quest id, partner id and tutorial flag are saved locally
				// before the deck is touched.
				case ErrorCode.NON_ERROR:
					// セーブデータにこのトークンを保存しておく
					SerializeHelper.Serialize(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA, new CheckBattleExistSaveModel(
                                            token,
                                            m_SelectedDungeonInfo.quest_id.ToString(), m_SelectedDungeonInfo.partner_id.ToString(),
                                            result.tutorialFlag
											)
	                );

					SetQuestInfo( m_SelectedDungeonInfo.partner_id.ToString(), m_SelectedDungeonInfo.quest_id.ToString() );

                    // This assigns the same object, so the next load reads this selection,
                    // including its saved dungeon count.
                    m_PreviousDungeonInfo = m_SelectedDungeonInfo;

					// プレイヤーの順番が選択状態になるようにソートし、並び替え.
                	var sort_deck = new List<CharaModel>();
					// Orders the deck by party slot. For example, slot indexes [2,0,1] with button
					// charaIds [10,20,30] give deck order 30, 10, 20. An index at or beyond the
					// deck size logs and returns before BattleData is set.
					for(int i = 0; i < m_PartySelectedIndex.Count; ++i)
					{
						var index = m_PartySelectedIndex[i];

						if( result.deck.Count <= index )
						{
							Debug.LogError( "invalid charaIndex : " + index );
							return;
						}

		                var chara = result.deck.Find(c => c.charaId == m_ConfirmPlayers[index].charaId);
						sort_deck.Add( chara );
					}

					result.deck = sort_deck;

                    Singleton<DataTransferManager>.I.BattleData = result;
					GetParameterIndex(result);

                    // チュラリアルフラグをオンにする
                    if (!Singleton<LoginManager>.I.CheckTutorial(TUTORIAL_FLAG.QUEST))
                        Singleton<LoginManager>.I.SetTutorialOn(TUTORIAL_FLAG.QUEST);

					NetworkNative.unlockAchievement(result.achievement);
	                break;

				// Refreshes the extended data, offers recovery, and retries this same request
				// after a purchase.
				case ErrorCode.ERR_QUEST_LACK_ACTION:
					// Energy不足
					RequestMyExt( (UserMyExtModel userMyExtModel) =>{

		                RecoverStaminaOrGuideToPurchaseGoldIfNeeded( questData, userMyExtModel.myExt, ()=>{

			                RequestQuestBattle( questData );
		                }, null);
					});

					break;
				// Refreshes the user's data and shows the box full dialog.
				case ErrorCode.ERR_QUEST_BOX_OVERFLOW:
					// サーバー側でも装備数チェック

					RequestMy( (UserMyModel userMyModel) =>{
						CheckAndWarningFullOfItem(userMyModel.my);
					});
					break;

				default:
	                Dialog.ErrorDialog(result, (errorCode) =>
	                {
	                    if (errorCode == ErrorCode.ERR_UNKNOWN)
	                    {
							ReturnTitle( ()=>
							{
								CloseFaceUI();
							});
	                    }
	                });

					break;
			}
        });
	}

    /// <summary>
    /// The partner id argument is replaced by an empty string, so the stored PartnerId is always
    /// empty.
    /// </summary>
    public void SetQuestInfo(string partner_id, string quest_id)
    {
		partner_id = string.Empty;
        QuestInfo questInfo = new QuestInfo();
        questInfo.PartnerId = partner_id;
        questInfo.QuestId = quest_id;

        Singleton<DataTransferManager>.I.QuestInfo = questInfo;
    }

    /// <summary>
    /// Removes the thumbnail atlas, then has a new creator instance capture the given characters
    /// and call oncomplete.
    /// </summary>
    public void CaptureCharacter(List<GameObject> charas, System.Action oncomplete)
    {
		DynamicAtlas.RemoveAtlas( ConstantAtlasName.PLAYR_THUMB );
		GameObject go = Instantiate(this.ThumbnailCreator) as GameObject;
		go.GetComponent<ThumbnailCreator>().Capture(charas, oncomplete);
    }

    /// <summary>
    /// Sets tutorial on the first two battle entries only when both match the shown mainEnemy,
    /// layoutNo and no values. Lists with fewer than two entries are left unchanged.
    /// </summary>
    private void CheckAndSetTutorialFlag(ref List<BattleDataModel> battle_data)
    {
        if (battle_data.Count < 2)
            return;

        // 2体目の固定乱数が設定されているかどうか
        bool isSetFixedRandom = false;
        var bdModel = battle_data[0];
        if (bdModel.mainEnemy == 3 &&
            bdModel.layoutNo == 1000 &&
            bdModel.no == 0)
            isSetFixedRandom = true;

        // 3体目の固定乱数が設定されているかどうか
        bool isSetFixedRandom2 = false;
        var bdModel2 = battle_data[1];
        if (bdModel2.mainEnemy == 3 &&
            bdModel2.layoutNo == 1000 &&
            bdModel2.no == 1)
            isSetFixedRandom2 = true;

        if (isSetFixedRandom && isSetFixedRandom2)
        {
			battle_data[0].tutorial = true;
			battle_data[1].tutorial = true;
        }
    }

    /// <summary>
    /// Asks whether to spend RECOVER_GOLD_NUM gold. On YES with enough gold, it buys stamina and
    /// calls onPurchased. Without enough gold it offers the shop. Answering NO does nothing.
    /// </summary>
    private void RecoverStaminaOrGuideToPurchaseGoldIfNeeded(QuestDataModel questData, MyExtModel myExtModel, System.Action onPurchased, System.Action onLack = null)
	{
		var dialog = Dialog.Open("None", string.Format(GameString.GetString(Message.Common_msg.CONFIRM_COSMO_REFRESH), MyExtModel.RECOVER_GOLD_NUM),
		                         EX2D_DialogType.YESNO, ( buttonType ) =>
		                         {
			if( buttonType == EX2D_DialogButtonType.YES )
			{
				if( myExtModel.gold >= MyExtModel.RECOVER_GOLD_NUM )
				{
					UseCristalForStamina( questData, onPurchased );
				}
				else
				{
					string message = GameString.GetString(Message.Common_msg.QUEST_RECOVER_ACTION);
					Dialog.Open( "FadeIn", message, EX2D_DialogType.YESNO, ( button ) =>
					            {
						if( button == EX2D_DialogButtonType.YES )
						{
							ShowShop();
						}
					});
				}
			}
		});
	}

	/// <summary>
	/// Gives the shop its own footer and hides the confirm panel and list dialog. The shop's escape
	/// restores the quest footer, both panels and the selected cell at local zero.
	/// </summary>
	public override void ShowShop(System.Action complete_fade_out = null)
	{
		Menu_Shop menu_shop = GUIManager.GetMenu<Menu_Shop>();
		menu_shop.EnableBackground(true);
		menu_shop.OpenPanel("None", true);

		GUIManager.CloseFooter();
		GUIManager.OpenFooter( menu_shop, LayerMaskDef.GUIOverClip, ()=> { menu_shop.OnEscape (); }, null );

		// ローカル部品のキャンセルボタン
		menu_shop.EscapeEvent = () => {

			menu_shop.ClosePanel();

			// デフォルトに戻す
			GUIManager.CloseFooter();
			GUIManager.OpenFooter( this, BackButtonLogic, () => HomeButtonLogic() );
			m_Confirm.SetActive (true);
			m_QuestListDialog.gameObject.SetActive(true);

			m_SelectQuestItem.transform.localPosition = Vector3.zero;

		};
		m_Confirm.SetActive ( false );
		m_QuestListDialog.gameObject.SetActive (false);
	}

	/// <summary>
	/// Sends the cached /gold/useaction token and clears it on any response, so the next call gets
	/// a new one. On success the local user caches are updated and onPurchased runs after the OK
	/// dialog. An ERR_UNKNOWN error returns to the title.
	/// </summary>
	public void UseCristalForStamina(QuestDataModel questData, System.Action onPurchased )
	{
		if( m_StaminaReqLock == true )
		{
			Debug.LogError("Multi Request. Operation was Igonored");
			return;
		}

		m_StaminaReqLock = true;

		Singleton<GUIManager>.I.DispConnecting(true,true, LayerMaskDef.GUIOverClip);

		Debug.Log( "UseCristalForStamina" );

		Singleton<HTTPRequest2>.I.RequestAPI<GoldUseModel>( "/gold/use",
			HTTP.MakePostParams2( "type", "action", "token", Singleton<LoginManager>.I.GenerateCachedToken("/gold/useaction") ),
		    (result)=>{

				m_StaminaReqLock = false;
				Singleton<GUIManager>.I.DispConnecting(false,false, LayerMaskDef.Default);

				Singleton<LoginManager>.I.ClearCachedToken("/gold/useaction");

				var error = result.GetErrorCode();

				if( error == ErrorCode.NON_ERROR )
				{
					// 回復したスタミナ
					Singleton<LocalCacheManager>.I.My.Update( new UserMyModel(result.my) );

					Singleton<LocalCacheManager>.I.MyExt.Update( new UserMyExtModel(result.myext) );

					Dialog.Open("None", GameString.GetString(Message.Common_msg.RESULT_LVUP_CHARGE), EX2D_DialogType.OK, ( buttonType ) => {
						if( onPurchased != null )
						{
							onPurchased();
						}
					});
				}
				else
				{
					Dialog.ErrorDialog(result, (errorCode) =>
					                            {
						if (errorCode == ErrorCode.ERR_UNKNOWN)
						{
							ReturnTitle( ()=>
							{
								CloseFaceUI();
							});
						}
					});
				}
			}
		);
	}

	// パラメータインデックスを取得して情報を取得する.
    public void GetParameterIndex(UserBattleModel userBattle)
    {
        // Queues every enemy model plus the parameter index, and stores the index once the load
        // finishes. For each deck character it finds the ring entry with the same charaId and
        // takes its skeleton clone, so the capture order follows the sorted deck.
        List<LoadCommand> loadCommands = new List<LoadCommand>();

        if (userBattle.battle.enemyModels != null)
        {
            foreach (EnemyModel model in userBattle.battle.enemyModels)
            {
                loadCommands.Add(new LoadCommand(model.model, model.modelVersion));
            }
        }

        loadCommands.Add(new LoadCommand(userBattle.parameterIndexPath, userBattle.parameterIndexCK, userBattle.parameterIndexVersion));

        Singleton<GUIManager>.I.DispConnecting(true, true, LayerMaskDef.GUI);

        Singleton<ResourceManager>.I.Load(
            loadCommands,
        (holders) =>
        {
            Singleton<DataTransferManager>.I.ParameterIndex = holders[userBattle.parameterIndexPath].Resource as ParameterIndex;

			// 選択しているキャラクターの順に描写する.
			var capture_charas = new List<GameObject>();
			foreach ( var chara in Singleton<DataTransferManager>.I.BattleData.deck)
			{
				Transform tarTF = m_ScrollRing.Transforms.Find( (t)=>t.GetComponentInChildren<UIPlayer>().CharaModel.charaId == chara.charaId );
				capture_charas.Add(tarTF.GetComponentInChildren<CharacterGenerator>().SkeletonClone);
			}

			Singleton<GUIBgManager>.I.FadeOut(()=>{

				Singleton<GUIManager>.I.DispLoadingTips( true, "GO_QUEST" );

                // 編成初期化
                m_MapCtrl.ReleaseDungeonList();
                // Map data is released after the fade-out, and the tutorial window closes if this
                // menu is in a tutorial.
                m_MapCtrl.DestroyTown();
                m_MapCtrl.Reset();

                // 説明Windowは使わない
                if (Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType(), string.Empty) == true)
                {
                    Singleton<UITutorialManager>.I.CloseTutObjects( );
                    Singleton<UITutorialManager>.I.Current = null;
                }

				// キャプチャの都合上、一時的に画面外に出して表示する。
				// これをしないとカメラの表示する領域内でしか撮影できない。
				foreach( var chara in Singleton<DataTransferManager>.I.BattleData.deck)
				{
					Transform tarTF = m_ScrollRing.Transforms.Find( (t)=>t.GetComponentInChildren<UIPlayer>().CharaModel.charaId == chara.charaId );
					Vector3 v_pos = tarTF.localPosition;
					v_pos.x *= 5;
					v_pos.y = 800;
					tarTF.localPosition = v_pos;
				}
				foreach (GameObject go in capture_charas)
				{
					go.transform.localPosition += Vector3.one * 200f;
					// Each clone is offset by 200 units and given a fixed bounding box one unit
					// wide, centred 1.5 up.
					go.GetComponent<SkinnedMeshRenderer>().localBounds = new Bounds(new Vector3(0, 1.5f, 0), Vector3.one);
				}

				CaptureCharacter(capture_charas, () =>
				{
					this.ClosePanel();

					Singleton<DataTransferManager>.I.BattleType = DataTransferManager.BATTLE_TYPE.NORMAL;

					if( Singleton<CoopManager>.I != null )
					Singleton<CoopManager>.I.IsCoop = false;
					Singleton<LocalCacheManager>.I.UserHome.Clear();

					// A non-zero pretalkevent opens the talk menu with the event and its version,
					// and the battle follows from there. Otherwise the UI music is unloaded and
					// the battle scene loads.
					if( userBattle.pretalkevent != 0 )
					{
						Menu_Talk menu = GUIManager.GetMenu<Menu_Talk>();
						menu.SetExtendValue(new[] { userBattle.pretalkevent, userBattle.pretalkeventVersion } );
						menu.NextMenu = Menu_Talk.NEXT_MENU.BATTLE;
						this.ClosePanel();
						Menu_Face face = GUIManager.GetMenu<Menu_Face>();
						face.ClosePanel();
						menu.OpenPanel();
						Singleton<GUIBgManager>.I.SetBgBlack();
					}else{

		                // ロード
		                Singleton<Sounds>.I.UnloadUIBGM();
		                Singleton<SceneManager>.I.Load(SceneManager.Scene.Battle);
					}
				}); // 必要なキャラクターをキャプチャー画像化
                
			});

        });
    }

	/// <summary>
	/// Reads the battle's map index and changes scene at once if its asset already exists locally.
	/// Otherwise the progress panel loads it under a connecting indicator and then changes scene.
	/// </summary>
	private void LoadMapAndChangeScene()
	{
		// ScenarioのMapデータを初期化.
		int mapNo = Singleton<DataTransferManager>.I.BattleData.environment.map;

		string mapAssetPath  = BattleData.MAP_PREFAB_PATH[mapNo];

		if( Singleton<ResourceManager>.I.CheckFileExists( mapAssetPath ) == true )
		{
			ToChangeBattleScene();
		}
		else
		{
			List<LoadCommand>	commands = new List<LoadCommand>();
			commands.Add( new LoadCommand( mapAssetPath, 1 ) );

			Progress progress = GUIManager.GetMenu<Progress>();
			progress.OnOpenedExt = ()=>
			{
				// マップを読む間はぐるぐるを掛ける.
				Singleton<GUIManager>.I.DispConnecting(true,false,LayerMaskDef.Default);
				Singleton<ResourceManager>.I.Load(
					commands,
	            	(holders) =>
	            	{
						Progress.sInstance.ClosePanel( "FadeOut" );

	            		ToChangeBattleScene();
	            		Singleton<GUIManager>.I.DispConnecting(false,false, LayerMaskDef.Default);
	            	}
				);
			};
			progress.OpenPanel("None", false);
		}
	}

	/// <summary>
	/// Fades out, then closes this menu, unloads UI music and loads the battle scene.
	/// </summary>
	private void ToChangeBattleScene()
	{
		Singleton<GUIBgManager>.I.FadeOut(()=>{
			this.ClosePanel();
            Singleton<Sounds>.I.UnloadUIBGM();
			Singleton<SceneManager>.I.Load(SceneManager.Scene.Battle);
		});
	}

    /// <summary>
    /// Leaders are sorted first and their ids assigned to buttons in that order, and the help
    /// character is appended if there is one. Old models are cleared and the ring is hidden during
    /// the load. Each character then gets a model at scale 140 under button i, added to the ring.
    /// </summary>
    public void DrawPlayerModels()
    {
        List<CharaModel> charas = m_CharaModel.charas.Clone();
        // Returns -1 when a is a leader and b is not, so leaders sort first and ties keep a
        // compare result of 0.
        charas.Sort((a, b) => (a.leader == b.leader) ? 0 : ((b.leader) ? 1 : -1));

        for (int i = 0; i < charas.Count; i++)
        {
            if (i < charas.Count)
                m_ConfirmPlayers[i].charaId = charas[i].charaId;
        }
        // 受け入れキャラ登録
        ListItemCharacter li_chara = null;
        if (m_CurrentHelpPlayer != null)
            li_chara = m_CurrentHelpPlayer.GetComponent<ListItemCharacter>();

        if (li_chara != null)
        {
            charas.Add(li_chara.CharaModel);
        }

        foreach (var button in m_ConfirmPlayers)
        {
            if(button != null) button.ClearUIPlayer();
        }

        m_ScrollRing.Reset();
        m_ScrollRing.transform.parent.localRotation = Quaternion.Euler(Vector3.up * 0);
        m_ScrollRing.transform.localScale = Vector3.zero;

        List<LoadCommand> loadCommands = new List<LoadCommand>();
        foreach (CharaModel chara in charas)
        {
            loadCommands.AddRange(chara.GetLoadCommandList());
        }

        Singleton<ResourceManager>.I.Load(
            loadCommands,
            (newHolders) =>
            {
                m_ScrollRing.transform.localScale = Vector3.one;

                // ダイヤル生成
                for (int i = 0; i < charas.Count; i++)
                {
                    CharaModel chara = charas[i];
                    QuestPartyConfirmSelectButton button = m_ConfirmPlayers[i];

                    if (i < charas.Count)
                    {
                        GameObject pfb = Resources.Load(CharacterGenerator.UIPlayerPrefabPath) as GameObject;
                        GameObject obj = Instantiate(pfb) as GameObject;
                        pfb = null;

                        if (obj != null)
                        {
                            UIPlayer model = obj.GetComponent<UIPlayer>();
                            if (model != null)
                            {
                                model.Init(chara, LayerMaskDef.GUIOverClip, null, null);
                            }

                            obj.transform.localScale = Vector3.one * 140;
                            obj.transform.parent = button.transform;
                            obj.transform.localPosition = Vector3.zero;
                            obj.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));

                            m_ScrollRing.Add(button.transform);

                            button.playerModel = model;
                            button.charaId = chara.charaId;
                        }
                    }
                }

                // The ring is positioned, slot 0 is selected and the ring is enabled for one frame
                // before the coroutine disables it.
                m_ScrollRing.SetRotatePosition();
                m_ScrollRing.SetSelectedIndex(0);

                //レリーフを有効にする
                m_ScrollRing.enabled = true;

                StartCoroutine(SetRingRotate(Quaternion.Euler(0, 0, 0)));

            });
    }

    /// <summary>
    /// Hides the ring, waits for the end of the frame, applies the rotation, shows the ring and
    /// disables its component.
    /// </summary>
    IEnumerator SetRingRotate(Quaternion rotate)
    {
        m_ScrollRing.transform.localScale = Vector3.zero;
        yield return new WaitForEndOfFrame();
		m_ScrollRing.transform.parent.localRotation = rotate;
        m_ScrollRing.transform.localScale = Vector3.one;
        m_ScrollRing.enabled = false;
    }

    public void ResetPlayerModels()
    {
    }

    // 屋敷内のマップ上に主人公キャラを出す
    public void DrawPlayerModelsMap(System.Action onComplete )
    {
        // Uses the first character flagged leader. Once its resources load, the model is built
        // with its weapon's motion, its Animator is cached for walking and tap checks, it is
        // attached to the map player, and then onComplete runs.
        List<CharaModel> charas = m_CharaModel.charas.Clone();
		CharaModel chara = charas.Where( ch => ch.leader ).FirstOrDefault();
       	// 装備で分岐は、しない.

        List<LoadCommand> loadCommands = new List<LoadCommand>();
        loadCommands.AddRange( chara.GetLoadCommandList() );

        Singleton<ResourceManager>.I.Load(
            loadCommands,
            (holders) =>
            {
				GameObject pfb = Resources.Load(CharacterGenerator.UIPlayerPrefabPath) as GameObject;
				GameObject obj = Instantiate(pfb) as GameObject;
				pfb = null;
				if( obj != null)
				{
					UIPlayer ui_player = obj.GetComponent<UIPlayer>();
					if( ui_player != null)
					{
						ui_player.Init(chara, LayerMaskDef.GUIModel, ()=>
						{
							ui_player.SetMotion(Singleton<CharacterManager>.I.WeaponAnimationController[ (int)chara.weapon.ToWeaponParameter().GetWeaponType() ] );

							Animator anim = ui_player.CacheGenerator.SkeletonClone.GetComponent<Animator>();
		                	m_CacheAnimator = anim;
							m_MapPlayer.SetCharacterGenerator( obj, false );
							m_MapPlayer.gameObject.SetLayer( m_MapPlayer.gameObject.layer );

							if( onComplete != null )
							{
								 onComplete();
							}
						}, null );
					}
				}
            }
        );
    }

	/// <summary>
	/// Reparents the map player, clears its local transform and copies the locator's layer onto it.
	/// </summary>
	public void SetMapModelLocator( Transform locator )
	{
		m_MapPlayer.transform.parent = locator;
		m_MapPlayer.transform.ClearLocal();
		m_MapPlayer.gameObject.SetLayer(locator.gameObject.layer);
	}

	/// <summary>
	/// MoveMapModel sets AttackWait and IsMoving during a walk and clears them on arrival.
	/// OnPressButtonBalloon ignores taps while AttackWait is true.
	/// </summary>
	Animator m_CacheAnimator = null;
	/*
		移動完了したらtrueを、経路作成不能の場合falseを返す.
	*/
	public bool MoveMapModel( Vector3 from, Vector3 to, float time ){

		// Without a route the callback fires and false is returned, and the model stays where it
		// is.
		List<Transform> root = m_MapCtrl.GetRoot( from,to );

		// キャラクターDrawできない場合落ちるのでDummyで受ける.

		if( root == null ){
			if( m_OnMovedCharacter != null )
			{
				m_OnMovedCharacter();
				m_OnMovedCharacter = null;
			}
			return false;
		}

		List< Vector3 > root_pos = new List<Vector3>();
		root.ForEach((tr)=>{
			root_pos.Add(tr.localPosition);
		});

		// A route of n points has n-1 segments, and each segment takes one unit of the tweened
		// value. For example, 3 points over 2 seconds tween 0 to 2; at value 1.5 the model is
		// halfway along segment 1.
		int root_cnt = root_pos.Count-1;
		float itbl = 1.0f; // 時間角一つごとの Interval/;

		float distance = 0;
		Vector3 parent_localpos = m_MapCtrl.MapPlayerLocatorAreaDef.parent.localPosition;

		for( int i = 0; i < root_cnt; ++i){
			// The squared lengths are summed only to test whether the route has zero length.
			distance += (root_pos[i+1] - root_pos[i]).sqrMagnitude;
		}

		// A zero-length route or non-positive time snaps to the last point facing 180 degrees,
		// fires the callback and returns true.
		if( distance == 0 || time <= 0f){
			// 目的地が無いか出発地と到着地が同じの場合はない姿勢を維持して到着する
			m_PlayersLocator_Map.transform.localPosition = root_pos[ root_pos.Count-1 ] +parent_localpos;
			m_PlayersLocator_Map.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0));

			if( m_OnMovedCharacter != null )
			{
				m_OnMovedCharacter();
				m_OnMovedCharacter = null;
			}
			return true;
		}
		// ==指定地点に向ってとことこ歩く。==

        m_CacheAnimator.SetBool("AttackWait",true);
		m_CacheAnimator.SetBool("IsMoving",true);

		// 初期地点（最初の位置を変更
		if( m_PlayersLocator_Map.gameObject.GetComponent<iTween>() != null ){
			// If a walk is already tweening, the new walk starts from the current position rather
			// than the route's first point.
			root_pos[0] = m_PlayersLocator_Map.transform.localPosition - parent_localpos;
		}

		iTween.Stop( m_PlayersLocator_Map.gameObject );
        iTween.ValueTo( m_PlayersLocator_Map.gameObject, iTween.Hash(
				"from", 0.0f,
				"to", root_cnt,
				"time",time,
				"easetype", iTween.EaseType.linear,
				"onupdate", (System.Action<float>) ((value) =>
                {
					for(int i = 0; i < root_cnt;++i){

						if( value < itbl*i){
							break;
						}else if( value < itbl*(i+1) ){

							float ver2 = (value - itbl*i)/itbl;

							m_PlayersLocator_Map.transform.localPosition = Vector3.Lerp( root_pos[i], root_pos[i+1], ver2 ) + parent_localpos;

							m_PlayersLocator_Map.transform.LookAt(root[i+1]);
							break;
						}
					}
                }),
				"oncomplete", (System.Action)(() =>
                {
						if( m_OnMovedCharacter != null )
						{
							m_OnMovedCharacter();
							m_OnMovedCharacter = null;
						}

						// After arriving, the model turns its Y rotation to 180 degrees over 0.15
						// seconds.
						iTween.ValueTo( m_PlayersLocator_Map.gameObject, iTween.Hash(
							"from", m_PlayersLocator_Map.transform.localEulerAngles.y,
							"to", 180f,
							"time",0.15f,
							"easetype", iTween.EaseType.linear,
							"onupdate", (System.Action<float>) ((value) =>
							{
								m_PlayersLocator_Map.transform.localRotation = Quaternion.Euler(new Vector3(0f, value, 0));
							})
						));

						m_CacheAnimator.SetBool("AttackWait",false);
						m_CacheAnimator.SetBool("IsMoving",false);
					}
				)
			)
		);

		return true;
	}

	/// <summary>
	/// Records each cell's target x, moves the cells to their start x, then tweens them over 0.25
	/// seconds with each cell delayed 0.0125 seconds more than the last. For example, on a
	/// 1080-wide screen with RIGHT_TO_CENTER, a cell at x 0 jumps to 2160 and slides back to 0, and
	/// cell 10 starts 0.125 seconds late. The selected quest cell is never moved.
	/// </summary>
	private void ScrollCellAnimation( List<GameObject> cells, CELL_SCROLL_TYPE ScrollType = CELL_SCROLL_TYPE.RIGHT_TO_CENTER)
	{
		List <float> xPos = new List<float>();

		float interval = 0.0125f; // 展開時間差（０は全部同時）
		
		float cur_pos_add_x = 0f;
		float dis_to_mv_pos = 0f;

		if( (ScrollType == CELL_SCROLL_TYPE.CENTER_TO_LEFT) || (ScrollType == CELL_SCROLL_TYPE.CENTER_TO_RIGHT) )
		{
			cur_pos_add_x = 0;
		}
		else if( ScrollType == CELL_SCROLL_TYPE.LEFT_TO_CENTER )
		{
			cur_pos_add_x = - Screen.width*2;
		}
		else if( ScrollType == CELL_SCROLL_TYPE.RIGHT_TO_CENTER )
		{
			cur_pos_add_x = Screen.width*2;
		}

		if( (ScrollType == CELL_SCROLL_TYPE.LEFT_TO_CENTER) || (ScrollType == CELL_SCROLL_TYPE.RIGHT_TO_CENTER) )
		{
			dis_to_mv_pos = 0;
		}
		else if( ScrollType == CELL_SCROLL_TYPE.CENTER_TO_LEFT )
		{
			dis_to_mv_pos = -Screen.width*2;
		}
		else if( ScrollType == CELL_SCROLL_TYPE.CENTER_TO_RIGHT )
		{
			dis_to_mv_pos = Screen.width*2;
		}

		// リストを初期状態に移動
		foreach( GameObject tar in cells ){

			if( (ScrollType == CELL_SCROLL_TYPE.CENTER_TO_LEFT) || (ScrollType == CELL_SCROLL_TYPE.CENTER_TO_RIGHT) )
			{
				cur_pos_add_x = tar.transform.localPosition.x;
			}

			xPos.Add( tar.transform.localPosition.x + dis_to_mv_pos );

			if( m_SelectQuestItem != null && tar.transform.Equals(m_SelectQuestItem) )
			{
				// 選択中のアイテムは動かさないで置こう。
			}
			else{
				tar.transform.localPosition = new Vector3(cur_pos_add_x, tar.transform.localPosition.y, tar.transform.localPosition.z);
			}

		}

		int index = (m_SelectQuestItem==null) ? -1 : cells.FindIndex( (e)=>e.transform.Equals(m_SelectQuestItem) );

		// リストをカスケードアニメーション
		for(  int i = 0; i < cells.Count; ++i ){

			if( m_SelectQuestItem != null && cells[i].transform.Equals(m_SelectQuestItem) )
			{
				continue;
			}

			float c = i*interval;

			if(cells[i]){
				iTween.MoveTo(cells[i], iTween.Hash("position", new Vector3( xPos[i], cells[i].transform.localPosition.y, cells[i].transform.localPosition.z),"time", 0.25f,"delay", c, "islocal", true, "easetype",iTween.EaseType.easeInOutQuart) );
			}
		}
	}

	/// <summary>
	/// Caches the town draggable on first use and forwards every orientation change to it and to
	/// the map controller.
	/// </summary>
	public override void OnOrientationChanged (OrientationManager.Orientation orientation)
	{
		base.OnOrientationChanged (orientation);
		if( m_TownDrg == null )
		{
			m_TownDrg = m_DragTown.GetComponent<EX2D_Draggable>();
		}

		m_TownDrg.OrinetationChange( orientation );
		m_MapCtrl.OnOrientationChanged(orientation);

	}

	/// <summary>
	/// Closes the face menu if it exists.
	/// </summary>
	void CloseFaceUI()
	{
		Menu_Face menu = GUIManager.GetMenu<Menu_Face>();
		if (menu != null)
		{
			menu.ClosePanel();
		}
	}

	/// <summary>
	/// The box counts as full when its size is at or below WithoutPlainCount. The dialog's first
	/// choice moves to Menu_DisintMulti and runs ResetValues, and the other two only close it.
	/// Returns true when the dialog was opened.
	/// </summary>
	private bool CheckAndWarningFullOfItem( MyModel myModel)
	{
		if (myModel.boxCount <= m_EquipmentsModel.WithoutPlainCount())
		{
			var menu = GUIManager.GetMenu<Menu_BoxFullDialog>();
            menu.SetDelegates(() =>
            {
                menu.Reset();
                menu.ClosePanel();
				Singleton<GUIBgManager>.I.Transition( this, GUIManager.GetMenu<Menu_DisintMulti>(), ResetValues, null, "bg_party", false );
            }, () =>
            {
                menu.Reset();
                menu.ClosePanel();
            }, () =>
            {
                menu.Reset();
                menu.ClosePanel();
            });
            menu.bgMaskColliderLayer = LayerMaskDef.GUIClip;
            menu.SetParentGUIController(this);
            menu.OpenPanel("ScaleIn", true);

            return true;
		}

		return false;
	}

	public static void ResetPreviousDungeonInfo()
	{
		m_PreviousDungeonInfo = null;
	}

	/// <summary>
	/// TOP, DUNGEONSELECTMAP and SPECIAL_DUNGEONS also clear the previous dungeon info, so the next
	/// load starts at the highest dungeon.
	/// </summary>
	public void SetTargetPage( Page targetPage )
	{
		m_TargetPage = targetPage;
		switch( targetPage )
		{
		case Page.TOP:
		case Page.DUNGEONSELECTMAP:
			ResetPreviousDungeonInfo();
			break;
		case Page.SPECIAL_DUNGEONS:
			ResetPreviousDungeonInfo();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Unlike SetTargetPage, this setter leaves the previous dungeon info untouched.
	/// </summary>
	public Page TargetPage
	{
		get{ return m_TargetPage; }
		set{ m_TargetPage = value; }
	}

    public UIPlayerMovedDelegate OnMovedCharacter
    {
        get { return m_OnMovedCharacter; }
    }

	public Page CurrentPage
	{
		get{ return m_CurrentPage; }
		set{ m_CurrentPage = value; }
	}

	public Mode CurrentMode { get { return m_CurrentMode; } }

	public QuestMapCharacter MapFriend  { get { return m_MapFriend; } }

	public Transform PlayersLocator_Map { get { return m_PlayersLocator_Map; } }
	public Transform PlayersLocator_Town{ get { return m_PlayersLocator_Town; } }

	public CurrentDungeonInfo SelectedDungeonInfo
	{
		get{ return this.m_SelectedDungeonInfo; }
		set{ this.m_SelectedDungeonInfo = value; }
	}
	public static CurrentDungeonInfo PreviousDungeonInfo
	{
		get{ return m_PreviousDungeonInfo;}
	}

	string m_QuestBattleToken = string.Empty;

	/// <summary>
	/// Generated on the first call and returned unchanged on every later call from this instance.
	/// </summary>
	string GetQuestBattleToken()
	{
		if ( m_QuestBattleToken == string.Empty)
		{
			m_QuestBattleToken = Singleton<LoginManager>.I.GenerateToken();
		}

		return m_QuestBattleToken;
	}

	/// <summary>
	/// True while /quest/battle is pending. HomeButtonLogic also clears it.
	/// </summary>
	private bool LockQuestBattleRequest
	{
		get{ return m_LockQuestBattleRequest; }
		set{ m_LockQuestBattleRequest = value; }
	}
	bool m_LockQuestBattleRequest = false;

	[SerializeField]
	private bool m_OpenDebug = false;

	[SerializeField] QuestMapController m_MapCtrl;
	public QuestMapController MapCtrl { get { return m_MapCtrl; } }
	[SerializeField] UIWorldPartsParam m_WorldPartsParam;
	public UIWorldPartsParam WorldPartsParam { get { return m_WorldPartsParam; } }
	[SerializeField] EX2D_Draggable m_DragTown;
	public EX2D_Draggable DragTown {
		get{ return m_DragTown; }
	}
	[SerializeField] exSprite m_TownBgSky;
	public exSprite TownBgSky { get { return m_TownBgSky; }	}

    /// <summary>
    /// Overwritten from the camera in OnLoadedData and written back to the camera in Close.
    /// </summary>
    [SerializeField]
    Vector3 m_PCameDefPos;
    /// <summary>
    /// Applied to the camera in OnLoadedData so the globe is shown opened.
    /// </summary>
    [SerializeField]
    Vector3 m_PCameOpenPos;

	[SerializeField]
	private Pinch m_Pinch = null;

	/// <summary>
	/// The town is pushed back by this offset while the quest list or recipe panel is open, and
	/// returned to zero when they close.
	/// </summary>
	Vector3 m_TownOffset = Vector3.forward*65f;

	[SerializeField]
	QuestBalloonController m_Balloon;
	public QuestBalloonController Balloon{ get{ return m_Balloon; } }

	/// <summary>
	/// Created on the first load if unassigned. Its scroll helper is the one used for both the
	/// quest and special lists.
	/// </summary>
	[SerializeField] private QuestListDialog m_QuestListDialog = null;
	[SerializeField] private Transform m_QuestListDialogLocator = null;

	/// <summary>
	/// The quest cell lifted out by OnPressButtonQuest. Backing out of the confirm page returns it
	/// to the list and sets this to null when its tween ends.
	/// </summary>
	Transform m_SelectQuestItem = null;


	/// <summary>
	/// Keyed by world parameter ID plus texture name. It is exposed to other classes and emptied by
	/// ClearWorldTextures.
	/// </summary>
	Dictionary<string, Texture2D> m_WorldTextureDict = new Dictionary<string, Texture2D>();
	public Dictionary<string, Texture2D> WorldTextureDict{ get{ return m_WorldTextureDict; } }
	/// <summary>
	/// Keyed by two-digit area, two-digit dungeon and texture name. ClearTownTextures empties it
	/// before each new town load.
	/// </summary>
	Dictionary<string, Texture2D> m_TownTextureDict = new Dictionary<string, Texture2D>();
	public Dictionary<string, Texture2D> TownTextureDict{ get{ return m_TownTextureDict; } }

	/// <summary>
	/// 表示スクロールリング.
	/// </summary>
	[SerializeField]
	private EX2D_Ring m_ScrollRing = null;
	private EX2D_Ring ScrollRing{ get{ return m_ScrollRing;  } }

    [SerializeField]
    private GameObject m_MapFriendEff = null;

	private UICharaFaceParam	m_FaceParam = null;

	/// <summary>
	/// Fetched from GUIManager on first use and reused afterwards.
	/// </summary>
	private Menu_GiftItem m_CacheGift = null;
	private Menu_GiftItem CacheGift {
		get {
			if (m_CacheGift == null)
			{
				m_CacheGift = GUIManager.GetMenu<Menu_GiftItem>();
			}
			return m_CacheGift;
		}
	}

    private EX2D_Draggable m_TownDrg = null;
    // 街のアセット
    private ResourceHolder m_WorldAssetHold = null;

    private ResourceHolder m_CurrentTownAsset = null;
    /// <summary>
    /// Replaced by the loader result in LoadTownTextureAsset. ClearTownTextures disposes its
    /// holders and sets it to null.
    /// </summary>
    private Dictionary<string, ResourceHolder> m_TownAssetHoldDict = new Dictionary<string, ResourceHolder>();

    /// <summary>
    /// -1 means no town is loaded. ResetValues puts both ids back to -1 so the next
    /// LoadTownTextureAsset call always loads.
    /// </summary>
    int m_PrevLoadedAreaId = -1;
    int m_PrevLoadedDungeonId = -1;
}
