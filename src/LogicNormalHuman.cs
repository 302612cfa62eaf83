/*
 * Defines a human enemy that builds its body from resources, the AI that plays its turn, and its
 * effect, state and status components. HumanEnemy.Init generates the model from body, head and
 * weapon resources, picks an animator controller by weapon type, creates the weapon, and only then
 * calls base.Init. HumanAI.Play either ends the turn when no opponent exists, or enters
 * ATTACK_HOLD and fires the sling along the first path segment with random jitter. On death,
 * Logic_Human_Status plays the die effect and drops coins, an equipment box and materials taken
 * from the current phase's reward data. DisplayName and GroupId both branch on the same
 * VariationNo ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Message;

public class State_Human_Damage : State<CharacterBase>
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}

public class State_Human_SkillWait : State<CharacterBase>
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}

public class HumanAI : MonoBehaviour, ICharacterAI
{
    /// <summary>
    /// Plays one AI turn. With no opponent, it queues a state operation with State left unset
    /// together with FinishTurnOperation, and returns. Otherwise it enters ATTACK_HOLD and has the
    /// sling shoot on its own.
    /// </summary>
    public void Play()
    {
        var nearest_tgt = StageObjectUtils.NearestOpponent(_owner);
        if (nearest_tgt == null)
        {
            _owner.Operator.ExecuteOperations(
                new CharacterStateOperation(),
                new FinishTurnOperation());
            return;
        }

        _owner.Operator.ExecuteOperations(
            new CharacterStateOperation() { State = Logic_Character_State.STATE.ATTACK_HOLD });

        var paths = StageObjectUtils.FindPath(_owner, nearest_tgt);
        // The direction is the first path segment, paths[1] minus paths[0], normalized and rotated
        // about the up axis by a random angle from -15 to 15 degrees. Indexing [1] requires a path
        // of at least two points. For example, a path from (0,0,0) to (3,0,4) gives (0.6,0,0.8)
        // before the rotation.
        var dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-15.0f, 15.0f), Vector3.up) * (paths[1] - paths[0]).normalized;
        _owner.Sling.ShootAutomatically(dir, 1.0f, 0.3f);
    }

    /// <summary>
    /// HumanEnemy.AddAI adds this component to the enemy's own GameObject, so GetComponent finds
    /// that HumanEnemy here. Play relies on _owner being set.
    /// </summary>
    void Awake()
    {
        _owner = GetComponent<HumanEnemy>();
    }

    HumanEnemy _owner;
}

public class HumanDieState : State_Character_Die
{
    /// <summary>
    /// The enemy erase sound plays before the shared die logic runs.
    /// </summary>
    public override void OnEnter()
    {
        Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Enemy_Erase);
        base.OnEnter();
    }
}

public class HumanEnemy : Monster
{
    public static class ATTACK_NUMBERS
    {
        public const int NORMAL_ATTACK = 0;
    }

    /// <summary>
    /// Name of the child transform under the model where Init creates the right-hand weapon.
    /// </summary>
    private const string WEAPON_R_NULL_NAME = "Wep_null_R";

    /// <summary>
    /// Assigned per prefab and indexed in Init by WeaponUtils.GetWeaponType, so every weapon type
    /// returned must be below the array length, which is 5 unless the serialized array changes it.
    /// </summary>
    [SerializeField]
    private RuntimeAnimatorController[] m_WeaponAnimatorController = new RuntimeAnimatorController[5];

    /// <summary>
    /// Hides the base Parameter with a cast view; the cast throws if the parameter is not an
    /// EnemyParameter.
    /// </summary>
    public new EnemyParameter Parameter
    {
        get
        {
            return (EnemyParameter)base.Parameter;
        }
    }

    public new Logic_Human_Effect Effect
    {
        get
        {
            return (Logic_Human_Effect)base.Effect;
        }
    }

    /// <summary>
    /// VariationNo up to 9 gives NAME_DEMONIC_HUMAN, above 9 up to 20 gives NAME_THIEF, above 20 up
    /// to 26 gives NAME_CITIZEN, and anything higher gives the literal "Unknown". Negative values
    /// fall in the first branch. For example, VariationNo 15 gives the thief name.
    /// </summary>
    public override string DisplayName
    {
        get
        {
            if (VariationNo <= 9)
            {
                return GameString.GetStringInGame(Ingame_msg.NAME_DEMONIC_HUMAN.ToString());
            }
            else if (VariationNo <= 20)
            {
                return GameString.GetStringInGame(Ingame_msg.NAME_THIEF.ToString());
            }
            else if (VariationNo <= 26)
            {
                return GameString.GetStringInGame(Ingame_msg.NAME_CITIZEN.ToString());
            }
            else
            {
                return "Unknown";
            }
        }
    }

    /// <summary>
    /// Uses the same ranges as DisplayName, so the two must change together. For example, 26 gives
    /// "Citizen" and 27 gives "UnknownHuman".
    /// </summary>
    public override string GroupId
    {
        get
        {
            if (VariationNo <= 9)
            {
                return "Shadow";
            }
            else if (VariationNo <= 20)
            {
                return "Thief";
            }
            else if (VariationNo <= 26)
            {
                return "Citizen";
            }
            else
            {
                return "UnknownHuman";
            }
        }
    }

    public RuntimeAnimatorController[] WeaponAnimationController
    {
        get { return m_WeaponAnimatorController; }
    }

    /// <summary>
    /// Fetched through ComponentCache on every access rather than stored in a field; WeaponControl
    /// below works the same way.
    /// </summary>
    public Sling Sling
    {
        get
        {
            return this.ComponentCache.GetComponent<Sling>(true);

        }
    }

    public WeaponControl WeaponControl
    {
        get
        {
            return this.ComponentCache.GetComponent<WeaponControl>(true);
        }
    }

    protected override Dictionary<string, string> BoneNamesForAliases
    {
        get { return BONE_NAMES_FOR_ALIASES; }
    }

    /// <summary>
    /// Maps alias names to bone paths under the model. "head" is the only alias with no entry in
    /// PREFAB_PATHS_FOR_BONE_NAMES.
    /// </summary>
    private static Dictionary<string, string> BONE_NAMES_FOR_ALIASES =
        new Dictionary<string, string>()
        {
            { "hip", "chr_null/Hips/Hips_root/Back_bone" },
            { "bust", "chr_null/Hips/Spine/Spine1" },
            { "head", "chr_null/Hips/Spine/Spine1/Spine2/Head" },
            { "left_upper_arm", "chr_null/Hips/Spine/Spine1/Spine2/LeftArm" },
            { "right_upper_arm", "chr_null/Hips/Spine/Spine1/Spine2/RightArm" },
            { "left_forearm", "chr_null/Hips/Spine/Spine1/Spine2/LeftArm/LeftForeArm" },
            { "right_forearm", "chr_null/Hips/Spine/Spine1/Spine2/RightArm/RightForeArm" },
            { "left_thigh", "chr_null/Hips/Hips_root/LeftUpLeg" },
            { "right_thigh", "chr_null/Hips/Hips_root/RightUpLeg" },
            { "left_shank", "chr_null/Hips/Hips_root/LeftUpLeg/LeftLeg" },
            { "right_shank", "chr_null/Hips/Hips_root/RightUpLeg/RightLeg" },
        };

    protected override IEnumerable<KeyValuePair<string, string>> PrefabPathsForBoneNames
    {
        get { return PREFAB_PATHS_FOR_BONE_NAMES; }
    }

    /// <summary>
    /// A list of pairs, matching the IEnumerable return type. Each key is an alias from
    /// BONE_NAMES_FOR_ALIASES and each value is a collider prefab path.
    /// </summary>
    private static List<KeyValuePair<string, string>> PREFAB_PATHS_FOR_BONE_NAMES =
        new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("hip", "Model/Monster/Human/HumanHipCollider"),
            new KeyValuePair<string, string>("bust", "Model/Monster/Human/HumanBustCollider"),
            new KeyValuePair<string, string>("left_upper_arm", "Model/Monster/Human/HumanLeftUpperArmCollider"),
            new KeyValuePair<string, string>("right_upper_arm", "Model/Monster/Human/HumanRightUpperArmCollider"),
            new KeyValuePair<string, string>("left_forearm", "Model/Monster/Human/HumanLeftForearmCollider"),
            new KeyValuePair<string, string>("right_forearm", "Model/Monster/Human/HumanRightForearmCollider"),
            new KeyValuePair<string, string>("left_thigh", "Model/Monster/Human/HumanLeftThighCollider"),
            new KeyValuePair<string, string>("right_thigh", "Model/Monster/Human/HumanRightThighCollider"),
            new KeyValuePair<string, string>("left_shank", "Model/Monster/Human/HumanLeftShankCollider"),
            new KeyValuePair<string, string>("right_shank", "Model/Monster/Human/HumanRightShankCollider"),
        };

    /// <summary>
    /// Builds the visual model before base.Init, so the model, animator and weapon are already in
    /// place when the base initialisation runs.
    /// </summary>
    protected override void Init(CharacterParameter param)
    {
        // Parameter here is the EnemyParameter view of base.Parameter, not the param argument,
        // which is only passed on to base.Init.
        var body = Singleton<ResourceManager>.I.GetResource(Parameter.BodyPath).Resource;
        var head = Singleton<ResourceManager>.I.GetResource(Parameter.HeadPath).Resource;
        var weapon = Singleton<ResourceManager>.I.GetResource(Parameter.WeaponPath).Resource;
        var generator = GetComponent<CharacterGenerator>();
        generator.Generate(body, head, weapon, true);
        // Model is set to the generated skeleton clone; FindChildByName below searches this
        // transform for the weapon null.
        Model = generator.SkeletonClone.transform;

        var animator = GetComponentInChildren<Animator>();
        animator.runtimeAnimatorController = m_WeaponAnimatorController[WeaponUtils.GetWeaponType(Parameter.WeaponPath)];
        // Root motion is off, so animations do not move the transform themselves.
        animator.applyRootMotion = false;

        var sWeaponRNull = WeaponUtils.FindChildByName(Model, WEAPON_R_NULL_NAME);
        WeaponControl.CreateWeapon(Parameter.WeaponPath, sWeaponRNull);
        // A fresh WeaponParameter replaces any existing one, and only its Name is set, to the
        // weapon path.
        WeaponControl.Parameter = new WeaponParameter();
        WeaponControl.Parameter.Name = Parameter.WeaponPath;

        base.Init(param);
    }

    public override ICharacterAI AddAI()
    {
        return this.gameObject.AddComponent<HumanAI>();
    }
}

public class Logic_Human_Effect : Logic_Character_Effect, ICharacterStatusObserver
{
    public void AttackEffect(Vector3 position)
    {
        ActivateEffectOneShot(Parameter.Human_Hit, position);
    }

    public void DieEffect()
    {
        ActivateEffectOneShot(Parameter.Human_Die);
    }

    protected override IEnumerable<string> UniqueEffects
    {
        get
        {
            yield return Parameter.Human_Hit;
            yield return Parameter.Human_Die;
        }
    }

    /// <summary>
    /// Attack and damage notifications are ignored; only OnCharacterDie reacts.
    /// </summary>
    public void OnCharacterAttacked(CharacterBase attacker, int attackNumber)
    {
    }

    public void OnCharacterDamage(CharacterBase target, int damage)
    {
    }

    public void OnCharacterDie(CharacterBase target)
    {
        ActivateEffectOneShot(Parameter.Human_Die);
    }
}

public class Logic_Human_State : Logic_Character_State
{
    /// <summary>
    /// Registers attack states for each weapon kind alongside ATTACK_HOLD, which HumanAI enters.
    /// DAMAGE uses the shared CharacterDamageState, DIE uses HumanDieState with its erase sound,
    /// and the manager starts in WAIT.
    /// </summary>
    public override void Init(CharacterParameter chara)
    {
        m_StateManager = new StateManager<STATE, CharacterBase>();
        m_StateManager.AddState(STATE.WAIT, typeof(State_Character_Wait), Owner);
        m_StateManager.AddState(STATE.ATTACK_HOLD, typeof(AttackRubberPullingState), Owner);
        m_StateManager.AddState(STATE.PLAYER_ATTACK_BLADE, typeof(BladeAttackState), Owner);
        m_StateManager.AddState(STATE.PLAYER_ATTACK_LANCE, typeof(LanceAttackState), Owner);
        m_StateManager.AddState(STATE.PLAYER_ATTACK_HAMMER, typeof(HammerAttackState), Owner);
        m_StateManager.AddState(STATE.PLAYER_ATTACK_GLOVE, typeof(GloveAttackState), Owner);
        m_StateManager.AddState(STATE.PLAYER_ATTACK_ROD, typeof(RodAttackState), Owner);
        m_StateManager.AddState(STATE.DAMAGE, typeof(CharacterDamageState), Owner);
        m_StateManager.AddState(STATE.DIE, typeof(HumanDieState), Owner);

        m_StateManager.Change(STATE.WAIT);
    }
}

public class Logic_Human_Status : Logic_Character_Status
{
    public new HumanEnemy Owner
    { get { return (HumanEnemy)base.Owner; } }

    /// <summary>
    /// Base death runs first, then the die effect, then the drops at the enemy's current position.
    /// </summary>
    protected override void Die()
    {
        base.Die();
        Owner.Effect.DieEffect();
        DropItems();
    }

    /// <summary>
    /// Reads this enemy's rewards from the current phase's data. It drops coins only when the
    /// amount is above zero, one equipment box unless ignore_equip is set or there is no equipment,
    /// and one material drop per item with that item's count.
    /// </summary>
    protected void DropItems(bool ignore_equip = false)
    {
        PhaseData pd = BattleManager.I.BattleData.Phases[BattleManager.I.CurrentPhaseId];
        int drop_coin = pd.CalcRewardMoney(Owner);
        List<ItemModel> sale_items = pd.CalcRewardItem(Owner);
        RewardEquipmentModel sale_equip = pd.GetRewardEquipment(Owner);

        if (drop_coin > 0)
            DropItemManager.I.DropCoin(drop_coin, transform.position);
        if(!ignore_equip && sale_equip != null)
        {
            // Rarity 0, or 70 and above, is not cast to RARITY_TYPE; it only logs a warning and no
            // box drops. For example, rarity 30 drops a box and rarity 70 does not.
            if(sale_equip.rarity >= 70 || sale_equip.rarity == 0)
            {
                Debug.LogWarning("********** Unknown Rarity Equipment:" + sale_equip.id + " **********\nRarity:"+sale_equip.rarity);
            }
            else
            {
                DropItemManager.I.DropBox((RARITY_TYPE)sale_equip.rarity, transform.position);
            }
        }

        // Both a null list and an empty list skip the loop.
        if(sale_items != null && sale_items.Any())
        {
            foreach(ItemModel item in sale_items)
            {
                DropItemManager.I.DropMaterial((MATERIAL_TYPE)item.material, item.count, transform.position);
            }
        }
    }
}
