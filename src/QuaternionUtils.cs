/*
 * Converts between Quaternion and a float[4] in x, y, z, w order, so the two methods round-trip.
 */
using UnityEngine;

public static class QuaternionUtils
{
	public static Quaternion CreateFromArray(float[] array)
	{
		// Any other length throws InvalidOperationException, and a null array throws when Length
		// is read.
		if (array.Length == 4)
		{
			return new Quaternion(array[0], array[1], array[2], array[3]);
		}
		else
		{
			throw new System.InvalidOperationException();
		}
	}
	
	// To convert quaternion into float[4]
	public static float[] ToArray(this Quaternion quat)
	{
		return new float[] { quat.x, quat.y, quat.z, quat.w };
	}
}
