/*
 * Holds an avatar's face key, whose first letter sets gender, and eye.
 */
using System;

[Serializable]
public class AvatarModel
{
	public string face;

	public int eye;
}
