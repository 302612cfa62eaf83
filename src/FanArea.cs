/*
 * Shows a fan-shaped target zone that opens CentralAngle degrees around TargetTransform.forward
 * out to Radius. Update keeps the mesh scaled to Radius times MESH_SCALE and scrolls the texture
 * every frame. ShowImpl reveals the zone by tweening the texture's x offset. ContainsPoint tests
 * against a plane set by TargetTransform.up. FanSphereIntersects works around the world up axis,
 * in three stages: the origin inside the sphere, the sphere's centre direction inside the angle,
 * and the sphere's edge nearest the forward axis inside the angle.
 */
using System.Collections;
using System;

using UnityEngine;

/**
 * 扇形の目標領域を表すクラスです。
 */
[RestorableClass]
public class FanArea : TargetArea
{
	//========================================
	//  定数
	//========================================
	/** メッシュのスケール */
	const float MESH_SCALE = 2.25f;

    //========================================
    //  プロパティ
    //========================================
    /** 目標領域のレンダラ */
    private Renderer _targetRenderer;
    /// <summary>
    /// Assigned in Awake and used by every texture-offset update, so it must be set before Update
    /// or ShowImpl runs.
    /// </summary>
    public override Renderer TargetRenderer { get { return _targetRenderer; } }

    /** 中心角 */
    [RestoreField("central_angle")] public float CentralAngle = 90.0f;

    /** 半径 */
    [RestoreField("radius")] public float Radius = 10.0f;

	/** 領域を表示する際の生成アニメーションの時間 */
	[RestoreField("showing_tween_duration")] public float ShowingTweenDuration = 1.0f;

	//========================================
	//  メソッド
	//========================================
	// static
	//--------------------------------------
	/** 生成 */
    public static FanArea Create(GameObject fanAreaPrefab)
    {
        // The caller supplies the prefab. The result is null if the prefab's root has no FanArea.
        var instance = (GameObject) GameObject.Instantiate(fanAreaPrefab);
        return instance.GetComponent<FanArea>();
    }

	// public
	//--------------------------------------
	/** 球と衝突を調べる */
    public override bool IntersectsWith(Sphere sphere)
    {
        // The fan's origin and forward are taken from the child TargetTransform, so rotating that
        // child aims the hit area.
        return FanSphereIntersects(TargetTransform.position, TargetTransform.forward, Radius, CentralAngle, sphere);
    }

	/** 座標が領域内に有るか調べる */
	public bool ContainsPoint(Vector3 point)
	{
	    // These three values are read fresh on each call, so the test follows the current pose of
	    // the transform.
	    Vector3 fanOrigin = TargetTransform.position;
		Vector3 fanForward = TargetTransform.forward;
		Vector3 fanUp = TargetTransform.up;
		return ContainsPoint(fanOrigin, Radius, CentralAngle, fanForward, fanUp, point);
	}

	/** 表示開始 */
	protected override void ShowImpl()
	{
        ShowImmediately();

		// The mesh scale is set here as well as in Update, so the first shown frame already has
		// the right size. For example, Radius 10 gives 22.5.
		TargetTransform.localScale = new Vector3(Radius*MESH_SCALE, 1f, Radius*MESH_SCALE);

		var args = new Hashtable();
		args["from"] = 0f;
		args["to"] = 1f;
		// The tween drives t from 0 to 1, and only the x offset changes, leaving the y scroll from
		// Update untouched.
		args["onupdate"] = new Action<float>((t) => {
			// 表示開始時のみ円弧を変化させる
			Vector2 mainTextureOffset = _targetRenderer.material.mainTextureOffset;
			// The final offset is half the fraction of the full turn left outside the fan.
			// CentralAngle 90 gives 270 / 360 × 0.5 = 0.375 at t = 1.
			mainTextureOffset.x = (360.0f - CentralAngle) / 360.0f * 0.5f * t;
			_targetRenderer.material.mainTextureOffset = mainTextureOffset;
		});
		args["time"] = ShowingTweenDuration;
		args["easetype"] = iTween.EaseType.easeInOutQuart;

		// This tween runs on this component's own object, not on TargetTransform's object.
		iTween.ValueTo(gameObject, args);
	}

	//--------------------------------------
	// private
	//--------------------------------------
	/** 座標が扇形の内部に存在するか調べる */
	private static bool ContainsPoint(
	    Vector3 fanOrigin,
	    float fanRadius,
	    float fanAngle,
	    Vector3 fanForward,
	    Vector3 fanUp,
	    Vector3 point)
	{
	    // The offset from the origin goes through Vector3Utils.ProjectOnPlane with fanUp before
	    // the range test.
	    var relative = Vector3Utils.ProjectOnPlane(point - fanOrigin, fanUp);

	    // 距離の比較
	    if (relative.sqrMagnitude <= fanRadius*fanRadius)
	    {
	        // The angle is compared with half the central angle on each side. With CentralAngle
	        // 90, a point 40 degrees off forward passes and one 50 degrees off fails, if it is
	        // within range.
	        if (Vector3.Angle(relative, fanForward) <= fanAngle / 2.0f)
	        {
	            return true;
	        }
	    }

	    return false;
	}

