/*
 * Item list wrapper and single item data, with helpers casting stored ints to enums.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ItemModels : BaseModel<ItemModels>
{
	public	List<ItemModel> 	items;
	
	public ItemModels()
	{
	}
	public ItemModels( List<ItemModel> items )
	{
		this.items = items;
	}
}

[Serializable]
public class ItemModel
{
	public int 		id;
	public string 	name;
	public int 		material;
	public int 		rarity;
	public int 		price;
	public int 		compoPrice;	// 売値
	public int 		experience;	// 経験値
	/// <summary>
	/// A freshly constructed item starts at a count of 1.
	/// </summary>
	public int 		count = 1;	// 個数
	public string 	model;	// 表示するモデル
	public int		modelVersion;
	public bool		first;	// このアイテムが始めて付与されていたらtrue
	public string	desc;

	/// <summary>
	/// Plain cast; a value with no matching member comes back unchanged, without error.
	/// </summary>
	public RARITY_TYPE GetRarity()
	{
		return (RARITY_TYPE)rarity;
	}
	public MATERIAL_TYPE GetMaterialType()
	{
		return (MATERIAL_TYPE)material;
	}
	/// <summary>
	/// Integer division by 10, so 30 through 39 all give index 3.
	/// </summary>
	public static int	GetRarityIndex( RARITY_TYPE rarity )
	{
		return (int)rarity / 10;
	}
}
