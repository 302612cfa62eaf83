using UnityEngine;

/// <summary>
/// Caches its camera in Start, so MainCamera is unset before that.
/// </summary>
public class UICamera : Singleton<UICamera>
{
	public Camera MainCamera;

	protected override void Initialize()
	{
		
	}
// Use this for initialization
	void Start ()
	{
		MainCamera = camera;
	}
}
