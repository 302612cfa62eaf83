/*
 * Parallel lists for leveling, where the entries at one index describe the level stored at that
 * index in levels.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LevelingModel
{
	public List<int> levels = new List<int>();

	public List<int> atks = new List<int>();

	public List<int> moves = new List<int>();

	public List<int> defs = new List<int>();

	public List<int> hps = new List<int>();

	public List<int> nextLevelExperiences = new List<int>();

	public List<int> currentLevelExperiences = new List<int>();
}
