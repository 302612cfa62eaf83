/*
 * Moves and turns this object toward a pose each frame, blending by Chase: Local places Position
 * and Rotation in the target's frame, while World uses them as absolute values.
 */
using UnityEngine;

public class Chaser : MonoBehaviour {
	/// <summary>
	/// 追従対象です.
	/// </summary>
	public Transform Target;
	
	/// <summary>
	/// 座標を計算する方法です.
	/// </summary>
	public ChaserTransformType PositionType;

	/// <summary>
	/// 向きを計算する方法です.
	/// </summary>
	public ChaserTransformType RotationType;
	
	/// <summary>
	/// 余韻です. 1 だと完全に追従し, 0 になると止まります.
	/// </summary>
	public float Chase = 1.0f;
	
	/// <summary>
	/// 常に対象から見た値です (TypeがLocalの時に適用されます).
	/// </summary>
	public Vector3 Position;
	
	/// <summary>
	/// 常に対象から見た値です (TypeがLocalの時に適用されます).
	/// </summary>
	public Vector3 Rotation;
	
	private Transform _cachedTransform;

	public void UpdatePosition() {
		// Without a target neither position nor rotation changes, even in World mode.
		if (!Target) return;
		
		switch (PositionType) {
		case ChaserTransformType.Local:
			// Chase is the fraction of the remaining gap closed per call, so 0.5 halves the gap
			// every frame.
			_cachedTransform.position = Vector3.Lerp(_cachedTransform.position,
				Target.position + (Target.rotation * Position), Chase);
			break;
		case ChaserTransformType.World:
			_cachedTransform.position = Vector3.Lerp(_cachedTransform.position, Position, Chase);
			break;
		}
		
		var local = Quaternion.Euler(Rotation.x, Rotation.y, Rotation.z);
		
		switch (RotationType) {
		case ChaserTransformType.Local:
			_cachedTransform.rotation = Quaternion.Slerp(_cachedTransform.rotation,
				(Target.rotation * local), Chase);
			break;
		case ChaserTransformType.World:
			_cachedTransform.rotation = Quaternion.Slerp(_cachedTransform.rotation, local, Chase);
			break;
		}
	}

	//ターゲットを変更して更新
	public void ChangeTarget(Transform target)
	{
		Target = target;
		// Applies one blend step at once instead of waiting for Update.
		UpdatePosition();
	}

	void Awake()
	{
		_cachedTransform = transform;
	}
	
	void Update()
	{
		UpdatePosition();
	}
}
