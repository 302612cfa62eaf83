/*
 * Plays a cut-in for the active battle character when it is a Player. The character's animator is
 * frozen, and a clone is placed far below the scene with a camera framed on its head. Two chained
 * iTween value tweens then drive cutSize and cutInPosX, which Update writes into the cut-in
 * sprite's shared material each frame. The appear tween's first update destroys the clone, and its
 * completion starts the exit tween and restores the animator. The exit completion hides
 * everything, calls the callback stored by ShowCutIn and clears IsRunning.
 */
using UnityEngine;

/// <summary>
/// カットイン演出管理クラス
/// </summary>
public class CutInController : Singleton<CutInController> {

    [SerializeField]
    private Camera cutInCamera;

    [SerializeField]
    private GameObject cutInSprite;

    [SerializeField]
    private GameObject criticalSprite;

    [SerializeField]
    private float speed = 1f;

    [SerializeField]
    private float standingScale = 0.6f;

    /// <summary>
    /// Temporary copy of the player's CharacterGenerator, alive only from SetupCutInTarget until
    /// the first appear-tween update destroys it.
    /// </summary>
    private CharacterGenerator _cutInClone;

    private Transform lookTarget;

    private Material cutInMaterial;

    public bool IsRunning { get; private set; }

    /// <summary>
    /// Shader input: goes from 1 to 0.22 while appearing and back to 1 while leaving; cutInPosX
    /// likewise goes from -1 to 0 and then to 1.
    /// </summary>
    private float cutSize = 1f;

    private float cutInPosX = -1f;

    private System.Action onComplete;

    protected override void Initialize() {
        cutInMaterial = cutInSprite.renderer.sharedMaterial;
    }

    /// <summary>
    /// カットイン演出を開始する
    /// </summary>
    public void ShowCutIn(System.Action onComplete = null) {

        // The callback is stored before the Player check so CleanupCutIn can call it later; for a
        // non-Player it is called at once and IsRunning is left untouched.
        this.onComplete = onComplete;
        if (Singleton<BattleManager>.I.ActiveCharacter != null
            && Singleton<BattleManager>.I.ActiveCharacter is Player) {

            Player target = Singleton<BattleManager>.I.ActiveCharacter as Player;
            // Freezes the player's animation; OnCompleteCutInApear sets the speed back to 1
            // through BattleManager's ActiveCharacter.
            target.CacheAnimator.speed = 0f;
            SetupCutInTarget(target, target.CharacterGenerator.Head, target.CharacterGenerator.Head);
        } else if (onComplete != null) {
            onComplete();
        }

    }

    /// <summary>
    /// カットインターゲット設定
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="look_target"></param>
    private void SetupCutInTarget(Player target_chara, Transform parent, Transform look_target) {

        IsRunning = true;
        lookTarget = look_target;
        cutSize = 1f;
        cutInPosX = -1f;

        _cutInClone = Object.Instantiate(target_chara.CharacterGenerator) as CharacterGenerator;
        _cutInClone.name = "Cutin";

        // The clone is moved 1000 units down, away from the battle scene, so the camera placed
        // next to it frames only the clone.
        _cutInClone.transform.position = new Vector3(0f, -1000f, 0f);
        _cutInClone.transform.localRotation = Quaternion.identity;

        if (cutInCamera != null) {
            // カメラの位置と回転の設定

            // カメラの初期化
            cutInCamera.gameObject.SetActive(true);


            // カメラ回転で見切れない距離を計算し、その距離を基にカメラポジションを調整
            float angle = GetHorizontalCameraAngle(cutInCamera) * Mathf.Deg2Rad;
            var bounds = target_chara.CharacterGenerator.GetMeshBounds();
            // Distance at which half the bounds' diagonal fits half the horizontal view, e.g. a
            // diagonal of 2 at a 90° horizontal angle gives 1 / tan(45°) = 1, then scaled by
            // standingScale (0.6 by default) to 0.6.
            float dist = (bounds.max - bounds.min).magnitude / 2f / Mathf.Tan(angle / 2f);
            Vector3 v = Vector3.forward * dist * standingScale;
            v = Quaternion.Euler(-2f, 0f, 0f) * v; // チルト

            // キャラクターの向きに合わせる
            v = _cutInClone.transform.rotation * v;

            // Applied after the clone's rotation, this 30° turn about world Y puts the camera off
            // to one side of the head.
            v = Quaternion.Euler(0f, 30f, 0f) * v; // パン
            Vector3 c = _cutInClone.Head.position;
            cutInCamera.transform.position = c + v;

            cutInCamera.transform.rotation = Quaternion.LookRotation(
              c + _cutInClone.transform.rotation * Vector3.forward * 0.25f - cutInCamera.transform.position); // パン
        }

        if (cutInSprite != null) {
            cutInSprite.gameObject.SetActive(true);

            // カメラを更新するためRenderを一度行う
            cutInCamera.Render();

            // Appear tween lasts 0.7 / speed seconds; with the 0.3 / speed exit tween the whole
            // cut-in takes 1 / speed, i.e. 1 s at speed 1.
            iTween.ValueTo(cutInSprite.gameObject, iTween.Hash(
              "defay", 0.1f,
              "from", 0f,
              "to", 1f,
              "time", 1f / speed * 0.7f,
              "easeType", iTween.EaseType.easeOutQuart,
              "onupdate", "OnUpdateCutIn",
              "onupdateTarget", gameObject,
              "oncomplete", "OnCompleteCutInApear",
              "oncompletetarget", gameObject
            ));

            // After 0.1 s the critical sprite opens over 0.1 s from zero height to 46 × 1.2 = 55.2
            // at a width of 169 × 1.2 = 202.8; its colour is reset to opaque white because the
            // exit step fades its alpha to 0.
            AIUtil.InvokeAfterSeconds(this,
              () => {
                  criticalSprite.gameObject.SetActive(true);
                  criticalSprite.renderer.material.color = Color.white;
                  criticalSprite.transform.localScale = new Vector3(169, 0, 1) * 1.2f;
                  iTween.ScaleTo(criticalSprite.gameObject, new Vector3(169, 46f, 1) * 1.2f, 0.1f);
              }, 0.1f);
        }
    }

