/*
 * A panel whose open and close play the named transition animation after the base behaviour.
 * Whatever button is pressed, the handler ends by closing this panel with "RightOut" and opening
 * Menu_Opening with "RightIn". Apart from that, the named cases do nothing, and "Close" only calls
 * the empty OnEscape.
 */
using UnityEngine;
using LitJson;


public class Menu_Debug : EX2D_GUIController {
	public override void Open (string animationName) {
		base.Open (animationName);
	}
	
	protected override void PlayOpenAnimation (string animationName) {
		base.PlayOpenAnimation (animationName);
		
		
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}
	
	public override void OnOpened () {
		base.OnOpened ();
	}
	
	protected override void PlayCloseAnimation (string animationName) {
		base.PlayCloseAnimation (animationName);

		
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public override void OnClosed () {
		base.OnClosed ();
	}

	public override void OnButtonPressed (EX2D_Button iButton) {
		switch (iButton.name) {
		case "Close":
			OnEscape();
			break;
		case "AddRank":
			break;
		case "SubRank":
			break;
		case "AllClear":
			break;
		
		case "AddCredit10":
			break;
		case "AddCredit20":
			break;
		case "ClearLoginRoulette":
			break;

		case "ForceCredit1":
			break;
		default:
			break;
		}
			Close("RightOut");
			GUIManager.GetMenu<Menu_Opening>().Open("RightIn");
	}

	public override void OnEscape() {
	}

	protected override bool OnTouchEnded(Vector3 inputPosition) {
		return base.OnTouchEnded(inputPosition);
	}
}
