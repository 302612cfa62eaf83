using UnityEngine;

/// <summary>
/// Component with empty lifecycle methods; it holds no fields and does nothing at runtime.
/// </summary>
public class WalfParameter : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
