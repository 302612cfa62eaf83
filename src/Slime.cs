/*
 * Configures a slime monster from its CHARA_TYPE. GetModelPath maps each variant to a model: king
 * types share their base colour's model, and any other type throws. Init scales the four king
 * types up by five. GroupId builds a key per type, and AddAI attaches SlimeAI.
 */
using System;
using UnityEngine;

/// <summary>
/// スライムモンスター
/// </summary>
public class Slime : Monster
{
    public static class ATTACK_NUMBERS
    {
        public const int CHARGE = 0;            // チャージアタック
    }

	private const string SLIME_MODEL_PATH = "Model/Monster/slime/slime";
    private const string GOLD_SLIME_MODEL_PATH = "monster_slime_gold";
    private const string POISON_SLIME_MODEL_PATH = "monster_slime_poison";
    private const string YELLOW_SLIME_MODEL_PATH = "monster_slime_yellow";
    private const string RED_SLIME_MODEL_PATH = "monster_slime_red";
    private const string ORANGE_SLIME_MODEL_PATH = "monster_slime_orange";
    private const string SILVER_SLIME_MODEL_PATH = "monster_slime_silver";

    public Logic_Slime_Effect    Effect               { get { return (Logic_Slime_Effect)base.Effect; } }
    public Logic_Slime_Sound     Sound                { get { return (Logic_Slime_Sound)base.Sound; } }
    public SlimeParameter Parameter { get { return (SlimeParameter)base.Parameter; } }

    public override string GroupId
    {
        get
        {
            // Enum names are used as they are: GOLD_SLIME gives "Slime_GOLD_SLIME", so a king and
            // its base colour get different ids.
            return "Slime_" + Parameter.CharaType.ToString();
        }
    }

    public override string GetModelPath(CHARA_TYPE char_type)
    {
        switch(char_type)
        {
            case CHARA_TYPE.KING_SLIME:
            case CHARA_TYPE.SLIME:
                return SLIME_MODEL_PATH;
                
            case CHARA_TYPE.GOLD_SLIME:
            case CHARA_TYPE.KING_GOLD_SLIME:
                return GOLD_SLIME_MODEL_PATH;

            case CHARA_TYPE.POISON_SLIME:
            case CHARA_TYPE.KING_POISON_SLIME:
                return POISON_SLIME_MODEL_PATH;

            case CHARA_TYPE.ORANGE_SLIME:
                return ORANGE_SLIME_MODEL_PATH;

            case CHARA_TYPE.RED_SLIME:
                return RED_SLIME_MODEL_PATH;

            case CHARA_TYPE.YELLOW_SLIME:
                return YELLOW_SLIME_MODEL_PATH;

            case CHARA_TYPE.SILVER_SLIME:
            case CHARA_TYPE.KING_SILVER_SLIME:
                return SILVER_SLIME_MODEL_PATH;

            default:
                // Types outside the listed slime variants throw here, whereas Plant falls back to
                // a default model.
                throw new InvalidOperationException();
        }
    }

	public override string AnimatorControllerPath {get {return "Model/Monster/slime/SlimeAnimatorController";}}

    protected override void Init(CharacterParameter parameter)
    {
        base.Init(parameter);

        switch(Parameter.CharaType)
        {
            case CHARA_TYPE.KING_GOLD_SLIME:
            case CHARA_TYPE.KING_SILVER_SLIME:
            case CHARA_TYPE.KING_SLIME:
            case CHARA_TYPE.KING_POISON_SLIME:
                // This sets an absolute scale, not a multiplier: a king ends at (5, 5, 5) whatever
                // scale base.Init left. All other types keep their scale.
                CacheTrans.localScale = UnityEngine.Vector3.one * 5f;
                break;
        }
    }
	
	public override ICharacterAI AddAI()
	{
		return gameObject.AddComponent<SlimeAI>();
	}
}
