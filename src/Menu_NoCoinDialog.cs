/*
 * Replaces the dialog's open animation with a 0.2 s scale-up from zero. On escape it starts a
 * tween and then calls Close("None") by message on the game object.
 */
using UnityEngine;

public class Menu_NoCoinDialog : Dialog {

	protected override void PlayOpenAnimation (string animationName)
	{
		// The opened handling runs at once, before the scale tween starts.
		OnOpened();

		transform.localScale = Vector3.zero;

		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"easetype", iTween.EaseType.easeOutBack,
			"time", .2f
		));
	}

	public override void OnEscape ()
	{
		Debug.Log("ONESCAPE");
		transform.localScale = Vector3.one;
		// The tween goes from scale one to one, so nothing visibly changes. It only delays Close
		// by 0.2 s.
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"easetype", iTween.EaseType.easeOutBack,
			"time", .2f,
			"oncomplete", "Close",
			"oncompletetarget", gameObject,
			"oncompleteparams", "None"
		));
	}

	public override void OnClosed ()
	{
		base.OnClosed();
	}

}
