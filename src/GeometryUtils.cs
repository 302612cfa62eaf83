using UnityEngine;
using System.Collections.Generic;

public static class GeometryUtils
{
	/// <summary>
	/// The average of the points; there must be at least one.
	/// </summary>
	public static Vector3 GetMiddlePoint(IEnumerable<Vector3> points)
	{
		Vector3 sum = Vector3.zero;
		int count = 0;
		foreach (Vector3 point in points)
		{
			sum += point;
			count++;
		}
		return sum / count;
	}

	/// <summary>
	/// The eight corners of the box.
	/// </summary>
	public static IEnumerable<Vector3> CreateAABBVertices(Bounds bounds)
	{
		Vector3 min = bounds.min;
		Vector3 max = bounds.max;
		for (int i = 0; i < 8; i++)
		{
			yield return new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
		}
	}

	/// <summary>
	/// The smallest axis-aligned box holding the points; there must be at least one.
	/// </summary>
	public static void CreateAABBFromPoints(IEnumerable<Vector3> points, out Vector3 min, out Vector3 max)
	{
		min = Vector3.one * float.PositiveInfinity;
		max = Vector3.one * float.NegativeInfinity;
		foreach (Vector3 point in points)
		{
			min = Vector3.Min(min, point);
			max = Vector3.Max(max, point);
		}
	}

	/// <summary>
	/// Size of the box holding all the renderers' bounds.
	/// </summary>
	public static Vector3 GetMeshMaxBound(IEnumerable<Renderer> renderers)
	{
		Vector3 min, max;
		List<Vector3> vertices = new List<Vector3>();
		foreach (Renderer renderer in renderers)
		{
			vertices.AddRange(CreateAABBVertices(renderer.bounds));
		}
		CreateAABBFromPoints(vertices, out min, out max);
		return max - min;
	}
}
