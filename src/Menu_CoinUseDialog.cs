/*
 * Dialog that grows from zero scale when opened; on escape it runs a 0.2 second tween at full
 * scale and then calls Close with "None".
 */
using UnityEngine;

public class Menu_CoinUseDialog : Dialog
{
    public exSpriteFont CreditPrev;
    public exSpriteFont CreditNext;

	#region Open&Close
	protected override void PlayOpenAnimation (string animationName)
	{
		// OnOpened runs before the tween, so the dialog counts as opened while it is still
		// growing.
		OnOpened();
		this.transform.localScale = Vector3.zero;
		iTween.ScaleTo (this.gameObject, iTween.Hash ("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time",0.2f));
	}

	public override void OnEscape ()
	{
		Debug.Log("ONESCAPE");
		this.transform.localScale = Vector3.one;
		iTween.ScaleTo (this.gameObject, iTween.Hash ("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time",0.2f,"oncomplete","Close","oncompletetarget",gameObject,"oncompleteparams","None"));
	}

	public override void OnClosed ()
	{
		base.OnClosed ();
	}
	#endregion
}
