/*
 * Each of Init, Show, Hide and SetCount changes the count or the shown flag and then re-evaluates
 * activation. SetCount updates the text even while hidden, and a negative count keeps the badge
 * inactive too.
 */
using UnityEngine;

/// <summary>
/// 通知件数のバッジ。表示中でも件数が0なら出さない
/// </summary>
public class NotificationBadge : MonoBehaviour
{
	[SerializeField]
	private TextMesh m_CountText;

	private int m_Count;
	private bool m_IsShown;

	public void Init()
	{
		m_Count = 0;
		m_IsShown = false;
		UpdateView();
	}

	public void Show()
	{
		m_IsShown = true;
		UpdateView();
	}

	public void Hide()
	{
		m_IsShown = false;
		UpdateView();
	}

	public void SetCount(int count)
	{
		m_Count = count;
		if (m_CountText != null) {
			m_CountText.text = count.ToString();
		}
		UpdateView();
	}

	private void UpdateView()
	{
		gameObject.SetActive(m_IsShown && m_Count > 0);
	}
}
