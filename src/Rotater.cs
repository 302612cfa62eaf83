/*
 * Spins the object about axis by degreePerSecond scaled by frame time, so the speed doesn't depend
 * on frame rate.
 */
using UnityEngine;

public class Rotater : MonoBehaviour {
	[SerializeField] private Vector3 axis;
	[SerializeField] private float degreePerSecond = 360f;
	
	void Update() {
		transform.Rotate(axis, degreePerSecond * Time.deltaTime);
	}
}
