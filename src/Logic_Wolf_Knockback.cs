/*
 * Component with empty Start and Update; it does nothing each frame.
 */
using UnityEngine;

public class Logic_Wolf_Knockback : MonoBehaviour {
	void Start () {
	}
	
	void Update () {
	
	}
}
