/*
 * Holds a serializable body-equipment record and converts it into either a body-slot
 * EquipmentModel or a BodyParameter carrying only its skill list. The gender-flag constructor
 * builds a placeholder mannequin body from CharaModel.mannequinModels.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BodyModel
{
	public int id;
	public int equipmentId;
	public string name;
	public int rarity;
	public int material;
	public string model;
	public int def;
	public int rapidity;
	public string moveEffect;
	public int cost;
	public int level;
	public int maxLevel;
	public int modelVersion;

	public List<SkillModel> skills;

	public BodyModel ()
	{
	}

	public BodyModel(bool isMan) {
		id = -1;
		equipmentId = 0;
		// Name and model both read column 1 of the chosen gender's mannequinModels row, so they
		// end up equal.
		name = isMan ? CharaModel.mannequinModels[(int)GENDER.MALE, 1] : CharaModel.mannequinModels[(int)GENDER.FEMALE, 1];
		rarity = 0;
		material = 0;
		model = isMan ? CharaModel.mannequinModels[(int)GENDER.MALE, 1] : CharaModel.mannequinModels[(int)GENDER.FEMALE, 1];
		def = 1;
		rapidity = 1;
		moveEffect = null;
		cost = 0;
		modelVersion = 1;
		skills = null;
	}

	/// <summary>
	/// 装備モデルに変換
	/// </summary>
	public EquipmentModel ToEquipmentModel() {
		// Gender is inferred from the model string: any lowercase "m" in it gives MALE, otherwise
		// FEMALE.
		bool isMan = model.Contains ("m");
		EquipmentModel equipment = new EquipmentModel () {
			position = (int)EQUIPMENT_TYPE.BODY,
			id = id,
			equipmentId = equipmentId,
			name = name,
			rarity = rarity,
			material = material,
			model = model,
			def = def,
			rapidity = rapidity,
			cost = cost,
			level = level,
			maxLevel = maxLevel,
			gender = isMan ? (int)GENDER.MALE : (int)GENDER.FEMALE
		};

		return equipment;
	}

	/// <summary>
	/// 服装切り替えで、パラメータ変更の時に使用する
	/// </summary>
	/// <returns>The body parameter.</returns>
	public BodyParameter ToBodyParameter() {
		// Only the skills list is passed on, and by reference, so both objects share one list.
		BodyParameter parameter = new BodyParameter () {
			Skills = skills
		};

		return parameter;
	}
}
