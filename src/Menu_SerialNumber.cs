/*
 * Menu controller that hands opening, closing, animations and per-frame updates to the base
 * EX2D_GUIController. Among the touched buttons, "Kuma" calls Native.goDeveloperSite and "Close"
 * calls OnEscape, while the other named cases take no action.
 */
using UnityEngine;

public class Menu_SerialNumber : EX2D_GUIController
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

	public override void OnClosed ()
	{
		base.OnClosed ();
	}

	protected override void OnUpdateSub ()
	{
		base.OnUpdateSub ();
	}

	public void UpdateLeftTime()
	{
	}

	public override void OnEscape()
	{
	}

	// ボタンをタッチしたら呼ばれます
	public override void OnButtonTouched(EX2D_Button iButton)
	{
		base.OnButtonTouched( iButton );

		switch ( iButton.name ){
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
		}
    }
}
