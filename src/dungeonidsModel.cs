/*
 * Lists dungeon ids with a special flag, reward item type and attributes, and a quest name.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DungeonidsModel : BaseModel<DungeonidsModel>
{
	public List<int> dungeonids;

	public bool specialFlag;

	public int rewardItemType;

	public string rewardItemAttributes;

	public string questName;
}
