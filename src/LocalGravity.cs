/*
 * Each frame, sets the ConstantForce to a downward force of the given magnitude rotated by the
 * parent's rotation, so "down" follows the parent; the gizmo draws that force from the object's
 * position.
 */
using UnityEngine;

[RequireComponent(typeof (ConstantForce))]
public class LocalGravity : MonoBehaviour {
	public float magnitude = 1.0f;

	void Update () {
		constantForce.force = transform.parent.rotation * (magnitude * Vector3.down);
	}
	
	void OnDrawGizmos () {
		Gizmos.color = new Color(0.9f, 0.2f, 0.1f);
		Gizmos.DrawLine( transform.position, transform.position + constantForce.force );
	}
}
