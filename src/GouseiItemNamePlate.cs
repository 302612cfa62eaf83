/*
 * Shows an item's name, rarity, owned count and required count, colouring the owned count by
 * whether it meets the requirement.
 */
using UnityEngine;

public class GouseiItemNamePlate : MonoBehaviour
{
	[SerializeField]
	private TextMesh textItemName;

	[SerializeField]
	private TextMesh textItemOwnCount;

	[SerializeField]
	private TextMesh textItemNecessaryCount;

	[SerializeField]
	private UIRarityIcon rarityIcon;

	[SerializeField]
	private Color lackColor;

	[SerializeField]
	private Color enoughColor;

	public void SetItemInfo(ItemModel itemModel)
	{
		textItemName.text = itemModel.name;
		rarityIcon.SetRarityIconIndex(itemModel.GetRarity());
	}

	public void SetItemCount(int own, int necessary)
	{
		textItemOwnCount.text = own.ToString();
		textItemNecessaryCount.text = necessary.ToString();

		// For example, 3 owned of 3 needed uses enoughColor, while 2 of 3 uses lackColor.
		if (own >= necessary)
		{
			textItemOwnCount.color = enoughColor;
		}
		else
		{
			textItemOwnCount.color = lackColor;
		}
	}
}
