/*
 * Holds the outcome of composing one piece of equipment and reads level-based stats and experience
 * from its LevelingModel. Each level query first maps a level number to its position in
 * leveling.levels, and that position indexes the parallel stat and experience lists. The stat list
 * is chosen by the composed item's equipment type.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CompoModel : BaseModel<CompoModel>
{
	public MyModel my;

	public EquipmentModel compo;

	public List<ItemModel> useUserItems;

	public int totalMoney;

	public int totalExperience;

	public LevelingModel leveling;

	public List<EquipmentModel> mannequinModels;

	public bool bonusFlag;

	public CharaModel chara;

	public EQUIPMENT_TYPE GetEquipmentType()
	{
		return this.compo.GetEquipmentType();
	}

	public int GetStartParameterValue()
	{
		return this.GetParameterValue(0);
	}

	/// <summary>
	/// Logs and returns -1 when the level is absent from leveling.levels.
	/// </summary>
	public int GetCurrentParameterValue(int currentLevel)
	{
		int levelArrayIndex = this.GetLevelArrayIndex(currentLevel);
		if (levelArrayIndex < 0)
		{
			global::Debug.LogError("Can't find level " + currentLevel + " in LevelingModel.");
			return -1;
		}
		return this.GetParameterValue(levelArrayIndex);
	}

	/// <summary>
	/// Stat at the last listed level; levels must be non-empty.
	/// </summary>
	public int GetEndParameterValue()
	{
		return this.GetParameterValue(this.leveling.levels.Count - 1);
	}

	/// <summary>
	/// Weapons read atks, bodies read defs, and heads and accessories read hps; any other type logs
	/// and returns -1.
	/// </summary>
	private int GetParameterValue(int index)
	{
		switch (this.compo.GetEquipmentType())
		{
		case EQUIPMENT_TYPE.WEAPON:
			return this.leveling.atks[index];
		case EQUIPMENT_TYPE.BODY:
			return this.leveling.defs[index];
		case EQUIPMENT_TYPE.HEAD:
		case EQUIPMENT_TYPE.ACCESSORY:
			return this.leveling.hps[index];
		}
		global::Debug.LogError("Unknown equipment type : " + this.compo.GetEquipmentType());
		return -1;
	}

	/// <summary>
	/// currentLevel must be listed. Subtracts totalExperience from the item's experience and
	/// returns how far that lies above the level's starting threshold, else 0: 500 minus 200 is
	/// 300, and a threshold of 250 gives 50.
	/// </summary>
	public int GetPreviousExpForCurrentLevel(int currentLevel)
	{
		int levelArrayIndex = this.GetLevelArrayIndex(currentLevel);
		int num = this.compo.currentExperience - this.totalExperience;
		if (num > this.leveling.currentLevelExperiences[levelArrayIndex])
		{
			return num - this.leveling.currentLevelExperiences[levelArrayIndex];
		}
		return 0;
	}

	/// <summary>
	/// Gained over required experience, normally 0 to 1; a span that is not positive, such as equal
	/// thresholds, logs and returns -1.
	/// </summary>
	public float GetGainedExpRatioInCurrentLevel(int currentLevel)
	{
		if (this.GetNeccesaryExpForNextLevel(currentLevel) <= 0)
		{
			global::Debug.LogError("GetNeccesaryExpForNextLevel() returns non-positive number. : currentLevel " + currentLevel);
			return -1f;
		}
		return (float)this.GetGainedExpInCurrentLevel(currentLevel) / (float)this.GetNeccesaryExpForNextLevel(currentLevel);
	}

	/// <summary>
	/// Capped at the level's span: with start 100 and next 150, experience 120 gives 20 and
	/// experience 200 gives 50.
	/// </summary>
	public int GetGainedExpInCurrentLevel(int currentLevel)
	{
		int levelArrayIndex = this.GetLevelArrayIndex(currentLevel);
		if (this.compo.currentExperience > this.leveling.nextLevelExperiences[levelArrayIndex])
		{
			return this.leveling.nextLevelExperiences[levelArrayIndex] - this.leveling.currentLevelExperiences[levelArrayIndex];
		}
		return this.compo.currentExperience - this.leveling.currentLevelExperiences[levelArrayIndex];
	}

	public int GetNeccesaryExpForNextLevel(int currentLevel)
	{
		int levelArrayIndex = this.GetLevelArrayIndex(currentLevel);
		return this.leveling.nextLevelExperiences[levelArrayIndex] - this.leveling.currentLevelExperiences[levelArrayIndex];
	}

	public int GetTotalExpForCurrentLevel(int currentLevel)
	{
		int levelArrayIndex = this.GetLevelArrayIndex(currentLevel);
		return this.leveling.currentLevelExperiences[levelArrayIndex];
	}

	public int GetStartLevel()
	{
		return this.leveling.levels[0];
	}

	public int GetEndLevel()
	{
		return this.leveling.levels[this.leveling.levels.Count - 1];
	}

	/// <summary>
	/// FindIndex yields -1 for a missing level; only GetCurrentParameterValue checks this, so other
	/// callers need a listed level.
	/// </summary>
	private int GetLevelArrayIndex(int currentLevel)
	{
		return this.leveling.levels.FindIndex((int lv) => lv == currentLevel);
	}
}
