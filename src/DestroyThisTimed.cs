/*
 * Destroys its GameObject DestroyTime seconds after Start runs.
 */
using UnityEngine;

public class DestroyThisTimed : MonoBehaviour
{
	public float DestroyTime = 5.0f;
	
	void Start()
	{
		Destroy(gameObject, DestroyTime);
	}
}
