using UnityEngine;

/// <summary>
/// Keeps this object offset from syncTarget by the gap both had at Awake, following the target's
/// movement and turning.
/// </summary>
public class TransformSynchronizer : MonoBehaviour
{
	[SerializeField]
	private Transform syncTarget; // 同期対象

	private Vector3 defaultPosition;
	private Quaternion defaultRotation;

	private Vector3 defaultTargetPosition;
	private Quaternion defaultTargetRotation;

	private void Awake()
	{
		defaultPosition = transform.position;
		defaultRotation = transform.rotation;
		// syncTarget must be set before Awake, or this throws.
		defaultTargetPosition = syncTarget.position;
		defaultTargetRotation = syncTarget.rotation;
	}

	private void Update()
	{
		Sync();
	}

	/// <summary> ターゲットと本アタッチオブジェクトの位置を同期させる </summary>
	private void Sync()
	{
		Vector3 posGap = syncTarget.position - defaultTargetPosition;
		// The target's turn since Awake, as a world-space rotation, is applied on top of this
		// object's starting rotation.
		Quaternion rotGap = syncTarget.rotation * Quaternion.Inverse(defaultTargetRotation);

		transform.position = defaultPosition + posGap;
		transform.rotation = rotGap * defaultRotation;
	}

	private void OnDrawGizmoz()
	{
		Sync();
	}
}
