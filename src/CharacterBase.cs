/*
 * Base class for battle characters. Init runs once: it caches the sibling logic components, adds
 * two PathDrawer components and a child rebound collider, and calls the subclass Init hook. It
 * then picks the Animator and initializes every Logic_Character_Base in the hierarchy, effect
 * logic first. Finally it calls OnInitLogics and adds AI when AIRequired holds. Most members read
 * the cached Status and logic references, so they need Init to have run first. Each turn
 * OnTurnMain calls PlayAI, which runs the ICharacterAI at most once per BattleManager turn. The
 * CreateDamageOperation overloads build DirectDamageOperation values with knockback settings.
 */
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// キャラクターの基本動作に関する処理を含むクラス。CharacterCharacterBaseを使用してください。
/// </summary>
public abstract class CharacterBase : StageObjectBase, ITurnMainHandler
{
	// public properties ------------------------------------------

	// プレイヤーのパラメータ
	public CharacterParameter Parameter { get; private set; }
	public Transform Model { get; protected set; }

	/// <summary>
	/// AIが実行される必要があるかどうか
	/// </summary>
	/// <value><c>true</c> if ai required; otherwise, <c>false</c>.</value>
	public virtual bool AIRequired {
		// True outside coop mode, for the lobby owner, or when CoopManager reports no coop
		// session. In a running coop session only the owner runs AI: CoopMode true, isOwner false
		// and IsCoop true gives false.
		get { return (!Singleton<DataTransferManager>.I.CoopMode || Singleton<DataTransferManager>.I.LobbyModel.isOwner || !Singleton<CoopManager>.I.IsCoop); }
	}

	/// <summary>
	/// 戦闘に必要なステータスを返す
	/// </summary>
	/// <returns>The stats.</returns>
	public override BattleCharacterStats GetStats() {
		// The base stats are overwritten with values from Status, which stays null until Init has
		// cached it, so this needs Init to have run.
		var stats = base.GetStats();

		stats.Defense = Status.Defense;
		stats.AttackMultiplier = Status.AttackMultiplier;
		stats.DefenseMultiplier = Status.DefenseMultiplier;
		stats.ComboMultiplier = Status.ComboMultiplier;

		return stats;
	}

	/// <summary>
	/// キャラクターが死んでいるかを返します
	/// </summary>
	/// <value><c>true</c> if is dead; otherwise, <c>false</c>.</value>
	public override bool IsDead {
		// Delegates to the status logic, so it also needs Init to have run.
		get { return Status.IsDie; }
	}

	/// <summary>
	/// グループ ID。
	/// コントロールは、同じグループを共有し、同等に扱われます。
	/// </summary>
	/// <value>The group identifier.</value>
	public virtual string GroupId {
		// By default each character forms its own group, keyed by its Id as text, unless a
		// subclass overrides this.
		get { return Id.ToString(); }
	}

	/// <summary>
	/// -1 means no attack has been recorded yet; nothing in this class writes it.
	/// </summary>
	public int TurnNumberLastAttacked = -1;

	/// <summary>
	/// Gets a value indicating whether this instance has initialized.
	/// </summary>
	/// <value><c>true</c> if this instance has initialized; otherwise, <c>false</c>.</value>
	public bool HasInitialized { get; private set; }

