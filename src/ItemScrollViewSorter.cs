/*
 * Orders item entries for a scroll view: no entry is filtered out, the filter and sort labels are
 * blank, and items sort by rarity or by id. Each entry becomes an ItemModel through its
 * ListItemItem component, and objects without that component become null.
 */
using UnityEngine;
using Message;

public class ItemScrollViewSorter : ScrollViewSorterBase<ITEM_FILTER_TYPE, ITEM_SORT_TYPE, ItemModel>
{
	protected override void InitImpl()
	{
	}

	protected override void SetupViewsImpl()
	{
	}

	protected override void OnSorted()
	{
	}

	protected override Common_msg GetFilterTypeText(ITEM_FILTER_TYPE filterType)
	{
		return Common_msg.BLANK;
	}

	protected override Common_msg GetSortTypeText(ITEM_SORT_TYPE sortType)
	{
		return Common_msg.BLANK;
	}

	protected override bool FilterPredicate(ItemModel obj)
	{
		return true;
	}

	protected override int SortComparison(ItemModel itemA, ItemModel itemB)
	{
		// Null items sort before all others. With RARITY, rarities 3 and 1 give -(3 - 1) = -2, so
		// higher rarity comes first; any other sort type orders ids ascending, for example 10 and
		// 7 give 3.
		if (itemA == null && itemB == null)
		{
			return 0;
		}
		else if (itemA == null)
		{
			return -1;
		}
		else if (itemB == null)
		{
			return 1;
		}

		switch (currentSortType)
		{
			case ITEM_SORT_TYPE.RARITY:	return -(itemA.rarity - itemB.rarity);
			default:					return itemA.id - itemB.id;
		}
	}

	protected override ItemModel GameObjectConverter(GameObject obj)
	{
		ListItemItem scrollItem = obj.GetComponent<ListItemItem>();
		if (scrollItem == null)
		{
			return null;
		}

		return scrollItem.GetItemInfo();
	}

	protected override bool IsAvailableCombinationImpl()
	{
		return true;
	}
}
