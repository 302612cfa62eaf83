/*
 * Shows the logo through a separate overlay camera and hides it with a zoom and fade. Show
 * activates the object, copies the GUI camera's settings to the overlay camera, limits that camera
 * to the CutInOverlay layer and starts an emission fade. Hide tweens the scale toward 5x and the
 * alpha toward zero. HidingCompleted then turns the camera off and deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class AllSlingLogo : MonoBehaviour
{
	Camera _overlayCamera;
	Transform _transform;
	GUIEmissionFader _emissionFader;
	GUIColorFader _colorFader;

	public void Show()
	{
		gameObject.SetActive(true);

		_transform.localScale = Vector3.one;

		_overlayCamera.CopyFrom(Singleton<GUIManager>.I.GUICamera);
		// A depth-only clear at depth 20 draws the logo on top of cameras with lower depth without
		// erasing their image.
		_overlayCamera.clearFlags = CameraClearFlags.Depth;
		_overlayCamera.cullingMask = 1 << Layers.GetLayer("CutInOverlay");
		_overlayCamera.depth = 20f;
		_overlayCamera.enabled = true;

		_emissionFader.Emission = 1;
		_emissionFader.Fade(1, 0, 0.5f, 0.2f, iTween.EaseType.linear);

		_colorFader.Color = Color.white;
	}

	public void Hide()
	{
		// Hide grows the scale from here, so it must start at one; Show resets it for the same
		// reason.
		_transform.localScale = Vector3.one;
		iTween.ValueTo(
			gameObject,
			new Hashtable {
				{ "name", "hide_title" },
				{ "from", 0.0f },
				{ "to", 1.0f },
				{ "time", 0.4f },
				{ "easetype", iTween.EaseType.easeOutQuad },
				{ "onupdate", "HidingUpdate" },
				{ "oncomplete", "HidingCompleted" }
			}
		);
	}

	void Awake()
	{
		_overlayCamera = UnityUtils.FindGameObject("Camera/CutInOverlayCamera", true).camera;
		_transform = transform;
		_emissionFader = GetComponent<GUIEmissionFader>();
		_colorFader = GetComponent<GUIColorFader>();
	}

	void HidingUpdate(float t)
	{
		_transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(5f, 5f, 1f), t);
		_colorFader.Color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0), t);
	}

	void HidingCompleted()
	{
		_overlayCamera.enabled = false;
		iTween.StopByName(gameObject, "hide_title");
		gameObject.SetActive(false);
	}
}