	/// <summary>
	/// 初期化を行います。
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void Init(CharacterParameter param, PLAYER_TYPE playerType)
	{
		// A second call throws instead of adding duplicate drawers, colliders and AI components.
		if (HasInitialized) {
			throw new System.InvalidOperationException("This character has already been initialized.");
		}

		Parameter = param;

		// Raw paths are drawn red and optimized paths green, at different offsets (0.1 and 0.2) so
		// the two lines do not overlap.
		RawPathDrawer = gameObject.AddComponent<PathDrawer>();
		RawPathDrawer.color = Color.red;
		RawPathDrawer.offset = new Vector3(0.1f, 0f, 0.1f);

		OptimizedPathDrawer = gameObject.AddComponent<PathDrawer>();
		OptimizedPathDrawer.color = Color.green;
		OptimizedPathDrawer.offset = new Vector3(0.2f, 0f, 0.2f);

		// These lookups give null when a component is missing; only CameraController gets a
		// fallback, added below.
		m_MoveLogic = GetComponent<Logic_Character_Move>() as Logic_Character_Move;
		m_AnimationLogic = GetComponent<CharacterAnimation>() as CharacterAnimation;
		_effect = GetComponent<Logic_Character_Effect>() as Logic_Character_Effect;
		m_StateLogic = GetComponent<Logic_Character_State>() as Logic_Character_State;
		m_StatusLogic = GetComponent<Logic_Character_Status>() as Logic_Character_Status;
		Sound = GetComponent<Logic_Character_Sound>() as Logic_Character_Sound;
		Buff = GetComponent<Logic_Character_Buff>() as Logic_Character_Buff;
		CameraController = GetComponent<Logic_Character_CameraController>() as Logic_Character_CameraController;

		InitOperator(true);

		_collisionDetector = GetComponent<CollisionDetector>();
		_speedCounter = gameObject.AddComponent<SpeedCounter>();

		if (CameraController == null) {
			CameraController = gameObject.AddComponent<Logic_Character_CameraController>();
		}

		// A child sphere on the ReboundCollider layer copies CacheCollider's center and radius at
		// local origin, so it matches the character's own collider on a separate layer.
		var reboundColliderObj = new GameObject("ReboundCollider").AddComponent<SphereCollider>();
		reboundColliderObj.gameObject.layer = Layers.GetLayer("ReboundCollider");
		reboundColliderObj.transform.parent = this.transform;
		reboundColliderObj.transform.localPosition = Vector3.zero;
		reboundColliderObj.center = CacheCollider.center;
		reboundColliderObj.radius = CacheCollider.radius;

		// Both types are stored before the subclass hook runs, so overrides of Init(param) can
		// read PlayerType and CharacterType.
		m_PlayerType = playerType;
		m_CharacterType = param.CharaType;

		// The subclass hook runs before Model is checked, so this is where Model can be assigned;
		// if it stays null the Animator is searched across the whole hierarchy and a warning is
		// logged.
		Init(param);

		if (Model) {
			_animator = Model.GetComponentInChildren<Animator>();
		} else {
			_animator = GetComponentInChildren<Animator>();
			Logging.GetLogger("root.character-base").LogWarning("Invalid animator");
		}

		// Effect logic gets key -1 and the rest key 0; OrderBy is stable, so the other logics keep
		// their GetComponentsInChildren order.
		var logics = GetComponentsInChildren<Logic_Character_Base>()
			.OrderBy(GetLogicInitializationSortKey);
		foreach (var logic in logics) {
			logic.Init(param, this);
		}

		OnInitLogics();

		// AI is added only after every logic is initialized; the base AddAI adds nothing.
		if (AIRequired) {
			AddAI();
		}

		// Set only after every step above has finished.
		HasInitialized = true;
	}

