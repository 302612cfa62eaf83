/*
 * Shows a circular target zone. Create loads and instantiates a prefab, Awake hides its renderer,
 * and ShowImpl reveals it by growing the child TargetTransform from zero width to the full disc.
 * The hit tests measure distance from TargetTransform's position in full 3D, so a height
 * difference also counts against Radius.
 */
using System.Collections;

using UnityEngine;

/**
 * 円形の目標領域を表すクラスです。
 */
[RestorableClass]
public class CircleArea : TargetArea
{
    //========================================
    //  定数
    //========================================
    /** プレハブのパス */
    private const string PREFAB_PATH = "Prefabs/Battle/UI/TargetAreas/CircleArea";

	//========================================
	//  プロパティ
	//========================================
    /** 目標領域のレンダラ */
    private Renderer _targetRenderer;
    public override Renderer TargetRenderer { get { return _targetRenderer; } }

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
    public static CircleArea Create()
    {
        // Resources.Load returns null when nothing is found at PREFAB_PATH, and the Instantiate
        // call then fails.
        var prefab = Resources.Load(PREFAB_PATH);
        var instance = (GameObject) GameObject.Instantiate(prefab);
        // Returns null if the prefab's root object has no CircleArea component.
        return instance.GetComponent<CircleArea>();
    }

	// public
	//--------------------------------------
	/** 球と衝突を調べる */
    public override bool IntersectsWith(Sphere sphere)
    {
        return new Sphere(TargetTransform.position, Radius).Intersects(sphere);
    }

	/** 座標が領域内に有るか調べる */
    public bool ContainsPoint(Vector3 point)
    {
        // Comparing squared lengths avoids a square root, and the edge counts as inside. For
        // example, with Radius 10, a point offset by (6, 0, 8) gives 100 <= 100, which is true.
        return (point - TargetTransform.position).sqrMagnitude <= Radius * Radius;
    }

	/** 表示開始 */
	protected override void ShowImpl()
	{
        ShowImmediately();

		// The x and z scale start at zero, so the disc grows out from its centre while y stays at
		// 1.
		TargetTransform.localScale = new Vector3(0f, 1f, 0f);

		var args = new Hashtable();
		args["from"] = 0f;
		args["to"] = 1f;
        // The target scale is the diameter times 1.11, so Radius 10 gives 22.2 on x and z.
        args["scale"] = new Vector3(Radius * 2.22f, 1f, Radius * 2.22f);
		args["time"] = ShowingTweenDuration;
		args["easetype"] = iTween.EaseType.easeOutQuad;

		// 半径を変化させる
		iTween.ScaleTo(TargetTransform.gameObject, args);
	}

	//--------------------------------------
	// MonoBehaviourのメソッドのオーバーライド
	//--------------------------------------
	/** 生成時処理 */
    void Awake()
    {
        // The renderer is found on the first child that has a MeshFilter, and every later material
        // access goes through it.
        _targetRenderer = GetComponentInChildren<MeshFilter>().renderer;

        // テクスチャスクロールの初期位置
        _targetRenderer.material.mainTextureOffset = new Vector2(0f, 0.5f);

        // 非表示
        _targetRenderer.enabled = false;
    }

	/** 破棄時処理 */
    void OnDestroy()
    {
        // Reading Renderer.material gives this renderer its own material instance, and that
        // instance is destroyed here together with the zone.
        Destroy(_targetRenderer.material);
    }

	/** Gizmosの描画 */
    void OnDrawGizmos()
    {
        // TRS行列の指定
        Gizmos.color = Color.red;
        // Scaling a unit wire sphere by (Radius, 0, Radius) flattens it into a circle of radius
        // Radius around this object's own transform, not TargetTransform.
        Gizmos.matrix = Matrix4x4.TRS(this.transform.position, this.transform.rotation, new Vector3(Radius, 0f, Radius));
        Gizmos.DrawWireSphere(Vector3.zero, 1f);
    }
}
