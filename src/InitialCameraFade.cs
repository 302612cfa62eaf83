/*
 * On Awake, covers the camera with the black texture and fades it away over one second.
 */
using UnityEngine;

public class InitialCameraFade : MonoBehaviour {

    [SerializeField]
    private Texture2D fullBlack;

    void Awake() {
        Debug.LogWarning("StartFade");
        iTween.CameraFadeAdd(fullBlack);
        iTween.CameraFadeFrom(1.0f, 0.0f);
        iTween.CameraFadeTo(0f, 1.0f);

    }
}
