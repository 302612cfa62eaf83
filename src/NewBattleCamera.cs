/*
 * Drives an orbit camera that looks at TargetPoint from Distance units away, turned by Pitch and
 * Yaw; UpdateTransform turns those four values into the transform's pose. Dolly and Pan start
 * named iTween value tweens that move these values toward a point and call UpdateTransform each
 * step. They return a WaitForSeconds of the same length so a coroutine can wait for the move to
 * finish. UpdateDolly instead moves TargetPoint one SmoothDamp step per call toward a framing
 * point. CalculateTargetPoint finds that framing point from the camera's edge rays. Awake must run
 * first, because the cached transform, camera and ComponentCache are created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewBattleCamera : MonoBehaviour
{
    /// <summary>
    /// Defaults applied by RestoreToDefaultSettings. Awake calls it first, so these replace
    /// whatever the inspector holds in the matching public fields.
    /// </summary>
    const float defaultYaw = 0f;
    const float defaultPitch = 22f;
    const float defaultDistance = 5f;
    const float defaultMinDistance = 5f;
    const float defaultMaxDistance = 20f;
    const float defaultMinPitch = 20f;
    const float defaultMaxPitch = 50f;
    const float defaultSpeed = 50;
    
    
    /// <summary>
    /// Orbit state read by UpdateTransform. The tweens and UpdateDolly write these fields and then
    /// call UpdateTransform. Setting a field directly has no visible effect until UpdateTransform
    /// runs. Speed is used only as the SmoothDamp speed cap.
    /// </summary>
    public Vector3 TargetPoint;
    public float Yaw;
    public float Pitch;
    public float Distance;
    public float MinDistance;
    public float MaxDistance;
    public float MinPitch;
    public float MaxPitch;
    public float Speed;

    /// <summary>
    /// Created in Awake and null until then, so every method that reaches the chase or input
    /// controllers needs Awake to have run.
    /// </summary>
    ComponentCache _componentCache;
    public ComponentCache ComponentCache
    {
        get
        {
            return _componentCache;
        }
    }

    public Transform CachedTransform
    {
        get;
        private set;
    }
    
    public Camera CachedCamera
    {
        get;
        private set;
    }

    /// <summary>
    /// Resets the eight tunables but not TargetPoint, and does not call UpdateTransform, so the
    /// camera moves only on the next UpdateTransform.
    /// </summary>
    public void RestoreToDefaultSettings()
    {
        Yaw = defaultYaw;
        Pitch = defaultPitch;
        Distance = defaultDistance;
        MinDistance = defaultMinDistance;
        MaxDistance = defaultMaxDistance;
        MinPitch = defaultMinPitch;
        MaxPitch = defaultMaxPitch;
        Speed = defaultSpeed;
    }

    public YieldInstruction Dolly(IEnumerable<GameObject> gameObjects, float time)
    {
        // Collects the eight AABB corners of each qualifying renderer under every object. If none
        // qualify, the First calls inside CalculateTargetPoint throw.
        var vertices = gameObjects.SelectMany(go => GetRenderersInGameObject(go), (go, r) => new { go = go, r = r }).SelectMany(a => GeometryUtils.CreateAABBVertices(a.r.bounds), (a, vertex) => vertex);
        var tp = CalculateTargetPoint(vertices);
        // Keeps the current Distance, so only the target point moves.
        return DollyImpl(tp, Distance, time);
    }

    public YieldInstruction Dolly(Transform target, float distance, float time)
    {
        // Lifts the aim by the y that GetCenterOfTransform returns; for example, renderers
        // spanning y 0 to 2 give an offset of 1.
        var offset = Vector3.up * GetCenterOfTransform(target).y;
        return DollyImpl(target.position + offset, distance, time);
    }

    YieldInstruction DollyImpl(Vector3 targetPoint, float distance, float time)
    {
        // Clearing the chase target keeps ChaseCameraController from pulling the camera while the
        // tween runs.
        ComponentCache.GetComponent<ChaseCameraController>().ChasingTarget = null;
        // Start values are taken from the current state before the old tween is stopped, so a new
        // dolly continues from wherever a running one left the camera.
        var initialTargetPoint = TargetPoint;
        var initialDistance = Distance;
		var tween = iTween.Hash("name", "dolly", "from", 0.0f, "to", 1.0f, "onupdate", (Action<float>)((t) => {
			TargetPoint = Vector3.Lerp(initialTargetPoint, targetPoint, t);
			// The end distance is clamped on each step; with MinDistance 5 and MaxDistance 20, a
			// request of 30 ends at 20.
			Distance = Mathf.Lerp(initialDistance, Mathf.Clamp(distance, MinDistance, MaxDistance), t);
			UpdateTransform();
        }), "time", time, "easetype", iTween.EaseType.easeInOutQuad);
		// Stopping any tween with the same name keeps two dollies from writing TargetPoint in
		// turn.
		iTween.StopByName(gameObject, "dolly");
        iTween.ValueTo(gameObject, tween);
		// The WaitForSeconds only matches the tween's length and is not linked to the tween
		// itself.
		return new WaitForSeconds(time);
    }

    YieldInstruction DollyWithPan(IEnumerable<GameObject> gameObjects, Quaternion rotation, float distance, float time)
    {
        var vertices = gameObjects.SelectMany(go => GetRenderersInGameObject(go), (go, r) => new { go = go, r = r }).SelectMany(a => GeometryUtils.CreateAABBVertices(a.r.bounds), (a, vertex) => vertex);
        var tp = CalculateTargetPoint(vertices);
        return DollyWithPanImpl(tp, rotation, distance, time);
    }

    YieldInstruction DollyWithPanImpl(Vector3 targetPoint, Quaternion targetRot, float distance, float time)
    {
        ComponentCache.GetComponent<ChaseCameraController>().ChasingTarget = null;
        // Locks user camera input for the move. The flag records the hold so that UpdateDolly,
        // which can stop this tween before its oncomplete runs, knows to release the lock.
        ComponentCache.GetComponent<InputCameraController>().InputLocker.Lock(TWEEN_USER_OPERATION_LOCKER);
        _dollyInputLocked = true;
        var initialTargetPoint = TargetPoint;
        var initialDistance = Distance;
        var initialRot = CachedTransform.rotation;
		var tween = iTween.Hash("name", "dolly", "from", 0.0f, "to", 1.0f, "onupdate", (Action<float>)((t) => {
			TargetPoint = Vector3.Lerp(initialTargetPoint, targetPoint, t);
			Distance = Mathf.Lerp(initialDistance, Mathf.Clamp(distance, MinDistance, MaxDistance), t);
            // Only the yaw of the slerped rotation is kept, and Pitch stays as it is.
            var rot = Quaternion.Slerp(initialRot, targetRot, t);
            Yaw = rot.eulerAngles.y;
			UpdateTransform();
        }), "oncomplete", (Action)(() => { _dollyInputLocked = false; ComponentCache.GetComponent<InputCameraController>().InputLocker.Unlock(TWEEN_USER_OPERATION_LOCKER); }), "time", time, "easetype", iTween.EaseType.easeInOutQuad);
		iTween.StopByName(gameObject, "dolly");
        iTween.ValueTo(gameObject, tween);
		return new WaitForSeconds(time);
    }
    
	/// <summary>
	/// Shared key for Lock and Unlock calls on the input locker; the lock taken by DollyWithPanImpl
	/// and Pan uses this one object.
	/// </summary>
	static readonly object TWEEN_USER_OPERATION_LOCKER = new object();

	/// <summary>
	/// True while a DollyWithPanImpl tween holds the input lock; cleared by its oncomplete or by
	/// UpdateDolly.
	/// </summary>
	bool _dollyInputLocked;

    public void UpdateDolly(HashSet<StageObjectBase> targets, StageObjectBase attacker, float distance)
    {
        if (targets.Any() == false)
        {
            return ;
        }

        // One spare slot is kept for the attacker. When the attacker is already a target, or is
        // null, the slot stays null and the filter below drops it.
        StageObjectBase[] temp = new StageObjectBase[targets.Count + 1];
        targets.CopyTo(temp);
        if (temp.Contains(attacker) == false)
        {
            temp[targets.Count] = attacker;
        }

        // Unity's == null is also true for destroyed objects, so those are skipped along with
        // inactive ones.
        var vertices = temp.Where(go => go != null && go.gameObject != null && go.gameObject.activeInHierarchy).SelectMany(go => go.CubeVerticies, (go, vertex) => vertex);
        
        UpdateDolly(vertices, distance);
    }

    public void UpdateDolly(IEnumerable<Transform> targets, float distance)
    {
        if (targets.Any() == false)
        {
            return ;
        }

        UpdateDolly(targets.Select(t => t.position).ToArray(), distance);
    }

    public void UpdateDolly(IEnumerable<Vector3> targetPoints, float distance)
    {
    
        if (targetPoints.Any() == false)
        {
            return ;
        }

        Vector3 adjoint2DTarget = CalculateTargetPoint(targetPoints);

        Vector3 targetCameraPosition = Vector3.zero;

        // When TryClampByMap returns true, the point is pushed Distance units along the view
        // direction built from Pitch and Yaw; otherwise the point is used as it is.
        if (TryClampByMap(ref adjoint2DTarget))
        {
            var r = Quaternion.Euler(Pitch, Yaw, 0f);
            var offset = r * Vector3.forward * Distance;
            targetCameraPosition = adjoint2DTarget + offset;
        }
        else {
            targetCameraPosition = adjoint2DTarget;
        }

        // Any dolly tween is cancelled so it stops competing with this move. A cancelled tween
        // never runs its oncomplete, so the input lock it took is released here.
        iTween.StopByName(gameObject, "dolly");
        if (_dollyInputLocked)
        {
            _dollyInputLocked = false;
            ComponentCache.GetComponent<InputCameraController>().InputLocker.Unlock(TWEEN_USER_OPERATION_LOCKER);
        }
        ComponentCache.GetComponent<ChaseCameraController>().ChasingTarget = null;

        // velocity starts at zero on every call, so each call moves TargetPoint by one frame's
        // SmoothDamp step (smooth time CameraDamp * 2 = 0.1 s, capped at Speed). Reaching the goal
        // takes repeated calls.
        var velocity = Vector3.zero;
        TargetPoint = Vector3.SmoothDamp(TargetPoint, targetCameraPosition, ref velocity, CameraDamp * 2, Speed);
        UpdateTransform();
    }

    public YieldInstruction Pan(IEnumerable<Vector3> targetPoints, float time)
    {
        if (targetPoints.Any() == false)
        {
            // A null return yields a single frame in a coroutine, and no lock is taken.
            return null;
        }

        ComponentCache.GetComponent<InputCameraController>().InputLocker.Lock(TWEEN_USER_OPERATION_LOCKER);

        Vector3 min, max;
        // Aims at the centre of the points' bounding box; for example, points (0,0,0) and (4,0,2)
        // give (2,0,1).
        GeometryUtils.CreateAABBFromPoints(targetPoints, out min, out max);
        var mid = (min + max) / 2f;
        var initialRot = CachedTransform.rotation;
        // The direction is measured from TargetPoint, not from the camera, and only its yaw is
        // applied below.
        var targetRot = Quaternion.LookRotation(mid - TargetPoint);
		var tween = iTween.Hash("name", "pan", "from", 0.0f, "to", 1.0f, "onupdate", (Action<float>)((t) => {
            var rot = Quaternion.Slerp(initialRot, targetRot, t);
            Yaw = rot.eulerAngles.y;
			UpdateTransform();
        }), "oncomplete", (Action)(() => { ComponentCache.GetComponent<InputCameraController>().InputLocker.Unlock(TWEEN_USER_OPERATION_LOCKER); }), "time", time, "easetype", iTween.EaseType.easeInOutQuad);
		// Only another pan is stopped, so a dolly can run at the same time.
		iTween.StopByName(gameObject, "pan");
        iTween.ValueTo(gameObject, tween);
		return new WaitForSeconds(time);
    }

    public YieldInstruction Pan(IEnumerable<Transform> transforms, float time)
    {
        return Pan(transforms.Select(t => t.position), time);
    }

    public YieldInstruction Pan(Vector3 position, float time)
    {
        return Pan(new[] { position }, time);
    }

    public YieldInstruction StartChasingFromDolly(Transform target, float distance, float time)
    {
        var offset = Vector3.up * GetCenterOfTransform(target).y;
        var ret = DollyImpl(target.position + offset, distance, time);
        // Registered with AIUtil.InvokeAfterCoroutine against the dolly's wait. DollyImpl clears
        // ChasingTarget when it starts, so the target is set here rather than before the dolly;
        // the same offset keeps the chase aimed where the dolly ended.
        AIUtil.InvokeAfterCoroutine(this, () => {
            ComponentCache.GetComponent<ChaseCameraController>().ChasingTarget = target;
            ComponentCache.GetComponent<ChaseCameraController>().ChasingTargetOffset = offset;
        }, ret);
        return ret;
    }
        
    public YieldInstruction StartChasingFromDollyWithPan(Transform target, Quaternion rotation, float distance, float time)
    {
        var offset = Vector3.up * GetCenterOfTransform(target).y;
        var ret = DollyWithPanImpl(target.position + offset, rotation, distance, time);
        AIUtil.InvokeAfterCoroutine(this, () => {
            ComponentCache.GetComponent<ChaseCameraController>().ChasingTarget = target;
            ComponentCache.GetComponent<ChaseCameraController>().ChasingTargetOffset = offset;
        }, ret);
        return ret;
    }

    static Vector3 GetCenterOfTransform(Transform t)
    {
        // Only renderers kept by GetRenderersInGameObject count.
        var vertices = GetRenderersInGameObject(t.gameObject).SelectMany(r => GeometryUtils.CreateAABBVertices(r.bounds), (r, vertex) => vertex);
        if (!vertices.Any())
        {
            // With no renderers, the transform's own position is returned, so callers then read
            // its world height as y.
            return t.position;
        }
        Vector3 min, max;
        GeometryUtils.CreateAABBFromPoints(vertices, out min, out max);
        // Returns half the box's size, not its centre; callers read only y, which is half the
        // renderers' height.
        return (max - min) / 2;
    }

    static void CalculateTransform(Vector3 targetPoint, float yaw, float pitch, float distance, out Vector3 position, out Quaternion rotation)
    {
        rotation = Quaternion.Euler(pitch, yaw, 0f);
        // The camera sits distance units back along its own view direction, so it faces
        // targetPoint. For example, yaw 0, pitch 0 and distance 5 place it at targetPoint +
        // (0,0,-5).
        position = targetPoint + rotation * -Vector3.forward * distance;
    }

    static IEnumerable<Renderer> GetRenderersInGameObject(GameObject go)
    {
        // Searches children too. Keeps enabled renderers that have no exSprite or ParticleSystem
        // component, no zero local scale and no legacy particleSystem; Unity's bool conversion
        // treats a missing component as false.
        return go.GetComponentsInChildren<Renderer>().Where(r => r.enabled).Where(r => r.gameObject.GetComponent<exSprite>() == false).Where(r => r.gameObject.GetComponent<ParticleSystem>() == false).Where(r => r.transform.localScale != Vector3.zero).Where(r => r.particleSystem == false);
    }

    void Awake()
    {
        // Runs before caching so the clamp and UpdateTransform below see the defaults; the
        // transform must be cached before UpdateTransform uses it.
        RestoreToDefaultSettings();

        _componentCache = new ComponentCache(gameObject);
        CachedTransform = transform;
        CachedCamera = camera;
        Pitch = Mathf.Clamp(Pitch, MinPitch, MaxPitch);
        UpdateTransform();

        SetFOV(vFOV);
        // Re-applies the field of view whenever the screen orientation changes.
        Singleton<OrientationManager>.I.OnChangedOrientation += OnOrientationChanged;
    }

    void SetFOV(float fov)
    {
        _fov = fov;
        UpdateFOVAndVerticalShift();
    }

    private void Update()
    {
        UpdateFOVAndVerticalShift();
    }

    void UpdateFOVAndVerticalShift()
    {
        // Unity stops deriving the projection from fieldOfView once projectionMatrix is assigned,
        // so it is reset first. The shift is then written again on every Update and every
        // UpdateTransform.
        CachedCamera.ResetProjectionMatrix();
        CachedCamera.fieldOfView = _fov;

        var matrix = camera.projectionMatrix;
        // Element [1, 2] shifts the projected image vertically, like a lens shift; 0 keeps the
        // standard projection.
        matrix[1, 2] = VerticalShift;
        camera.projectionMatrix = matrix;
    }


    public const float vFOV = 70f;
    /// <summary>
    /// Divides vFOV by the aspect ratio; for example, 1920x1080 gives 70 / 1.78 ≈ 39.4, which
    /// becomes the landscape fieldOfView.
    /// </summary>
    float hFOV { get { return vFOV / ((float)Screen.width / Screen.height); } }
    /// <summary>
    /// Replaced in Awake by SetFOV(vFOV).
    /// </summary>
    float _fov = 50f;
    public float fov { get { return _fov; } }

    [Range(-1.0f, 1.0f)]
    public float VerticalShift;

    float CameraDamp = 0.05f;
    public void OnOrientationChanged(OrientationManager.Orientation orientation)
    {
        if (orientation == OrientationManager.Orientation.PORTRAIT)
        {
            SetFOV(vFOV);
        }
        else
        {
            SetFOV(hFOV);
        }
    }

    public void UpdateTransform()
    {
        Vector3 position;
        Quaternion rotation;
        CalculateTransform(TargetPoint, Yaw, Pitch, Distance, out position, out rotation);
        CachedTransform.position = position;
        CachedTransform.rotation = rotation;
        UpdateFOVAndVerticalShift();
    }

    Vector3[] _gizmoPoints;
    Vector3 _gizmoMidpoint;
    Vector3 _gizmoSize;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        // Draws a 0.1-radius sphere at each point only when the array has been set.
        if (_gizmoPoints != null) {
            foreach (var point in _gizmoPoints)
            {
                Gizmos.DrawWireSphere(point, 0.1f);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;

        Vector3 position;
        Quaternion rotation;
        CalculateTransform(TargetPoint, Yaw, Pitch, Distance, out position, out rotation);
        // Shows the segment UpdateTransform would place between the target and the camera.
        Gizmos.DrawLine(TargetPoint, position);
    }
    
    /// <summary>
    /// Needs at least one point, because First throws on an empty sequence. Uses the camera's
    /// current pose, so the result depends on where the camera already points. The input is
    /// enumerated several times.
    /// </summary>
    Vector3 CalculateTargetPoint(IEnumerable<Vector3> targetPoints)
    {
        var axisRight = CachedTransform.right;
        var axisUp = CachedTransform.up;
        var axisForward = CachedTransform.forward;
        // Rays through the middle of the left, right, top and bottom viewport edges.
        var rayL = CachedCamera.ViewportPointToRay(new Vector3(0, 0.5f, 0));
        var rayR = CachedCamera.ViewportPointToRay(new Vector3(1, 0.5f, 0));
        var rayT = CachedCamera.ViewportPointToRay(new Vector3(0.5f, 1, 0));
        var rayB = CachedCamera.ViewportPointToRay(new Vector3(0.5f, 0, 0));
        // Each edge ray is turned 90 degrees outward about the camera's up or right axis, giving a
        // normal that points out of that side of the view.
        var normalL = Quaternion.AngleAxis(-90f, axisUp) * rayL.direction;
        var normalR = Quaternion.AngleAxis(90f, axisUp) * rayR.direction;
        var normalT = Quaternion.AngleAxis(-90f, axisRight) * rayT.direction;
        var normalB = Quaternion.AngleAxis(90f, axisRight) * rayB.direction;
        // For each side, the point reaching farthest along that side's normal is the one that
        // limits that edge.
        var pointL = targetPoints.Select(point => new { value = point, dot = Vector3.Dot(normalL, point) }).OrderByDescending(point => point.dot).First();
        var pointR = targetPoints.Select(point => new { value = point, dot = Vector3.Dot(normalR, point) }).OrderByDescending(point => point.dot).First();
        var pointT = targetPoints.Select(point => new { value = point, dot = Vector3.Dot(normalT, point) }).OrderByDescending(point => point.dot).First();
        var pointB = targetPoints.Select(point => new { value = point, dot = Vector3.Dot(normalB, point) }).OrderByDescending(point => point.dot).First();
        
        var c1i = new Compared();
        var c2i = new Compared();
        
        // Per axis, the extreme with the larger dot becomes point1; point3 and point4 hold the
        // other axis's extremes.
        if (pointL.dot > pointR.dot)
        {
            c1i.point1 = pointL.value;
            c1i.point2 = pointR.value;
            c1i.point3 = pointT.value;
            c1i.point4 = pointB.value;
            c1i.normal1 = normalL;
            c1i.normal2 = normalR;
            c1i.ray1 = rayL.direction;
            c1i.ray2 = rayR.direction;
        }
        else
        {
            c1i.point1 = pointR.value;
            c1i.point2 = pointL.value;
            c1i.point3 = pointT.value;
            c1i.point4 = pointB.value;
            c1i.normal1 = normalR;
            c1i.normal2 = normalL;
            c1i.ray1 = rayR.direction;
            c1i.ray2 = rayL.direction;
        }
        
        if (pointT.dot > pointB.dot)
        {
            c2i.point1 = pointT.value;
            c2i.point2 = pointB.value;
            c2i.point3 = pointL.value;
            c2i.point4 = pointR.value;
            c2i.normal1 = normalT;
            c2i.normal2 = normalB;
            c2i.ray1 = rayT.direction;
            c2i.ray2 = rayB.direction;
        }
        else
        {
            c2i.point1 = pointB.value;
            c2i.point2 = pointT.value;
            c2i.point3 = pointL.value;
            c2i.point4 = pointR.value;
            c2i.normal1 = normalB;
            c2i.normal2 = normalT;
            c2i.ray1 = rayB.direction;
            c2i.ray2 = rayT.direction;
        }
        
        // Law of sines in the triangle apex–point1–point2, where theta is the angle at the apex
        // and phi the angle at point1. Stepping back from point2 along ray2 by
        // distance·sin(phi)/sin(theta) reaches the apex, from which both edge rays pass through
        // their extreme points. For example, theta 60°, phi 60° and distance 10 give 10.
        c1i.theta = Mathf.Deg2Rad * Vector3.Angle(c1i.ray1, c1i.ray2);
        c1i.distance = Vector3.Distance(c1i.point1, c1i.point2);
        c1i.phi = Mathf.Deg2Rad * Vector3.Angle(c1i.point2 - c1i.point1, -c1i.ray1);
        if (c1i.phi > Mathf.PI / 2)
        {
            c1i.phi = Mathf.PI - c1i.phi;
        }
        c1i.result = c1i.point2 + -c1i.ray2 * (c1i.distance * Mathf.Sin(c1i.phi) / Mathf.Sin(c1i.theta));

        c2i.theta = Mathf.Deg2Rad * Vector3.Angle(c2i.ray1, c2i.ray2);
        c2i.distance = Vector3.Distance(c2i.point1, c2i.point2);
        c2i.phi = Mathf.Deg2Rad * Vector3.Angle(c2i.point2 - c2i.point1, -c2i.ray1);
        if (c2i.phi > Mathf.PI / 2)
        {
            c2i.phi = Mathf.PI - c2i.phi;
        }
        c2i.result = c2i.point2 + -c2i.ray2 * (c2i.distance * Mathf.Sin(c2i.phi) / Mathf.Sin(c2i.theta));
        
        // The apex lying farther back along the camera's forward axis is chosen, so that axis's
        // pair fits too.
        if (Vector3.Dot(axisForward, c1i.result) < Vector3.Dot(axisForward, c2i.result))
        {
            var r = Vector3.zero;
            // Right and forward components come from the chosen apex; height comes from the
            // midpoint of the other axis's two extremes.
            var l = (c1i.point3 + c1i.point4) / 2;
            r = axisRight * Vector3.Dot(axisRight, c1i.result);
            r += axisUp * Vector3.Dot(axisUp, l);
            r += axisForward * Vector3.Dot(axisForward, c1i.result);
            return r;
        }
        else
        {
            var r = Vector3.zero;
            var l = (c2i.point3 + c2i.point4) / 2;
            r = axisRight * Vector3.Dot(axisRight, c2i.result);
            r += axisUp * Vector3.Dot(axisUp, l);
            r += axisForward * Vector3.Dot(axisForward, c2i.result);
            return r;
        }
    }

    /// <summary>
    /// Working values for one axis pair in CalculateTargetPoint, from its extreme points and edge
    /// rays to the computed apex in result.
    /// </summary>
    struct Compared
    {
        public Vector3 point1;
        public Vector3 point2;
        public Vector3 normal1;
        public Vector3 normal2;
        public Vector3 ray1;
        public Vector3 ray2;
        public Vector3 point3;
        public Vector3 point4;
        public float theta;
        public float phi;
        public float distance;
        public Vector3 result;
    }
    
    public void ChangeChaseTarget(Transform dollyTarget, Transform panTarget = null, Action onComplete = null, float dollyDuration = 0.75f)
    {
        // Positions of every living character except the one being dollied to. If there are none,
        // targetPoint stays at the world origin.
        var targetPoints = Singleton<BattleManager>.I.GetCharacters(GetCharactersPlayerType.Any, GetCharactersTeamType.Any, GetCharactersLifeState.Any).Alive()
                           .Where(c => c.CacheTrans != dollyTarget)
                           .Select(c => c.CacheTrans.position)
                           .ToArray();
        var targetPoint = Vector3.zero;
        if (targetPoints.Any())
        {
            targetPoint = GeometryUtils.GetMiddlePoint(targetPoints);
        }
        // Chases dollyTarget at the current Distance, then runs the callback. panTarget only
        // decides whether a 0.5 s pan toward targetPoint comes before onComplete; the pan aims at
        // targetPoint, not at panTarget.
        AIUtil.InvokeAfterCoroutine(this, () => {
            if (panTarget != null && panTarget != dollyTarget)
            {
                AIUtil.InvokeAfterCoroutine(this, () => { if (onComplete != null) { onComplete(); } }, Pan(targetPoint, 0.5f));
            }
            else
            {
                if (onComplete != null) { onComplete(); }
            }
        }, StartChasingFromDolly(dollyTarget, Distance, dollyDuration));
    }
    
    /// <summary>
    /// カメラ移動レンジをはみ出ていないか調べる。
    /// もしはみ出ていたら、はみ出なくなるようにカメラ位置を移動させる。
    /// </summary>
    bool TryClampByMap(ref Vector3 pos)
    {
        // pos is passed by ref, so the caller's point is replaced by whatever the Stage singleton
        // writes. The returned bool is what UpdateDolly branches on.
        return Singleton<Stage>.I.TryClampCameraPosition(ref pos);
    }
}
