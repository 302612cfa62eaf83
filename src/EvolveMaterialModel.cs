/*
 * Describes one material needed to evolve equipment and converts it into an ItemModel.
 */
using System;

[Serializable]
public class EvolveMaterialModel
{
	public int id;
	public int count;
	public int material;
	public int rarity;
	public string model;
	public int modelVersion;

	/// <summary>
	/// Copies all six fields into a new ItemModel with the same meaning.
	/// </summary>
	public ItemModel ToItemModel ()
	{
		return new ItemModel {
			id = id,
			count = count,
			material = material,
			rarity = rarity,
			model = model,
			modelVersion = modelVersion
		};
	}
}
