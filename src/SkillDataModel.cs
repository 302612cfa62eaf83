/*
 * Pairs a skill asset name with a level for serialization.
 */
using System;

[Serializable]
public class SkillDataModel
{
	public string asset;

	public int level;
}
