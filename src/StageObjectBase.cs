/*
 * Base for objects on the battle stage. It caches the transform and sphere collider and derives a
 * radius and a local bounding box from them. The box comes from skinned meshes, remeasured only
 * while UpdateBound is set, with the collider as a fallback. It also provides distance and side
 * tests, and iTween moves that return a matching wait. InitOperator attaches an Operator plus a
 * second network Operator of the same type, and in coop adds the sync, packet and optional network
 * AI components.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public abstract class StageObjectBase : MonoBehaviour, IBattleCharacter
{
	protected ComponentCache _componentCache;

	private int _id;
	private Transform _cacheTrans;
	private SphereCollider _cacheCollider;
	private Vector3[] localCubeVerticies;
	private Operator _operator;
	private Operator _networkOperator;
	private PacketReceiver m_PacketReceiver;

	public Logic_Character_Sync Sync { get; private set; }

	//-- Operator Wrapping
	public Operator Operator { get { return _operator; } }

	public PacketReceiver PacketReceiver { get { return m_PacketReceiver; } }

	public Operator NetworkOperator { get { return _networkOperator; } }

	[System.NonSerialized] public bool UpdateBound = true;
	protected Vector3 maxBound = Vector3.zero;





	public int Id
	{
		get { return _id; }
		set
		{
			_id = value;
			// Renames the GameObject to the runtime type name, "#" and the id; id 3 on type Foo
			// gives "Foo#3".
			name = GetType().ToString() + "#" + _id;
		}
	}

	public virtual string DisplayName
	{
		get { return name; }
	}

	public virtual bool IsDead
	{
		get { return false; }
	}

	

	public virtual bool IsFlying
	{
		get { return false; }
	}

	public virtual bool CanKnockBack
	{
		get { return true; }
	}

	public virtual float KnockBackWeight
	{
		get { return 1.0f; }
	}

	public virtual float PlayerReflectionWeight
	{
		get
		{
			// The `this` test uses Unity's destroyed-object check before looking up a Reflector.
			if (this && GetComponent<Reflector>())
				return 0f;
			return 0.4f;
		}
	}

	public virtual PLAYER_TYPE PlayerType
	{
		get { return PLAYER_TYPE.ENEMY; }
	}

	public Transform CacheTrans
	{
		get
		{
			// Unity's bool conversion also refetches the transform if the cached one was
			// destroyed.
			if (!_cacheTrans)
			{
				_cacheTrans = this.transform;
			}
			return _cacheTrans;
		}
	}

	public SphereCollider CacheCollider
	{
		get
		{
			if (!_cacheCollider)
			{
				_cacheCollider = base.GetComponent<SphereCollider>();
			}
			return _cacheCollider;
		}
	}

	public float Radius
	{
		get
		{
			if (CacheCollider)
			{
				// The radius scales by the largest world axis: radius 0.5 with lossy scale (1, 2,
				// 1) gives 1.
				var scale = Mathf.Max(CacheTrans.lossyScale.x, CacheTrans.lossyScale.y, CacheTrans.lossyScale.z);
				return CacheCollider.radius * scale;
			}

			return 0f;
		}
	}


	public virtual float CameraDistance
	{
		get
		{
			// Forces MaxBound, read through CubeVerticies, to remeasure the meshes. Vertices 0 and
			// 2 differ only in height, so the result is five times the world box height, at least
			// 9; height 2 gives 10.
			UpdateBound = true;
			float scale = 5f; //temp value;
			float dis = Mathf.Max((Vector3.Distance(CubeVerticies[0], CubeVerticies[2]) * scale), 9f);
			return dis;
		}
	}

	

	public virtual Vector3 MaxBound
	{
		get
		{
			// Reads the transform through CacheTrans, which fills the cache on first use.
			var localScale = CacheTrans.localScale;
			// GetComponentsInChildren also includes renderers on this object itself.
			var renderers = GetComponentsInChildren<SkinnedMeshRenderer>().Cast<Renderer>();
			if (renderers.Any() && UpdateBound)
			{
				maxBound = GeometryUtils.GetMeshMaxBound(renderers);
				// The bound is divided by local scale so it is in local units, because
				// CubeVerticies applies the transform again later.
				maxBound = new Vector3(maxBound.x/localScale.x, maxBound.y/localScale.y, maxBound.z/localScale.z);
				UpdateBound = false;
			} 
			else if (maxBound.y < 1f)
			{
				// With no fresh mesh data and a height under 1, the box falls back to the
				// collider: 2R wide and deep, R tall.
				maxBound = new Vector3(Radius*2f/localScale.x, Radius/localScale.y, Radius*2f/localScale.z);
			}
			return maxBound;
		}
	}

	public Vector3[] CubeVerticies
	{
		get
		{
			// Halving x and z centres the box on the pivot horizontally; it spans from y 0 to the
			// full height.
			localCubeVerticies = GetCubeVerticies(MaxBound.x/2, MaxBound.y, MaxBound.z/2);
			var m = new Vector3[8];
			for (var i = 0; i < m.Length; i++)
			{
				m[i] = CacheTrans.TransformPoint(localCubeVerticies[i]);
			}
			return m;
		} //Vertice on y axie = maxBounds.y
	}

	public bool IsFriend { get { return PlayerType == PLAYER_TYPE.FRIEND; } }
	public bool IsEnemy { get { return PlayerType == PLAYER_TYPE.ENEMY; } }

	public static float SqrDistance(StageObjectBase obj1, StageObjectBase obj2)
	{
		return (obj2.CacheTrans.position - obj1.CacheTrans.position).sqrMagnitude;
	}

	public static float Distance(StageObjectBase obj1, StageObjectBase obj2)
	{
		return Mathf.Sqrt(SqrDistance(obj1, obj2));
	}


	public virtual int Damage(CharacterBase attacker, int attackNumber)
	{
		return 0;
	}

    public virtual int DamageWithAttack(CharacterBase attacker, int attack)
    {
        return 0;
    }

    public Ray GetRay()
	{
		return AIUtil.GetRay(CacheTrans);
	}

	public Sphere GetSphere()
	{
		return new Sphere(CacheTrans.position, Radius);
	}

	public virtual BattleCharacterStats GetStats()
	{
		var stats = BattleCharacterStats.Default;
		stats.Direction = CacheTrans.forward;
		return stats;
	}
	

	public bool IsCharacterInLeft(CharacterBase character)
	{
		return IsPointInLeft(character.CacheTrans.position);
	}

	public bool IsPointInLeft(Vector3 point)
	{
		// The plane normal points along the object's left, so "above" means on the left side.
		var plane = Plane.CreateFromNormalAndPoint(-CacheTrans.right, CacheTrans.position);
		var result = plane.IsPointAbove(point);
		return (result != false);
	}

	public bool IsCharacterInRange(CharacterBase target, float range)
	{
		// Compares squared values to skip the square root; range 3 is checked against 9.
		return SqrDistance(this, target) <= range * range;
	}

	public YieldInstruction MoveTo(Vector3 targetPoint, float speed, out float distance, out float time)
	{
		distance = (targetPoint - CacheTrans.position).magnitude;
		// Time is distance over speed, so 6 units at speed 3 gives 2 s, and the returned wait
		// matches the linear tween.
		time = distance / speed;

		var values = new Hashtable();
		values["position"] = targetPoint;
		values["time"] = time;
		values["easetype"] = iTween.EaseType.linear;
		iTween.MoveTo(gameObject, values);

		return new WaitForSeconds(time);
	}

	public YieldInstruction MoveTo(Vector3 targetPoint, float speed)
	{
		float distance, time;
		return MoveTo(targetPoint, speed, out distance, out time);
	}

	public YieldInstruction RotateTo(Quaternion rotation, float time)
	{
		var values = new Hashtable();
		values["rotation"] = rotation.eulerAngles;
		values["time"] = time;
		values["easetype"] = iTween.EaseType.linear;
		iTween.RotateTo(gameObject, values);

		return new WaitForSeconds(time);
	}

	public YieldInstruction LookAtPoint(Vector3 targetPoint, float time)
	{
		// Projecting onto the horizontal plane makes the rotation yaw only.
		var normal = (targetPoint - CacheTrans.position).ProjectOnPlane(Vector3.up);
		return RotateTo(Quaternion.LookRotation(normal), time);
	}

	public void InitOperator(bool add_AI = true)
	{
		_operator = this.ComponentCache.GetComponent<Operator>(true);

		_operator.OperationsExecuting += (sender, e) =>
		{
			var logger = Logging.GetLogger("root.operator");
			logger.LogDebug(
				"Operations are executing by `{0}': {1}",
				name,
				e.Operations.JoinAsString());
		};
		_operator.OperationsIgnored += (sender, e) =>
		{
			var logger = Logging.GetLogger("root.operator");
			logger.LogDebug(
				"Operations are ignored by `{0}': {1}",
				name,
				e.Operations.JoinAsString());
		};

		if (_operator)
		{
			// The network operator is another component of the exact runtime type of _operator,
			// with its own logging.
			_networkOperator = (Operator)gameObject.AddComponent(_operator.GetType());
			_networkOperator.OperationsExecuting += (sender, e) =>
			{
				var logger = Logging.GetLogger("root.network-operator");
				logger.LogDebug(
					"Network operations are executing by `{0}': {1}",
					name,
					e.Operations.JoinAsString());
			};
		}

		if (Singleton<CoopManager>.I.IsCoop)
		{
			Sync = gameObject.AddComponent<Logic_Character_Sync>();
			m_PacketReceiver = gameObject.AddComponent<PacketReceiver>();

			if (add_AI)
			{
				gameObject.AddComponent<Logic_Character_NetworkAI>();
			}
		}
	}

	public int GetRandomSeed()
	{
		// The seed comes from the clock ticks, truncated to int and masked, so it depends on when
		// it is called.
		return (int)DateTime.Now.Ticks & 0x00FF00FF;
	}

	public RecoverOperation CreateRecoverOperation(int recoverValue)
	{
		return new RecoverOperation
		{
			RecieverId = Id,
			RecoverValue = recoverValue,
			ShowNumber = true,
		};
	}

	public ComponentCache ComponentCache
	{
		get
		{
			// Created lazily on first access and reused afterwards.
			if (_componentCache == null)
			{
				_componentCache = new ComponentCache(this.gameObject);
			}
			return _componentCache;
		}
	}



	

	#region Private Method

	/// <summary>
	/// Indices 0–3 lie at -width and 4–7 at +width. Odd indices lie at +depth, and 2, 3, 6 and 7
	/// lie at the full height.
	/// </summary>
	private Vector3[] GetCubeVerticies(float width, float height, float depth)
	{
		var points = new Vector3[8];
		points[0] = new Vector3(-width, 0, -depth);
		points[1] = new Vector3(-width, 0, depth);
		points[2] = new Vector3(-width, height, -depth);
		points[3] = new Vector3(-width, height, depth);
		points[4] = new Vector3(width, 0, -depth);
		points[5] = new Vector3(width, 0, depth);
		points[6] = new Vector3(width, height, -depth);
		points[7] = new Vector3(width, height, depth);
		return points;
	}

	#endregion


}
