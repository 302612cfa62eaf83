/*
 * Player battle data: equipment parts and their visuals, a combo damage table and a skill point
 * table for each weapon, and the critical rate. GetComboRates and GetSkillPoints map a weapon type
 * to its table and throw for any type without one. GetComboRate reads one combo step and clamps it
 * to the table's end. Skills merges the skill lists of all four equipment parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerParameter : CharacterParameter
{
    public int SkillPoint;                          // スキルポイント
    public string HeadPath;                         // 頭装備のパス
    public int HeadVersion;                         // 頭装備のバージョン
    public string BodyPath;                         // 胴装備のパス
    public int BodyVersion;                         // 胴装備のバージョン
    public string MoveEffectPath;                   // 移動エフェクトのパス
    public WeaponParameter WeaponParam;             // 武器
    public HeadParameter   HeadParam;               // 頭
    public BodyParameter   BodyParam;               // 胴
    public AccessoryParameter AccessoryParam;       // アクセサリ
    /// <summary>
    /// The combo tables are read per step through GetComboRate, indexed by combo count.
    /// </summary>
    public float[] BladeComboDamageUpRate;          // 片手剣コンボ攻撃力上昇
    public float[] LanceComboDamageUpRate;          // 槍コンボ攻撃力上昇
    public float[] HammerComboDamageUpRate;         // 大剣コンボ攻撃力上昇
    public float[] GloveComboDamageUpRate;          // グローブコンボ攻撃力上昇
	public float[] RodComboDamageUpRate;          	// 魔法杖コンボ攻撃力上昇
    public float[] BladeSkillPoints;                // 片手剣コンボのスキルポイント
    public float[] LanceSkillPoints;                // 槍コンボのスキルポイント
    public float[] HammerSkillPoints;               // 大剣コンボのスキルポイント
    public float[] GloveSkillPoints;                // グローブコンボのスキルポイント
    public float[] RodSkillPoints;                // 魔法杖コンボのスキルポイント
    public float CriticalDamageRate;                // クリティカル倍率
    public int EyeType;	/// 目のパターン
    
    // 画面テスト用。大好評により永続化
	public bool IsMan = false;

	public override int GetAtb()
	{
		// This fixed return replaces the stored element for every player, so setting Atb on a
		// player does not change what is read.
		return 25;	// 特別対応
	}
    
    public float[] GetComboRates(WeaponParameter.TYPE weaponType)
    {
        switch (weaponType)
        {
            case WeaponParameter.TYPE.BLADE:
                return BladeComboDamageUpRate;
			case WeaponParameter.TYPE.HAMMER:
				return HammerComboDamageUpRate;
            case WeaponParameter.TYPE.LANCE:
                return LanceComboDamageUpRate;
            case WeaponParameter.TYPE.GLOVE:
                return GloveComboDamageUpRate;
            case WeaponParameter.TYPE.ROD:
                return RodComboDamageUpRate;
        }
        // Reached only for a weapon type that has no case above.
        throw new System.InvalidOperationException();
    }

    public float GetComboRate(WeaponParameter.TYPE weaponType, int comboCount)
    {
        var rates = GetComboRates(weaponType);
        // Counts past the end reuse the last rate: with rates {1.0, 1.1, 1.2}, a count of 5
        // returns 1.2. A negative count throws, and an empty array makes Last throw
        // InvalidOperationException.
        if (comboCount < rates.Length)
        {
            return rates[comboCount];
        }
        return rates.Last();
    }

    public float[] GetSkillPoints(WeaponParameter.TYPE weaponType)
    {
        switch (weaponType)
        {
            case WeaponParameter.TYPE.BLADE:
                return BladeSkillPoints;
			case WeaponParameter.TYPE.HAMMER:
                return HammerSkillPoints;
            case WeaponParameter.TYPE.LANCE:
                return LanceSkillPoints;
            case WeaponParameter.TYPE.GLOVE:
                return GloveSkillPoints;
            case WeaponParameter.TYPE.ROD:
                return RodSkillPoints;
        }
        throw new System.InvalidOperationException();
    }

    public List<SkillModel> Skills
    {
        get
        {
            // Builds a new list on each read, in weapon, head, body, accessory order. Every part
            // and its Skills list must be non-null.
            return WeaponParam.Skills.Concat(HeadParam.Skills).Concat(BodyParam.Skills).Concat(AccessoryParam.Skills).ToList();
        }
    }
}
