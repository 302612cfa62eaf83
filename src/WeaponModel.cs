/*
 * Serializable weapon data whose constructor fills placeholder values, including a default model
 * name. It converts into a WeaponParameter for runtime use and into an EquipmentModel with
 * position 1 and gender 0 for generic equipment handling.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class WeaponModel
{
	public int id;

	public int equipmentId;

	public string name;

	public int rarity;

	public int material;

	public string model;

	public int atk;

	public int move;

	public int rapidity;

	public float addActionValue;

	public int addActionLevel;

	public string hitEffect;

	public string hitEffect2;

	public string hitEffect3;

	public string auraEffect;

	public int cost;

	public int level;

	public int maxLevel;

	public int modelVersion;

	public int randomAttackChance;

	public int randomAttackBonus;

	public int randomAttackRange;

	public List<SkillModel> skills;

	public bool haveSling;

	/// <summary>
	/// The defaults give a usable weapon when nothing is equipped: attack, move and rapidity are 1,
	/// cost is zero, and skills stays null.
	/// </summary>
	public WeaponModel()
	{
		this.id = 0;
		this.equipmentId = 1;
		this.name = null;
		this.rarity = 0;
		this.material = 0;
		this.model = "w_g_1000_01";
		this.atk = 1;
		this.move = 1;
		this.rapidity = 1;
		this.addActionValue = 0f;
		this.addActionLevel = 0;
		this.cost = 0;
		this.modelVersion = 0;
	}

	/// <summary>
	/// The model name also serves as the runtime Name, and rarity is cast to RARITY_TYPE by its
	/// number.
	/// </summary>
	public WeaponParameter ToWeaponParameter()
	{
		return new WeaponParameter
		{
			AttackPower = this.atk,
			Name = this.model,
			Rarity = (RARITY_TYPE)this.rarity,
			Skills = this.skills,
			HaveSling = this.haveSling,
			ModelVersion = this.modelVersion
		};
	}

	/// <summary>
	/// Hit effects, random attack values, add-action values and skills are not carried over.
	/// </summary>
	public EquipmentModel ToEquipmentModel()
	{
		EquipmentModel equipmentModel = new EquipmentModel();
		equipmentModel.position = 1;
		equipmentModel.id = this.id;
		equipmentModel.equipmentId = this.equipmentId;
		equipmentModel.name = this.name;
		equipmentModel.rarity = this.rarity;
		equipmentModel.material = this.material;
		equipmentModel.model = this.model;
		equipmentModel.atk = this.atk;
		equipmentModel.move = this.move;
		equipmentModel.rapidity = this.rapidity;
		equipmentModel.cost = this.cost;
		equipmentModel.level = this.level;
		equipmentModel.maxLevel = this.maxLevel;
		equipmentModel.gender = 0;
		return equipmentModel;
	}
}
