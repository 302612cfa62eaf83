/*
 * Defines the undead knight monster: resource paths, bone aliases and per-bone collider prefabs
 * handed to the base class, plus typed views of the base Parameter, Effect, Status and Sound. Init
 * runs the base setup, then fetches the avatar for the parameter's variation, attaches its weapon
 * under the right-hand weapon node, and creates a core under the core bone with this knight as its
 * Owner. While the resurrection trigger holds a turn count, MaxBound reports zero height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UndeadKnight : Monster {
    public static class ATTACK_NUMBERS {
        public const int NORMAL_ATTACK = 0;
    }

    private const string WEAPON_R_NULL_NAME = "Wep_null_R";

    /// <summary>
    /// Keys are the names the bone properties below pass to GetBone; values are transform paths
    /// inside the model.
    /// </summary>
    private static Dictionary<string, string> BONE_NAMES_FOR_ALIASES = new Dictionary<string, string> {
        { "core_null", "chr_null/Hips/Spine/Spine1/Core_null" },
        { "hip", "chr_null/Hips/Hips_root" },
        { "head", "chr_null/Hips/Spine/Spine1/Spine2/Head" },
        { "left_arm", "chr_null/Hips/Spine/Spine1/Spine2/LeftArm/LeftForeArm" },
        { "right_arm", "chr_null/Hips/Spine/Spine1/Spine2/RightArm/RightForeArm" },
        { "left_leg", "chr_null/Hips/Hips_root/LeftUpLeg/LeftLeg" },
        { "right_leg", "chr_null/Hips/Hips_root/RightUpLeg/RightLeg" },
    };

    /// <summary>
    /// Each entry pairs a bone alias with a collider prefab path; core_null is the one alias with
    /// no collider.
    /// </summary>
    private static List<KeyValuePair<string, string>> PREFAB_PATHS_FOR_BONE_NAMES = new List<KeyValuePair<string, string>> {
        new KeyValuePair<string, string>("hip", "Model/Monster/UndeadKnight/UndeadKnightBodyCollider"),
        new KeyValuePair<string, string>("head", "Model/Monster/UndeadKnight/UndeadKnightHeadCollider"),
        new KeyValuePair<string, string>("left_arm", "Model/Monster/UndeadKnight/UndeadKnightLeftArmCollider"),
        new KeyValuePair<string, string>("right_arm", "Model/Monster/UndeadKnight/UndeadKnightRightArmCollider"),
        new KeyValuePair<string, string>("left_leg", "Model/Monster/UndeadKnight/UndeadKnightLeftLegCollider"),
        new KeyValuePair<string, string>("right_leg", "Model/Monster/UndeadKnight/UndeadKnightRightLegCollider"),
    };

    public UndeadKnightCore CorePrefab;
    private UndeadKnightCore _core = null;
    private float _animationTimeOffset;

    /// <summary>
    /// Hides the base property with a cast, which throws if the base holds another parameter type;
    /// the same applies to Effect, Status and Sound.
    /// </summary>
    public new UndeadKnightParameter Parameter {
        get { return (UndeadKnightParameter) base.Parameter; }
    }

    public new Logic_UndeadKnight_Effect Effect {
        get { return (Logic_UndeadKnight_Effect) base.Effect; }
    }
    public new Logic_UndeadKnight_Status Status {
        get { return (Logic_UndeadKnight_Status) base.Status; }
    }
    public new Logic_UndeadKnight_Sound Sound {
        get { return (Logic_UndeadKnight_Sound) base.Sound; }
    }    

    public override string GroupId {
        get { return "UndeadKnight"; }
    }

    public override string AnimatorControllerPath {
        get { return "Model/Monster/UndeadKnight/UndeadKnightAnimatorController"; }
    }

    /// <summary>
    /// Each metal variant has its own model; any other type falls back to the standard model.
    /// </summary>
    public override string GetModelPath (CHARA_TYPE type) { 
        switch(type){
            case CHARA_TYPE.UNDEAD_KNIGHT:             return  "monster_UndeadKnight_04";
            case CHARA_TYPE.SLIVER_UNDEAD_KNIGHT:      return  "Mmonster_Undead_silver";
            case CHARA_TYPE.GOLD_UNDEAD_KNIGHT:        return  "monster_Undead_gold";
            case CHARA_TYPE.COPPER_UNDEAD_KNIGHT:      return  "monster_Undead_copper";
            default:                                   return  "monster_UndeadKnight_04";
        }
    }

    public UndeadKnightCore Core {
        get { return _core; }
    }

    public UndeadKnightResurrectionTrigger ResurrectionTrigger {
        // Looked up through ComponentCache on every access.
        get { return ComponentCache.GetComponent<UndeadKnightResurrectionTrigger>(true); }
    }

    public Transform CoreNull {
        get { return GetBone("core_null"); }
    }

    public Transform Hip {
        get { return GetBone("hip"); }
    }

    public Transform Head {
        get { return GetBone("head"); }
    }

    protected override Dictionary<string, string> BoneNamesForAliases {
        get { return BONE_NAMES_FOR_ALIASES; }
    }

    protected override IEnumerable<KeyValuePair<string, string>> PrefabPathsForBoneNames {
        get { return PREFAB_PATHS_FOR_BONE_NAMES; }
    }

    private float AnimationTime {
        // Measured from a random offset of 0 to 10 seconds set in Awake, so each knight's clock
        // differs.
        get { return Time.time - _animationTimeOffset; }
    }

    protected override void Init (CharacterParameter param) {
        base.Init(param);

        var parameterIndex = Singleton<BattleManager>.I.ParameterIndex;
        var af = parameterIndex.HumanList.getAvatar(Parameter.variationNo, CHARA_TYPE.UNDEAD_KNIGHT);
        var weaponName = af.weaponName;
        var weaponNull = WeaponUtils.FindChildByName(CacheTrans, WEAPON_R_NULL_NAME);
        WeaponUtils.CreateWeapon(weaponName, weaponNull);

        // The core is placed at zero local offset and rotation under the core bone, so it sits on
        // that bone and moves with it.
        _core = (UndeadKnightCore) Instantiate(CorePrefab);
        _core.CacheTrans.parent = CoreNull;
        _core.CacheTrans.localPosition = Vector3.zero;
        _core.CacheTrans.localRotation = Quaternion.identity;
        _core.Owner = this;
    }

    public override ICharacterAI AddAI () {
        return gameObject.AddComponent<UndeadKnightAI>();
    }

    private void Awake () {
        _animationTimeOffset = Random.Range(0f, 10f);
    }

    private void OnDisable () {
        // Unity treats a destroyed object as false here; the core is hidden along with the knight.
        if (_core) {
            _core.gameObject.SetActive(false);
        }
    }

    public override Vector3 MaxBound {
        get {
            var ret = base.MaxBound;
            // A non-null count means a resurrection is pending, and height is reported as zero
            // meanwhile.
            if (ResurrectionTrigger.RemainingTurnsToResurrect != null) {
                ret.y = 0;
            }
            return ret;
        }
    }
}
