/*
 * Drives the retire result screen. Opening it with the "Default" animation drops the game over
 * logo from local y 550 to y 150 with a bouncing ease over 1.5 seconds. When the drop ends, iTween
 * calls OnFinishLogoSlide by name on this GameObject, which tilts the logo to 20 degrees about z
 * in 0.2 seconds. Both tweens ignore the time scale, so they still play while Time.timeScale is
 * zero.
 */
using UnityEngine;

public class Menu_RetireResult : EX2D_GUIController
{
	public exSprite GameOverLogo;

	public override void Open(string animationName)
	{
		base.Open(animationName);

	}

	public override void Close(string animationName)
	{
		base.Close(animationName);

	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);

		gameObject.transform.localPosition = Vector3.zero;

		if( animationName.Equals("Default") )
		{
			GameOverLogo.gameObject.transform.localPosition = new Vector3( 0, 550, 5 );
			// Clears any tilt left from an earlier opening, so every drop starts upright.
			GameOverLogo.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
			
			iTween.MoveTo(
				GameOverLogo.gameObject,
				iTween.Hash(
					"ignoretimescale", true,
					"position", new Vector3( 0, 150, 5 ),
					"time", 1.5f,
					"delay", 0f,
					"islocal", true,
					"easetype", iTween.EaseType.easeOutBounce,
					"oncompletetarget", this.gameObject,
					"oncomplete", "OnFinishLogoSlide"
					)
			);
		}
    }

	private void OnFinishLogoSlide()
	{
		GameOverLogo.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		iTween.RotateTo(
			GameOverLogo.gameObject,
			iTween.Hash(
				"ignoretimescale", true,
				"rotation", new Vector3(0, 0, 20),
				"time", 0.2f,
				"islocal", true,
				"oncompletetarget", this.gameObject,
				"oncomplete", "OnFinishLogoRotate"
				)
			);
	}

	public override void OnOpened()
	{
		base.OnOpened();
    }

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);

		// Closing adds no transition of its own, so OnClosed runs straight after the base call.
		OnClosed();
	}

	public override void OnClosed ()
	{
		base.OnClosed ();
	}
    // オブジェクト内のボタンが押されたら呼ばれます
    public override void OnButtonPressed(EX2D_Button iButton)
    {
		switch (iButton.name)
		{
		}
	}
}
