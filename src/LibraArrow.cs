/*
 * Animates a marker arrow above a character's HP ring. Initialize parents it to the ring; Update
 * bobs it down from its start height along a curve and turns it about the y axis toward the battle
 * camera; Play and Stop show and hide it by scale.
 */
using UnityEngine;

[RequireComponent(typeof(exSprite))]
public class LibraArrow : MonoBehaviour
{
  /// <summary>
  /// 上下に動く矢印のアニメーションを構成するカーブ
  /// </summary>
  [SerializeField] private AnimationCurve curve;
  /// <summary>
  /// 上下に動く距離の基準
  /// 初期化時に生成するもの
  /// </summary>
  private Vector3 offsetVector;
  /// <summary>
  /// 上下に動くスピード
  /// </summary>
  [SerializeField] private float speed = 1.0f;
  /// <summary>
  /// 移動距離の大きさを求める係数
  /// </summary>
  [SerializeField] private float distance = 0.5f;

  /// <summary>
  /// ターゲットの取得
  /// </summary>
  /// <param name="target">Target.</param>
  public void Initialize(CharacterBase target)
  {
    // コライダーの取得
    float radius = target.GetComponent<SphereCollider>().radius * 2.5f;

    // ターゲット座標を原点に矢印の表示座標を決定
    transform.parent = target.UI.HpRing.transform;
    // The height is 2.5 times the target's sphere collider radius, measured in the ring's local
    // space.
    transform.localPosition = Vector3.zero + Vector3.up * radius;

    offsetVector = transform.localPosition;
  }

  private void Update()
  {
    if (IsPlaying)
    {
      // The curve is sampled over a 0..1 cycle that repeats every 1/speed seconds. With distance
      // 0.5, a curve value of 1 puts the arrow 0.5 below its start.
      float heightParam = curve.Evaluate(Time.time * speed % 1);
      transform.localPosition = (offsetVector + Vector3.down * heightParam * distance);

      var rot = Quaternion.LookRotation(Singleton<BattleManager>.I.BattleCamera.transform.position - transform.position);
      // Only the yaw is kept, so the arrow stays upright while facing the camera.
      transform.eulerAngles = new Vector3(0, rot.eulerAngles.y, 0);
    }
  }

  /// <summary>
  /// 矢印表示ON
  /// </summary>
  public void Play()
  {
    transform.localScale = Vector3.one;
    IsPlaying = true;
  }

  /// <summary>
  /// 矢印表示OFF
  /// </summary>
  public void Stop()
  {
    transform.localScale = Vector3.zero;
    IsPlaying = false;
  }

  public bool IsPlaying { get; private set; }
}
