/*
 * Each time this object is enabled, one copy of every listed prefab is made at its position as its
 * child. DestroyAllObject destroys the copies still alive and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エフェクトの中でプレハブを生成する。生成したものは DestroyAllObject (SendMessage) で消す。
/// </summary>
public class EffectPrefabGenerator : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_Prefabs = new GameObject[0];

	/// <summary>
	/// Holds the copies from every enable since the last DestroyAllObject.
	/// </summary>
	private List<GameObject> m_Generated = new List<GameObject>();

	void OnEnable()
	{
		foreach (var prefab in m_Prefabs) {
			var obj = (GameObject)Instantiate(prefab);
			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.zero;
			m_Generated.Add(obj);
		}
	}

	void DestroyAllObject()
	{
		foreach (var obj in m_Generated) {
			if (obj) {
				Destroy(obj);
			}
		}
		m_Generated.Clear();
	}
}
