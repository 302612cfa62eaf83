/*
 * Serializable skill record whose type comes from its id: below 3000 is active, otherwise passive,
 * so NONE is never returned.
 */
using System;

[Serializable]
public class SkillModel
{
	public enum SKILL_TYPE
	{
		NONE,
		ACTIVE,
		PASSIVE
	}

	public int id;

	public string name;

	public string description;

	public string classname;

	public float rate = 1f;

	public SkillModel.SKILL_TYPE GetSkillType()
	{
		if (this.id < 3000)
		{
			return SkillModel.SKILL_TYPE.ACTIVE;
		}
		return SkillModel.SKILL_TYPE.PASSIVE;
	}
}
