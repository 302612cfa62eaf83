/*
 * Sets up the mushroom monster: its model and animator controller, bone aliases mapped to rig
 * paths, and collider prefabs attached per alias. It exposes its parameter, animation, effect and
 * sound logic cast to mushroom-specific types. Init takes the small-mushroom scatter component
 * from the same object, and IsSmallMushroomAttacking reads the scatter attack state. MushroomAI,
 * added by AddAI, chooses among the explosion, jump and scatter attacks.
 */
using System.Collections.Generic;

using UnityEngine;

public class Mushroom : Monster, IJumpAttacker
{
    [SerializeField]
    private JumpAttackThrowable _FirstJumpAttack;

    [SerializeField]
    private JumpAttackThrowable _SecondJumpAttack;
    
    //
    // static ATTACK_NUMBERS
    //

    public static class ATTACK_NUMBERS
    {
        /// <summary>
        /// Values that attack states return as AttackNumber; MushroomJumpAttackState returns
        /// JUMP_ATTACK.
        /// </summary>
        public const int JUMP_ATTACK         = 0;
        public const int SMALL_MUSHROOM_ATTACK = 1;
    }

    //
    // static PARAMETER
    //

    private static new Dictionary<string, string> BONE_NAMES_FOR_ALIASES = new Dictionary<string, string>
    {
        { "spine_root", "spine" },
        { "spine_top", "spine/spine2/spine3/spine4" },
    };

    /// <summary>
    /// A list rather than a dictionary, because spine_top appears twice and receives both the core
    /// and cap colliders; keys are aliases from BONE_NAMES_FOR_ALIASES.
    /// </summary>
    private static new List<KeyValuePair<string, string>> PREFAB_PATHS_FOR_BONE_NAMES = new List<KeyValuePair<string, string>>
    {
        new KeyValuePair<string, string>( "spine_root", "Model/Monster/mushroom/MushroomBodyCollider" ),
        new KeyValuePair<string, string>( "spine_top", "Model/Monster/mushroom/MushroomCoreCollider" ),
        new KeyValuePair<string, string>( "spine_top", "Model/Monster/mushroom/MushroomCapCollider" ),
    };

    //
    // Member vars
    //

    public new MushroomParameter Parameter
    {
        // Casting through Monster reaches the hidden base member; these accessors assume the base
        // object is the mushroom-specific type.
        get { return ( MushroomParameter )( ( Monster )this ).Parameter; }
    }

    public new Logic_Mushroom_Animation Animation
    {
        get { return ( Logic_Mushroom_Animation )( ( Monster )this ).Animation; }
    }

    public new Logic_Mushroom_Effect Effect
    {
        get { return ( Logic_Mushroom_Effect )( ( Monster )this ).Effect; }
    }

    public new Logic_Mushroom_Sound Sound
    {
        get { return ( Logic_Mushroom_Sound )( ( Monster )this ).Sound; }
    }

    public Mushroom_SmallMushroomScatter SmallMushroomScatter { get; private set; }

    public JumpAttackThrowable FirstJumpAttack
    {
        get { return _FirstJumpAttack; }
    }

    public JumpAttackThrowable SecondJumpAttack
    {
        get { return _SecondJumpAttack; }
    }

    public bool IsSmallMushroomAttacking
    {
        get
        {
            // False when no MushroomScatterAttackState is on the object; otherwise it mirrors that
            // state's flag, which is true only while Phase1 runs.
            var smallMushroomScatterAttackState =
                GetComponent< MushroomScatterAttackState >();
            return smallMushroomScatterAttackState &&
                   smallMushroomScatterAttackState.IsSmallMushroomAttacking;
        }
    }

    public override string GetModelPath( CHARA_TYPE char_type  )
    {
        // The same model name is returned whatever char_type is.
        return "monster_mushroom";
    }

    public override string AnimatorControllerPath
    {
        get { return "Model/Monster/mushroom/MushroomAnimatorController"; }
    }

    protected override Dictionary< string, string > BoneNamesForAliases
    {
        get { return BONE_NAMES_FOR_ALIASES; }
    }

    protected override IEnumerable< KeyValuePair< string, string > > PrefabPathsForBoneNames
    {
        get { return PREFAB_PATHS_FOR_BONE_NAMES; }
    }

    //
    // Member methods
    //

    public override ICharacterAI AddAI()
    {
        return gameObject.AddComponent< MushroomAI >();
    }

    protected override void Init( CharacterParameter chara )
    {
        base.Init( chara );

        // The AI and the attack operations use this reference, so the component must sit on the
        // same object.
        SmallMushroomScatter = GetComponent< Mushroom_SmallMushroomScatter >();
    }
}
