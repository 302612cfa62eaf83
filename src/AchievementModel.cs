/*
 * Serializable data holder pairing an integer id with a string key.
 */
using System;

[Serializable]
public class AchievementModel
{
	public int id;
	public string key;
}
