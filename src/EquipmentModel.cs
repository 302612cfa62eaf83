/*
 * Holds one piece of equipment as plain serializable fields and derives views from them. The slot
 * comes from casting position to EQUIPMENT_TYPE, and that slot drives the main stat, the label
 * text and the plain-model check. The To*Model methods copy subsets of fields into per-slot
 * models, each passing rarity through GetRarity. The experience helpers measure currentExperience
 * against the current level's lower and upper bounds. The image path fills a "%s" placeholder in
 * model according to gender.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EquipmentModel
{
	public int id;
	public int position;
	public string name;
	public float version;
	public int equipmentId;
	public int level;
	public int maxLevel;
	public int maxValue;
	public int rarity;
	public int material;
	public int type;
	public int critical;
	public int move;
	public int price;
	public int rapidity;
	public int currentExperience;
	public int levelExperience;
	public int nextLevelExperience;
	public int evolvePrice;
	public int nextEquipmentId;
	public NextEquipmentModel nextEquipment;
	public int compoExperience;
	public int cost;
	public string model;
	public bool first;
	public List<SkillModel> skills;
	public List<EvolveMaterialModel> evolveMaterials;
	public string desc;
	public float sameMaterialCompoBonus;
	public int favoriteStatus;
	public int showStatus;
	public int modelVersion;
	public List<ItemModel> items;

	/// <summary>
	/// These stat fields start at -1, so a stat the data never set fails the "&gt; 0" tests in
	/// GetMainType.
	/// </summary>
	public int atk = -1;

	public int def = -1;

	public int hp = -1;

	/// <summary>
	/// With the -1 default, GetImagePath takes the non-1 branch and uses "f1".
	/// </summary>
	public int gender = -1;

	public int equipCharaId = -1;

	public int skillLevel = -1;

	/// <summary>
	/// Substring that IsPlain looks for in model, per slot; weapon and accessory share one value,
	/// and head and body share the other.
	/// </summary>
	public static Dictionary<EQUIPMENT_TYPE, string> PlainModels = new Dictionary<EQUIPMENT_TYPE, string>{
		{EQUIPMENT_TYPE.BODY, "0000"},
		{EQUIPMENT_TYPE.HEAD, "0000"},
		{EQUIPMENT_TYPE.ACCESSORY, "1000"},
		{EQUIPMENT_TYPE.WEAPON, "1000"},
	};

	/// <summary>
	/// Copies the fields a weapon needs, including atk and rapidity; name and def are not carried
	/// over.
	/// </summary>
	public WeaponModel ToWeaponModel ()
	{
		return new WeaponModel {
			id = id,
			atk = atk,
			equipmentId = equipmentId,
			material = material,
			rapidity = rapidity,
			model = model,
			rarity = (int)GetRarity (),
			cost = cost
		};
	}

	/// <summary>
	/// Same shape as the weapon copy, but with def in place of atk.
	/// </summary>
	public HeadModel ToHeadModel ()
	{
		return new HeadModel {
			def = def,
			equipmentId = equipmentId,
			material = material,
			model = model,
			rapidity = rapidity,
			id = id,
			rarity = (int)GetRarity (),
			cost = cost
		};
	}

	/// <summary>
	/// The body copy includes name and def but not rapidity.
	/// </summary>
	public BodyModel ToBodyModel ()
	{
		var bodyModel = new BodyModel ();
		bodyModel.id = id;
		bodyModel.name = name;
		bodyModel.model = model;
		bodyModel.material = material;
		bodyModel.def = def;
		bodyModel.equipmentId = equipmentId;
		bodyModel.rarity = (int)GetRarity ();
		bodyModel.cost = cost;
		return bodyModel;
	}

	/// <summary>
	/// Copies def only, so an accessory whose value is held in atk or hp loses that value here.
	/// </summary>
	public AccessoryModel ToAccessoryModel ()
	{
		var accessoryModel = new AccessoryModel ();
		accessoryModel.id = id;
		accessoryModel.name = name;
		accessoryModel.model = model;
		accessoryModel.material = material;
		accessoryModel.def = def;
		accessoryModel.equipmentId = equipmentId;
		accessoryModel.rarity = (int)GetRarity ();
		accessoryModel.cost = cost;
		return accessoryModel;
	}

	/// <summary>
	/// Positions 1 and 3 both yield a WeaponModel and position 2 a BodyModel; any other position
	/// returns null, so callers must check the result before casting.
	/// </summary>
	public object ToCharacterAttributeModel ()
	{
		if (position == 1) {
			return ToWeaponModel ();
		} else if (position == 2) {
			return ToBodyModel ();
		} else if (position == 3) {
			return ToWeaponModel ();
		} else {
			return null;
		}
	}

	/// <summary>
	/// Plain cast with no range check; a position outside the enum falls through to the default
	/// branches of the switches below.
	/// </summary>
	public EQUIPMENT_TYPE GetEquipmentType ()
	{
		return (EQUIPMENT_TYPE)position;
	}

	public MAIN_STATUS_TYPE GetMainType ()
	{
		switch (GetEquipmentType ()) {
		case EQUIPMENT_TYPE.WEAPON:
			return MAIN_STATUS_TYPE.ATK;
		case EQUIPMENT_TYPE.HEAD:
		case EQUIPMENT_TYPE.BODY:
			return MAIN_STATUS_TYPE.DEF;
		case EQUIPMENT_TYPE.ACCESSORY:
			// Accessories can carry any stat, so the first positive one wins in the order atk,
			// def, hp; for example atk -1, def 12 and hp 30 give DEF.
			if (atk > 0) {
				return MAIN_STATUS_TYPE.ATK;
			} else if (def > 0) {
				return MAIN_STATUS_TYPE.DEF;
			} else if (hp > 0) {
				return MAIN_STATUS_TYPE.HP;
			}
			break;
		}
		// Reached for an accessory with no positive stat, or for a position outside the four
		// slots.
		return MAIN_STATUS_TYPE.UNKNOWN;
	}

	/// <summary>
	/// Returns the field chosen by GetMainType, so the accessory example above yields 12; UNKNOWN
	/// yields 0.
	/// </summary>
	public int GetMainValue ()
	{
		switch (GetMainType ()) {
		case MAIN_STATUS_TYPE.ATK:
			return atk;
		case MAIN_STATUS_TYPE.DEF:
			return def;
		case MAIN_STATUS_TYPE.HP:
			return hp;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Returns the localized slot name; weapons are narrowed further to their weapon kind.
	/// </summary>
	public string GetEquipmentString ()
	{
		switch (GetEquipmentType ()) {
		case EQUIPMENT_TYPE.WEAPON:
			return GetWeaponString ();
		case EQUIPMENT_TYPE.HEAD:
			return GameString.GetString (Message.Common_msg.EQUIPMENT_TYPE_HEAD, -1);
		case EQUIPMENT_TYPE.BODY:
			return GameString.GetString (Message.Common_msg.EQUIPMENT_TYPE_BODY, -1);
		case EQUIPMENT_TYPE.ACCESSORY:
			return GameString.GetString (Message.Common_msg.EQUIPMENT_TYPE_ACCESORY, -1);
		default:
			return string.Empty;
		}
	}

	public string GetWeaponString ()
	{
		// Builds a throwaway WeaponModel only to ask its parameter for the weapon kind.
		var weaponType = ToWeaponModel().ToWeaponParameter().GetWeaponType();

		switch (weaponType) {
		case WeaponParameter.TYPE.BLADE:
			return GameString.GetString (Message.Common_msg.WEAPON_TYPE_BLADE, -1);
		case WeaponParameter.TYPE.GLOVE:
			return GameString.GetString (Message.Common_msg.WEAPON_TYPE_GLOVE, -1);
		case WeaponParameter.TYPE.HAMMER:
			return GameString.GetString (Message.Common_msg.WEAPON_TYPE_HAMMER, -1);
		case WeaponParameter.TYPE.LANCE:
			return GameString.GetString (Message.Common_msg.WEAPON_TYPE_LANCE, -1);
		case WeaponParameter.TYPE.ROD:
			return GameString.GetString (Message.Common_msg.WEAPON_TYPE_ROD, -1);
		// Weapon kinds not listed here get an empty label rather than an error.
		default:
			return string.Empty;
		}
	}

	public RARITY_TYPE GetRarity ()
	{
		return (RARITY_TYPE)rarity;
	}

	public MATERIAL_TYPE GetMaterialType ()
	{
		return (MATERIAL_TYPE)material;
	}

	/// <summary>
	/// Progress through the current level, from 0 to 1. With levelExperience 100,
	/// nextLevelExperience 200 and currentExperience 150, this is 50/100 = 0.5; Clamp01 holds any
	/// overshoot past the next threshold at 1.
	/// </summary>
	public float GetCurrentExpRatio ()
	{
		var ratio = (float)GetCurrentAcquiredExpInCurrentLevel () / (float)(nextLevelExperience - levelExperience);

		return UnityEngine.Mathf.Clamp01 (ratio);
	}

	public int GetNecessaryExpForNextLevel ()
	{
		// At the level cap nothing more is needed, whatever the experience fields hold.
		if (maxLevel == level) {
			return 0;
		}

		// For example, next 200 and current 150 return 50.
		return nextLevelExperience - currentExperience;
	}

	public int GetCurrentAcquiredExpInCurrentLevel ()
	{
		return currentExperience - levelExperience;
	}

	/// <summary>
	/// model is a template: its "%s" token becomes "m1" for gender 1 and "f1" for any other gender.
	/// </summary>
	public string GetImagePath ()
	{
		if (gender == 1) {
			return model.Replace("%s", "m1");
		}
		return model.Replace("%s", "f1");
	}

	/// <summary>
	/// True when model contains the suffix registered for this slot; unknown slots and empty models
	/// count as not plain.
	/// </summary>
	public bool IsPlain() {
		if (!PlainModels.ContainsKey(GetEquipmentType())) {
			return false;
		}

		var suffix = PlainModels [GetEquipmentType()];
		if (string.IsNullOrEmpty (model)) {
			return false;
		}
		return model.Contains (suffix);
	}
}
