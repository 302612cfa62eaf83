/*
 * Defines the dragon monster by overriding the base Monster class. The overrides supply its model
 * path, animator controller, bone alias table and collider prefab list, and the class adds a fire
 * shockwave attack. Init builds a hidden fan-shaped area, enables a head controller if one is
 * attached, and starts the looped idle effect. AddAI attaches DragonAI, which picks the dragon's
 * actions. The landing and flying-down states call Shockwave when the dragon touches down.
 * Resource loading extends the base command list with the MiniDragon model and animator
 * controller.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Dragon : Monster
{
    /// <summary>
    /// Hides the base property with a cast, so it throws InvalidCastException if the base parameter
    /// object is not a DragonParameter.
    /// </summary>
    public new DragonParameter Parameter
    {
        get { return (DragonParameter)base.Parameter; }
    }

    public new Logic_Dragon_Animation Animation
    {
        get { return (Logic_Dragon_Animation)base.Animation; }
    }

    public FanArea FanArea { get; private set; }

    /// <summary>
    /// Head, Nose and the tail properties resolve their aliases through GetBone on each access,
    /// using keys that exist in BONE_NAMES_FOR_ALIASES.
    /// </summary>
    public Transform Head
    {
        get { return GetBone("head"); }
    }

    public Transform Nose
    {
        get { return GetBone("nose"); }
    }

    public Transform TailA
    {
        get { return GetBone("tail_a"); }
    }

    public Transform TailB
    {
        get { return GetBone("tail_b"); }
    }

    public Transform TailC
    {
        get { return GetBone("tail_c"); }
    }

    public DragonEffectPlayer EffectPlayer
    {
        get { return ComponentCache.GetComponent<DragonEffectPlayer>(true); }
    }

    /// <summary>
    /// Maps each alias to a transform path under the model root. Each path extends its parent
    /// bone's path, so "neck" is "body" plus "/b_spine_b".
    /// </summary>
    private static Dictionary<string, string> BONE_NAMES_FOR_ALIASES = new Dictionary<string, string>
    {
        { "body",             "chr_null/b_root/b_spine_a"},
        { "neck",             "chr_null/b_root/b_spine_a/b_spine_b"},
        { "head",             "chr_null/b_root/b_spine_a/b_spine_b/b_head"},
        { "nose",             "chr_null/b_root/b_spine_a/b_spine_b/b_head/b_jaw/b_jaw_end"},
        { "left_upper_arm",   "chr_null/b_root/b_spine_a/b_spine_b/b_uparm_L"},
        { "right_upper_arm",  "chr_null/b_root/b_spine_a/b_spine_b/b_uparm_R"},
        { "left_forearm",     "chr_null/b_root/b_spine_a/b_spine_b/b_uparm_L/b_hand_L/b_wrist_L"},
        { "right_forearm",    "chr_null/b_root/b_spine_a/b_spine_b/b_uparm_R/b_hand_R/b_wrist_R"},
        { "left_wing_arm",    "chr_null/b_root/b_spine_a/b_spine_b/b_wing_L1"},
        { "right_wing_arm",   "chr_null/b_root/b_spine_a/b_spine_b/b_wing_R1"},
        { "left_wing",        "chr_null/b_root/b_spine_a/b_spine_b/b_wing_L1/b_wing_L2/b_wing_L3"},
        { "right_wing",       "chr_null/b_root/b_spine_a/b_spine_b/b_wing_R1/b_wing_R2/b_wing_R3"},
        { "left_thigh",       "chr_null/b_root/b_hip/b_femur_L"},
        { "right_thigh",      "chr_null/b_root/b_hip/b_femur_R"},
        { "left_shank",       "chr_null/b_root/b_hip/b_femur_L/b_tibia_L/b_foot_L"},
        { "right_shank",      "chr_null/b_root/b_hip/b_femur_R/b_tibia_R/b_foot_R"},
        { "tail_a",           "chr_null/b_root/b_hip/b_tail1"},
        { "tail_b",           "chr_null/b_root/b_hip/b_tail1/b_tail2"},
        { "tail_c",           "chr_null/b_root/b_hip/b_tail1/b_tail2/b_tail4"},
        { "tail_d",           "chr_null/b_root/b_hip/b_tail1/b_tail2/b_tail4/b_tail5"},
        { "tail_e",           "chr_null/b_root/b_hip/b_tail1/b_tail2/b_tail4/b_tail5/b_tail6"},
    };

    /// <summary>
    /// Kept as a list of pairs because "left_wing" and "right_wing" each appear twice, for a main
    /// and a sub wing collider; a Dictionary initializer would throw on the duplicate key. Aliases
    /// such as "nose", "tail_a" and "tail_e" get no collider.
    /// </summary>
    private static List<KeyValuePair<string, string>> PREFAB_PATHS_FOR_BONE_NAMES = new List<KeyValuePair<string, string>>
    {
        new KeyValuePair<string, string>("body",           "Model/Monster/dragon/DragonBodyCollider"),
        new KeyValuePair<string, string>("neck",           "Model/Monster/dragon/DragonNeckCollider"),
        new KeyValuePair<string, string>("head",           "Model/Monster/dragon/DragonHeadCollider"),
        new KeyValuePair<string, string>("left_upper_arm", "Model/Monster/dragon/DragonLeftUpperArmCollider"),
        new KeyValuePair<string, string>("right_upper_arm","Model/Monster/dragon/DragonRightUpperArmCollider"),
        new KeyValuePair<string, string>("left_forearm",   "Model/Monster/dragon/DragonLeftForearmCollider"),
        new KeyValuePair<string, string>("right_forearm",  "Model/Monster/dragon/DragonRightForearmCollider"),
        new KeyValuePair<string, string>("left_thigh",     "Model/Monster/dragon/DragonLeftThighCollider"),
        new KeyValuePair<string, string>("right_thigh",    "Model/Monster/dragon/DragonRightThighCollider"),
        new KeyValuePair<string, string>("left_shank",     "Model/Monster/dragon/DragonLeftShankCollider"),
        new KeyValuePair<string, string>("right_shank",    "Model/Monster/dragon/DragonRightShankCollider"),
        new KeyValuePair<string, string>("left_wing",      "Model/Monster/dragon/DragonLeftMainWingCollider"),
        new KeyValuePair<string, string>("right_wing",     "Model/Monster/dragon/DragonRightMainWingCollider"),
        new KeyValuePair<string, string>("left_wing",      "Model/Monster/dragon/DragonLeftSubWingCollider"),
        new KeyValuePair<string, string>("right_wing",     "Model/Monster/dragon/DragonRightSubWingCollider"),
        new KeyValuePair<string, string>("tail_b",         "Model/Monster/dragon/DragonTailRootCollider"),
        new KeyValuePair<string, string>("tail_c",         "Model/Monster/dragon/DragonTailMiddleCollider"),
        new KeyValuePair<string, string>("tail_d",         "Model/Monster/dragon/DragonTailEndCollider"),
    };

    /// <summary>
    /// SHOCKWAVE's value 3 matches the index that Shockwave reads from Parameter.AttackPowers.
    /// </summary>
    public static class ATTACK_NUMBERS
    {
        public const int FIRE_BALL = 0;
        public const int METEOR = 1;
        public const int TAIL_ATTACK = 2;
        public const int SHOCKWAVE = 3;
    }

    /// <summary>
    /// Keeps the camera 3 units farther back than the base class does.
    /// </summary>
    public override float CameraDistance
    {
        get { return base.CameraDistance + 3f; }
    }

    public override string GetModelPath(CHARA_TYPE char_type)
    {
        return "Model/Monster/dragon/dragon";
    }

    /// <summary>
    /// Fixed extents, independent of the model's actual size or of the base value.
    /// </summary>
    public override Vector3 MaxBound
    {
        get
        {
            Vector3 extents = new Vector3(5, 4.7f, 6);
            return extents;
        }
    }

    public override string AnimatorControllerPath
    {
        get { return "Model/Monster/dragon/DragonAnimatorController"; }
    }

    public override bool CanKnockBack
    {
        get { return true; }
    }

    public override float KnockBackWeight
    {
        get { return 1f; }
    }

    /// <summary>
    /// Counts as flying during any of the three dragon flight states. It also counts as flying
    /// whenever the height is farther from 0 than Radius; for example, with a Radius of 2, a y of
    /// 2.5 reports true in any state. DragonAI uses this to ignore tail attack triggers.
    /// </summary>
    public override bool IsFlying
    {
        get
        {
            return State.Current == Logic_Character_State.STATE.DRAGON_FIRST_LANDING ||
                State.Current == Logic_Character_State.STATE.DRAGON_FLYING_UP ||
                State.Current == Logic_Character_State.STATE.DRAGON_FLYING_DOWN ||
                Mathf.Abs(CacheTrans.position.y) > this.Radius;
        }
    }

    protected override Dictionary<string, string> BoneNamesForAliases
    {
        get { return BONE_NAMES_FOR_ALIASES; }
    }

    protected override IEnumerable<KeyValuePair<string, string>> PrefabPathsForBoneNames
    {
        get { return PREFAB_PATHS_FOR_BONE_NAMES; }
    }

    public void Shockwave(bool withDamage)
    {
        // The effect is placed at the dragon's position projected onto the plane whose normal is
        // up.
        EffectPlayer.PlayEffectOneShot("SHOCKWAVE", CacheTrans.position.ProjectOnPlane(Vector3.up));
        AttackInfo attackInfo = new AttackInfo
        {
            Attack = Parameter.AttackPowers.ElementAtOrDefault(3),
            Attributes = AttackAttributes.Fire,
        };
        // Inactive opponents are filtered out before the alive check. The result is copied into an
        // array so that running damage operations cannot disturb the enumeration.
        CharacterBase[] targets = StageObjectUtils.Alive(
            StageObjectUtils.GetOpponents(this).Where(c => c.gameObject.activeInHierarchy).ToArray()).ToArray();
        foreach (CharacterBase chara in targets)
        {
            if (withDamage)
            {
                // DONT_DIE keeps the damaging shockwave from killing anyone, while still switching
                // each target into its damage state.
                DirectDamageOperation operation = CreateDamageOperation(
                    chara, attackInfo, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE | DAMAGE_FLAGS.DONT_DIE, 5f, 2f);
                chara.Operator.ExecuteOperations(operation);
            }
            else
            {
                // The harmless variant passes zero damage, so targets only get knocked into the
                // damage state.
                DirectDamageOperation operation = CreateDirectDamageOperation(
                    chara, 0,  5f, 2f, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE);
                chara.Operator.ExecuteOperations(operation);
            }
        }
    }

    /// <summary>
    /// Yields every base command first, then adds the MiniDragon assets so they are loaded together
    /// with the dragon.
    /// </summary>
    public override IEnumerable<LoadCommand> GetResourceLoadingCommands(MonsterParameter parameter)
    {
        foreach (LoadCommand command in base.GetResourceLoadingCommands(parameter))
        {
            yield return command;
        }

        yield return MiniDragon.ModelLoadingCommand;
        yield return MiniDragon.AnimatorControllerLoadingCommand;
    }

    /// <summary>
    /// The base Init must run first because the fan area and effect player rely on the initialized
    /// character. The fan is a red, half-transparent 45-degree sector with radius 12, and it stays
    /// hidden until something shows it.
    /// </summary>
    protected override void Init(CharacterParameter chara)
    {
        base.Init(chara);
        this.FanArea = AIUtil.CreateFanArea(this);
        this.FanArea.CentralAngle = 45;
        this.FanArea.Radius = 12;
        this.FanArea.Color = new Color(1f, 0f, 0f, 0.5f);
        this.FanArea.Hide();

        // The head controller is optional; it is enabled only when the component exists on this
        // object.
        DragonHeadController headController = GetComponent<DragonHeadController>();
        if (headController)
        {
            headController.enabled = true;
        }

        EffectPlayer.GetLoopedEffect("IDLE", null).Begin();
    }

    public override ICharacterAI AddAI()
    {
        return gameObject.AddComponent<DragonAI>();
    }
}
