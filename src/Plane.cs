/*
 * Plane given by a normal and a distance: a point p lies on it when Dot(normal, p) equals
 * distance.
 */
using System.Runtime.InteropServices;
using UnityEngine;

[StructLayout(LayoutKind.Sequential)]
public struct Plane
{
	public Vector3 normal;

	public float distance;

	public Plane(Vector3 normal)
		: this(normal, 0f)
	{
	}

	public Plane(Vector3 normal, float distance)
	{
		this.normal = normal;
		this.distance = distance;
	}

	public static Plane CreateFromNormalAndPoint(Vector3 normal, Vector3 point)
	{
		return new Plane(normal, Vector3.Dot(normal, point));
	}

	public bool? IsPointAbove(Vector3 point)
	{
		var d = Vector3.Dot(normal, point);

		// Uses exact float equality, so null is returned only for points precisely on the plane.
		// For example, normal (0,1,0), distance 5, point y=7 gives true.
		if (d == distance)
			return null;
		else
			return d > distance;
	}
}
