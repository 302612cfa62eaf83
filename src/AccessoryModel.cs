/*
 * Serializable accessory data that can be turned into the shared EquipmentModel, always with
 * position 4, or into an AccessoryParameter that carries only the accessory's skill list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AccessoryModel
{
	public int id;

	public int equipmentId;

	public string name;

	public int rarity;

	public int material;

	public string model;

	public int def;

	public int atk;

	public int hp;

	public int cost;

	public float modelVersion;

	public List<SkillModel> skills;

	public EquipmentModel ToEquipmentModel()
	{
		return new EquipmentModel
		{
			position = 4,
			id = this.id,
			equipmentId = this.equipmentId,
			name = this.name,
			rarity = this.rarity,
			material = this.material,
			model = this.model,
			atk = this.atk,
			hp = this.hp
		};
	}

	public AccessoryParameter ToAccessoryParameter()
	{
		return new AccessoryParameter
		{
			Skills = this.skills
		};
	}
}
