/*
 * Builds human enemy battle parameters from a level-keyed stat table and a list of visual avatar
 * variants. GetHumanEnemyParameter picks the row for a level and copies its stats into a new
 * EnemyParameter. When avatars are loaded, it also fills in paths and the display name through
 * getAvatar. setAvatarList fills the avatar set from equipment records and replaces any earlier
 * set.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class HumanParameter : DataClassBase
{
	/// <summary>
	/// 0 - Id
	/// 1 - Level
	/// 2 - Atk
	/// 3 - Def
	/// 4 - Atb
	/// </summary>
	[SerializeField]
	List<Human> humanList = new List<Human>();

	[SerializeField]
	HumanType avatarList;

	public List<Human> HumanList
	{
		get { return humanList; }
		set { humanList = value; }
	}

	public HumanType AvatarList
	{
		get { return avatarList; }
	}

	public EnemyParameter GetHumanEnemyParameter(int level, int variationNo)
	{
		if (HumanList.Count == 0) {		// 未ダウンロード時の例外を防ぐ
			Debug.LogError("HumanList is Empty");
			// The fallback object keeps its field defaults: zero max HP, defense 100 and no attack
			// powers.
			EnemyParameter param1 = ScriptableObject.CreateInstance<EnemyParameter>();
			param1.CharaType = CHARA_TYPE.ENEMY;
			return param1;
		}
		
		Human human = HumanList.Where(c=>c.Level==level)
			.FirstOrDefault();
		
		// 存在しなかった時
		if (human == null) {
			// Nearest level wins. OrderBy is stable, so on a tie the earlier row is kept: with
			// rows at levels 4 and 6, a request for 5 gives level 4.
			human = HumanList.OrderBy(c=>Mathf.Abs(c.Level - level))
				.First();
			Debug.LogError("HumanEnemyParameter is not found : level = " + level + " Replaced by level = " + human.Level);
		}
		
		EnemyParameter param = ScriptableObject.CreateInstance<EnemyParameter>();
		param.CharaType = CHARA_TYPE.ENEMY;
		param.Atb = human.Atb;
		param.MaxHP = human.HP;
		param.Defense = human.deffence;
		param.AttackPowers = new int[] { human.attackPower };
		// The requested level is stored, even when the stats came from a row at another level.
		param.Level = level;
		if (avatarList != null) {
			HumanType.Avatar av = getAvatar(variationNo,  CHARA_TYPE.ENEMY);
			param.HeadPath = av.headName;
			param.BodyPath = av.bodyName;
			param.WeaponPath = av.weaponName;
			// The language's integer value indexes the four-slot name array.
			param.CharacterName = av.name[(int)LocalCacheManager.I.Language];
		}
		
		return param;
	}

	public void setAvatarList(List<EnemyEquipment> enemyEquipmentList)
	{
		// Builds a fresh set, so earlier avatars are dropped. Name slots are not filled here, so
		// each avatar keeps its default array of four nulls.
		HumanType humanType = new HumanType();
		foreach(EnemyEquipment equip in enemyEquipmentList) {
			HumanType.Avatar avatar = new HumanType.Avatar();
			avatar.id = equip.VariationNo;
			avatar.charaType = (CHARA_TYPE)equip.EnemyType;
			avatar.weaponName = equip.WeaponName;
			avatar.bodyName = equip.BodyName;
			avatar.headName = equip.HeadName;
			humanType.AvatarList.Add(avatar);
		}
		avatarList = humanType;
	}

	public HumanType.Avatar getAvatar(int variationNo, CHARA_TYPE charaType)
	{
		HumanType.Avatar av = AvatarList.AvatarList.Where(c=>(c.id == variationNo && c.charaType == charaType))
			.FirstOrDefault();
		
		if (av == null) {
			string str = string.Format("Human Type is not found: variationNo={0}, CharaType={1}", variationNo, charaType.ToString());
			Debug.LogError(str);
			string viewName = string.Format("{0}/{1}/{2}", 1000003, variationNo, (int)charaType);
			Native.TrackPageView(Native.PAGE_ERROR, viewName);
			// Falls back to the first avatar of the same character type and ignores the variation;
			// First throws InvalidOperationException if no avatar has that type.
			av = AvatarList.AvatarList.Where(c=>c.charaType == charaType)
				.First();
		}
		return av;
	}
}

[System.Serializable]
public class Human
{
	public int Id;
	public int Level;
	public int attackPower;
	public int deffence;
	public int Atb;
	/// <summary>
	/// HP defaults to 100 when a row leaves it unset.
	/// </summary>
	public int HP = 100; 
}
