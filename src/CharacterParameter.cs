/*
 * Base battle data for every character: its type, model name, element, max HP and defense, plus a
 * table that maps a character type to its prefab resource path. Stats are written through set-only
 * properties and read back through virtual Get methods, so a subclass can change what is returned
 * without touching the stored values; PlayerParameter, for example, ignores the stored element.
 * The prefab lookup indexes a static array by the enum's integer value.
 */
using System;
using UnityEngine;
/// <summary>
/// キャラクター戦闘パラメータの基底クラス
/// 
/// パラメータが追加されたら、バトルキャラクター戦闘パラメータもアップデートする
/// </summary>

public class CharacterParameter : DataClassBase {

    public CHARA_TYPE CharaType;                // キャラクターの種類
	public string PlayerCharacterName;          // プレイヤーのモデルファイル名。EnmyParameterの中でダミーを作って使う

    // パラメータ本体
	[SerializeField]
	private int _Atb = 0;	// 属性
	/// <summary>
	/// Set-only: the stored value is read back only through GetAtb, and an override of GetAtb may
	/// return something else.
	/// </summary>
	public  int  Atb { set{ this._Atb = value; } }
	
	[SerializeField]
	private int _MaxHP = 0;	// 最大HP
	public  int  MaxHP { set{ this._MaxHP = value; } }

	[SerializeField]
	public int _Defense = 100;	// 防御力
	public  int  Defense { set{ this._Defense = value; } }

    /// <summary>
    /// 装備等が反映された属性を返す
    /// ハンドクラフト
    /// </summary>
    public virtual int GetAtb()
    {
		return this._Atb;
    }

    /// <summary>
    /// 装備等が反映された最大HPを返す
    /// ハンドクラフト
    /// </summary>
    public virtual int GetMaxHP()
    {
		return this._MaxHP;
	}

    /// <summary>
    /// 装備等が反映された防御力を返す
    /// ハンドクラフト
    /// </summary>
    public virtual int GetDefense()
    {
		return this._Defense;
	}
    
	public Vector3 HpRingScale = new Vector3(1.5f, 1f, 1.5f);
	public float Range = 10f;
	
	/// <summary>
	/// Indexed by (int)CHARA_TYPE, so the entries must stay in the enum's order. A new type needs a
	/// path at the matching position, and a value past the end throws IndexOutOfRangeException.
	/// Several event types reuse the same monster prefabs.
	/// </summary>
	private static string[] m_PrefabPath = new string[]{
		"Prefabs/Battle/Player/Player",
		"Prefabs/Battle/Monster/Human/Human",
		"Prefabs/Battle/Monster/Bull",
		"Prefabs/Battle/Monster/Slime",
		"Prefabs/Battle/Monster/UndeadKnight/UndeadKnight",
		"Prefabs/Battle/Monster/Golem/Golem",
		"Prefabs/Battle/Monster/MiniDragon/MiniDragon",
		"Prefabs/Battle/Monster/Mushroom",
		"Prefabs/Battle/Monster/Dragon/Dragon",
		"Prefabs/Battle/StageGimmicks/SmallMushroom",
		"Prefabs/Battle/Monster/Plant/Plant",
		"Prefabs/Battle/Monster/Frog/Frog",
		"Prefabs/Battle/Monster/Bee/Bee",
		"Prefabs/Battle/Monster/DarkLightDemon/DarkLightDemon",
		"Prefabs/Battle/Monster/DarkLightDemon/LightningRod",
		
		// Event monsters:
		"Prefabs/Battle/Monster/Slime",					// RobberyEvent
		"Prefabs/Battle/Monster/Slime",					// MonsterEgg
		"Prefabs/Battle/Monster/Slime",					// RankUpGachaEvent_toString
		"Prefabs/Battle/Monster/Slime",					// SageEvent
		"Prefabs/Battle/Monster/Slime",					// Instruct
		"Prefabs/Battle/Monster/Slime",					// Tutorial
		"Prefabs/Battle/Monster/Slime",					// Final
		"Prefabs/Battle/Monster/Bull",					// Ball
		"Prefabs/Battle/Monster/Slime",					// RobberyEvent2
		"Prefabs/Battle/Monster/UndeadKnight/UndeadKnight",	// Survive
		"Prefabs/Battle/Monster/UndeadKnight/UndeadKnight",	// Survive2
		"Prefabs/Battle/Monster/UndeadKnight/UndeadKnight",	// Chase
		"Prefabs/Battle/Monster/Plant/Plant",				// RareInstruct
		"Prefabs/Battle/Monster/Plant/Plant",				// Rangibow
		"Prefabs/Battle/Monster/Slime",					// Tips_Michael
		"Prefabs/Battle/Monster/Slime",					// Tips_Natsume_Teacher
	};
	
	/// <summary>
	/// 指定したキャラクタータイプのPrefabのパスを返す
	/// </summary>
	public static string GetPrefabPath(CHARA_TYPE type)
	{
		return m_PrefabPath[(int)type];
	}
	
	/// <summary>
	/// 自身のキャラタイプのPrefabを返す
	/// </summary>
	public GameObject GetPrefab()
	{
		// Resources.Load returns null when no asset exists at the path, and the as cast yields
		// null for a non-GameObject asset, so callers get null in both cases.
		return Resources.Load(m_PrefabPath[(int)this.CharaType]) as GameObject;
	}

	public string NameKeyString;	// localise key为文字列型
}
