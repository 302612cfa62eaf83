/*
 * Finds the MainIcon and SubIcon children once in Init and then lets callers show or hide each
 * one. Until Init has found a child, its setter does nothing.
 */
using UnityEngine;

public class CharacerSelectIcon : MonoBehaviour
{
	/* member vars */
	private GameObject			m_MainIcon;
	private GameObject			m_SubIcon;

	/* member methods */
	public void Init()
	{
		Transform thisTramsform = this.transform;
		if (thisTramsform == null) {
			return;
		}

		Transform main = thisTramsform.FindChild("MainIcon");
		if (main != null) {
			m_MainIcon = main.gameObject;
		}

		Transform sub = thisTramsform.FindChild("SubIcon");
		if (sub != null) {
			m_SubIcon = sub.gameObject;
		}

		// Both icons start hidden only when both children exist. If just one is found, it keeps
		// whatever active state it already had.
		if (m_MainIcon != null
		 && m_SubIcon != null) {
			m_MainIcon.SetActive(false);
			m_SubIcon.SetActive(false);
		}
	}

	public void SetActiveMainIcon(bool active)
	{
		if (m_MainIcon != null) {
			m_MainIcon.SetActive(active);
		}
	}

	public void SetActiveSubIcon(bool active)
	{
		if (m_SubIcon != null) {
			m_SubIcon.SetActive(active);
		}
	}
}
