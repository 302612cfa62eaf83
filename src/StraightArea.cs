/*
 * Shows a straight target strip. Create instantiates its prefab, and ShowImpl widens the strip
 * from zero to Width. While isFixLength is true, Update stretches the strip each frame from its
 * origin to the wall hit found by AIUtil. The hit tests treat TargetTransform as the strip's
 * centre, with half width Width / 2 and half length localScale.z / 2. They therefore depend on the
 * length Update has written.
 */
using System.Collections;

using UnityEngine;

/**
 * 直線型の目標領域を表すクラスです。
 */
[RestorableClass]
public class StraightArea : TargetArea
{
    //========================================
    //  プロパティ
    //========================================

	/** プレハブのパス */
	private const string PREFAB_PATH = "Prefabs/Battle/UI/TargetAreas/StraightArea";

    /** 目標領域のレンダラ */
    private Renderer _targetRenderer;
    public override Renderer TargetRenderer { get { return _targetRenderer; } }

    /** 幅 */
    [RestoreField("width")] public float Width = 1.0f;

    /** 領域を表示する際の生成アニメーションの時間 */
    [RestoreField("showing_tween_duration")] public float ShowingTweenDuration = 1.0f;

    /** FixedLengthの場合は単発系スキルで壁に当たるまで、当たった場合はそれ以降に伸づないように */
    [RestoreField("is_length_fixed")] public bool isFixLength = true;

	//========================================
	//  メソッド
	//========================================
	// static
	//--------------------------------------
	/** 生成 */
    public static StraightArea Create()
    {
        // The prefab is loaded from PREFAB_PATH on every call; nothing is cached between
        // creations.
        var prefab = Resources.Load(PREFAB_PATH);
        var instance = (GameObject) GameObject.Instantiate(prefab);
        return instance.GetComponent<StraightArea>();
    }

	// public
	//--------------------------------------
	/** 球と衝突を調べる */
    public override bool IntersectsWith(Sphere sphere)
    {
        // The distance from the centre along the right and forward axes is compared with the
        // half width and half length, each widened by the sphere radius.
        var offset = sphere.center - TargetTransform.position;
        return Mathf.Abs(Vector3.Dot(offset, TargetTransform.right)) <= Width / 2.0f + sphere.radius
            && Mathf.Abs(Vector3.Dot(offset, TargetTransform.forward)) <= TargetTransform.localScale.z / 2.0f + sphere.radius;
    }

    public bool ContainsPoint(Vector3 point)
    {
        // Same test as IntersectsWith, with no sphere radius added.
        var offset = point - TargetTransform.position;
        return Mathf.Abs(Vector3.Dot(offset, TargetTransform.right)) <= Width / 2.0f
            && Mathf.Abs(Vector3.Dot(offset, TargetTransform.forward)) <= TargetTransform.localScale.z / 2.0f;
    }

	/** 表示開始 */
	protected override void ShowImpl()
	{
        ShowImmediately();

		// XReplacedBy(0.0f) is applied before the tween starts, so the first frame is drawn at the
		// collapsed size.
		TargetTransform.localScale = TargetTransform.localScale.XReplacedBy(0.0f);

		var args = new Hashtable();
		args["from"] = 0f;
		args["to"] = 1f;
		args["onupdate"] = new System.Action<float>((t) => {
            // Each tween step passes Width times the progress to XReplacedBy. For example, Width 1
            // at t = 0.5 gives 0.5.
            TargetTransform.localScale = TargetTransform.localScale.XReplacedBy(Width * t);
		});
		args["time"] = ShowingTweenDuration;
		args["easetype"] = iTween.EaseType.easeOutQuad;

		// 幅を変化させる
		iTween.ValueTo(TargetTransform.gameObject, args);
	}

	//--------------------------------------
	// MonoBehaviourのメソッドのオーバーライド
	//--------------------------------------
	/** 生成時処理 */
    void Awake()
    {
        _targetRenderer = GetComponentInChildren<MeshFilter>().renderer;
    }

	/** 破棄時処理 */
    void OnDestroy()
    {
        Destroy(_targetRenderer.material);
    }

	/** フレーム更新 */
	void Update()
	{
	    // The length is recomputed every frame, so the strip follows walls as the object turns or
	    // moves.
	    if (isFixLength)
	    {
	        Vector3 pos;
	        // The ray comes from AIUtil.GetRay using this object's transform, not the child
	        // TargetTransform.
	        Ray ray = AIUtil.GetRay(this.transform);
	        AIUtil.IntersectsWithWall(ray, out pos);
	        // The length is the distance from the ray origin to the hit position that
	        // IntersectsWithWall writes out.
	        float length = (pos - ray.origin).magnitude;

	        // The length goes into the z scale, and IntersectsWith halves it to get the strip's
	        // half length.
	        TargetTransform.localScale = TargetTransform.localScale.ZReplacedBy(length);
	        // The child is moved forward by half the length, so the strip runs from the parent
	        // origin to the wall. A length of 8 gives a z scale of 8 and a local position of (0,
	        // 0, 4).
	        TargetTransform.localPosition = Vector3.forward*length/2.0f;
	    }
	}
}
