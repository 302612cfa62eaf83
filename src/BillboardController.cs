using UnityEngine;

/// <summary>
/// Has no behavior.
/// </summary>
public class BillboardController : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	void Update () {
	
	}
}