	/** 扇形と球の衝突を調べる */
	private static bool FanSphereIntersects(
	    Vector3 fanOrigin,
	    Vector3 fanForward,
	    float fanRadius,
	    float fanCentralAngle,
	    Sphere sphere)
	{
	    var origin = fanOrigin;

	    // An origin inside the sphere counts as a hit straight away. This also keeps distance
	    // above the sphere radius in the Asin call further down.
	    if (sphere.Contains(origin))
	    {
	        return true;
	    }

	    var center = sphere.center;
	    var radius = sphere.radius;
	    var forward = fanForward;
	    // The cross product of world up and forward gives the right-hand horizontal direction,
	    // which is used to tell which side of forward the sphere lies on.
	    var right = Vector3.Cross(Vector3.up, forward);

	    // The sphere must at least touch the full circle of fanRadius, or no part of the fan can
	    // reach it.
	    if (new Sphere(origin, fanRadius).Intersects(sphere))
	    {
	        float halfOfAngle = fanCentralAngle / 2.0f;
	        var relative = center-origin;

	        // 球の中心と自機の角度が扇の中心角の半分以内か？
	        //-----------------------------
	        if (Vector3.Angle(forward, relative) <= halfOfAngle)
	        {
	            // 中心の延長線上にある
	            return true;
	        }

	        // The distance is measured in full 3D between the sphere's centre and the fan's
	        // origin.
	        var distance = relative.magnitude;
	        // The side is +1 when the centre lies to the right of forward and -1 when it lies to
	        // the left. Mathf.Sign returns +1 for exactly zero.
	        var side = Mathf.Sign(Vector3.Dot(right, relative));

	        // The centre direction turns toward forward by the angle its tangent subtends, giving
	        // the sphere's nearest silhouette edge. Radius 1 at distance 2 gives asin(0.5) = 30
	        // degrees, so a centre 50 degrees to the right becomes 20 degrees.
	        var dist = Quaternion.AngleAxis(Mathf.Asin(radius/distance)*Mathf.Rad2Deg*-side, Vector3.up) * relative;
	        var distNorm = dist.normalized;
	        // In the 50-degree example with CentralAngle 90, the edge angle of 20 degrees is
	        // within the half angle of 45, so the sphere reaches into the fan.
	        var angle = Vector3.Angle(forward, distNorm);

	        // 尻尾又は球の端が扇形内部に入っているか
	        //-----------------------------
	        if (angle <= halfOfAngle)
	        {
	            // When the centre lies both beyond the arc and outside the angle, the edge test
	            // alone is too generous. Instead, the sphere must contain the fan's outer corner
	            // on that side.
	            if (distance >= fanRadius && Vector3.Angle(forward, relative) > halfOfAngle)
	            {
	                // 球の中心が扇形外部の場合
	                var edge = origin + Quaternion.AngleAxis(halfOfAngle*side, Vector3.up)*forward*fanRadius;

	                if (!sphere.Contains(edge))
	                {
	                    return false;
	                }
	            }

	            // The edge falls inside the angle, and either the centre lies within range or the
	            // corner check passed.
	            return true;
	        }
	    }
	    // This is reached when the sphere misses the circle or its nearest edge stays outside the
	    // angle.
	    return false;
	}

	//--------------------------------------
	// MonoBehaviourのメソッドのオーバーライド
	//--------------------------------------
	/** 生成時処理 */
    void Awake()
    {
        // Only the renderer is cached here; the renderer stays as the prefab left it.
        _targetRenderer = GetComponentInChildren<MeshFilter>().renderer;
    }

	/** 破棄時処理 */
	private void OnDestroy()
	{
		// This destroys the per-renderer material instance that the offset writes created.
		Destroy(_targetRenderer.material);
	}

	/** フレーム更新 */
    private void Update()
	{
		// The scale is reapplied every frame, so a change to Radius takes effect without calling
		// ShowImpl again.
		TargetTransform.localScale = new Vector3(Radius*MESH_SCALE, 1f, Radius*MESH_SCALE);

		Vector2 mainTextureOffset = _targetRenderer.material.mainTextureOffset;
		// C# % keeps the sign, so the offset cycles through (-1, 0] once every 4 seconds. For
		// example, Time.time 5 gives -1.25 % 1 = -0.25.
		mainTextureOffset.y = -Time.time / 4.0f % 1.0f;
		_targetRenderer.material.mainTextureOffset = mainTextureOffset;
	}

	/** Gizmos表示 */
	private void OnDrawGizmos()
	{
		// The fan's two boundary rays are drawn only while the zone is marked shown.
		if (!Shown) return;

		Vector3 fanOrigin = TargetTransform.position;
		Vector3 fanForward = TargetTransform.forward;
		Vector3 fanUp = TargetTransform.up;

		Gizmos.color = Color.blue;
		// The rays are rotated by half the angle each way around fanUp, and each has length Radius
		// from the origin.
		Gizmos.DrawLine(fanOrigin, fanOrigin + Quaternion.AngleAxis(-CentralAngle / 2f, fanUp) * fanForward * Radius);
		Gizmos.DrawLine(fanOrigin, fanOrigin + Quaternion.AngleAxis(CentralAngle / 2f, fanUp) * fanForward * Radius);
	}
}
