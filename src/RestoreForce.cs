using UnityEngine;

/// <summary>
/// 指定方向に力をかけるクラス
/// </summary>
[RequireComponent(typeof(ConstantForce))]
public class RestoreForce : MonoBehaviour
{
	/// <summary>
	/// 戻る先座標
	/// </summary>
	[SerializeField]
	private Transform center;
	/// <summary>
	/// 復帰力
	/// </summary>
	[SerializeField]
	private Vector3 magnitude = Vector3.down;
	/// <summary>
	/// 重力加算
	/// </summary>
	void Update()
	{
		// 方向算出
		Vector3 dir = center.position - transform.position;
	
		// 力加算
		constantForce.force = new Vector3(
			Mathf.Abs(magnitude.x) * dir.x,
			Mathf.Abs(magnitude.y) * dir.y,
			Mathf.Abs(magnitude.z) * dir.z);
	}
}
