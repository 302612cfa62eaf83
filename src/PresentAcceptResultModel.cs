/*
 * Result of accepting presents: a total plus per-present entries holding status and type codes.
 * Helpers count entries with status 1 as accepted and status 2 as overflown, optionally filtered
 * by a RewardModel.TYPE value compared as an int. Each call rescans items, so results reflect the
 * list at call time.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PresentAcceptResultModel : BaseModel<PresentAcceptResultModel>
{
	public int total;
	public List<PresentAcceptedItemModel> items;
	
	/// <summary>
	/// Every helper calls FindAll on items, so a null list throws; an empty list gives 0.
	/// </summary>
	public int GetAllAcceptedCount()
	{
		List<PresentAcceptedItemModel> list = items.FindAll(e => e.status == 1);
		return list.Count;
	}
	public int GetAllOverflownCount()
	{
		List<PresentAcceptedItemModel> list = items.FindAll(e => e.status == 2);
		return list.Count;
	}
	public int GetAcceptedGemsCount()
	{
		return GetAcceptedCount(RewardModel.TYPE.GEM);
	}
	public int GetAcceptedCoinsCount()
	{
		return GetAcceptedCount(RewardModel.TYPE.COIN);
	}
	public int GetAcceptedMatesCount()
	{
		return GetAcceptedCount(RewardModel.TYPE.MATE);
	}
	public int GetAcceptedEquipmentsCount()
	{
		return GetAcceptedCount(RewardModel.TYPE.EQUIP);
	}
    public int GetAcceptedItemsCount()
    {
        return GetAcceptedCount(RewardModel.TYPE.ITEM);
    }

    private int GetAcceptedCount(RewardModel.TYPE type)
	{
		// E.g. entries (status 1, type 1), (1, 4) and (2, 1) give one accepted GEM and one
		// accepted EQUIP; the third counts only as overflown.
		List<PresentAcceptedItemModel> list = items.FindAll(e =>
			e.status == 1
			&& e.type == (int) type);
		
		return list.Count;
	}
	public int GetOverflownGemsCount()
	{
		return GetOverflownCount(RewardModel.TYPE.GEM);
	}
	public int GetOverflownEquipmentsCount()
	{
		return GetOverflownCount(RewardModel.TYPE.EQUIP);
	}
	/// <summary>
	/// Same scan with status 2; only GEM and EQUIP have public wrappers.
	/// </summary>
	private int GetOverflownCount(RewardModel.TYPE type)
	{
		List<PresentAcceptedItemModel> list = items.FindAll(e =>
			e.status == 2
			&& e.type == (int) type);
		
		return list.Count;
	}

}

[Serializable]
public class PresentAcceptedItemModel
{
	public string id;
	public int status;
	public int type;
}
