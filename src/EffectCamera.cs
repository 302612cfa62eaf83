/*
 * Drives a dedicated effect camera for two shots. StartPhaseMove switches to the effect camera,
 * moves it along the first camera path while a helper target follows the first target path, and
 * fades back to the battle camera on completion. StartResultMove parents the camera to a new
 * anchor above a target, orbits the anchor endlessly while zooming in, triggers the target's Win
 * animation, and hooks orientation changes that set field of view and projection obliqueness. Both
 * calls destroy an earlier orbit anchor first, and OnDisable stops tweens and undoes the
 * projection and FOV changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 演出専用のカメラ制御を行います
/// </summary>
public class EffectCamera : MonoBehaviour {

    [SerializeField]
    private List<iTweenPath> paths;

    [SerializeField]
    private List<iTweenPath> targetPaths;

    private Transform cameraTarget;

    private Camera effectCamera;

    public Action OnComplete;

    private GameObject orbitAnchor;

    [SerializeField]
    private float distance = 10f;

    [SerializeField]
    private float anchorHeight = 1f;

    [SerializeField]
    private float speed = 30f;

    [SerializeField]
    private float zoomSpeed = 1f;

    [SerializeField]
    private float rotateDamping = 6f;

    [SerializeField]
    private float moveDuration = 3f;

    private float originFoV;

    private void Awake() {
        Initialize();
    }

    /// <summary>
    /// カメラの初期化。
    /// </summary>
    private void Initialize() {
        effectCamera = camera;
        originFoV = effectCamera.fieldOfView;
        // Helper moved along the target path; the rotation code aims at the world origin, not at
        // this object.
        cameraTarget = new GameObject("target").transform;
    }

    private void ChangeCamera(bool crossFade) {
        // Nothing happens when the effect camera is already current; a cross-fade takes 0.5 s.
        if (Singleton<BattleManager>.I.CurrentCamera != BattleManager.CAMERA.EFFECT) {
            if (crossFade) {
                Singleton<BattleManager>.I.DoCrossFadeCamera(Singleton<BattleManager>.I.CurrentCamera, BattleManager.CAMERA.EFFECT, 0.5f, 0f);
            } else {
                Singleton<BattleManager>.I.ChangeCamera(BattleManager.CAMERA.EFFECT);
            }
        }
    }

    /// <summary>
    /// フェーズ移動の演出開始
    /// </summary>
    public void StartPhaseMove(bool crossFade = false, Action onComplete = null, float delay = 0) {

        effectCamera.fieldOfView = 80f;

        // A null argument keeps any callback set earlier instead of clearing it.
        if (onComplete != null) {
            OnComplete = onComplete;
        }

        // While an iTween component is still on the camera object, a second call does nothing.
        if (!gameObject.camera.GetComponent<iTween>()) {
            // Detaches the camera and destroys the anchor, ending an orbit started by
            // StartResultMove.
            if (orbitAnchor != null) {
                effectCamera.transform.parent = null;
                Destroy(orbitAnchor);
            }
            ChangeCamera(crossFade);

            iTweenPath path1 = paths[0];
            iTweenPath path2 = targetPaths[0];

            effectCamera.transform.position = path1.nodes[0];
            cameraTarget.position = path2.nodes[0];
            Quaternion look_rot = Quaternion.LookRotation(Vector3.zero - effectCamera.transform.position);
            effectCamera.transform.rotation = look_rot;

            iTween.MoveTo(cameraTarget.gameObject, iTween.Hash(
              "path", path2.nodes.ToArray(),
              "time", moveDuration,
              "delay", delay,
              "easetype", iTween.EaseType.easeInOutCubic
            ));

            iTween.MoveTo(effectCamera.gameObject, iTween.Hash(
              "path", path1.nodes.ToArray(),
              "time", moveDuration,
              "delay", delay,
              "easetype", iTween.EaseType.easeInOutCubic,
              "oncomplete", (Action)(() => {
                  // The callback runs first, then the view fades back to the battle camera over
                  // 0.5 s.
                  if (OnComplete != null) { OnComplete(); }
                  Singleton<BattleManager>.I.DoCrossFadeCamera(BattleManager.CAMERA.EFFECT, BattleManager.CAMERA.BATTLE, 0.5f, 0f);
              }),
              "onupdate", "UpdatePhaseMoveRotation"
            ));
        }
    }

    /// <summary>
    /// 移動しながら対象の方向をみるように回転
    /// </summary>
    private void UpdatePhaseMoveRotation() {
        Quaternion look_rot = Quaternion.LookRotation(Vector3.zero - effectCamera.transform.position);
        // Damped turn: each update covers the fraction deltaTime × rotateDamping of the way, about
        // 0.1 per frame at 60 fps with the default 6.
        effectCamera.transform.rotation = Quaternion.Slerp(transform.rotation, look_rot, Time.deltaTime * rotateDamping);
    }


    /// <summary>
    /// 勝利時のリザルト演出(公転)開始
    /// </summary>
    /// <param name="target"></param>
    public void StartResultMove(Transform target, bool crossFade = false, float delay = 0) {
        if (orbitAnchor != null) {
            effectCamera.transform.parent = null;
            Destroy(orbitAnchor);
        }

        effectCamera.fieldOfView = 70f;

        // Removing before adding keeps the handler registered once across repeated calls.
        Singleton<OrientationManager>.I.OnChangedOrientation -= ChangeEffectCameraOblique;
        Singleton<OrientationManager>.I.OnChangedOrientation += ChangeEffectCameraOblique;

        target.GetComponentInChildren<Animator>().SetBool(Animator.StringToHash("Win"), false);
        ChangeCamera(crossFade);
        orbitAnchor = new GameObject("OrbitAnchor");


        orbitAnchor.transform.position = target.position + Vector3.up * anchorHeight;
        orbitAnchor.transform.rotation = Quaternion.Euler(new Vector3(0, -50f, 0));

        effectCamera.transform.parent = orbitAnchor.transform;
        // Starts at twice the orbit distance, 20 with the default 10; the orbit update then eases
        // it in to distance.
        effectCamera.transform.localPosition = Vector3.forward * distance * 2;
        Quaternion look_rot = Quaternion.LookRotation(orbitAnchor.transform.position - effectCamera.transform.position);
        effectCamera.transform.rotation = look_rot;

        bool playWinAnim = false;
        iTween.RotateAdd(orbitAnchor, iTween.Hash(
          "y", 360,
          "delay", delay,
          "looptype", iTween.LoopType.loop,
          "speed", speed,
          "easetype", iTween.EaseType.linear,
          "onupdate", (Action)(() => {

              if (!playWinAnim) {
                  // eulerAngles.y is reported in the range 0–360, so any yaw other than exactly 0
                  // passes this check.
                  if (orbitAnchor.transform.rotation.eulerAngles.y > 0) {
                      target.GetComponentInChildren<Animator>().SetBool(Animator.StringToHash("Win"), true);
                      playWinAnim = true;
                  }
              }

              // Each update closes the fraction deltaTime / zoomSpeed of the gap, about 1.7% per
              // frame at 60 fps with zoomSpeed 1.
              effectCamera.transform.localPosition = Vector3.Lerp(effectCamera.transform.localPosition, Vector3.forward * distance, Time.deltaTime / zoomSpeed);
              Quaternion look_rot2 = Quaternion.LookRotation(orbitAnchor.transform.position - effectCamera.transform.position);
              effectCamera.transform.rotation = Quaternion.Slerp(transform.rotation, look_rot2, Time.deltaTime * rotateDamping);
          })
        ));
    }

    private void ChangeEffectCameraOblique(OrientationManager.Orientation o) {
        if (o == OrientationManager.Orientation.LANDSCAPE) {
            effectCamera.fieldOfView = 70;
            SetCameraObliqueness(0f, -0.69f);
        } else {
            // The vertical FOV is divided by width/height, which is below 1 in portrait, so at
            // 1080×1920 it grows to about 124.4°.
            effectCamera.fieldOfView = 70 / ((float)Screen.width / (float)Screen.height);
            SetCameraObliqueness(0.45f, 0f);
        }
    }

    private void SetCameraObliqueness(float horizObl, float vertObl) {
        // Resetting first makes the oblique entries apply to a fresh projection instead of
        // stacking on earlier ones.
        effectCamera.ResetProjectionMatrix();
        effectCamera.ResetWorldToCameraMatrix();
        effectCamera.ResetAspect();

        Matrix4x4 mat = effectCamera.projectionMatrix;
        // Entries [0,2] and [1,2] shift the projection centre sideways and vertically; the
        // assigned matrix stays fixed until ResetProjectionMatrix.
        mat[0, 2] = horizObl;
        mat[1, 2] = vertObl;

        effectCamera.projectionMatrix = mat;
    }

    private void OnDisable() {
        iTween.Stop(gameObject);

        effectCamera.ResetProjectionMatrix();
        effectCamera.fieldOfView = originFoV;

        // The handler is removed only while the orientation singleton still exists.
        if (Singleton<OrientationManager>.I) {
            Singleton<OrientationManager>.I.OnChangedOrientation -= ChangeEffectCameraOblique;
        }
    }
}
