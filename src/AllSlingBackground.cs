/*
 * Slides the background horizontally: Show puts the anchor's relative X offset back to zero at
 * once, while Hide tweens it from 0 to 2 over half a second and returns a matching wait for
 * coroutines.
 */
using System.Collections;
using UnityEngine;

public class AllSlingBackground : MonoBehaviour
{
	const float hidingDuration = 0.5f;

	GUIAnchor _anchor;

	public void Show()
	{
		_anchor.RelativeOffset = _anchor.RelativeOffset.XReplacedBy(0f);
	}

	public YieldInstruction Hide()
	{
		iTween.ValueTo(
			gameObject,
			new Hashtable {
				{ "from", 0f },
				{ "to", 1.0f },
				{ "time" , hidingDuration },
				{ "onupdate", "HidingUpdate" }
			}
		);
		return new WaitForSeconds(0.50f);
	}

	void Awake()
	{
		_anchor = GetComponent<GUIAnchor>();
	}

	void HidingUpdate(float t)
	{
		// t runs from 0 to 1, so the X offset goes from 0 to 2; at t = 0.5 it is 1.
		_anchor.RelativeOffset = _anchor.RelativeOffset.XReplacedBy(2f * t);
	}
}
