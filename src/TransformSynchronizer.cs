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
		// Euler differences can wrap; a turn from 350 to 10 degrees gives -340, which is the same
		// rotation as +20.
		Vector3 eulerGap = syncTarget.rotation.eulerAngles - defaultTargetRotation.eulerAngles;

		transform.position = defaultPosition + posGap;
		transform.rotation = Quaternion.Euler(defaultRotation.eulerAngles + eulerGap);
	}

	private void OnDrawGizmoz()
	{
		Sync();
	}
}
