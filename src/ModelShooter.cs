using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// モデルをこの位置から目標まで飛ばす
/// </summary>
public class ModelShooter : MonoBehaviour
{
	[SerializeField]
	private float m_FlightTime = 0.3f;

	/// <summary>
	/// Starts obj (or, with instantiate, a copy of it) here and moves it to target over the
	/// flight time. onShot gets the flying object at once, onReached when it arrives, even if it
	/// was destroyed on the way.
	/// </summary>
	public void Shoot(Transform target, GameObject obj, bool instantiate, Action<GameObject> onShot, Action<GameObject> onReached)
	{
		GameObject instance = instantiate ? Instantiate(obj) as GameObject : obj;
		instance.transform.position = transform.position;

		if (onShot != null) {
			onShot(instance);
		}
		StartCoroutine(Fly(target, instance, onReached));
	}

	private IEnumerator Fly(Transform target, GameObject instance, Action<GameObject> onReached)
	{
		Vector3 from = transform.position;
		for (float time = 0f; time < m_FlightTime; time += Time.deltaTime) {
			if (instance) {
				instance.transform.position = Vector3.Lerp(from, target.position, time / m_FlightTime);
			}
			yield return null;
		}
		if (instance) {
			instance.transform.position = target.position;
		}
		if (onReached != null) {
			onReached(instance);
		}
	}
}
