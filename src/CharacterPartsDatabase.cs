/*
 * Unity asset holding string arrays for head, body and weapon parts.
 */
using UnityEngine;

public class CharacterPartsDatabase : ScriptableObject
{
	public string[] head_array;
	public string[] body_array;
	public string[] weapon_array;
}
