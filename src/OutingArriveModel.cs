/*
 * Outing arrival response: monster message and collected items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class OutingArriveModel : BaseModel<OutingArriveModel>	// アイテム収拾
{
	public string monsterMessage;
	public List<ItemModel> items;
}
