/*
 * On Awake, sets every material on this object and its children to one named shader. ApplyZoom
 * then writes an orthographic matrix into each material's _Projection property. The matrix covers
 * the GUI camera's rect, shrunk by the zoom factor around the rect's centre, and an OnGUI slider
 * drives the zoom on a log scale.
 */
using UnityEngine;

public class PartialZoomableProjection : MonoBehaviour
{
	private const string partialZoomableProjectionShaderName = "Unlit/Texture2";
	
	void Awake ()
	{
		var myRenderers = GetComponentsInChildren<Renderer>();
		foreach(var curRenderer in myRenderers) {
			foreach(var curMaterial in curRenderer.materials) {
				curMaterial.shader = Shader.Find(partialZoomableProjectionShaderName);
			}
		}
	}
	
	public void ApplyZoom(float zoom)
	{
		var myRenderers = GetComponentsInChildren<Renderer>();
		foreach(var curRenderer in myRenderers) {
			foreach(var curMaterial in curRenderer.materials) {
				curMaterial.SetMatrix("_Projection", projectionMatrix(zoom));
			}
		}
	}
	
	private Matrix4x4 projectionMatrix(float zoom)
	{
		var projRect = GUIManager.I.GUICamera.rect;
		Debug.Log("rect : " + projRect + " sizw" + GUIManager.I.GUICamera.orthographicSize);
		// Zoom 2 on a rect of width 1 gives a span of 0.5, so the bounds run from centre - 0.25 to
		// centre + 0.25.
		float xMin = projRect.width  / zoom;
		float yMin = projRect.height / zoom;
		
		return Matrix4x4.Ortho((projRect.center.x - xMin / 2),
							(projRect.center.x + xMin / 2),
							(projRect.center.y - yMin / 2),
							(projRect.center.y + yMin / 2),
							GUIManager.I.GUICamera.nearClipPlane,
							GUIManager.I.GUICamera.farClipPlane);
	}
	
	float debugZoom;
	private void OnGUI ()
	{
		debugZoom = GUILayout.HorizontalSlider(debugZoom, -3, 3, GUILayout.Width(400));
		// The slider range -3..3 maps to a zoom of 10^-3..10^3; debugZoom starts at 0, which gives
		// zoom 1.
		float zoom = Mathf.Pow(10, debugZoom);
		GUILayout.Label("zoom : " + zoom);
		if(GUILayout.Button("Apply Zoom")) {
			ApplyZoom(zoom);
		}
	}
}
