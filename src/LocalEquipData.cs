using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Asset holding the weapon, head armor and body armor lists. Lookups go by m_ID.
/// </summary>
public class LocalEquipData : ScriptableObject
{
	/// <summary>
	/// ローカル装備データ.
	/// </summary>
	[Serializable]
	public class Weapon
	{
		public string m_Name;		//!< 名称.
		public string m_ID;			//!< ID.
		public int m_MinAttackPoint;	//!< 最低攻撃力.
		public int m_MaxAttackPoint;	//!< 最高攻撃力.
		public string m_HitEffectPath1;	//!< ヒットエフェクト1パス.
		public string m_HitEffectPath2;	//!< ヒットエフェクト2パス.
		public string m_HitEffectPath3;	//!< ヒットエフェクト3パス.
		
		public string m_AuraEffectPath;	//!< オーラエフェクトパス.
	}

	[Serializable]
	public class Armor
	{
		public string m_Name;		//!< 名称.
		public string m_ID;			//!< ID.
		public int m_MinDeffencePoint;	//!< 最低防御力.
		public int m_MaxDeffencePoint;	//!< 最高攻防御力.
		public bool m_IsMan = true;		//!< 男装備か.
	}

	[SerializeField]
	private List<Weapon> m_Weapons;		//!< 武器.

	[SerializeField]
	private List<Armor> m_HeadArmors;	//!< 頭防具.

	[SerializeField]
	private List<Armor> m_BodyArmors;	//!< 体防具.

	/// <summary>
	/// リストを全消去.
	/// </summary>
	public void Clear()
	{
		// The lists are cleared in place, so references taken from the list getters also see them
		// empty.
		m_Weapons.Clear();
		m_HeadArmors.Clear();
		m_BodyArmors.Clear();
	}

	/// <summary>
	/// 武器取得.
	/// </summary>
	public Weapon GetWeaponData( string id )
	{
		// Returns the first weapon with this id, or null if none matches.
		return	m_Weapons.Find( (w)=>{ return ( w.m_ID == id ); } );
	}
	/// <summary>
	/// 頭防具取得.
	/// </summary>
	public Armor GetHeadArmorData( string id )
	{
		// Returns the first head armor with this id, or null if none matches.
		return	m_HeadArmors.Find( (a)=>{ return ( a.m_ID == id ); } );
	}
	/// <summary>
	/// 体防具取得.
	/// </summary>
	public Armor GetBodyArmorData( string id )
	{
		// Returns the first body armor with this id, or null if none matches.
		return	m_BodyArmors.Find( (a)=>{ return ( a.m_ID == id ); } );
	}

	/// <summary>
	/// 武器.
	/// </summary>
	public List<Weapon>		Weapons
	{
		get{ return m_Weapons; }
		set{ m_Weapons = value; }
	}

	/// <summary>
	/// 頭防具.
	/// </summary>
	public List<Armor>		HeadArmors
	{
		get{ return m_HeadArmors; }
		set{ m_HeadArmors = value; }
	}

	/// <summary>
	/// 体防具.
	/// </summary>
	public List<Armor>		BodyArmors
	{
		get{ return m_BodyArmors; }
		set{ m_BodyArmors = value; }
	}
}
