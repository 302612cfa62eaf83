using System;
using UnityEngine;

/// <summary>
/// 球。中心と半径だけを持つ値。
/// </summary>
[Serializable]
public struct Sphere
{
	public Vector3 center;

	public float radius;

	public Sphere(Vector3 center, float radius)
	{
		this.center = center;
		this.radius = radius;
	}

	/// <summary>
	/// A point on the surface counts as inside.
	/// </summary>
	public bool Contains(Vector3 point)
	{
		return (point - center).sqrMagnitude <= radius * radius;
	}

	/// <summary>
	/// Touching spheres intersect.
	/// </summary>
	public bool Intersects(Sphere other)
	{
		float distance = radius + other.radius;
		return (other.center - center).sqrMagnitude <= distance * distance;
	}
}
