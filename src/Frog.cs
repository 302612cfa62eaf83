/*
 * Sets up the frog monster: its model at half scale, three bone transforms that serve as bubble
 * spawn holes, its bubble scatterer, a hidden fan-shaped area, and FrogAI as its AI. The typed
 * properties recast the base parameter, animation, effect and sound objects to their frog-specific
 * types. The holes, BubbleScatter and FanArea stay null until Init runs, so the hole accessors and
 * anything that uses these members depend on Init having run first.
 */
using UnityEngine;

public class Frog : Monster, IJumpAttacker
{
    /// <summary>
    /// Attack indices. FrogJumpAttackState reports JUMP_ATTACK as its attack number, and
    /// FrogSleepState uses SLEEP to pick the attack power that heals the frog.
    /// </summary>
    public static class ATTACK_NUMBERS
    {
        public const int JUMP_ATTACK = 0;
        public const int BUBBLE_ATTACK = 1;
        public const int SLEEP = 2;
        public const int TONGUE_ATTACK = 3;
    }

    private const string INDICATOR_MODEL_PATH = "Prefabs/Battle/Monster/Frog/FrogIndicator";

    /// <summary>
    /// Paths under Model to the three bubble spawn bones. If a path stops matching the model,
    /// Transform.Find returns null and that hole stays null.
    /// </summary>
    private const string TOP_HOLE_HIERARCHY = "chr_null/root/Spine_chn/back_a1/back_a1_middle/head_end";
    private const string MIDDLE_HOLE_HIERARCHY = "chr_null/root/Spine_chn/Spine/back_a/back_a_middle/head_end 2";
    private const string BOTTOM_HOLE_HIERARCHY = "chr_null/root/hip/back_a2/back_a2_middle/head_end 1";

    [SerializeField]
    JumpAttackThrowable _FirstJumpAttack;
    [SerializeField]
    JumpAttackThrowable _SecondJumpAttack;

    FanArea _fanArea;

    public FrogParameter Parameter { get { return (FrogParameter)base.Parameter; } }
    public Logic_Frog_Animation Animation { get { return (Logic_Frog_Animation)base.Animation; } }
    public Logic_Frog_Effect Effect { get { return (Logic_Frog_Effect)base.Effect; } }
    public Logic_Frog_Sound Sound { get { return (Logic_Frog_Sound)base.Sound; } }
    public JumpAttackThrowable FirstJumpAttack { get { return _FirstJumpAttack; } }
    public JumpAttackThrowable SecondJumpAttack { get { return _SecondJumpAttack; } }
    public FanArea FanArea { get { return _fanArea; } }

    public Transform TopHole { get; private set; }
    public Transform MiddleHole { get; private set; }
    public Transform BottomHole { get; private set; }

    public Frog_BubbleScatter BubbleScatter { get; private set; }


    /// Model -->
    public override string GetModelPath(CHARA_TYPE char_type)
    {
        return "monster_frog";
    }

    public override string AnimatorControllerPath
    {
        get
        {
            return "Model/Monster/frog/FrogAnimatorController";
        }
    }

    /// <summary>
    /// Returns null for any value other than TOP, MIDDLE and BOTTOM, so the direction and position
    /// helpers below need one of those three values.
    /// </summary>
    public Transform GetHole(FROG_BUBBLE_HOLE_TYPE holeType)
    {
        switch (holeType)
        {
        case FROG_BUBBLE_HOLE_TYPE.TOP:
            return TopHole;
        case FROG_BUBBLE_HOLE_TYPE.MIDDLE:
            return MiddleHole;
        case FROG_BUBBLE_HOLE_TYPE.BOTTOM:
            return BottomHole;
        default:
            return null;
        }
    }

    public Vector3 GetHoleDirection(FROG_BUBBLE_HOLE_TYPE holeType)
    {
        // Bubbles leave along the negative local X axis of the hole bone.
        return -GetHole(holeType).right;
    }

    public Vector3 GetHolePosition(FROG_BUBBLE_HOLE_TYPE holeType)
    {
        return GetHole(holeType).position;
    }

    protected override void Init(CharacterParameter param)
    {
        base.Init(param);

        // The scale is applied before the holes are read, so the world positions later taken from
        // the hole bones already include it.
        Model.localScale = Vector3.one * 0.5f;

        TopHole = Model.Find(TOP_HOLE_HIERARCHY);
        MiddleHole = Model.Find(MIDDLE_HOLE_HIERARCHY);
        BottomHole = Model.Find(BOTTOM_HOLE_HIERARCHY);

        BubbleScatter = GetComponent<Frog_BubbleScatter>();

        // The fan starts hidden. FrogTongueAttackWarningState shows it and FrogTongueAttackState
        // fades it out.
        _fanArea = AIUtil.CreateFanArea(this);
        _fanArea.Hide();
    }
    /// <-- Model

    public override ICharacterAI AddAI()
    {
        return gameObject.AddComponent<FrogAI>();
    }

    /// <-- AI
}
