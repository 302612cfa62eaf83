/*
 * A menu screen built like the picture book menu: its lifecycle overrides only call the base
 * controller. When a button is touched, "Kuma" opens the developer site through Native, "Close"
 * routes to the empty OnEscape, and every other name falls through.
 */
using UnityEngine;

using Message;

public class Menu_PlayerDetail : EX2D_GUIController
{	
	public override void Open(string animationName)
	{
		base.Open(animationName);
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
	}

	public override void Close(string animationName)
	{
		base.Close(animationName);
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	protected override void OnUpdateSub()
	{
		base.OnUpdateSub();
	}

	public void UpdateLeftTime()
	{
	}
	
	public override void OnEscape()
	{
	}

	public override void OnButtonTouched(EX2D_Button iButton)
	{
		// Base handling runs first for every button, whatever its name.
		base.OnButtonTouched(iButton);

		switch (iButton.name)
		{
			// little menu.
			case "Option":
				break;

			case "Shop":
				break;

			case "Rank":
				break;

			case "Friend":
				break;

			case "Help":
				break;
			
			case "Kuma":
				Native.goDeveloperSite();
				break;
			
			case "Close":
				OnEscape();
				break;

			default :
				break;
		}
	}
}