	private int GetLogicInitializationSortKey(Logic_Character_Base logic)
	{
		if (logic is Logic_Character_Effect) {
			// Logic_Character_Effectのインスタンスは同キャラクターに属しているかどうか判断するためにId変数を参照するので、
			// ほかのロジックより先に初期化する必要がある
			return -1;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Objectの初期化が終わった段階で呼ばれます
	/// </summary>
	/// <param name="chara">Chara.</param>
	protected virtual void Init(CharacterParameter chara)
	{
	}

	/// <summary>
	/// このキャラクターは操作可能か
	/// </summary>
	/// <value><c>true</c> if is active character; otherwise, <c>false</c>.</value>
	public bool IsActiveCharacter {
		get { return IsActivePlayer(); }
	}

	/// <summary>
	/// このキャラクターは操作可能か
	/// </summary>
	/// <returns><c>true</c> if is active player; otherwise, <c>false</c>.</returns>
	public bool IsActivePlayer()
	{
		// True only while BattleManager's active player id equals this character's Id.
		return Singleton<BattleManager>.I.ActivePlayerId == Id;
	}

	public override PLAYER_TYPE PlayerType {
		get { return m_PlayerType; }
	}

	public CHARA_TYPE CharacterType {
		get { return m_CharacterType; }
	}

	public Logic_Character_UI UI {
		// Looked up through ComponentCache on each access instead of being cached in a field.
		get { return ComponentCache.GetComponent<Logic_Character_UI>(true); }
	}

	public Logic_Character_Move Move {
		get { return m_MoveLogic; }
	}

	public CharacterAnimation Animation {
		get { return m_AnimationLogic; }
	}

	public Logic_Character_Effect Effect {
		get { return _effect; }
	}

	public Logic_Character_State State{
		get { return m_StateLogic; }
	}

	public Logic_Character_Status Status {
		get { return m_StatusLogic; }
	}

	public CollisionDetector CollisionDetector {
		get { return _collisionDetector; }
	}

	public SpeedCounter SpeedCounter {
		get { return _speedCounter; }
	}

	public Logic_Character_Sound Sound { get; private set; }

	public Logic_Character_CameraController CameraController { get; private set; }

	public Animator CacheAnimator {
		get { return _animator; }
	}

	public Logic_Character_Buff Buff { get; private set; }

	public PathDrawer RawPathDrawer { get; private set; }

	public PathDrawer OptimizedPathDrawer { get; private set; }

	public Color HPColor {
		get {
			// Enemies get the enemy color. Other characters in a coop session that this client
			// cannot control get the friend color. Everyone else gets the player color.
			Color color = ColorConstants.PLAYER_COLOR;
			if (PlayerType == PLAYER_TYPE.ENEMY)
				color = ColorConstants.ENEMY_COLOR;
			else if (Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsControllablePlayer(Id))
				color = ColorConstants.COOP_FRIEND_COLOR;
			return color;
		}
	}

	public Rigidbody CacheRigidbody {
		get {
			// Unity's bool conversion also treats a destroyed Rigidbody as missing, so the cache
			// is refilled from the rigidbody property in that case.
			if (!m_CacheRigdbody) {
				m_CacheRigdbody = rigidbody;
			}
			return m_CacheRigdbody;
		}
	}

	// キャラクタータイプ
	CHARA_TYPE m_CharacterType;
	// プレイヤーの種類
	PLAYER_TYPE m_PlayerType ;

	// ロジッククラス群
	protected Logic_Character_Move              m_MoveLogic;
	protected CharacterAnimation                m_AnimationLogic;
	protected Logic_Character_Effect            _effect;
	protected Logic_Character_State             m_StateLogic ;
	protected Logic_Character_Status            m_StatusLogic ;
	
	Animator _animator;
	Rigidbody                               m_CacheRigdbody;

	CollisionDetector _collisionDetector;
	SpeedCounter _speedCounter;

	/// <summary>
	/// 最後に AI が実行されたときのターン
	/// </summary>
	int _lastTurnAIPlayed = -1;

	/// <summary>
	/// 最後に AI が実行されたときのターン
	/// </summary>
	public int LastTurnAIPlayed {
		get { return _lastTurnAIPlayed; }
	}

	// protected methods ------------------------------------------

	/// <summary>
	/// ロジックの初期化が完了した段階で呼ばれます
	/// </summary>
	protected virtual void OnInitLogics()
	{
	}


	// public   methods ------------------------------------------
	public override int Damage(CharacterBase attacker, int attackNumber)
	{
		// Both damage entry points pass CHANGE_INTO_DAMAGE_STATE, so a hit moves the character
		// into its damage state.
		return Status.Damage(attacker, attackNumber, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE);
	}

	public override int DamageWithAttack(CharacterBase attacker, int attack)
	{
		return Status.DamageWithAttack(attacker, attack, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE);
	}

	public void PlayAI()
	{
		Logging.GetLogger("root.character-base").LogDebug("Play AI@{0}", this);

		// Skips when the AI already ran this turn or later: with TurnNo 5 and _lastTurnAIPlayed 5
		// it returns here.
		if (_lastTurnAIPlayed >= Singleton<BattleManager>.I.TurnNo) {
			Logging.GetLogger("root.character-base").LogDebug("The character AI already played (turn: {0})@{1}", Singleton<BattleManager>.I.TurnNo, this);
			return;
		}

		ICharacterAI ai = GetComponent (typeof(ICharacterAI)) as ICharacterAI;

		if (ai != null) {
			ai.Play();
			// The turn is recorded only when an AI exists, so a character without one logs again
			// on every call.
			_lastTurnAIPlayed = Singleton<BattleManager>.I.TurnNo;
		} else {
			Logging.GetLogger("root.character-base").LogDebug("The character `{0}' has no AI!", this);
		}
	}

	public void StopRigidbody()
	{
		// Clears velocity only; constraints are left as they are.
		CacheRigidbody.velocity = Vector3.zero;
	}
	
	public void FreezeRigidbody()
	{
		// Locks every position and rotation axis; CharacterDamageState calls this on entry.
		CacheRigidbody.constraints = 
			RigidbodyConstraints.FreezePosition | 
			RigidbodyConstraints.FreezeRotation;
	}

	/// <summary>
	/// フリーズしていたRigidbodyのフリーズを解除する
	/// </summary>
	public void UnfreezeRigidbody()
	{
		// Keeps Y position and rotation locked, leaving the character free to move only on the
		// horizontal plane.
		CacheRigidbody.constraints =
			RigidbodyConstraints.FreezePositionY |
			RigidbodyConstraints.FreezeRotation;
	}

	public DirectDamageOperation CreateDamageOperation(StageObjectBase target, AttackInfo attackInfo, DAMAGE_FLAGS flags = DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE, float knockBackSpeed = 0f, float knockBackDuration = 0f)
	{
		// A missing direction is replaced by the direction toward the target, so Direction.Value
		// below always has a value.
		attackInfo.Direction = attackInfo.Direction ?? StageObjectUtils.DirectionForTarget(this, target);
		var result = DamageUtils.CalculateDamage(this, target, attackInfo);
		// A critical result adds SHOW_AS_CRITICAL on top of the caller's flags.
		if (result.IsCritical) {
			flags |= DAMAGE_FLAGS.SHOW_AS_CRITICAL;
		}
		// With the default knockBackDuration of 0, CharacterDamageState starts no knockback,
		// because it requires Duration of at least Single.Epsilon.
		return new DirectDamageOperation {
			Attacker = this,
			Damage = result.Damage,
			ComboDamage = result.ComboDamage,
			DamageFlags = flags,
			RandomSeed = GetRandomSeed(),
			KnockBackParameter = new KnockBackParameter {
				Direction = attackInfo.Direction.Value,
				InitialSpeed = knockBackSpeed,
				Duration = knockBackDuration,
			},
		};
	}

	/// <summary>
	/// ダメージを与えるためのオペレーションを生成します。ダメージは被攻撃者の防御力や属性相性の影響を受けます。
	/// </summary>
	/// <returns>オペレーションのインスタンス</returns>
	/// <param name="target">被攻撃者</param>
	/// <param name="attack">攻撃力</param>
	/// <param name="attackDirection">攻撃の方向。省略した場合は自身と被攻撃者の位置関係から自動で計算されます</param>
	/// <param name="knockBackSpeed">ノックバックの速度</param>
	/// <param name="knockBackDuration">ノックバックの時間。0以下の値を指定した場合、ノックバックを行いません</param>
	public DirectDamageOperation CreateDamageOperation(StageObjectBase target, int attack, Vector3? attackDirection = null, float knockBackSpeed = 0f, float knockBackDuration = 0f)
	{
		// Wraps the raw attack in an AttackInfo and always uses CHANGE_INTO_DAMAGE_STATE.
		return CreateDamageOperation(
			target,
			new AttackInfo { Attack = attack, Direction = attackDirection },
			DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE,
			knockBackSpeed,
			knockBackDuration);
	}

	/// <summary>
	/// ダメージを与えるためのオペレーションを生成します。ダメージは防御力や属性相性の計算を行いません。
	/// </summary>
	/// <returns>オペレーションのインスタンス</returns>
	/// <param name="target">被攻撃者</param>
	/// <param name="damage">ダメージ</param>
	/// <param name="knockBackSpeed">ノックバックの速度</param>
	/// <param name="knockBackDuration">ノックバックの時間。0以下の値を指定した場合、ノックバックを行いません</param>
	/// <param name="damageFlag">DAMAGE_FLAGS.*を指定します。基本的にデフォルト値で問題ありません。</param>
	public DirectDamageOperation CreateDirectDamageOperation(StageObjectBase target, int damage, float knockBackSpeed = 0f, float knockBackDuration = 0f, DAMAGE_FLAGS damageFlag = DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE)
	{
		// Skips DamageUtils entirely, so no critical flag is added and ComboDamage keeps its
		// default.
		var direction = StageObjectUtils.DirectionForTarget(this, target);
		return new DirectDamageOperation {
			Attacker = this,
			Damage = damage,
			DamageFlags = damageFlag,
			RandomSeed = GetRandomSeed(),
			KnockBackParameter = new KnockBackParameter {
				Direction = direction,
				InitialSpeed = knockBackSpeed,
				Duration = knockBackDuration,
			},
		};
	}

	/// <summary>
	/// Subclasses override this to attach their ICharacterAI; Init calls it only when AIRequired is
	/// true.
	/// </summary>
	public virtual ICharacterAI AddAI()
	{
		return null;
	}

	public Sphere GetLastSphere()
	{
		// Uses the previous position when Move has one, otherwise the current one, with this
		// object's Radius.
		return new Sphere(Move.PreviousOrCurrentPosition, this.Radius);
	}

	public static Vector3 CalculateReflectedDirection(Vector3 velocity, Vector3 normal, float weight)
	{
		// Weight is clamped to 0..1: 0 gives the pure reflection and 1 keeps the incoming
		// direction. For velocity (1,0,-1) and normal (0,0,1) the reflection is (1,0,1); weight
		// 0.5 lerps to (1,0,0), which normalizes to (1,0,0).
		weight = Mathf.Clamp01(weight);

		var originalReflectedDirection = Vector3.Reflect(velocity, normal);
		return Vector3.Lerp(originalReflectedDirection, velocity, weight).normalized;
	}

	public Vector3 CalculateReflectedDirection(Vector3 velocity, Vector3 normal, StageObjectBase otherStageObj)
	{
		// The blend weight comes from the object being hit, through its PlayerReflectionWeight.
		return CalculateReflectedDirection(velocity, normal, otherStageObj.PlayerReflectionWeight);
	}

    public virtual void OnTurnMain()
    {
		// Runs the AI for each turn-main event; PlayAI's turn check stops repeats within one turn.
		PlayAI ();
    }
}
