/*
 * Runs a battle as a singleton. Initialize wires up the stage objects, the screen wipe, the
 * cameras and a state machine of fifteen battle states, entered at SET_UP, while two coroutines
 * preload effects and build the victory and clear animations. States and other code drive the
 * battle through ChangeState, Progress and ChangePlayer, and read shared state kept here: the
 * active and previous player ids, the phase id, the turn number and its clock, the die list and
 * the achievement counters. Every camera except the black one is created lazily under the
 * "/Camera" root, so InitCamera must set that root before any of them is first read, or the camera
 * is created with no parent. OnDestroy undoes the global settings made in Initialize.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルのシーケンスを管理するクラス
/// </summary>
public class BattleManager : Singleton<BattleManager>
{
    /// <summary>
    /// Names the cameras that GetCamera can return; EVENT resolves to the skill camera.
    /// </summary>
    public enum CAMERA
    {
        BATTLE,
        EFFECT,
        LOADING,
        EVENT,
        BLACK
    }

    /// <summary>
    /// Characters recorded as having died; ChangePlayer removes the outgoing character from this
    /// list.
    /// </summary>
    private List<CharacterBase> m_CurrentDiePlayerList = new List<CharacterBase>();
    /// <summary>
    /// Stays -1 until ActivePlayerId is first changed to a different id.
    /// </summary>
    private int m_PrevActivePlayerId = -1;

	/// <summary>
	/// Battle statistics; each Max property only rises, so assigning a smaller value is ignored.
	/// </summary>
	public class AchievementParams
	{
		private int max_damage;                 // 最大ダメージ.
		private int max_combo_num;              // 最大コンボ数.
		private int max_combo_link_num;
		private int current_combo_link_num;
		
		private int user_damage;                ///ユーザーダメージ.
        private int dualCombo_num;

		/// <summary>
		/// Example: setting MaxDamage to 50 and then to 30 leaves 50.
		/// </summary>
		public int MaxDamage
		{
			get { return max_damage; }
			set { if (max_damage < value) max_damage = value; }
        }
		public int MaxComboNum
		{
			get { return max_combo_num; }
			set { if (max_combo_num < value) max_combo_num = value; }
        }
		public int MaxComboLinkNum
		{
			get { return max_combo_link_num; }
			set { if (max_combo_link_num < value) max_combo_link_num = value; }
		}

		/// <summary>
		/// Setting the current link count also offers it to MaxComboLinkNum, so the maximum is at
		/// least the highest value this held; setting 4, 2 and then 6 gives 6.
		/// </summary>
		public int CurrentComboLinkNum
		{
			get { return current_combo_link_num; }
			set {
				current_combo_link_num = value;
				MaxComboLinkNum = current_combo_link_num;
			}
		}

		public int UserDamage
		{
			get { return user_damage; }
			set { user_damage = value; }
        }

        public int DualComboNum
        {
            get { return dualCombo_num; }
            set { dualCombo_num = value; }
        }

    };

	/// <summary>
	/// Replaced with a fresh instance in Initialize, so every counter starts at zero.
	/// </summary>
	public AchievementParams achievementParams
	{
		get;
		set;
	}

    /// <summary>
    /// 現在表示中のカメラ
    /// </summary>
    public CAMERA CurrentCamera;
    /// <summary>
    /// ノードマップ
    /// </summary>
    public NodeMap NodeMap;
    /// <summary>
    /// Battleカメラ
    /// </summary>
    [SerializeField]
    private NewBattleCamera m_BattleCamera;
    /// <summary>
    /// Effectカメラ
    /// </summary>
    [SerializeField]
    private EffectCamera m_EffectCamera;
    /// <summary>
    /// Loadingカメラ
    /// </summary>
    [SerializeField]
    private LoadingCamera m_LoadingCamera;
    /// <summary>
    /// Blackカメラ
    /// </summary>
    [SerializeField]
    private Camera m_BlackCamera;
    /// <summary>
    /// Skillカメラ
    /// </summary>
    [SerializeField]
    private SkillCamera m_SkillCamera;
    /// <summary>
    /// プレイヤー成長パラメータ
    /// </summary>
    [SerializeField]
    private List<PlayerParameter> m_PlayerParamList;
    /// <summary>
    /// バトルデータ
    /// </summary>
    [SerializeField]
    private BattleData m_BattleData;
    /// <summary>
    /// パラメータインデックス
    /// </summary>
    [SerializeField]
    private ParameterIndex m_ParameterIndex;

    /// <summary>
    /// バトルのStateマネージャー
    /// </summary>
    private StateManager<BATTLE_STATE, BattleManager> m_StateManager;

    /// <summary>
    /// バトルの各カメラの親
    /// </summary>
    private Transform m_CameraRoot;

    /// <summary>
    /// ステージオブジェクトマネージャー
    /// </summary>
    private StageObjectManager _stageObjectManager;

    /// <summary>
    /// ボス撃破演出を格納する変数
    /// </summary>
    private SmoothMove m_VictoryAnimation;

    /// <summary>
    /// クリア演出を格納する変数
    /// </summary>
    private SmoothMove m_ClearAnimation;

    /// <summary>
    /// アクティブのプレイヤーのID
    /// </summary>
    private int m_ActivePlayerId;

    /// <summary>
    /// 現在のフェーズのID
    /// </summary>
    private int m_CurrentPhaseId;

    /// <summary>
    /// 画面遷移演出
    /// </summary>
    private ScreenWipe m_ScreenWipe;

    /// <summary>
    /// The loggers.
    /// </summary>
    private static Logger _logger = Logging.GetLogger("root.battlemanager");
    /// <summary>
    /// Handlers added to the "root" logger in Initialize and removed again in OnDestroy.
    /// </summary>
    private LogHandler[] _logHandlers;

    /// <summary>
    /// Incremented only by TakeNextTurn.
    /// </summary>
    private int m_TurnNo;

    /// <summary>
    /// Realtime timestamp that TurnTime measures from; only TakeNextTurn sets it.
    /// </summary>
    private float m_SynchronizedAt;

    #region プロパティ

	public StageObjectManager StageObjectManager
	{
		get { return _stageObjectManager; }
	}

    #region Speed Counter
    /// <summary>
    /// スピードカウンターのグループ
    /// </summary>
    private List<SpeedCounter.Group> _groups = new List<SpeedCounter.Group>();

    /// <summary>
    /// Given this manager in Initialize.
    /// </summary>
    private ChangeCharacterUtility change_util = new ChangeCharacterUtility();

    public List<SpeedCounter.Group> Groups
    {
        get { return _groups; }
    }
    #endregion

    /// <summary>
    /// バトルが終了しているかどうか
    /// </summary>
    public bool IsBattleEnd
    {
        get
        {
            // True once the current phase is the last one: with 3 phases, phase id 2 gives 3 == 2
            // + 1.
            if (m_BattleData.Phases.Count == CurrentPhaseId + 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

	public CHARA_TYPE GetMainMonster()
	{
		// Indexes the phase list directly, so a phase id outside its range throws.
		return m_BattleData.Phases [m_CurrentPhaseId].MainMonster;
	}

    /// <summary>
    /// ボス撃破演出を返す
    /// </summary>
    public SmoothMove VictoryAnimation
    {
        get { return m_VictoryAnimation; }
    }

    /// <summary>
    /// クリア演出を返す
    /// </summary>
    public SmoothMove ClearAnimation
    {
        get { return m_ClearAnimation; }
    }
    #endregion


    #region バトル進行メソッド

    /// <summary>
    /// バトルを進める
    /// </summary>
    public void Progress()
    {
        (m_StateManager.GetState(m_StateManager.CurrentStateNo) as State_Battle_Base).Progress();
    }

    /// <summary>
    /// 指定したステートに遷移する
    /// </summary>
    /// <param name="stateNo">遷移先</param>
    public void ChangeState(BATTLE_STATE stateNo)
    {
        _logger.LogDebug("Changing battle state into {0}", stateNo);
        // When the tutorial is enabled and covers this state, the tutorial starts instead, and
        // m_StateManager is not moved to stateNo on that path.
        if (Singleton<TutorialManager>.I.TutorialEnabled && Singleton<TutorialManager>.I.IsAvailable(stateNo))
        {
            // The tutorial can take over the battle using state feature.
            Singleton<TutorialManager>.I.StartTutorial(stateNo);
        }
        else
        {
            m_StateManager.Change(stateNo);
        }

        // The face menu is refreshed after either path, and only when that menu exists.
        if (GUIManager.GetMenu<Menu_FaceInGame>())
            GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
    }
    #endregion

    #region カメラ変更メソッド
    /// <summary>
    /// バトルカメラを返す
    /// </summary>
    public NewBattleCamera BattleCamera
    {
        get
        {
            // Created on first read from a Resources prefab, parented under m_CameraRoot and left
            // inactive; later reads return the same instance.
            if (m_BattleCamera == null)
	            m_BattleCamera = GetAndCreateCamera<NewBattleCamera>("Prefabs/Camera/BattleCamera", m_CameraRoot);
            return m_BattleCamera;
        }
    }

    /// <summary>
    /// エフェクトカメラを返す
    /// </summary>
    public EffectCamera EffectCamera
    {
        get
        {
            if (m_EffectCamera == null)
                m_EffectCamera = GetAndCreateCamera<EffectCamera>("Prefabs/Camera/EffectCamera", m_CameraRoot);
            return m_EffectCamera;
        }
    }

    /// <summary>
    /// ローディングカメラを返す
    /// </summary>
    public LoadingCamera LoadingCamera
    {
        get
        {
            if (m_LoadingCamera == null)
				m_LoadingCamera = GetAndCreateCamera<LoadingCamera>("Prefabs/Camera/LoadingCamera", m_CameraRoot);
            return m_LoadingCamera;
        }
    }

    /// <summary>
    /// 黒カメラを返す
    /// </summary>
    public Camera BlackCamera
    {
        get
        {
            // Unlike the other cameras, this one is never created lazily and comes only from the
            // serialized field.
            return m_BlackCamera;
        }
    }

    /// <summary>
    /// スキルカメラを返す
    /// </summary>
    public SkillCamera SkillCamera
    {
        get
        {
            if (m_SkillCamera == null)
            {
                m_SkillCamera = GetAndCreateCamera<SkillCamera>("Prefabs/Camera/SkillCamera", m_CameraRoot);
            }
            return m_SkillCamera;
        }
    }

    public IEnumerable<CharacterBase> GetCharacters(
		GetCharactersPlayerType playerType = GetCharactersPlayerType.Any, 
		GetCharactersTeamType teamType = GetCharactersTeamType.Any, 
		GetCharactersLifeState lifeState = GetCharactersLifeState.Any
	)
    {
        // Each filter below is a deferred LINQ Where, so the result reflects the characters' state
        // when it is enumerated, not when this method is called.
        IEnumerable<CharacterBase> characters = StageObjectManager.Characters;
        // UnityUtils.Existing is applied first, so the later filters see only what it passes.
        characters = UnityUtils.Existing(characters);
        switch (playerType)
        {
            // All three player types keep only Player objects; reserve players are those inactive
            // in the hierarchy, and non-reserve players are the active ones.
            case GetCharactersPlayerType.Player:
            case GetCharactersPlayerType.ReservePlayer:
            case GetCharactersPlayerType.NonReservePlayer:
                characters = characters.Where(c => c is Player);
                switch (playerType)
                {
                    case GetCharactersPlayerType.ReservePlayer:
                        characters = characters.Where(c => c.gameObject.activeInHierarchy == false);
                        break;
                    case GetCharactersPlayerType.NonReservePlayer:
                        characters = characters.Where(c => c.gameObject.activeInHierarchy == true);
                        break;
                }
                break;
            case GetCharactersPlayerType.NonPlayer:
                characters = characters.Where(c => !(c is Player));
                break;
            // Keeps active characters of every kind, players and non-players alike.
            case GetCharactersPlayerType.NonReserveCharacter:
                characters = characters.Where(c => c.gameObject.activeInHierarchy == true);
                break;
        }
        // Any, and any value without a case, adds no filter; the same holds for the other two
        // switches.
        switch (teamType)
        {
            case GetCharactersTeamType.Friend:
                characters = characters.Where(c => c.IsFriend);
                break;
            case GetCharactersTeamType.Enemy:
                characters = characters.Where(c => c.IsEnemy);
                break;
        }
        switch (lifeState)
        {
            case GetCharactersLifeState.Alive:
                characters = characters.Where(c => !c.IsDead);
                break;
            case GetCharactersLifeState.Dead:
                characters = characters.Where(c => c.IsDead);
                break;
        }
        return characters;
    }

    public int ActivePlayerId
    {
        get { return m_ActivePlayerId; }
        set
        {
            // Logged before the change, so both the old and the new character appear.
            _logger.LogDebug("The current character changed from `{0}' into `{1}'.",
                StageObjectManager.GetCharacter(m_ActivePlayerId), StageObjectManager.GetCharacter(value));

            // The previous id moves only on a real change: going from 3 to 5 makes the previous id
            // 3, and setting 5 again keeps it at 3.
            if (m_ActivePlayerId != value)
            {
                m_PrevActivePlayerId = m_ActivePlayerId;
            }

            m_ActivePlayerId = value;
        }
    }

    /// <summary>
    /// Gives the same value as ActivePlayerId, without a setter.
    /// </summary>
    public int CurrentPlayerId
    {
        get { return m_ActivePlayerId; }
    }

    public int PrevActivePlayerId
    {
        get { return m_PrevActivePlayerId; }
        // Overwrites the previous id directly, with none of the tracking that the ActivePlayerId
        // setter does.
        set { m_PrevActivePlayerId = value; }
    }

    public CharacterBase ActiveCharacter
    {
        get { return GetActivePlayer(); }
    }

    public CharacterBase LastActiveCharacter
    {
        get { return GetPrevActivePlayer(); }
    }

    public CharacterBase CurrentCharacter
    {
        // Looks the character up by id on every read instead of caching it.
        get { return StageObjectManager.GetCharacter(m_ActivePlayerId); }
    }

    public Player CurrentPlayer
    {
        // Null when the active character is not a Player.
        get { return CurrentCharacter as Player; }
    }

    public CharacterBase GetActivePlayer()
	{
		return CurrentCharacter;
	}

    public CharacterBase GetPrevActivePlayer()
    {
		return StageObjectManager.GetCharacter(PrevActivePlayerId);
    }

    public List<CharacterBase> CurrentDiePlayerList
    {
        get { return m_CurrentDiePlayerList; }
        set { m_CurrentDiePlayerList = value; }
    }

    /// <summary>
    /// ユーザーのターンかどうか
    /// </summary>
    public bool IsUserTurn
    {
        get
        {
            // With no active character it is not the user's turn; otherwise only a FRIEND player
            // type counts.
            if (GetActivePlayer() == null)
                return false;
            else
                return (GetActivePlayer().PlayerType == PLAYER_TYPE.FRIEND) ? true : false;
        }
    }

    /// <summary>
    /// バトルのStateマネージャーを返す
    /// </summary>
    public StateManager<BATTLE_STATE, BattleManager> State
    {
        get { return m_StateManager; }
    }

    /// <summary>
    /// 現在のフェーズのID
    /// </summary>
    public int CurrentPhaseId
    {
        get
        {
            return m_CurrentPhaseId;
        }
        set
        {
            m_CurrentPhaseId = value;
        }
    }

    /// <summary>
    /// プレイヤー成長パラメータ
    /// </summary>
    public List<PlayerParameter> PlayerParamList
    {
        get { return m_PlayerParamList; }
    }

    /// <summary>
    /// バトルのデータを返す
    /// </summary>
    public BattleData BattleData
    {
        get { return m_BattleData; }
        set { m_BattleData = value; }
    }

    /// <summary>
    /// パラメータインデックスを返す
    /// </summary>
    public ParameterIndex ParameterIndex
    {
        get { return m_ParameterIndex; }
        set { m_ParameterIndex = value; }
    }

    /// <summary>
    /// 画面遷移演出を返す
    /// </summary>
    public ScreenWipe ScreenWipe
    {
        get { return m_ScreenWipe; }
    }

    /// <summary>
    /// 現在フェード中か
    /// </summary>
    public bool IsFade()
    {
        return m_ScreenWipe.IsFade;
    }

    /// <summary>
    /// プレイヤーが行動中かどうか
    /// </summary>
    public bool IsPlayerProceeding { get; set; }
    #endregion

    /// <summary>
    /// カメラをクロスフェードさせるメソッド
    /// </summary>
    /// <param name="from">変更元カメラ</param>
    /// <param name="to">変更先カメラ</param>
    /// <param name="time">カメラをクロスフェードさせる時間</param>
    public void DoCrossFadeCamera(CAMERA from, CAMERA to, float time = .5f, float delay = 0f)
    {
        // Without a ScreenWipe nothing happens, and CurrentCamera keeps its old value.
        if (m_ScreenWipe == null) return;

        // Resolving the cameras can create them lazily through the camera properties.
        Camera fromCamera = GetCamera(from);
        Camera toCamera = GetCamera(to);
        DoCrossFadeCamera(fromCamera, toCamera, time, delay);
        CurrentCamera = to;
    }

    /// <summary>
    /// カメラをクロスフェードさせるメソッド
    /// </summary>
    /// <param name="from">変更元カメラ</param>
    /// <param name="to">変更先カメラ</param>
    /// <param name="time">カメラをクロスフェードさせる時間</param>
    public void DoCrossFadeCamera(Camera from, Camera to, float time = .5f, float delay = 0f)
    {
        if (m_ScreenWipe == null) return;

        // Both cameras are switched on before the wipe coroutine starts, so both are rendering
        // during the cross-fade.
        from.gameObject.SetActive(true);
        to.gameObject.SetActive(true);
        StartCoroutine(m_ScreenWipe.CrossFadePro(from, to, time, delay));
    }

    public Camera GetCamera(CAMERA camera)
    {
        switch (camera)
        {
            case CAMERA.BATTLE:
                return BattleCamera.camera;
            case CAMERA.EFFECT:
                return EffectCamera.camera;
            case CAMERA.LOADING:
                return LoadingCamera.camera;
            case CAMERA.EVENT:
                return SkillCamera.camera;
            case CAMERA.BLACK:
                return BlackCamera;
            default:
                // Returns null for any value outside the five enum names.
                return null;
        }
    }

    /// <summary>
    /// カメラの切り替えを行う
    /// </summary>
    /// <param name="camera">切り替え先のカメラ</param>
    public void ChangeCamera(CAMERA camera)
    {
        // Every camera, the skill camera included, is turned off before the chosen one is
        // switched on.
        BattleCamera.gameObject.SetActive(false);
        SkillCamera.gameObject.SetActive(false);
        EffectCamera.gameObject.SetActive(false);
        LoadingCamera.gameObject.SetActive(false);
        BlackCamera.gameObject.SetActive(false);

        Camera toCamera = GetCamera(camera);
        toCamera.gameObject.SetActive(true);
        CurrentCamera = camera;

        // Input stays locked under "CAMERA_LOCK" while any camera but BATTLE is shown; switching
        // back to BATTLE releases that key.
        if (camera != CAMERA.BATTLE)
            Singleton<InputManager>.I.InputLock.Lock("CAMERA_LOCK");
        else
            Singleton<InputManager>.I.InputLock.Unlock("CAMERA_LOCK");
    }

    /// <summary>
    /// Returns the character's own position when its sphere overlaps no other stage object;
    /// otherwise returns the nearest placeable grid point on the stage.
    /// </summary>
    private Vector3 GetRespawnPoint(CharacterBase character)
    {
        bool overlapped = StageObjectUtils.StageObjectsIntersectsWith(character.GetSphere())
            .Where(x => x != character)
            .Any();
        if (!overlapped) {
            return character.CacheTrans.position;
        }

        // The overlap query runs a second time so that the character's name and each overlapping
        // object's name can be logged as errors.
        var objs = StageObjectUtils.StageObjectsIntersectsWith(character.GetSphere())
            .Where(x => x != character);
        Debug.LogError(character.name);
        foreach (var obj in objs) {
            Debug.LogError(obj.name);
        }

        // Squared distance orders the points the same way as true distance without taking a square
        // root: points 1 and 3 units away compare as 1 and 9.
        var points = AIUtil.GridPointsSpherePlacable(Singleton<Stage>.I, 0.5f, character.Radius)
            .Select(point => new {point, sqrDistance = (point - character.CacheTrans.position).sqrMagnitude})
            .OrderBy(a => a.sqrDistance).Select(a => a.point);

        // When there is no placeable point, FirstOrDefault gives Vector3.zero.
        return points.FirstOrDefault();
    }

    /// <summary>
    /// Swaps the character on the field for another. The outgoing character waits and is hidden.
    /// The incoming one appears at the respawn point worked out from the outgoing one, which is
    /// moved aside if that spot overlaps something, and takes its rotation. Both speed counters are
    /// reset and swapped in the turn list. The incoming character must be a Player, since its sound
    /// is reached through a cast that throws otherwise.
    /// </summary>
    public void ChangePlayer(int changeFromId, int changeToId, bool state_change = true)
    {
        CharacterBase changeFromPlayer = StageObjectManager.GetCharacter(changeFromId);
        CharacterBase changeToPlayer = StageObjectManager.GetCharacter(changeToId);

        // 交代前プレイヤーを非表示にする.
        changeFromPlayer.State.Change(Logic_Character_State.STATE.WAIT);
        changeFromPlayer.gameObject.SetActive(false);

        // 交代先プレイヤーを登場させる.
        changeToPlayer.CacheTrans.position = GetRespawnPoint(changeFromPlayer);
        changeToPlayer.CacheTrans.rotation = changeFromPlayer.CacheTrans.rotation;
        changeToPlayer.gameObject.SetActive(true);
        changeToPlayer.UI.SetAttackBaseEffect(false);
        changeToPlayer.State.Change(Logic_Character_State.STATE.ATTACK_HOLD);
        ((Player)changeToPlayer).Sound.ExchangedSound();

        changeFromPlayer.SpeedCounter.Reset();

        changeToPlayer.SpeedCounter.Reset();

        GUIManager.GetMenu<Menu_TurnList>().SwapItem(changeFromPlayer.SpeedCounter, changeToPlayer.SpeedCounter);
        GUIManager.GetMenu<Menu_TurnList>().UpdateTurnList();

        // 死んだかどうかチェック.
        if (m_CurrentDiePlayerList.Contains(changeFromPlayer))
        {
            m_CurrentDiePlayerList.Remove(changeFromPlayer);
        }

        // Set after the swap, so the setter records the old active id as the previous one.
        Singleton<BattleManager>.I.ActivePlayerId = changeToPlayer.Id;

        // State.Change goes straight to the state manager, so the tutorial check in ChangeState
        // does not apply; the face UI is refreshed separately below.
        if (state_change)
        {
            State.Change(BATTLE_STATE.TURN_MAIN);
        }

        GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
    }

    /// <summary>
    /// ログハンドラを生成する.
    /// </summary>
    private IEnumerable<LogHandler> CreateLogHandlers()
    {
        yield break;
    }

    private string CombinePath(string pathA, string pathB)
    {
        if (pathA[pathA.Length - 1] == '/')
        {
            // Combine two paths "aa/" and "bb.txt" into "aa/bb.txt".
            pathA = pathA.Remove(pathA.Length - 1);
        }
        return pathA + "/" + pathB;
    }

    private void OnDestroy()
    {
        // These three shared loaders are the same ones that InitEffects asks to ensure are loaded.
        WeaponAttackEffectPlayer.SharedEffectLoader.MakeDirty();
        RubberEffectPlayer.SharedEffectLoader.MakeDirty();
        DragonEffectPlayer.SharedEffectLoader.MakeDirty();

        // Removes the same handler instances that Initialize added to the "root" logger.
        foreach (var handler in _logHandlers)
        {
            Logging.GetLogger("root").RemoveHandler(handler);
        }
        // Restores the system sleep timeout that coop mode overrides in Initialize.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    protected override void Initialize()
    {
       
		achievementParams = new BattleManager.AchievementParams ();
		
        // In coop mode the screen is kept awake; OnDestroy restores the system setting.
        if (Singleton<DataTransferManager>.I.CoopMode) {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        // Turned into an array so that OnDestroy removes the same handler instances that are added
        // here.
        _logHandlers = CreateLogHandlers().ToArray();
        foreach (var handler in _logHandlers)
        {
            Logging.GetLogger("root").AddHandler(handler);
            Logging.LogDebug(handler.ToString());
        }

        // Both components are read from this GameObject; StageObjectManager feeds GetCharacters,
        // the character lookups and UpdateNetworkMode.
        _stageObjectManager = GetComponent<StageObjectManager>();
        m_ScreenWipe = GetComponent<ScreenWipe>();

        change_util.Init( this );

        // Cameras are set up before the states are registered and SET_UP is entered, so the camera
        // root exists for any camera created lazily while a state runs.
        InitCamera();
        InitState();
        // Both coroutines run alongside the state machine, so VictoryAnimation and ClearAnimation
        // stay null for at least their first second.
        StartCoroutine (InitAnimation ());
		StartCoroutine (InitEffects ());

    }

    private static T GetAndCreateCamera<T>(string prefab_path, Transform parent) where T : Component
    {
        // The prefab is instantiated and parented, then deactivated so the new camera does not
        // render until it is switched on.
        var obj = Instantiate(Resources.Load(prefab_path)) as GameObject;
        obj.transform.parent = parent;
        // Gives the component of type T on the new instance, or null if the prefab has none.
        var camera = obj.GetComponent<T>();
        obj.SetActive(false);
        return camera;
    }

    /// <summary>
    /// カメラ周りをセットアップするメソッド
    /// </summary>
    private void InitCamera()
    {
        // Finds the top-level scene object named "Camera"; if it is missing, reading its transform
        // throws here.
        m_CameraRoot = GameObject.Find("/Camera").transform;
        // The battle starts on the black camera.
        Camera camera = GetCamera(CAMERA.BLACK);
        camera.gameObject.SetActive(true);
        CurrentCamera = CAMERA.BLACK;
        // Input is locked under "LOCK_BETWEEN_PHASES" and stays locked until that key is unlocked.
        Singleton<InputManager>.I.InputLock.Lock("LOCK_BETWEEN_PHASES");
    }

    /// <summary>
    /// バトルの各シーンを追加する
    /// </summary>
    private void InitState()
    {
        // Each state is registered with this manager as its owner; calling this again would
        // replace the whole state manager.
        m_StateManager = new StateManager<BATTLE_STATE, BattleManager>();
        m_StateManager.AddState(BATTLE_STATE.SET_UP, typeof(State_Battle_SetUp), this);
        m_StateManager.AddState(BATTLE_STATE.PARAM_SETUP, typeof(State_Battle_ParamSetup), this);
        m_StateManager.AddState(BATTLE_STATE.SET_UP_PLAYER, typeof(State_Battle_PlayerSetup), this);
        m_StateManager.AddState(BATTLE_STATE.WAIT, typeof(State_Battle_Wait), this);
        m_StateManager.AddState(BATTLE_STATE.ENEMY_SETUP, typeof(State_Battle_EnemySetup), this);
        m_StateManager.AddState(BATTLE_STATE.PHASE_START, typeof(State_Battle_PhaseStart), this);
        m_StateManager.AddState(BATTLE_STATE.TURN_SETUP, typeof(State_Battle_TurnSetup), this);
        m_StateManager.AddState(BATTLE_STATE.TURN_START, typeof(State_Battle_TurnStart), this);
        m_StateManager.AddState(BATTLE_STATE.TURN_MAIN, typeof(State_Battle_TurnMain), this);
        m_StateManager.AddState(BATTLE_STATE.TURN_END, typeof(State_Battle_TurnEnd), this);
        m_StateManager.AddState(BATTLE_STATE.MANUAL_EXCHANGE_PLAYERS, typeof(State_Battle_ManualExchangePlayers), this);
        m_StateManager.AddState(BATTLE_STATE.PHASE_END, typeof(State_Battle_PhaseEnd), this);
        m_StateManager.AddState(BATTLE_STATE.BATTLE_END, typeof(State_Battle_BattleEnd), this);
        m_StateManager.AddState(BATTLE_STATE.SUSPEND, typeof(State_Battle_Suspend), this);
        m_StateManager.AddState(BATTLE_STATE.LOBBY, typeof(State_Battle_CoopLobby), this);

        // The battle begins in SET_UP once all fifteen states are registered.
        m_StateManager.Change(BATTLE_STATE.SET_UP);
    }

    /// <summary>
    /// エフェクトのセットアップを行うメソッド
    /// </summary>
    private System.Collections.IEnumerator InitEffects()
    {
        // A yield follows each load, so the work is spread over successive frames, one item per
        // frame.
        var em = Singleton<EffectManager>.I;

        em.LoadEffect(em.EffectParam.PhaseForward, 1);
        yield return null;

        em.LoadEffect(em.EffectParam.SlingSkill_TrajectoryPoint, 15);
		yield return null;

        em.LoadEffect(em.EffectParam.SlingSkill_ImpactPoint, 1);
		yield return null;

        em.LoadEffect(em.EffectParam.Common_DamageNumbers, 10);
		yield return null;

		em.LoadEffect (em.EffectParam.Common_ComboDamageEffect, 10);
		yield return null;
        
        em.LoadEffect(em.EffectParam.Common_ComboNumbers, 3);
		yield return null;

		em.LoadEffect(em.EffectParam.Common_ComboInheritedEffect, 6);
		yield return null;

		em.LoadEffect(em.EffectParam.Common_ComboTrail, 6);
		yield return null;

        // These three loaders are the ones that OnDestroy marks dirty.
        WeaponAttackEffectPlayer.SharedEffectLoader.EnsureEffectsLoaded();
		yield return null;

        RubberEffectPlayer.SharedEffectLoader.EnsureEffectsLoaded();
		yield return null;

        DragonEffectPlayer.SharedEffectLoader.EnsureEffectsLoaded();
		yield return null;

		AIUtil.PreloadFanAreaPrefab ();
    }

    /// <summary>
    /// Animationの設定
    /// </summary>
    private System.Collections.IEnumerator InitAnimation()
    {
        // Waits one second before creating each animation.
        yield return new WaitForSeconds(1);

        // ボス撃破演出
        m_VictoryAnimation = Instantiate(Resources.Load("Prefabs/Effect/VictoryAnim", typeof(SmoothMove))) as SmoothMove;
        m_VictoryAnimation.SetActive(false);
        // Placed relative to the GUI camera, at offsets (0,-200,-10) and (0,-100,-10) from its
        // position; ClearAnimation uses the same two points.
        m_VictoryAnimation.Init(Singleton<GUIManager>.I.GUICamera.transform.position + new Vector3(0, -200, -10),
            Singleton<GUIManager>.I.GUICamera.transform.position + new Vector3(0, -100, -10));

        yield return new WaitForSeconds(1);

        // クリア演出
        m_ClearAnimation = Instantiate(Resources.Load("Prefabs/Effect/ClearAnim", typeof(SmoothMove))) as SmoothMove;
        m_ClearAnimation.SetActive(false);
        m_ClearAnimation.Init(Singleton<GUIManager>.I.GUICamera.transform.position + new Vector3(0, -200, -10),
            Singleton<GUIManager>.I.GUICamera.transform.position + new Vector3(0, -100, -10));

        yield return null;
    }

    public int TurnNo
    {
        get
        {
            return m_TurnNo;
        }
    }

    public float TurnTime
    {
        get
        {
            // Clamped to zero, so a sync point that lies in the future reads as no elapsed time.
            return Mathf.Max(Time.realtimeSinceStartup - m_SynchronizedAt, 0f);
        }
    }

    /// <summary>
    /// Example: at realtime 100 with timeDifference 2, the sync point is 98, so TurnTime reads 2 at
    /// once; a difference of -1 gives 101, and TurnTime stays 0 for a second.
    /// </summary>
    public void TakeNextTurn(float timeDifference = 0)
    {
        m_TurnNo++;
        m_SynchronizedAt = Time.realtimeSinceStartup - timeDifference;
    }

    public void UpdateNetworkMode()
    {
        // Only when coop is on and the socket is connected do the helpers take the coop manager's
        // current network mode; received packets and old turn sequences are then erased as well.
        if (Singleton<CoopManager>.I.IsCoop && Singleton<ValnetixWebSocket>.I.IsConnected())
        {
            foreach (var ch in this.StageObjectManager.Characters)
            {
                Coop_Helper helper = ch.ComponentCache.GetComponent<Coop_Helper>(false);
                if (helper != null)
                {
                    helper.ChangeNetworkMode(Singleton<CoopManager>.I.CurrentNetworkMode);
                }

                ch.PacketReceiver.EraseAllPackets();
            }

            foreach (var gim in this.StageObjectManager.Gimmicks)
            {
                Coop_Helper helper = gim.GetComponent<Coop_Helper>();
                if (helper != null)
                {
                    helper.ChangeNetworkMode(Singleton<CoopManager>.I.CurrentNetworkMode);
                }

                gim.PacketReceiver.EraseAllPackets();
            }

            Singleton<CoopManager>.I.ClearOldTurnReceivedPacktSequence();
        }
        else
        {
            // Otherwise every character's and gimmick's helper goes offline, and their received
            // packets are left as they are.
            foreach (var ch in this.StageObjectManager.Characters)
            {
                Coop_Helper helper = ch.ComponentCache.GetComponent<Coop_Helper>(false);
                if (helper != null)
                {
                    helper.ChangeNetworkMode(COOP_NETWORK_MODE.OFFLINE);
                }
            }
            foreach (var gim in this.StageObjectManager.Gimmicks)
            {
                Coop_Helper helper = gim.GetComponent<Coop_Helper>();
                if (helper != null)
                {
                    helper.ChangeNetworkMode(COOP_NETWORK_MODE.OFFLINE);
                }
            }
        }
    }

    public ChangeCharacterUtility ChangeUtil
    {
        get { return change_util; }
    }


    /// <summary>
    /// バトル中に最初に読み込んでいく事前リソース群.
    /// </summary>
    private Dictionary<string, ResourceHolder> loaded_Resources = new Dictionary<string, ResourceHolder>();
    /// <summary>
    /// The setter lets callers replace the whole dictionary, not just its entries.
    /// </summary>
    public Dictionary<string, ResourceHolder> LoadedResources
    {
        get { return loaded_Resources; }
        set { loaded_Resources = value; }
    }
}
