/*
 * Wraps the character list and answers lookups on it by id, by leader flag, and by which character
 * can display a given equipment item. It also totals equipment cost across all characters,
 * optionally simulating one item being moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class CharaModels : BaseModel<CharaModels>
{
	public List<CharaModel> charas;

	public CharaModels() {
	}

	public CharaModels(List<CharaModel> charas) {
		this.charas = charas;
	}

	public CharaModel GetLeader() {
		// First throws if no character has the leader flag set; with several leaders, the earliest
		// in the list wins.
		return charas.Where (c => { return (c.leader == true); }).First ();
	}

	public CharaModel GetCharaForId(int charaId) {
		return charas.Find (c => c.charaId == charaId);
	}

	public void SetCharaForId(int charaId, CharaModel chara) {
		int index = charas.FindIndex (c => c.charaId == charaId);
		// An unknown id is silently ignored and the list stays unchanged.
		if (index >= 0) {
			charas [index] = chara;
		}
	}

	/// <summary>
	/// キャラ情報取得(装備可能なキャラ情報を取得)
	/// </summary>
	/// <returns>キャラ情報</returns>
	public CharaModel GetCharaForEquipmentDetail(EquipmentModel equipmentModel) {
		// The item's current wearer is preferred; only when no character matches does the
		// gender-based search run.
		CharaModel charaModel = charas.Find (c => c.charaId == equipmentModel.equipCharaId);
		if (charaModel != null) {
			return charaModel;
		} else {
			return GetCharaForEquipmentDetail((GENDER)equipmentModel.gender);
		}
	}

	/// <summary>
	/// キャラ情報取得(装備可能なキャラ情報を取得)
	/// </summary>
	/// <returns>キャラ情報</returns>
	public CharaModel GetCharaForEquipmentDetail(GENDER gender) {
		//はじめに有効なリーダーキャラが、該当する性別が装備可能かチェックする。
		CharaModel leaderModel = GetLeader();
		bool isHitLeaderCharacter = leaderModel.TestGender(gender);
		CharaModel specialModel = null;
		if (isHitLeaderCharacter) {
			specialModel = leaderModel;
		} else {
			//はじめにリーダーキャラがが該当する性別でないならば、
			//他のキャラが該当する性別が装備可能かチェックする。（リーダーキャラまだチェック済み。）
			specialModel = charas.Find (c => (c != leaderModel)  && c.TestGender(gender));
		}

		//いずれもデクノボーを返す
		if (specialModel == null) {
			specialModel = CharaModel.GetMannequinModel(gender);
		}

		return specialModel;
	}

	/// <summary>
	/// 装備一覧のアイコンを取得する顔画像プレフィックス情報を取得する
	/// </summary>
	public string GetFaceTypePrefixForEquipmentIcon(GENDER gender) {
		return this.GetCharaForEquipmentDetail (gender).avatar.face;
	}

	public int CalculateTotalCost(EquipmentModel replaceEquipment = null, int charaId = Int32.MinValue) {
		int total = 0;
		foreach (CharaModel charaModel in charas) {
			int weaponCost = charaModel.weapon.cost;
			int headCost = charaModel.head.cost;
			int bodyCost = charaModel.body.cost;

			// For the target character, the slot of the item's type takes the item's cost instead
			// of what is equipped.
			if (replaceEquipment != null && charaModel.charaId == charaId) {
				EQUIPMENT_TYPE equipmentType = replaceEquipment.GetEquipmentType();
				switch (equipmentType) {
				case EQUIPMENT_TYPE.WEAPON:
					weaponCost = replaceEquipment.cost;
					break;
				case EQUIPMENT_TYPE.HEAD:
					headCost = replaceEquipment.cost;
					break;
				case EQUIPMENT_TYPE.BODY:
					bodyCost = replaceEquipment.cost;
					break;
				}
			}

			// The item's previous wearer, if different from the target, loses that slot's cost.
			// For example, a body item costing 5 moved from chara 2 to chara 1 (body cost 3)
			// counts 5 for chara 1 and 0 for chara 2.
			if (replaceEquipment != null && charaModel.charaId == replaceEquipment.equipCharaId && charaId != replaceEquipment.equipCharaId) {
				EQUIPMENT_TYPE equipmentType = replaceEquipment.GetEquipmentType();
				switch (equipmentType) {
				case EQUIPMENT_TYPE.WEAPON:
					weaponCost = 0;
					break;
				case EQUIPMENT_TYPE.HEAD:
					headCost = 0;
					break;
				case EQUIPMENT_TYPE.BODY:
					bodyCost = 0;
					break;
				}
			}
			total = total + weaponCost + headCost + bodyCost;

		}
		return total;
	}
}
