using UnityEngine;

/// <summary>
/// レアリティアイコン表示制御
/// </summary>
public class UIRarityIcon : ToggleImage {
	/// <summary>
	/// アイコンを設定する
	/// </summary>
	/// <param name="rarity">Rarity.</param>
	public void SetRarityIconIndex(RARITY_TYPE rarity)
	{
		// Rarity goes through ItemModel's mapping rather than being cast directly.
		SetIndex(ItemModel.GetRarityIndex(rarity));
	}
}
