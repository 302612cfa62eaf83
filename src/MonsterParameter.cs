/*
 * Shared monster battle data on top of CharacterParameter: level, chase speed, weaknesses, a
 * per-attack power table, HP-banded attack ratios and reward multipliers. Subclasses add
 * species-specific fields and may override GetName.
 */
using UnityEngine;

/// <summary>
/// モンスター戦闘パラメータの基底クラス
/// 
/// ほかのモンスターに共通のパラメータを保持する
/// パラメータが追加されたら、バトルモンスター戦闘パラメータもアップデートする
/// </summary>

public class MonsterParameter : CharacterParameter
{
    public int Level;                           // レベル
    public float Speed;                         // 追いかけてくる速さ
    public byte WeakType;                       // 弱点属性
    public WeakPoint[] WeakPoints;              // 弱点部位
    public int[] AttackPowers;                  // 攻撃力
	public MonsterAttackRatio[] AttackRatios;	// 攻撃パターンの割合情報
    public int RewardMoneyPer = 1;              // 賞金係数
    public int RewardItemPer = 1;               // アイテム獲得経験値係数

    /// <summary>
    /// attackNumber indexes AttackPowers directly, so it must lie in 0..Length-1. Human enemies get
    /// a one-entry array, so only index 0 is valid for them.
    /// </summary>
    public int GetAttackPower(int attackNumber)
    {
        return AttackPowers[attackNumber];
    }
    
    /// <summary>
    /// The default name is empty; EnemyParameter overrides this to return its stored character
    /// name.
    /// </summary>
    public virtual string GetName()
    {
    	return string.Empty;
    }
}

[System.Serializable]
public class MonsterAttackRatio
{
	public int MinHP;
	public int MaxHP;
	public float[] Ratio;
}

[System.Serializable]
public class WeakPoint
{
	public float AngleOffset;
	public float AngleSize;
	public float DamageMultiplier;
}
