/*
 * Slides a list row in from x 1000 to 0, or back out, with iTween, staggering rows by index, and
 * reports through IsAnimation whether a slide is running.
 */
using UnityEngine;

public class ListItemBase : MonoBehaviour
{
  private float m_Offset_x;      // オフセット
  private bool m_IsAnimation;

  private readonly float ANIMATION_START_X = 1000f;
  private float m_DelayRate = 0.05f;
  private float m_Time = 0.2f;

  /// <summary>
  /// リストアイテムを開けるアニメーション
  /// </summary>
  /// <param name="delay_index"></param>
  public void OpenAnimation(int delay_index, float default_delay = 0f)
  {
    // 画面解像度変更でアニメーションするまでに移動位置がずれるため
    // ここで再配置をかける
    var orientationHandler = GetComponent<OrientationHandler>();
    if (orientationHandler != null)
    {
      orientationHandler.Reposition();
    }

    m_IsAnimation = true;
    m_Offset_x = ANIMATION_START_X;

    // Row n starts after default_delay + n × 0.05 s and moves for 0.2 s, so row 3 with no base
    // delay starts at 0.15 s.
    iTween.ValueTo(this.gameObject, iTween.Hash(
      "id",         "lsitopen_animation",
      "from",       m_Offset_x,
      "to",         0f,
      "delay",      default_delay + delay_index * m_DelayRate,
      "time",       m_Time,
      "onupdate",   (System.Action<float>)((x) =>
        {
          // Each tween value is written to the transform's x through SetX.
          m_Offset_x = x;
          transform.SetX(m_Offset_x); // 座標更新
        }),
      "oncomplete", (System.Action)(() =>
        {
          m_IsAnimation = false;
        })
      ));
  }

  /// <summary>
  /// リストアイテムを閉じるアニメーション
  /// </summary>
  /// <param name="delay_index"></param>
  public void CloseAnimation(int delay_index, float default_delay = 0f)
  {
    m_IsAnimation = true;
    m_Offset_x = 0;

    // Same timing as opening, but from 0 out to 1000 and without a tween id.
    iTween.ValueTo(this.gameObject, iTween.Hash(
      "from",       m_Offset_x,
      "to",         ANIMATION_START_X,
      "delay",      default_delay + delay_index * m_DelayRate,
      "time",       m_Time,
      "onupdate",   (System.Action<float>)((x) =>
        {
          m_Offset_x = x;
          transform.SetX(m_Offset_x); // 座標更新
        }),
      "oncomplete", (System.Action)(() =>
        {
          m_IsAnimation = false;
        })
      ));
  }

  /// <summary>
  /// アニメーション中かどうか
  /// </summary>
  public bool IsAnimation
  {
    get { return m_IsAnimation; }
    // The public setter lets callers change the flag without running a tween.
    set { m_IsAnimation = value; }
  }

  private void Awake()
  {
  }
}
