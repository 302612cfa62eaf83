/*
 * Serializable head equipment data with a default-head constructor and conversions to
 * EquipmentModel and HeadParameter. Head model names embed a face key, which GetAssignedModel and
 * ToEquipmentModel swap with a "%s" placeholder using the faceName table.
 */
using System;
using System.Collections.Generic;

using Message;

[Serializable]
public class HeadModel
{
	public int id;

	public int equipmentId;

	public string name;

	public int rarity;

	public int material;

	public string model;

	public int def;

	public int hp;

	public int rapidity;

	public int cost;

	public int level;

	public int maxLevel;

	public int modelVersion;

	public List<SkillModel> skills;

	/// <summary>
	/// The order must match FACE_TYPE values, since lookups index this array by the enum's number.
	/// </summary>
	private static string[] faceName = new string[]
	{
		"f1",
		"f2",
		"f3",
		"m1",
		"m2",
		"m3"
	};

	public HeadModel()
	{
	}

	/// <summary>
	/// Builds the default head for a face key, so "m1" gives model "h_m1_0000_01_0"; the name comes
	/// from the game string table.
	/// </summary>
	public HeadModel(string avatarsign)
	{
		this.id = -1;
		this.equipmentId = 0;
		this.name = GameString.GetString(Common_msg.BASE_NAME_HEAD, -1);
		this.rarity = 0;
		this.material = 0;
		this.model = string.Format("h_{0}_0000_01_0", avatarsign);
		this.def = 1;
		this.rapidity = 1;
		this.cost = 0;
		this.modelVersion = 1;
		this.skills = null;
	}

	public static string FaceTypeToString(FACE_TYPE type)
	{
		return HeadModel.faceName[(int)type];
	}

	public string GetAssignedModel(FACE_TYPE faceType)
	{
		return this.model.Replace("%s", HeadModel.faceName[(int)faceType]);
	}

	/// <summary>
	/// Turns the concrete model back into a template by replacing each face key with "%s", so
	/// "h_m1_0000_01_0" becomes "h_%s_0000_01_0". Gender is 1 when the original model contains an
	/// "m" anywhere, else 2.
	/// </summary>
	public EquipmentModel ToEquipmentModel()
	{
		string text = this.model;
		foreach (string oldValue in HeadModel.faceName)
		{
			text = text.Replace(oldValue, "%s");
		}
		bool flag = this.model.Contains("m");
		return new EquipmentModel
		{
			position = 2,
			id = this.id,
			equipmentId = this.equipmentId,
			name = this.name,
			rarity = this.rarity,
			material = this.material,
			model = text,
			def = this.def,
			rapidity = this.rapidity,
			cost = this.cost,
			level = this.level,
			maxLevel = this.maxLevel,
			gender = ((!flag) ? 2 : 1)
		};
	}

	public HeadParameter ToHeadParameter()
	{
		return new HeadParameter
		{
			Skills = this.skills
		};
	}
}
