/*
 * One present entry and a paged present list. A present's type code and attributes string are
 * parsed on first use into a RewardModel, which then drives its reward type, its description text
 * and conversion into an EquipmentModel or ItemModel. Text and elapsed time come straight from the
 * stored fields.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PresentModel
{
	public string	id;
	public string	text;
	public int 		createdAt;
	public int 		type;
	public string 	attributes;
	
	/// <summary>
	/// Cache built on the first rewardModel read from type and attributes, then reused; changing
	/// type or attributes afterwards does not rebuild it.
	/// </summary>
	private RewardModel _rewardModel;
	
	private RewardModel rewardModel
	{
		get {
			if (this._rewardModel == null)
			{
				this._rewardModel = new RewardModel(type, attributes);
			}
			return this._rewardModel;
		}
	}
	
	public RewardModel.TYPE GetRewardType()
	{
		return this.rewardModel.Type;
	}

	public string GetItemDescriptionText()
	{
		string desc = string.Empty;
        
		// Types with no case, such as ERROR, leave desc empty.
		switch (rewardModel.Type) {
		case RewardModel.TYPE.COIN:
			// Each branch joins a localized label with the amount; a coin amount of 500 gives the
			// label followed by " x500".
			desc = GameString.GetString(Message.Common_msg.SYS_MONEY) + " x" + rewardModel.Coin;
			break;
		case RewardModel.TYPE.GEM:
			desc = GameString.GetString(Message.Common_msg.SYS_CRYSTAL) + " x" + rewardModel.Gem;
			break;
		case RewardModel.TYPE.MATE:
			desc = GameString.GetString(Message.Common_msg.SYS_FP) + " x" + rewardModel.Mate;
			break;
		case RewardModel.TYPE.EQUIP:
			// Reads Equip only in the EQUIP case, so the type-check in RewardModel never returns
			// null here.
			desc = rewardModel.Equip.Name + "x " + rewardModel.Equip.Num;
			break;
                
		case RewardModel.TYPE.ITEM:
			desc = rewardModel.Item.Name + " x" + rewardModel.Item.Num;
			break;
		}

		return desc;
			
	}
	
	public string GetMessagetext()
	{
		return text;
	}
	
	public string GetElapsedTimeText()
	{
		return TimeUtil.GetElapsedTimeText(createdAt);
	}

	/// <summary>
	/// A new EquipmentModel only for EQUIP presents; every other type returns null.
	/// </summary>
	public EquipmentModel GetEquipmentModel()
	{
		switch (this.rewardModel.Type) {
		case RewardModel.TYPE.EQUIP:
			return this.rewardModel.Equip.ToEquipmentModel();
		}
		return null;
	}
	
	/// <summary>
	/// A new ItemModel only for ITEM presents; otherwise null.
	/// </summary>
	public ItemModel GetItemModel()
	{
		switch (this.rewardModel.Type) {
		case RewardModel.TYPE.ITEM:
			return this.rewardModel.Item.ToItemModel();
		}
		return null;
	}
}

[Serializable]
public class PresentsModel : BaseModel<PresentsModel>
{
	public int 	page;
	public int 	pages;
	public List<PresentModel>	presents;
}
