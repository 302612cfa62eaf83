/*
 * Moves this object and all its children onto the GUIClip layer, then configures the shared clip
 * camera from a normalized viewport rectangle.
 */
using UnityEngine;

public class GUIClip : MonoBehaviour
{
	[SerializeField] private Rect m_Rect;
	public Rect Rect
	{
		get { return m_Rect; }
		set { m_Rect = value; }
	}

	public void Init()
	{
		SetLayerRecursively( gameObject, LayerMask.NameToLayer("GUIClip") );

		UpdateCameraRect();
	}
	
	public void UpdateCameraRect(){
		UpdateCameraRect(Vector2.zero);
	}
	
	public void UpdateCameraRect(Vector2 center) {
		// An inactive object leaves the camera unchanged.
		if (!gameObject.activeInHierarchy) return;
		
		Singleton<GUIClipCamera>.I.camera.rect = Rect;
		// For example, a GUI camera size of 5 and a Rect height of 0.5 give 2.5, which keeps the
		// scale of the clipped view equal to the main GUI's.
		Singleton<GUIClipCamera>.I.camera.orthographicSize
			= Singleton<GUIManager>.I.GUICamera.orthographicSize
				* Rect.height;
		Vector3 pos = transform.localPosition;
		// X and Y come from the center argument, and Z comes from this object's local position.
		Singleton<GUIClipCamera>.I.camera.transform.localPosition = new Vector3(center.x, center.y, pos.z);
	}

	public void SetLayerRecursively( GameObject go, int layerNumber ){
		// The true argument includes inactive children, so they are moved onto the layer as well.
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
			trans.gameObject.layer = layerNumber;
		}
	}
}
