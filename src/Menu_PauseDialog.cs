/*
 * Pause dialog that reports itself opened immediately, then scales from zero to full size over 0.2
 * seconds with an easeOutBack overshoot. Escape, open and close are left to Dialog.
 */
using UnityEngine;

public class Menu_PauseDialog : Dialog {
	#region fields & properties
	public bool IsOnEscape = false;
	#endregion fields & properties


	#region publicmethod
	protected override void PlayOpenAnimation(string animationName)
	{
		OnOpened();

		transform.localScale = Vector3.zero;

		iTween.ScaleTo( gameObject,
						iTween.Hash(
									"scale",      	Vector3.one,
									"easetype",  	iTween.EaseType.easeOutBack,
									"time",       	0.2f
						)
		);
	}

	public override void OnEscape()
	{
		base.OnEscape();
	}

	public override void Open(string animationName)
	{
		base.Open(animationName);
	}

	public override void Close(string animationName)
	{
		base.Close(animationName);
	}
	#endregion publicmethod

	#region privatemethod
	#endregion privatemethod
}
