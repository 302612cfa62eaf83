/*
 * Phase asset data. Its difficulty and number, together with the main monster, form the key that
 * ParameterIndex.GetPhaseParameter searches. It also holds the monster spawn list, player start
 * locations and instruction text.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;

public class PhaseParameter : ScriptableObject 
{
	public int Difficulty;
	public int No;
	public CHARA_TYPE MainMonster = CHARA_TYPE.SLIME;
	public int MonsterLevel = 0;
	public List<Character> MonsterList;
	public LocationParameter[] PlayerLocation;
	public string InstructMessages;
}

[System.Serializable]
public class Character
{
	public CHARA_TYPE Monster;
	public int VariationNo;
	public Vector3 Position;
	public int Rotation;
	public int LevelOffset;
}
