/*
 * Rotates in discrete jumps of stepDegree, pausing between them for as long as continuous rotation
 * at degreePerSecond would take.
 */
using UnityEngine;
using System.Collections;

public class StepRotater : MonoBehaviour {
	[SerializeField] private Vector3 axis;
	[SerializeField] private float degreePerSecond = 360f;
	[SerializeField] private float stepDegree = 45f;
	
	private int currentStep;
	
	private float interval {
		get {
			// For example, 45 / 360 gives a 0.125 s pause; Abs keeps it positive for a negative
			// speed.
			return Mathf.Abs(stepDegree / degreePerSecond);
		}
	}
	
	private void Start() {
		StartCoroutine(RotateCoroutine());
	}
	
	private IEnumerator RotateCoroutine() {
		while (true) {
			yield return new WaitForSeconds(interval);
			currentStep++;
			// Sets an absolute rotation from the step count, which replaces any starting rotation
			// instead of adding to it.
			transform.rotation = Quaternion.AngleAxis(stepDegree * currentStep, axis);
		}
	}
}
