/*
 * Provides static helpers for AI behaviour in battle: random numbers, rotation and delayed-call
 * coroutines, wall raycasts, target-area queries, distance sorting and grid sampling of the stage.
 * GridPointsSpherePlacable chains the grid generators: the plain map-size grid is jittered by the
 * Stage overload, then filtered to points whose sphere touches no stage object. CreateFanArea
 * reads the prefab cached by PreloadFanAreaPrefab, so the preload has to run first.
 * AITargettingParameter holds a pair of chance values with preset combinations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = System.Random;

public static class AIUtil 
{
	/// <summary>
	/// Each mask shifts 1 to the bit of the layer index, so a query using it tests only colliders
	/// on that one layer.
	/// </summary>
	public static readonly LayerMask PLAYER_LAYER_MASK = 1 << Layers.GetLayer("StageObject");
	public static readonly LayerMask OTHER_COLLISION_LAYER_MASK = 1 << Layers.GetLayer("Wall");

	const string PREFAB_PATH = "Prefabs/Battle/UI/TargetAreas/FanArea";
	/// <summary>
	/// Set by PreloadFanAreaPrefab and read by CreateFanArea; it stays null until the preload runs.
	/// </summary>
	static GameObject fanAreaPrefab;
	
	/// <summary>
	/// Return [min, max)
	/// </summary>
	/// <returns>The float.</returns>
	/// <param name="random">Random.</param>
	public static float NextFloat(this Random random, float min, float max)
	{
		// NextDouble lies in [0, 1), so scaling by the span keeps max excluded; for example
		// NextFloat(2, 5) with a draw of 0.5 gives 2 + 0.5 * 3 = 3.5.
		return min + (float)random.NextDouble() * (max - min);
	}
	
	public static Vector3 onUnitSphere(this Random random)
	{
		// Both angles are drawn independently over 0 to 360 degrees and turned into radians before
		// the spherical-to-Cartesian formula, which yields a vector of length one.
		float theta = Mathf.Deg2Rad * random.NextFloat(0f, 360f);
		float phi = Mathf.Deg2Rad * random.NextFloat (0f, 360f);
	 
		return new Vector3 (Mathf.Sin(theta) * Mathf.Cos(phi), Mathf.Sin(theta) * Mathf.Sin(phi), Mathf.Cos(theta));
	}

	public static Ray GetRay(this Transform transform)
	{
		return new Ray(transform.position, transform.forward);
	}

	public static IEnumerator RotateToAngle(Transform target, Quaternion start, Quaternion end, float speed = 1f, float limit = 0.5f, Action oncomplete = null)
	{
		float time = 0f;
		// time advances by speed times frame time, so speed 1 with limit 0.5 turns in about half a
		// second and speed 2 halves that; a limit of zero or less skips the loop and completes at
		// once.
		while (time < limit) 
		{
			time += speed * Time.deltaTime;
			// Clamping makes the last frame slerp with fraction exactly 1, landing on end instead
			// of past it.
			if (time >= limit)
				time = limit;
			
			target.rotation = Quaternion.Slerp(start, end, time / limit);
			yield return new WaitForEndOfFrame();
		}
		
		if (oncomplete != null) 
		{
			// Runs once, after the final rotation frame.
			oncomplete();
			oncomplete = null;
		}
	}
	
	public static Transform[] FindFieldCorners() 
	{
		return UnityUtils.Components<Transform>(GameObject.FindGameObjectsWithTag("FieldCorner")).ToArray();
	}

	/// <summary>
	/// Finds the stage objects intersects with.
	/// </summary>
	/// <returns>The stage objects intersects with.</returns>
	/// <param name="fanArea">Fan area.</param>
	public static StageObjectBase[] StageObjectsIntersectsWith(this FanArea fanArea) 
	{
		// Tests every stage object registered with StageObjectManager against the fan, using each
		// object's bounding sphere.
		return StageObjectManager.I.StageObjects.Where((stageObj) => fanArea.IntersectsWith(stageObj.GetSphere())).ToArray();
	}

	public static bool IntersectsWithWall(this Ray ray, out Vector3 intersection) 
	{
		RaycastHit hit;
		// The ray has unlimited length and hits only the wall layer; intersection is the zero
		// vector when nothing is hit.
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, (int)OTHER_COLLISION_LAYER_MASK))
		{
			intersection = hit.point;
			return true;
		}
		
		intersection = default(Vector3);
		return false;
	}
	
	/// <summary>
	/// Lookats the target.
	/// </summary>
	/// <returns>The target.</returns>
	/// <param name="self">Self.</param>
	/// <param name="target">Target.</param>
	/// <param name="time">Time.</param>
	public static YieldInstruction LookAtTarget(this StageObjectBase self, StageObjectBase target, float time = 1f) 
	{
		// Both overloads forward to LookAtPoint with the target's position at call time, so a
		// target that moves afterwards is not followed.
		return self.LookAtPoint(target.CacheTrans.position, time);
	}
	
	public static YieldInstruction LookAtTarget(this StageObjectBase self, Transform target, float time = 1f) 
	{
		return self.LookAtPoint(target.position, time);
	}

	public static YieldInstruction InvokeAfterSeconds(this MonoBehaviour self, Action action, float time)
	{
		// The returned Coroutine can be yielded by the caller to wait until the action has run.
		return self.StartCoroutine(InvokeAfterImpl(action, new WaitForSeconds(time)));
	}
	
	public static YieldInstruction InvokeAfterCoroutine(this MonoBehaviour self, Action action, YieldInstruction coroutine)
	{
		return self.StartCoroutine(InvokeAfterImpl(action, coroutine));
	}
	
	static IEnumerator InvokeAfterImpl(Action action, YieldInstruction yieldInstruction)
	{
		// Waiting on the given instruction first means the action runs only after the delay or the
		// other coroutine ends.
		yield return yieldInstruction;
		action();
	}

	public static YieldInstruction WaitForMotionChange(this CharacterBase self, int hash, MOTION_HASH_TYPE hashType, MOTION_CHANGE_TYPE changeType)
	{
        Func<bool> coroutine = null;
        // Builds a polling predicate: CHANGE_FROM becomes true once the animator state's name or
        // tag hash differs from hash, CHANGE_TO once it equals it; UnityUtils.WaitUntil then waits
        // on it.
        switch (changeType)
        {
            case MOTION_CHANGE_TYPE.CHANGE_FROM:
                {
                    switch (hashType)
                    {
                        case MOTION_HASH_TYPE.NAME: coroutine = () => self.Animation.AnimatorStateInfo.nameHash != hash; break;
                        case MOTION_HASH_TYPE.TAG: coroutine = () => self.Animation.AnimatorStateInfo.tagHash != hash; break;
                    }
                }
                break;

            case MOTION_CHANGE_TYPE.CHANGE_TO:
                {
                    switch (hashType)
                    {
                        case MOTION_HASH_TYPE.NAME: coroutine = () => self.Animation.AnimatorStateInfo.nameHash == hash; break;
                        case MOTION_HASH_TYPE.TAG: coroutine = () => self.Animation.AnimatorStateInfo.tagHash == hash; break;
                    }
                }
                break;
        }

		return UnityUtils.WaitUntil(self, coroutine);
	}
	
	public static IEnumerable<Vector3> GridPoints(Vector3 mapSize, float gridSize)
	{
		Vector3 origin = new Vector3(-mapSize.x/2, 0, -mapSize.z/2);
		// Pulls the origin back by half the unused remainder so points sit symmetric about the
		// centre; with mapSize.x 10 and gridSize 3 the origin is -5 - (3 - 1) / 2 = -6, and x
		// steps 3, 6, 9 give -3, 0, 3.
		origin.x -= (gridSize - mapSize.x%gridSize)/2;
		origin.z -= (gridSize - mapSize.z%gridSize)/2;
		
		// Starting one step in and stopping before the map size keeps every point strictly inside
		// the map.
		for (float z = gridSize; z < mapSize.z; z += gridSize)
		{
			for (float x = gridSize; x < mapSize.x; x += gridSize)
			{
				yield return origin + new Vector3(x, 0, z);
			}
		}
	}
	
	public static IEnumerable<Vector3> GridPoints(this Stage stage, float gridSize, float radius, float randomness = 0f, Random random = null)
	{
		var mapSize = stage.mapParam.mapSize;
		// Shrinks the map by the radius on each side so a sphere of that radius around any point
		// stays inside.
		mapSize.x -= radius * 2;
		mapSize.z -= radius * 2;
		
		Func<float> randomValue;
		if (random != null)
		{
			randomValue = () => random.NextFloat(0, 1);
		}
		else
		{
			// Without a Random instance an error is logged and UnityEngine.Random supplies the
			// values instead.
			Debug.LogError("Select Unity Random");
			randomValue = () => UnityEngine.Random.value;
		}
		
		// Maximum jitter is half the free gap between spheres, scaled by randomness; gridSize 3,
		// radius 1 and randomness 0.5 give (3 - 1) / 2 * 0.5 = 0.5. Offsets are only added, so
		// points shift toward positive x and z.
		float maxRandomValue = Mathf.Max(gridSize - radius, 0f)/2*randomness;
		// Select is deferred, so each enumeration of the result draws fresh random offsets.
		return GridPoints(mapSize, gridSize).Select(point => 
		{
			point.x += randomValue()*maxRandomValue;
			point.z += randomValue()*maxRandomValue;
			return point;
		});
	}
	
	public static Vector3[] GridPointsSpherePlacable(this Stage stage, float gridSize, float radius = 0f, float randomness = 0f, Random random = null)
	{
		var points = GridPoints(Stage.I, gridSize, radius, randomness, random);
		// Keeps only points where a sphere of the given radius overlaps no stage object; ToArray
		// fixes the jittered points once.
		points = points.Select(point => new { point, sphere = new Sphere(point, radius) })
			.Where(a => !a.sphere.StageObjectsIntersectsWith().Any())
			.Select(a => a.point);
		return points.ToArray();
	}

	/// <summary>
	/// Orders the by distance from.
	/// </summary>
	/// <returns>The by distance from.</returns>
	/// <param name="source">Source.</param>
	/// <param name="point">Point.</param>
	public static IEnumerable<Vector3> OrderByDistanceFrom(this IEnumerable<Vector3> source, Vector3 point) 
	{
		// Sorting by squared distance gives the same order as true distance without square roots;
		// OrderBy is stable, so equal distances keep their source order.
		return source.Select((p) => new { p, sqrDistance = (p - point).sqrMagnitude })
			.OrderBy((a) => a.sqrDistance)
				.Select((a) => a.p);
	}
	
	/// <summary>
	/// Orders the by distance from.
	/// </summary>
	/// <returns>The by distance from.</returns>
	/// <param name="source">Source.</param>
	/// <param name="point">Point.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static IEnumerable<T> OrderByDistanceFrom<T>(this IEnumerable<T> source, Vector3 point) where T :StageObjectBase
	{
		return source.Select((obj) => new { obj, sqrDistance = (obj.CacheTrans.position - point).sqrMagnitude })
			.OrderBy((a) => a.sqrDistance)
				.Select((a) => a.obj);
	}

    public static void PreloadFanAreaPrefab()
    {
        fanAreaPrefab = Resources.Load(PREFAB_PATH) as GameObject;
    }
	
	public static FanArea CreateFanArea(this CharacterBase self)
	{
		var fanArea = FanArea.Create(fanAreaPrefab);
		// Parenting makes the area follow the character; it sits 0.01 above the character's
		// position with the same rotation.
		fanArea.transform.parent = self.CacheTrans;
		fanArea.transform.position = self.CacheTrans.position + Vector3.up*0.01f;
		fanArea.transform.rotation = self.CacheTrans.rotation;
		
		return fanArea;
	}
}

/// <summary>
/// Holds two chance values for choosing the nearest or a random target; each preset getter returns
/// a new instance, so callers may change it freely, and a field a preset leaves out stays 0.
/// </summary>
public class AITargettingParameter
{
    public double NearestTargetChance;
    public double RandomTargetChance;

    //-----------------------------------------
    // Static
    //-----------------------------------------

    public static AITargettingParameter Default
    {
        get
        {
            return new AITargettingParameter()
            {
                NearestTargetChance = 50,
                RandomTargetChance = 50
            };
        }
    }

    public static AITargettingParameter NearestTarget
    {
        get
        {
            return new AITargettingParameter()
            {
                NearestTargetChance = 100,
            };
        }
    }

    public static AITargettingParameter RandomtTarge
    {
        get
        {
            return new AITargettingParameter()
            {
                RandomTargetChance = 100,
            };
        }
    }

}
