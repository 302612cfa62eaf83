/*
 * Drives a gacha car model by playing named clips on two Animation components, one for the car and
 * one for the camera, each found by object name in the hierarchy and cached. Awake collects the
 * PrefabLocators that do not load from Resources, and OnDestroy force-unloads them. While the
 * camera clip plays, LateUpdate adds 180° of yaw to the animated camera transform.
 */
using System.Collections;
using System.Linq;

using UnityEngine;

/// <summary>ガチャ演出用の、車のオブジェクトのハンドル</summary>
public class GachaDisplayCar : MonoBehaviour
{
    private PrefabLocator[] locators;

    #region 必要なのは全部以下に

    private Animation _carAnimation;
    private Animation _cameraAnimation;

    private void OnDestroy()
    {
        foreach (PrefabLocator l in locators)
        {
            l.ForceUnloadPrefab();
        }
    }

    private void Awake()
    {
        // Passing true includes inactive children, so locators under disabled objects are unloaded
        // too.
        locators = GetComponentsInChildren<PrefabLocator>(true)
            .Where(x => !x.loadFromResources)
            .ToArray();
    }

    /// <summary>
    /// LateUpdate runs after animation sampling, so the 180° turn is applied on top of each frame's
    /// animated pose.
    /// </summary>
    private void LateUpdate()
    {
        if (cameraAnimation != null && cameraAnimation.isPlaying)
        {
            var rot = cameraAnimation.transform.localRotation.eulerAngles;
            cameraAnimation.transform.localRotation = Quaternion.Euler(rot.AddY(180f));
        }
    }

    public IEnumerator Appear()
    {
        yield return StartCoroutine(PlayCarAnimation("appear "));
    }

    public IEnumerator MoveStart()
    {
        yield return StartCoroutine(PlayCarAnimation("move_start"));
    }

    public IEnumerator Open()
    {
        yield return StartCoroutine(PlayCarAnimation("open"));
    }

    /// <summary>
    /// The camera object is parented under the animated transform and its local transform reset, so
    /// it follows the clip.
    /// </summary>
    public IEnumerator AppearCamera(GameObject cameraObj)
    {
        cameraObj.transform.parent = cameraAnimation.transform;
        cameraObj.transform.ClearLocal();

        yield return StartCoroutine(PlayCameraAnimation("Take 001"));
    }

    #endregion

    private IEnumerator PlayCarAnimation(string animName)
    {
        // Car base root, Door_Lock
        yield return StartCoroutine(
            UIAnimationHelper.PlayAnimationCoroutine(carAnimation, animName));
    }

    /// <summary>
    /// The animated transform is re-parented under the car when the clip starts. It is detached to
    /// the scene root and reset when the clip finishes, so the blend-out cannot carry it along.
    /// </summary>
    private IEnumerator PlayCameraAnimation(string animName)
    {
        // Blend over
        yield return StartCoroutine(
            UIAnimationHelper.PlayAnimationCoroutine(
                cameraAnimation,
                animName,
                onAnimationFinished: anim =>
                {
                    // blend out時にanimationで移動してしまわないように、
                    // 子オブジェクトをdetachする
                    cameraAnimation.transform.parent = null;
                    cameraAnimation.transform.ClearLocal();
                }, 
                onAnimationStarting: anim =>
                {
                    // 再生時にはもどす
                    cameraAnimation.transform.parent = this.transform;
                }
            )
        );
    }

    /// <summary>
    /// Logs when the object is missing and returns null. The caching getters then repeat the search
    /// on each access.
    /// </summary>
    private Animation GetAnimation(string objName)
    {
        var result = transform.FindRecursively<Animation>(objName);
        if (result == null)
        {
            Debug.LogError("[GachaDisplayCar] Can't find " + objName);
        }
        return result;
    }

    // NOTE MonoBehaviourのComponentを返すようなprefix getterは
    // InitializeOnceを呼んでpublic参照して問題なくなるまでの過渡期のみ使うか、
    // getterの使用を禁止してしまう、という運用にしようか。
    // この辺GC系の話あるなおさら、か。
    private Animation carAnimation
    {
        get
        {
            if (_carAnimation != null) return _carAnimation;

            _carAnimation = GetAnimation("gacha_car00(Clone)");
            return _carAnimation;
        }
    }

    private Animation cameraAnimation
    {
        get
        {
            if (_cameraAnimation != null) return _cameraAnimation;
            
            _cameraAnimation = GetAnimation("UI_car_camera(Clone)");
            return _cameraAnimation;
        }
    }
}
