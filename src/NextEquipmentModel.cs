/*
 * Preview of the equipment an item evolves into, convertible to a full EquipmentModel.
 */
using System;

[Serializable]
public class NextEquipmentModel
{
	public int cost;
	public int rarity;
	public string model;
	public string name;
	public int gender;
	public int material;

	/// <summary>
	/// Only these six fields are set; the other fields keep their defaults, so atk, def and hp stay
	/// -1 while position and level stay 0.
	/// </summary>
	public EquipmentModel ToEquipmentModel ()
	{
		return new EquipmentModel {
			cost = cost,
			rarity = rarity,
			model = model,
			name = name,
			gender = gender,
			material = material
		};
	}
}
