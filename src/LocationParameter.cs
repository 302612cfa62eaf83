/*
 * Serializable placement record that pairs a player type with a start position and an integer
 * rotation.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LocationParameter
{
	public PLAYER_TYPE	PlayerType;
	public Vector3		Position;
	public int			Rotation;
}
