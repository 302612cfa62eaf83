using UnityEngine;

/// <summary>
/// 縦スクロールの位置を示すスライダー。つまみを上端と下端の間で動かす
/// </summary>
public class VerticalSlider : MonoBehaviour
{
	[SerializeField]
	private Transform m_Thumb;
	[SerializeField]
	private float m_TopY;
	[SerializeField]
	private float m_BottomY = -300f;

	/// <summary>
	/// 0 puts the thumb at the top and 1 at the bottom; values outside are clamped.
	/// </summary>
	public void SetSliderPosition(float position)
	{
		m_Thumb.localPosition = m_Thumb.localPosition.MergeY(Mathf.Lerp(m_TopY, m_BottomY, Mathf.Clamp01(position)));
	}
}
