/*
 * Turns the object to match a camera's orientation, once in Start and every frame while IsAlways
 * is set, using Camera.mainCamera when none is assigned.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

	public bool IsAlways = false;

	[SerializeField]
	private Camera m_Camera;

	public Camera TargetCamera {
		get{ return m_Camera;}
		set{ m_Camera = value;}
	}

	void Start () {
		if(m_Camera==null && Camera.mainCamera != null)
			m_Camera = Camera.mainCamera;
		SetRotateToCamera();
	}

	void Update () {
		if(IsAlways) SetRotateToCamera();
	}
	
	public void SetRotateToCamera()
	{
		if(m_Camera==null) return;
		
		// Looking along the camera's forward copies its orientation instead of pointing at the
		// camera's position.
		transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward, m_Camera.transform.rotation * Vector3.up);
	}
}
