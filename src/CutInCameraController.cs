/*
 * Swaps the Animator's controller by motion type, loading it from a path built from the enum name.
 * Play restarts the "New State" state from time zero on every layer.
 */
using UnityEngine;

public class CutInCameraController : MonoBehaviour
{
  private Animator _animator;

  public void ChangeMoitonType(CutInCameraMoitonType motionType)
  {
    var path = string.Format("Model/CutIn/{0}CutInCameraAnimatorController", motionType);
    _animator.runtimeAnimatorController = UnityUtils.LoadAsset<RuntimeAnimatorController>(path, true);
  }

  public void Play()
  {
    if (_animator)
    {
      _animator.Play(AnimatorHashes.GetHash("New State"), -1, 0f);
    }
  }

  void Awake()
  {
    _animator = this.GetComponent<Animator>(true);
  }
}