    /// <summary>
    /// シーケンス中の更新処理
    /// </summary>
    /// <param name="value"></param>
    private void OnUpdateCutIn(float value) {

        // ブレンドが移り変わるタイミングでキャラNULLを初期化
        if (_cutInClone != null) {
            cutInCamera.gameObject.SetActive(false);
            cutInCamera.transform.parent = gameObject.transform;
            Destroy(_cutInClone.gameObject);
            _cutInClone = null;
        }
        // Each update moves the value the fraction value of its remaining distance, e.g. cutSize 1
        // with value 0.5 becomes 0.61; at value 1 it lands exactly on 0.22.
        cutSize = Mathf.Lerp(cutSize, 0.22f, value);
        cutInPosX = Mathf.Lerp(cutInPosX, 0f, value);
    }

    /// <summary>
    /// カットイン登場演出終了
    /// </summary>
    private void OnCompleteCutInApear() {

        // 退場
        iTween.ValueTo(cutInSprite.gameObject, iTween.Hash(
          "from", 0f,
          "to", 1f,
          "time", 1f / speed * 0.3f,
          "easeType", iTween.EaseType.easeInQuart,
          "onupdate", "OnUpdateCutInOut",
          "onupdatetarget", gameObject,
          "oncomplete", "CleanupCutIn",
          "oncompletetarget", gameObject
        ));

        iTween.ColorTo(criticalSprite.gameObject,
          new Color(1f, 1f, 1f, 0f), 0.2f);

        // Restores the animator frozen in ShowCutIn, read again from BattleManager rather than
        // from the cut-in Player.
        Singleton<BattleManager>.I.ActiveCharacter.CacheAnimator.speed = 1f;
    }
    
    /// <summary>
    /// カットイン退場演出更新処理
    /// </summary>
    /// <param name="value"></param>
    private void OnUpdateCutInOut(float value) {
        cutSize = Mathf.Lerp(cutSize, 1f, value);
        cutInPosX = Mathf.Lerp(cutInPosX, 1f, value);
        cutInCamera.transform.rotation = Quaternion.LookRotation(lookTarget.position - cutInCamera.transform.position);
    }

    /// <summary>
    /// カットイン退場演出終了処理
    /// </summary>
    private void CleanupCutIn() {
        cutInCamera.transform.parent = transform;
        cutInCamera.gameObject.SetActive(false);
        cutInSprite.gameObject.SetActive(false);
        criticalSprite.gameObject.SetActive(false);

        cutSize = 1f;
        cutInPosX = -1f;
        // The callback runs while IsRunning is still true; it turns false only after the callback
        // returns.
        if (onComplete != null) {
            onComplete();
        }
        IsRunning = false;
    }

    /// <summary>
    /// カメラに映るようにするために計算するメソッド。
    /// カメラの視野角を取り、水平の視野角を算出する。
    /// </summary>
    /// <param name="cam"></param>
    /// <returns></returns>
    private float GetHorizontalCameraAngle(Camera cam) {
        // Rays through the left and right edges at mid-height; their angle is the horizontal field
        // of view in degrees, about 91.5° for a 60° vertical FOV at 16:9.
        Ray r1 = cam.ViewportPointToRay(new Vector3(0f, 0.5f, 0f));
        Ray r2 = cam.ViewportPointToRay(new Vector3(1f, 0.5f, 0f));

        return Vector3.Angle(r1.direction, r2.direction);
    }

    /// <summary>
    /// シェーダに情報を入れる
    /// </summary>
    private void Update() {
        // Writes happen only while the sprite is active and a cut-in runs, so afterwards the
        // material keeps the last values written.
        if (cutInSprite != null
            && cutInSprite.activeSelf
            && IsRunning) {
            cutInMaterial.SetFloat("_Size", cutSize);
            cutInMaterial.SetFloat("_PosX", cutInPosX);
        }
    }
}
