/*
 * Drives a boss monster that reacts to damage by knocking body parts off as physics objects and
 * later pulling them back, and that runs a stone-drop attack. Damage callbacks pick a destruction
 * level, and SetDestructionLevel then separates or restores parts, throwing them along the
 * direction OnCharacterAttacked recorded. The stone attack needs three calls in order: GetStonePos
 * chooses landing points, AppearAttackRange shows growing circles there and stores the points, and
 * StartAttack drops one stone per stored point. AbortStoneAttack and ClearStones undo the circles
 * and the stones, and Update keeps the core mesh on the head or hovering above it while the head
 * is off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Golem : Monster , ICharacterStatusObserver , IAttackAttributeEffectivenessProvider , IComponentInterface
{
    /// <summary>
    /// Resource paths of the loose part prefabs that SeparatePart spawns; each case in
    /// SetDestructionLevel pairs one of them with its bone and its mesh.
    /// </summary>
    const string HEAD_PREFAB = "Prefabs/Battle/Monster/Golem/GolemHeadPart";
    const string HIP_PREFAB = "Prefabs/Battle/Monster/Golem/GolemHipPart";
    const string LEFT_SHOULDER_PREFAB = "Prefabs/Battle/Monster/Golem/GolemLeftArmPart";
    const string RIGHT_SHOULDER_PREFAB = "Prefabs/Battle/Monster/Golem/GolemRightArmPart";
    public bool IsCameraStop;
    /// <summary>
    /// Direction from the last attacker, set in OnCharacterAttacked and read by SeparatePart. It is
    /// reset to null after every level change, so a later change with no new attack throws parts
    /// backward from the golem instead.
    /// </summary>
    Vector3? _partsFlyingDirection;
    /// <summary>
    /// Spawned loose copies of each part. A live reference means the part is off the body:
    /// SeparatePart then does nothing for it, and RestorePart acts on it.
    /// </summary>
    GameObject _separatedHead;
    GameObject _separatedHip;
    GameObject _separatedLeftShoulder;
    GameObject _separatedRightSholder;
    Logic_Monster_Exhaustion _exhaustion;
    GameObject m_AttackCircle;
    /// <summary>
    /// Stones dropped by StartAttack; a stone that hit nobody stays in this list until ClearStones
    /// removes it.
    /// </summary>
    List<GolemStone> _stones = new List<GolemStone>();
    /// <summary>
    /// Circle indicators created by AppearAttackRange, scaled together by its tween and removed by
    /// AbortStoneAttack.
    /// </summary>
    List<GolemAttackRange> m_AttackRanges = new List<GolemAttackRange>();
	#region - Easy Access
	/// <summary>
	/// Damage multiplier for incoming attacks: 1.2 while exhausted and 1.0 otherwise, whatever the
	/// attributes are.
	/// </summary>
	public float GetEffectiveness (AttackAttributes attributes)
	{
		if (this.Exhaustion.IsExhausted)
		{
			return 1.2f;
		}
		
		return 1.0f;
	}
	
    public GolemParameter				Parameter	{ get { return (GolemParameter)base.Parameter;			} }
    public Logic_Golem_Animation		Animation	{ get { return (Logic_Golem_Animation)base.Animation;	} }
    public Logic_Golem_Effect			Effect		{ get { return (Logic_Golem_Effect)base.Effect;			} }
    public Logic_Golem_Sound			Sound		{ get { return (Logic_Golem_Sound)base.Sound;			} }
    public Logic_Character_CameraController CameraController	{ get { return ComponentCache.GetComponent<Logic_Character_CameraController>(true);	} }
    public PlayerSeeker					PlayerSeeker	{ get { return ComponentCache.GetComponent<PlayerSeeker>(true);					} }
    /// <summary>
    /// Looked up once and cached; Unity's bool test also fetches it again if the cached component
    /// has been destroyed.
    /// </summary>
    public Logic_Monster_Exhaustion		Exhaustion	{ get { if (!_exhaustion) { _exhaustion = GetComponent<Logic_Monster_Exhaustion>(); } return _exhaustion; } }
    #endregion
    public DESTRUCTION_LEVEL DestructionLevel { get; private set; }
    /// <summary>
    /// Attack indices for Parameter.GetAttackPower: the charge hit uses 0 and each stone hit uses
    /// 1.
    /// </summary>
    public static class ATTACK_NUMBERS
    {
        public const int CHARGE = 0;
        public const int STONE_ATTACK = 1;
    }
    
    public Transform Head { get { return GetBone("head"); } }
    public Transform Hip { get { return GetBone("hip"); } }
    public Transform LeftShoulder { get { return GetBone("left_shoulder"); } }
    public Transform RightShoulder { get { return GetBone("right_shoulder"); } }
    public Transform LeftArm { get { return GetBone("left_arm"); } }
    public Transform RightArm { get { return GetBone("right_arm"); } }
    public Transform HeadMesh { get { return GetBone("head_mesh"); } }
    public Transform HipMesh { get { return GetBone("hip_mesh"); } }
    public Transform LeftShoulderMesh { get { return GetBone("left_shoulder_mesh"); } }
    public Transform RightShoulderMesh { get { return GetBone("right_shoulder_mesh"); } }
    public Transform CoreMesh { get { return GetBone("core_mesh"); } }
    public Transform EyeMesh { get { return GetBone("eye_mesh"); } }
    /// <summary>
    /// Fixed 2x2x2 bound, whatever the model's actual size.
    /// </summary>
    public override Vector3 MaxBound { get { return new Vector3(2f, 2f, 2f); } }
    public enum DESTRUCTION_LEVEL { ZERO = 0, ONE, TWO }
    /// <summary>
    /// Alias table behind the bone properties above: skeleton aliases map to transform paths under
    /// chr_null, and mesh aliases map to bare object names.
    /// </summary>
    static Dictionary<string, string> BONE_NAMES_FOR_ALIASES = new Dictionary<string, string>() {
        {"head",                "chr_null/root/Spine/Spine2"},
        {"hip",                 "chr_null/root/Hips"},
        {"left_shoulder",       "chr_null/root/Spine/Spine2/LeftArm"},
        {"right_shoulder",      "chr_null/root/Spine/Spine2/RightArm"},
        {"left_arm",            "chr_null/root/Spine/Spine2/LeftArm/LeftForeArm"},
        {"right_arm",           "chr_null/root/Spine/Spine2/RightArm/RightForeArm"},
        {"head_mesh",           "Parts_A_2"},
        {"hip_mesh",            "PartsB1"},
        {"left_shoulder_mesh",  "Parts_A_1"},
        {"right_shoulder_mesh", "PartsB2"},
        {"core_mesh",           "core"},
        {"eye_mesh",            "eye"}
    };
    
    /// <summary>
    /// Collider prefab for each bone alias, handed to the base through PrefabPathsForBoneNames; the
    /// head has no entry.
    /// </summary>
    static List<KeyValuePair<string, string>> PREFAB_PATHS_FOR_BONE_NAMES = new List<KeyValuePair<string, string>>() {
        new KeyValuePair<string, string>("hip", "Model/Monster/golem/GolemBodyCollider"),
        new KeyValuePair<string, string>("left_shoulder", "Model/Monster/golem/GolemLeftShoulderCollider"),
        new KeyValuePair<string, string>("right_shoulder", "Model/Monster/golem/GolemRightShoulderCollider"),
        new KeyValuePair<string, string>("left_arm", "Model/Monster/golem/GolemLeftArmCollider"),
        new KeyValuePair<string, string>("right_arm", "Model/Monster/golem/GolemRightArmCollider"),
    };
    
	/// <summary>
	/// リソース名は固定なのでここで返します。
	/// </summary>
	/// <param name="char_type">Char type.</param>
	public override string GetModelPath(CHARA_TYPE char_type)
	{
		return "monster_golem";
	}

    public override string AnimatorControllerPath
    {
        get { return "Model/Monster/golem/golemController"; }
    }
    
    protected override Dictionary<string, string> BoneNamesForAliases {
        get { return BONE_NAMES_FOR_ALIASES; }
    }
    
    protected override IEnumerable<KeyValuePair<string, string>> PrefabPathsForBoneNames {
        get { return PREFAB_PATHS_FOR_BONE_NAMES; }
    }
    
    /// <summary>
    /// Moves the body to a destruction level. ZERO restores all four parts; ONE separates the head
    /// and left shoulder and restores the other two; TWO separates all four. Asking for the current
    /// level returns at once, so parts are not spawned twice. SeparatePart skips parts that are
    /// already off, so going from ONE to TWO launches only the hip and the right shoulder.
    /// </summary>
    public void SetDestructionLevel(DESTRUCTION_LEVEL level)
    {
        if (DestructionLevel == level)
        {
            return;
        }
        
        switch (level)
        {
        case DESTRUCTION_LEVEL.ZERO:
            RestorePart(Head, HeadMesh, _separatedHead);
            RestorePart(LeftShoulder, LeftShoulderMesh, _separatedLeftShoulder);
            RestorePart(Hip, HipMesh, _separatedHip);
            RestorePart(RightShoulder, RightShoulderMesh, _separatedRightSholder);
            // The eye comes back after 2 seconds, which is the length of the RestorePart tween.
            AIUtil.InvokeAfterSeconds(this, () => { EyeMesh.gameObject.SetActive(true); }, 2f);
            break;
        case DESTRUCTION_LEVEL.ONE:
            SeparatePart(Head, HeadMesh, ref _separatedHead, HEAD_PREFAB);
            SeparatePart(LeftShoulder, LeftShoulderMesh, ref _separatedLeftShoulder, LEFT_SHOULDER_PREFAB);
            RestorePart(Hip, HipMesh, _separatedHip);
            RestorePart(RightShoulder, RightShoulderMesh, _separatedRightSholder);
            EyeMesh.gameObject.SetActive(false);
            Sound.DestroySound();
            break;
        case DESTRUCTION_LEVEL.TWO:
            SeparatePart(Head, HeadMesh, ref _separatedHead, HEAD_PREFAB);
            SeparatePart(LeftShoulder, LeftShoulderMesh, ref _separatedLeftShoulder, LEFT_SHOULDER_PREFAB);
            SeparatePart(Hip, HipMesh, ref _separatedHip, HIP_PREFAB);
            SeparatePart(RightShoulder, RightShoulderMesh, ref _separatedRightSholder, RIGHT_SHOULDER_PREFAB);
            EyeMesh.gameObject.SetActive(false);
            Sound.DestroySound();
            break;
        }
        // This change uses up the recorded attack direction; the next change falls back to
        // backward unless another attack is recorded first.
        _partsFlyingDirection = null;
        DestructionLevel = level;
    }
    
    /// <summary>
    /// Stores the direction from attacker to golem, which SeparatePart uses to throw parts.
    /// </summary>
    public void OnCharacterAttacked(CharacterBase attacker, int attackNumber)
    {
        _partsFlyingDirection = StageObjectUtils.DirectionForTarget(attacker, this);
    }
    
    /// <summary>
    /// Chooses a level from a single hit's damage. A hit of at least Exhaustion.DamagePool gives
    /// TWO, a hit of at least half of DamageLimit gives ONE, and anything smaller leaves the level
    /// alone. For example, with DamageLimit 100, a hit of 60 that is below DamagePool gives ONE. A
    /// ONE-sized hit while at TWO steps back to ONE, which restores the hip and the right shoulder.
    /// </summary>
    public void OnCharacterDamage(CharacterBase target, int damage)
    {
        if (damage >= Exhaustion.DamagePool)
        {
            SetDestructionLevel(DESTRUCTION_LEVEL.TWO);
        }
        else if (damage >= Exhaustion.DamageLimit / 2)
        {
            SetDestructionLevel(DESTRUCTION_LEVEL.ONE);
        }
    }
    
    /// <summary>
    /// On death, removes the range circles and ends the core effect and both wait effects.
    /// </summary>
    public void OnCharacterDie(CharacterBase target)
    {
        AbortStoneAttack();
        
        Effect.CoreEffect.End();
        Effect.StoneAttackWaitEffect.End();
        Effect.StoneAttackWaitMojiEffect.End();
    }
    
    /// <summary>
    /// Adds the GolemAI component, which chooses the action for each turn.
    /// </summary>
    public override ICharacterAI AddAI()
    {
        return gameObject.AddComponent<GolemAI>();
    }
    
    /// <summary>
    /// The loose parts are separate scene objects, so they are destroyed here together with the
    /// golem.
    /// </summary>
    void OnDestroy()
    {
        if (_separatedHead) {
            Destroy(_separatedHead.gameObject);
        }
        if (_separatedHip) {
            Destroy(_separatedHip.gameObject);
        }
        if (_separatedLeftShoulder) {
            Destroy(_separatedLeftShoulder.gameObject);
        }
        if (_separatedRightSholder) {
            Destroy(_separatedRightSholder.gameObject);
        }
    }
    
    /// <summary>
    /// Positions the core each frame. While the head is off, the target point floats 0.2 units
    /// along the head's up axis, bobbing by ±0.05 once per second and never going below y = 1; the
    /// core also spins 720 degrees per second, and its effect chases it. Otherwise the target is
    /// the head's own position and the core effect is ended.
    /// </summary>
    void Update()
    {
        Vector3 pos = Vector3.zero;
        if (_separatedHead)
        {
            pos = Head.position;
            pos += Head.up * (0.2f + Mathf.Sin(Time.time * Mathf.PI * 2f) * 0.05f);
            if (pos.y <= 1f)
            {
                pos.y = 1f;
            }
            CoreMesh.localRotation = Quaternion.Euler(0f, Time.time * 360f * 2f, 0f);
            Effect.CoreEffect.Begin();
            Effect.CoreEffect.EffectInstance.GetComponent<Chaser>().ChangeTarget(CoreMesh);
        }else{
            if( Head != null ){
                pos = Head.position;
            }
            if( Effect != null ){
                Effect.CoreEffect.End();
            }
        }
        if( CoreMesh != null ){
            // The core moves a quarter of the remaining distance each frame, so it eases toward
            // the target; for example, 4 units away becomes 3, then 2.25.
            CoreMesh.position = Vector3.Lerp(CoreMesh.position, pos, 0.25f);
        }
    }
    
    /// <summary>
    /// Launches a loose copy of a part from the bone's pose and hides the mesh on the body. The
    /// velocity change is 300 upward, 200 along the recorded attack direction (or backward from the
    /// golem), and up to 50 of random jitter, plus a random spin. ForceMode.VelocityChange ignores
    /// mass. Does nothing if the part is already off.
    /// </summary>
    void SeparatePart(Transform bone, Transform originalPart, ref GameObject separatedPart, string partPath)
    {
        if (separatedPart)
        {
            return;
        }
        Vector3 dir = (_partsFlyingDirection.HasValue) ? _partsFlyingDirection.Value : -CacheTrans.forward;
        Vector3 force = Vector3.up * 300f + dir * 200f + UnityEngine.Random.onUnitSphere * 50f;
        separatedPart = (GameObject)Instantiate(Resources.Load(partPath, typeof(GameObject)));
        separatedPart.transform.position = bone.position;
        separatedPart.transform.rotation = bone.rotation;
        separatedPart.rigidbody.AddForce(force, ForceMode.VelocityChange);
        separatedPart.rigidbody.AddTorque(UnityEngine.Random.onUnitSphere * 2000f, ForceMode.VelocityChange);
        originalPart.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Flies a loose part back onto its bone over 2 seconds, then destroys the copy and shows the
    /// mesh on the body again. Does nothing if there is no loose part.
    /// </summary>
    void RestorePart(Transform bone, Transform originalPart, GameObject separatedPart)
    {
        if (separatedPart == null)
        {
            return;
        }
        // Removing the rigidbody keeps physics from fighting the tween.
        Destroy(separatedPart.rigidbody);
        Vector3 pos = separatedPart.transform.position;
        Quaternion rot = separatedPart.transform.rotation;
        Hashtable hash = new Hashtable();
        hash ["from"] = 0f;
        hash ["to"] = 1f;
        // The bone pose is read on every update, so the part ends where the bone is at the finish,
        // even if the golem has moved.
        hash ["onupdate"] = (Action<float>)((float t) => {
            separatedPart.transform.position = Vector3.Lerp(pos, bone.transform.position, t);
            separatedPart.transform.rotation = Quaternion.Slerp(rot, bone.transform.rotation, t);
        });
        hash ["time"] = 2f;
        hash ["easetype"] = iTween.EaseType.easeInOutQuad;
        hash ["oncomplete"] = (Action)(() => {
            Destroy(separatedPart);
            originalPart.gameObject.SetActive(true);
        });
        iTween.ValueTo(separatedPart, hash);
    }
    /// <summary>
    /// Loads the circle prefab that AppearAttackRange instantiates for each landing point.
    /// </summary>
    void Awake()
    {
        m_AttackCircle = Resources.Load("Prefabs/Battle/Monster/Golem/GolemAttackRange") as GameObject;
    }
    /// <summary>
    /// Landing points stored by AppearAttackRange; StartAttack drops a stone on each one, and
    /// OnDrawGizmos draws its hit radius.
    /// </summary>
    Vector3[] _targetPositions;
    void OnDrawGizmos()
    {
        if( _targetPositions != null ){
            Gizmos.color = Color.red;
            // A zero Y scale flattens the gizmo spheres into circles on the ground plane.
            Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1,0,1));
            foreach (Vector3 s in _targetPositions)
            {
                Gizmos.DrawWireSphere(s, Parameter.StoneHitRadius);
            }
        }
    }
    /// <summary>
    /// Shows a circle at each landing point, grows it from zero to ATTACK_RANGE_MAX_SCALE over 0.5
    /// seconds, then calls onComplete. This must run before StartAttack, which reads the stored
    /// points.
    /// </summary>
    public void AppearAttackRange( Vector3[] stonePos , Action onComplete = null )
    {
        _targetPositions = stonePos;
        for( int cnt = 0 ; cnt < _targetPositions.Length ; cnt++ ){
            GameObject circle = Instantiate( m_AttackCircle ) as GameObject;
            GolemAttackRange attackRange = circle.GetComponent<GolemAttackRange>();
            attackRange.Init();
            Transform trans = attackRange.CacheTrans;
            trans.position = _targetPositions[cnt];
            trans.localScale = Vector3.zero;
            trans.gameObject.SetActive( true );
            m_AttackRanges.Add( attackRange );
        }
        Hashtable values = new Hashtable();
        values[ "from"] = 0f;
        values[ "to"  ] = 1.0f;
        values[ "time"] = 0.5f;
        values[ "onupdate" ] = (Action<float>)( t => {
            // Scales every circle in the list, including circles left by an earlier call that were
            // not aborted.
            foreach( GolemAttackRange attackCircle in m_AttackRanges ){
                Transform attackTrans = attackCircle.CacheTrans;
                attackTrans.localScale = Vector3.Lerp(Vector3.zero, ATTACK_RANGE_MAX_SCALE , t );
            }
        });
        values[ "oncomplete" ] = (Action)( () => 
                                         {
            if(onComplete != null) onComplete();
        });
        iTween.ValueTo(gameObject, values);
    }
    /// <summary>
    /// A Y scale of 0 keeps the circles flat; X and Z end at 3.
    /// </summary>
    readonly static Vector3 ATTACK_RANGE_MAX_SCALE = new Vector3( 3.0f , 0.0f , 3.0f );
    /// <summary>
    /// Cancels a pending stone attack: ends both wait effects, removes every circle together with
    /// its effect, and empties the list. The stored landing points are kept.
    /// </summary>
    public void AbortStoneAttack()
    {
        Effect.StoneAttackWaitEffect.End();
        Effect.StoneAttackWaitMojiEffect.End();
        foreach( GolemAttackRange attackRange in m_AttackRanges ){
            attackRange.Remove();
        }
        m_AttackRanges.Clear();
    }
    /// <summary>
    /// Picks up to eight random landing points. It takes grid points from AIUtil.GridPoints with
    /// radius 3 and gap 0.8, lifts them to y = 1, and drops any point whose gap-sized sphere
    /// touches the golem's sphere. If fewer than eight remain, all of them are returned.
    /// </summary>
    public Vector3[] GetStonePos(){
        float radius , minimumGap;
        var posIter = AIUtil.GridPoints(Singleton<Stage>.I, 
                                        radius = 3.0f,              // 行動可能範囲の半径
                                        minimumGap = 0.8f)
                                        .Select(pos => pos.YReplacedBy(1.0f));
        posIter = posIter.Where( pos => !new Sphere(pos,minimumGap).Intersects(GetSphere()) ); // ごーれむの上には置かないよ
        posIter = posIter.Shuffle();    // シャッフルー
        posIter = posIter.Take(8);      // ランダムに8個とるよ
        return posIter.ToArray();       // 返す
    }
    
    /// <summary>
    /// Drops one stone per stored landing point from 10 units above, each falling for 0.5 seconds;
    /// the returned WaitForSeconds lets a coroutine wait out the fall. Targets are chosen when this
    /// runs, not at landing: living friend players inside StoneHitRadius at this moment take the
    /// hit even if they move away.
    /// </summary>
    public YieldInstruction StartAttack()
    {
        Sound.StoneAttackSound();
        // Removes the stones left by the previous attack before dropping new ones.
        ClearStones();
        float interval = 0.5f;
        foreach (Vector3 ePos in _targetPositions)
        {
            var pos = ePos;
            var stone = GolemStone.Create(this, Parameter.StoneHP, Parameter.StoneDefense, pos + Vector3.up * 10f);
            _stones.Add(stone);
            var sphere = new Sphere(pos, Parameter.StoneHitRadius);
            var targets = StageObjectUtils.StageObjectsIntersectsWith(sphere).GameObjects<StageObjectBase>().Components<CharacterBase>().ToArray();
            Player[] players = targets.GameObjects<CharacterBase>().Components<Player>().Where(player => player.PlayerType == PLAYER_TYPE.FRIEND && !player.Status.IsDie).ToArray();
            Hashtable hash = new Hashtable();
            hash["position"] = pos;
            hash["time"] = interval;
            hash["easetype"] = iTween.EaseType.easeInCubic;
            hash["oncompleteparams"] = new object[] { stone, players };
            hash["oncomplete"] = (Action<object>)((a) => {
                var args = (object[])a;
                var s = (GolemStone)args[0];
                var players1 = (Player[])args[1];
                // The drop effect is placed on the ground plane beneath the stone.
                Vector3 dropEffectPos = s.CacheTrans.position.ProjectOnPlane( Vector3.up );
                Effect.StoneDropEffect(dropEffectPos);
                // Only a stone that hit someone is destroyed on landing; the others stay in
                // _stones until ClearStones.
                if (players1.Any())
                {
                    foreach (var player in players1)
                    {
                        // Attack index 1 is ATTACK_NUMBERS.STONE_ATTACK.
                        var dmgOpr = CreateDamageOperation(player, Parameter.GetAttackPower(1));
                        player.Operator.ExecuteOperations(dmgOpr);
                    }
                    Destroy(s.gameObject);
                    Effect.ActivateEffect(Effect.Parameter.Golem_Stone_Disappear, dropEffectPos, false);
                }
            });
            iTween.MoveTo(stone.gameObject, hash);
        }
        return new WaitForSeconds(interval);
    }
    
    /// <summary>
    /// Stones already destroyed on landing test as false and are skipped; the list is emptied
    /// either way.
    /// </summary>
    public void ClearStones()
    {
        foreach (var s in _stones) {
            if (s) {
                Effect.ActivateEffect(Effect.Parameter.Golem_Stone_Disappear, s.CacheTrans.position, false);
                Destroy(s.gameObject);
            }
        }
        _stones.Clear();
    }
}
