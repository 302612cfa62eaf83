/*
 * Dialog that calls OnOpened first, then pops in from zero scale over 0.2 seconds.
 */
using UnityEngine;

public class Menu_Dialog : Dialog {
	
	protected override void PlayOpenAnimation(string animationName) {
		OnOpened();
		transform.localScale = Vector3.zero;
		iTween.ScaleTo(gameObject, iTween.Hash(
		"scale", Vector3.one,
		"easetype", iTween.EaseType.easeOutBack,
		"time", 0.2f));
		
	}
	
}
