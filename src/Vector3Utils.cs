using UnityEngine;

/// <summary>
/// Vector3 の成分を差し替えた新しい値を返す拡張
/// </summary>
public static class Vector3Utils
{
	// Add* adds to one component; Merge* and *ReplacedBy both replace it.
	public static Vector3 AddX(this Vector3 v, float x)
	{
		return new Vector3(v.x + x, v.y, v.z);
	}

	public static Vector3 AddY(this Vector3 v, float y)
	{
		return new Vector3(v.x, v.y + y, v.z);
	}

	public static Vector3 AddZ(this Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, v.z + z);
	}

	public static Vector3 MergeX(this Vector3 v, float x)
	{
		return new Vector3(x, v.y, v.z);
	}

	public static Vector3 MergeY(this Vector3 v, float y)
	{
		return new Vector3(v.x, y, v.z);
	}

	public static Vector3 MergeZ(this Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}

	public static Vector3 XReplacedBy(this Vector3 v, float x)
	{
		return MergeX(v, x);
	}

	public static Vector3 YReplacedBy(this Vector3 v, float y)
	{
		return MergeY(v, y);
	}

	public static Vector3 ZReplacedBy(this Vector3 v, float z)
	{
		return MergeZ(v, z);
	}

	/// <summary>
	/// Removes the part along normal, e.g. with Vector3.up the result lies flat on the ground.
	/// </summary>
	public static Vector3 ProjectOnPlane(this Vector3 v, Vector3 normal)
	{
		return v - Vector3.Project(v, normal);
	}

	public static float[] ToArray(this Vector3 v)
	{
		return new float[] { v.x, v.y, v.z };
	}

	/// <summary>
	/// Any length other than three throws.
	/// </summary>
	public static Vector3 CreateFromArray(float[] array)
	{
		if (array.Length == 3)
		{
			return new Vector3(array[0], array[1], array[2]);
		}
		throw new System.InvalidOperationException();
	}

	public static Vector3 ToVector3(this Vector2 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}
}
