/*
 * Animates a button on start: the button scales to one, then its child named Icon spins and
 * scales, then the button gets a punch scale. Start finds the icon and launches the coroutine,
 * which waits on tween callbacks between steps.
 */
using UnityEngine;
using System.Collections;

public class MultiPlayButton : MonoBehaviour 
{
	GameObject m_Icon;
	
	// Use this for initialization
	void Start () 
	{
		if (m_Icon == null)
		{
			m_Icon = transform.FindChild("Icon").gameObject;
		}
		StartCoroutine(IE_ScaleAction());
	}

	public IEnumerator IE_ScaleAction()
	{
		// Each awaited tween raises defferedMax, and its completion callback raises defferedCount,
		// so each loop waits until the two match.
		int defferedMax = 0;
		int defferedCount = 0;
		m_Icon.transform.localScale = Vector3.one * 1;
		defferedMax++;
		iTween.ScaleTo(	gameObject,
				iTween.Hash(
					"scale",	1.0f,
					"time",		0.5f,
					"easetype",		iTween.EaseType.easeOutBack,
					"oncomplete",	(System.Action)(() => {
						Debug.Log("OnComplete");
						++defferedCount;
					})
				));
		while (defferedCount < defferedMax)
		{
			yield return null;
		}
		defferedMax++;
		iTween.RotateTo(m_Icon,
			iTween.Hash(
			"z", 360f,
			"time",		0.5f,
			"easetype",		iTween.EaseType.easeOutBack
			));
		iTween.ScaleTo(m_Icon,
				iTween.Hash(
					"scale",	1.0f,
					"time",		0.5f,
					"easetype",		iTween.EaseType.easeOutBack,
					"oncomplete",	(System.Action)(() => {
						++defferedCount;
					})
				));
		while (defferedCount < defferedMax)
		{
			yield return null;
		}
		iTween.PunchScale(gameObject, Vector3.one * 1.2f , 0.3f);
	}
}
