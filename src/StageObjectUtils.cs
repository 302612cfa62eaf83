using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class StageObjectUtils
{
	public static Vector3 DirectionForTarget(this StageObjectBase self, StageObjectBase target)
	{
		return Vector3Utils.ProjectOnPlane((target.CacheTrans.position - self.CacheTrans.position).normalized, Vector3.up);
	}

	public static float DistanceFromTarget(this StageObjectBase self, StageObjectBase target) 
	{
		return (target.CacheTrans.position - self.CacheTrans.position).magnitude;
	}

	public static float SqrDistanceFromTarget(this StageObjectBase self, StageObjectBase target) 
	{
		return (target.CacheTrans.position - self.CacheTrans.position).sqrMagnitude;
	}

	public static Vector3[] FindPath(this StageObjectBase self, StageObjectBase target) 
	{
		// Ignores colliders of the mover and the target when building nodes, so neither blocks its
		// own path; colliders without a StageObjectBase always count.
		Func<RaycastHit, bool> filter = (RaycastHit hit) => 
		{
			StageObjectBase stageObj = hit.collider.GetComponent<StageObjectBase>();
			if (stageObj == null)
			{
				return true;
			}
			else
			{
				return stageObj != self && stageObj != target;
			}
		};

		// Nodes are rebuilt for this object's radius before every search, so paths depend on the
		// current positions.
		BattleManager.I.NodeMap.RefreshNodes(self.Radius, Layers.GetLayer("StageObject"), filter);
		
		var characater = self as CharacterBase;
		Vector3[] path = BattleManager.I.NodeMap.FindPath(self.CacheTrans.position, target.CacheTrans.position);
		// The raw path is drawn before optimisation, so both stages can be compared.
		if (characater != null && characater.RawPathDrawer != null)
		{
			characater.RawPathDrawer.DrawPath(path);
		}

		path = BattleManager.I.NodeMap.OptimizePath(path, self.Radius, Layers.GetLayer("StageObject"), filter);
		if (characater != null && characater.OptimizedPathDrawer != null)
		{
			characater.OptimizedPathDrawer.DrawPath(path);
		}
		
		return path;
	}

	/// <summary>
	/// Gets the game objects intersects with.
	/// </summary>
	/// <returns>The game objects intersects with.</returns>
	/// <param name="sphere">Sphere.</param>
	/// <param name="layerMask">Layer mask.</param>
	public static GameObject[] GameObjectsIntersectsWith(this Sphere sphere, int layerMask)
	{
		// The centre is flattened onto the ground plane before the overlap test.
		sphere.center = Vector3Utils.ProjectOnPlane(sphere.center, Vector3.up);
		return UnityUtils.GameObjects<Collider>(Physics.OverlapSphere(sphere.center, sphere.radius, layerMask)).ToArray();
	}

	/// <summary>
	/// Casts to game objects.
	/// </summary>
	/// <returns>The to game objects.</returns>
	/// <param name="sphere">Sphere.</param>
	/// <param name="dir">Dir.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="layerMask">Layer mask.</param>
	public static RaycastHit[] CastToGameObjects(this Sphere sphere, Vector3 dir, float distance, int layerMask)
	{
		// Flattened in the same way as the overlap test, so casts start at ground height.
		sphere.center = Vector3Utils.ProjectOnPlane(sphere.center, Vector3.up);
		return Physics.SphereCastAll(sphere.center, sphere.radius, dir, distance, layerMask);
	}
	
	/// <summary>
	/// Casts to stage objects.
	/// </summary>
	/// <returns>The to stage objects.</returns>
	/// <param name="sphere">Sphere.</param>
	/// <param name="dir">Dir.</param>
	/// <param name="distance">Distance.</param>
	public static RaycastHit[] CastToStageObjects(this Sphere sphere, Vector3 dir, float distance) 
	{
		return sphere.CastToGameObjects(dir, distance, 1 << Layers.GetLayer("StageObject"));
	}
	
	/// <summary>
	/// Finds the stage objects intersects with.
	/// </summary>
	/// <returns>The stage objects intersects with.</returns>
	/// <param name="sphere">Sphere.</param>
	public static StageObjectBase[] StageObjectsIntersectsWith(this Sphere sphere)
	{
		return UnityUtils.Components<StageObjectBase>(sphere.GameObjectsIntersectsWith(1 << Layers.GetLayer("StageObject"))).ToArray();
	}

    /// <summary>
    /// Gets the allies.
    /// </summary>
    /// <returns>The allies.</returns>
    /// <param name="self">Self.</param>
    public static IEnumerable<CharacterBase> GetAllies(this StageObjectBase self) 
	{
		// Filters by PlayerType only, and dead characters are included.
		return BattleManager.I.GetCharacters(GetCharactersPlayerType.Any, GetCharactersTeamType.Any, GetCharactersLifeState.Any).Where(c => c.PlayerType == self.PlayerType);
	}
	
	/// <summary>
	/// Gets the opponents.
	/// </summary>
	/// <returns>The opponents.</returns>
	/// <param name="self">Self.</param>
	public static IEnumerable<CharacterBase> GetOpponents(this StageObjectBase self) 
	{
		return BattleManager.I.GetCharacters(GetCharactersPlayerType.Any, GetCharactersTeamType.Any, GetCharactersLifeState.Any).Where(c => c.PlayerType != self.PlayerType);
	}

	/// <summary>
	/// Allies the specified source and stageObj.
	/// </summary>
	/// <returns>The allies.</returns>
	/// <param name="source">Source.</param>
	/// <param name="stageObj">Stage object.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static IEnumerable<T> Allies<T>(this IEnumerable<T> source, StageObjectBase stageObj) where T : StageObjectBase
	{
		return source.Where(obj => obj.PlayerType == stageObj.PlayerType);
	}

	/// <summary>
	/// Opponentses the specified source and stageObj.
	/// </summary>
	/// <returns>The opponents.</returns>
	/// <param name="source">Source.</param>
	/// <param name="stageObj">Stage object.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static IEnumerable<T> Opponents<T>(this IEnumerable<T> source, StageObjectBase stageObj) where T : StageObjectBase
	{
		return source.Where(obj => obj.PlayerType != stageObj.PlayerType);
	}

	/// <summary>
	/// Alive the specified stageObjects.
	/// </summary>
	/// <returns>The alive.</returns>
	/// <param name="stageObjects">Stage objects.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static IEnumerable<T> Alive<T>(this IEnumerable<T> stageObjects) where T : StageObjectBase
	{
		return stageObjects.Where(obj => !obj.IsDead);
	}

	/// <summary>
	/// Friends the specified stageObjects.
	/// </summary>
	/// <returns>The friends.</returns>
	/// <param name="stageObjects">Stage objects.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static IEnumerable<T> Friends<T>(this IEnumerable<T> stageObjects) where T : StageObjectBase
	{
		return stageObjects.Where(obj => obj.IsFriend);
	}

	/// <summary>
	/// Enemieses the specified stageObjects.
	/// </summary>
	/// <returns>The enemies.</returns>
	/// <param name="stageObjects">Stage objects.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static IEnumerable<T> Enemies<T>(this IEnumerable<T> stageObjects) where T : StageObjectBase
	{
		return stageObjects.Where(obj => obj.IsEnemy);
	}

	/// <summary>
	/// Nearests the opponent.
	/// </summary>
	/// <returns>The opponent.</returns>
	/// <param name="self">Self.</param>
	/// <param name="predicate">Predicate.</param>
	public static CharacterBase NearestOpponent(this StageObjectBase self, Func<CharacterBase, bool> predicate) 
	{
		// Skips same-side, eaten and dead characters, then the predicate, taking the closest by
		// squared distance; null if none qualify.
		return StageObjectManager.I.NonReserveCharacters
			.Where(c => c.PlayerType != self.PlayerType)
				.Where(c => !c.Status.IsEatenByMonster)
					.Alive()
						.Where(predicate)
							.OrderBy(c => (c.CacheTrans.position - self.CacheTrans.position).sqrMagnitude)
							.FirstOrDefault();
	}
	
	/// <summary>
	/// Nearests the opponent.
	/// </summary>
	/// <returns>The opponent.</returns>
	/// <param name="self">Self.</param>
	public static CharacterBase NearestOpponent(this StageObjectBase self)
	{
		return self.NearestOpponent((c) => true);
	}

	/// <summary>
	/// Starts the knock back.
	/// </summary>
	/// <returns>The knock back.</returns>
	/// <param name="knockBackParameter">The knock back parameter.</param>
	public static YieldInstruction StartKnockBack(this CharacterBase self, KnockBackParameter knockBackParameter)
	{
		KnockBackParameter parameter = knockBackParameter;
		
		// Faces the character opposite to the push, so it is knocked backwards.
		self.CacheTrans.rotation = Quaternion.LookRotation(-parameter.Direction);
		
		// The rigidbody is stopped and unfrozen before the tween writes its velocity each frame.
		self.StopRigidbody();
		self.UnfreezeRigidbody();
		
		Hashtable ht = new Hashtable();
		ht["name"] = "knock_back";
		ht["from"] = parameter.InitialSpeed;
		ht["to"] = 0f;
		// The named tween lets StopKnockBack cancel it.
		ht["time"] = parameter.Duration;
		ht["onupdate"] = (Action<float>)((float currentSpeed) => 
		{
			// Heavier characters move slower; a speed of 10 with weight 2 gives velocity 5 along
			// Direction.
			self.CacheRigidbody.velocity = parameter.Direction * currentSpeed / self.KnockBackWeight; 
		});
		ht["oncomplete"] = (Action)(() => 
		{
			self.StopRigidbody();
			self.FreezeRigidbody();
		});
		ht["easetype"] = iTween.EaseType.easeInOutQuart;
		
		iTween.ValueTo(self.gameObject, ht);
		
		// The wait matches the tween length but does not end early if StopKnockBack is called.
		return new WaitForSeconds(parameter.Duration);
	}
	
	/// <summary>
	/// Starts the knock back.
	/// </summary>
	/// <returns>The knock back.</returns>
	/// <param name="direction">Direction.</param>
	/// <param name="initialSpeed">Initial speed.</param>
	/// <param name="duration">Duration.</param>
	public static YieldInstruction StartKnockBack(this CharacterBase self, Vector3 direction, float initialSpeed, float duration) 
	{
		return self.StartKnockBack(new KnockBackParameter() 
		{
			Direction = direction,
			InitialSpeed = initialSpeed,
			Duration = duration
		});
	}
	
	/// <summary>
	/// Stops the knock back.
	/// </summary>
	public static void StopKnockBack(this CharacterBase self) 
	{
		// Stopping the tween skips its oncomplete, so the rigidbody is left unfrozen and keeps its
		// last velocity.
		iTween.StopByName(self.gameObject, "knock_back");
	}

	public static string JoinAsString<T>(this IEnumerable<T> source)
	{
		return string.Join(", ", source.Select(c => c.ToString()).ToArray());
	}

	public static void Remove(this StageObjectBase self)
	{
		// Deactivated and removed from the manager now; destruction is deferred to the end of the
		// phase.
		self.gameObject.SetActive(false);
		StageObjectManager.I.RemoveStageObject(self);
        StageObjectManager.I.StageObjectsToDestroyEndOfPhase.Add(self);
	}
}

public class KnockBackParameter
{
	public Vector3 Direction { get; set;}
	public float InitialSpeed { get; set;}
	public float Duration { get; set;}
}
