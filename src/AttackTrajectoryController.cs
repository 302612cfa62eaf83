/*
 * While the owner is in ATTACK_HOLD with the rubber updating, each frame sphere-casts along the
 * aim ray and keeps the nearest wall or stage-object hit facing the ray. It passes
 * TrajectoryDrawer a three-point line: the origin, the bounce point, and five units along the
 * reflected direction. Outside that state the curve is cleared.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 攻撃時の軌道を表示する.
/// </summary>
public class AttackTrajectoryController : MonoBehaviour
{
	private Player _owner;

	private AttackReflectionType _reflectionType;
	public AttackReflectionType ReflectionType
	{
		get { return _reflectionType; }
		set { _reflectionType = value; }
	}

	private TrajectoryDrawer _trajectoryDrawer;

	void Awake()
	{
		_owner = GetComponent<Player>();
        _trajectoryDrawer = _owner.gameObject.AddComponent<TrajectoryDrawer>();
	}

	void Update()
	{
		if (_owner.State.Current == Logic_Character_State.STATE.ATTACK_HOLD && _owner.Sling.RubberState == RUBBER_STATE.UPDATE)
		{
			var ray = _owner.GetRay();
			var checkLayer = 
				(1 << Layers.GetLayer("Wall")) |
				(1 << Layers.GetLayer("StageObject"));

			ray.origin = Singleton<Stage>.I.ClampPoint(ray.origin, _owner.Radius);

			// The cast uses a slightly smaller radius. Hits on the owner itself are dropped, as
			// are surfaces whose horizontal normal does not face against the ray.
			var hits = Physics.SphereCastAll(ray, _owner.Radius - 0.0175f, float.PositiveInfinity, checkLayer);
			var hits2 = from hit in hits
						where hit.collider.GetComponent<Player>() != _owner
						where Vector3.Dot(hit.normal.ProjectOnPlane(Vector3.up), ray.direction) < 0f
						select hit;

			var orderedHits = hits2.ToArray();
			// With no remaining hits, the previous curve is left unchanged.
			if (orderedHits.Any())
			{
				// In GoingThrough mode only players and walls can end the line.
				if (_reflectionType == AttackReflectionType.GoingThrough)
				{
					orderedHits = orderedHits.Where(h =>
						(bool)h.transform.GetComponent<Player>() ||
						h.transform.gameObject.layer == Layers.GetLayer("Wall"))
						.ToArray();
				}

				if (!orderedHits.Any())
				{
					return;
				}

				// Picks the nearest hit by squared distance from the ray origin.
				var hit = orderedHits.OrderBy(h => (h.point - ray.origin).sqrMagnitude).First();

				Vector3 reflectedDirection;

				// 選手, 壁, 跳ね返し床(redからblueのみなど)は同様な跳ね返り
				if (hit.transform.GetComponent<Player>() || hit.transform.gameObject.layer == Layers.GetLayer("Wall") || hit.transform.GetComponent<Reflector>())
				{
					reflectedDirection = Vector3.Reflect(ray.direction, hit.normal.ProjectOnPlane(Vector3.up));
				}
				else
				{
					// Stop mode uses a zero direction, so the third point equals the bounce point
					// and no outgoing segment shows.
					if (_reflectionType == AttackReflectionType.Stop)
					{
						reflectedDirection = Vector3.zero;
					}
					else
					{
						var stageObject = hit.transform.GetComponent<StageObjectBase>();
						reflectedDirection = _owner.CalculateReflectedDirection(ray.direction, hit.normal, stageObject);
					}
				}

				// Flattens the hit horizontally and pushes it out by the radius along the
				// flattened normal, placing it where the sphere's centre meets the surface.
				var reflectedPoint = hit.point.ProjectOnPlane(Vector3.up) + hit.normal.ProjectOnPlane(Vector3.up) * _owner.Radius;
				// Each point is lifted 0.01 upward.
				_trajectoryDrawer.Curve = new LinearCurve(new Vector3[]
				{
					ray.origin + Vector3.up * 0.01f,
					reflectedPoint + Vector3.up * 0.01f,
					reflectedPoint + reflectedDirection * 5 + Vector3.up * 0.01f,
				});
				_trajectoryDrawer.ShowTrajectoryPoints = true;
				_trajectoryDrawer.ShowEndPoint = false;
				_trajectoryDrawer.SetColor(Color.white, Color.white);
				_trajectoryDrawer.DistanceBetweenPoints = 0.8f;
				_trajectoryDrawer.MaxPointCount = 50;
				_trajectoryDrawer.IsBillboard = false;
			}
		}
		else
		{
			_trajectoryDrawer.Curve = null;
		}
	}
}
