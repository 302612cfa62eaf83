/*
 * Shows a turn banner. Opening with "player" or "enemy" activates the matching sprite, hides the
 * other one and stores it as the current effect. The sprite is placed at local x 600 and slid by
 * iTween to x 0 over 1.5 seconds with a bounce ease; time scale is ignored, so it still plays when
 * the game is slowed or paused. When that slide completes, OnFinishLogoSlide moves it on to x
 * -700. Closing runs the base close and then OnClosed at once, with no close animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Menu_Effect : EX2D_GUIController
{
	//VS
	public exSprite m_PlayerTurn;
	public exSprite m_EnemyTurn;

	/// <summary>
	/// Sprite picked by the last PlayOpenAnimation, and the object both slide tweens move. An
	/// animation name other than "player" or "enemy" leaves the previous value in place.
	/// </summary>
	private exSprite m_CurrentEffect;

	//============================
	#region Public Methods
	//============================

	public override void Open (string animationName) {
		base.Open (animationName);
	}

	public override void Close (string animationName) {
		base.Close (animationName);
	}

	protected override void PlayOpenAnimation (string animationName)
	{
		base.PlayOpenAnimation (animationName);
		gameObject.transform.localPosition = Vector3.zero;
		if( animationName.Equals( "player" ) )
		{
			m_PlayerTurn.gameObject.SetActive( true );
			m_CurrentEffect = m_PlayerTurn;
			m_EnemyTurn.gameObject.SetActive( false );
		}
		else if( animationName.Equals( "enemy" ) )
		{
			m_EnemyTurn.gameObject.SetActive( true );
			m_CurrentEffect = m_EnemyTurn;
			m_PlayerTurn.gameObject.SetActive( false );
		}

		// Start off to the right at x 600; z stays -10 through both slides, and any earlier
		// rotation is cleared.
		m_CurrentEffect.gameObject.transform.localPosition = new Vector3( 600.0f, 0.0f, -10.0f );
		m_CurrentEffect.gameObject.transform.localRotation = Quaternion.Euler( Vector3.zero );

		iTween.MoveTo(m_CurrentEffect.gameObject, iTween.Hash("ignoretimescale", true, "position", new Vector3( 0.0f, 0.0f, -10.0f ), "time", 1.5f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeOutBounce, "oncompletetarget", this.gameObject, "oncomplete", "OnFinishLogoSlide" ) );

	}

	private void OnFinishLogoSlide()
	{
		// Second leg, from the centre to x -700 with the same timing and ease. The completion
		// callback names this method again, so each completion starts another 1.5-second tween to
		// the same point.
		iTween.MoveTo(m_CurrentEffect.gameObject, iTween.Hash("ignoretimescale", true, "position", new Vector3( -700.0f, 0.0f, -10.0f ), "time", 1.5f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeOutBounce, "oncompletetarget", this.gameObject, "oncomplete", "OnFinishLogoSlide" ) );
	
	}

	public override void OnOpened ()
	{
		base.OnOpened ();

	}

	protected override void PlayCloseAnimation (string animationName)
	{
		base.PlayCloseAnimation (animationName);
		// No close animation runs here; OnClosed follows the base close immediately.
		OnClosed ();
	}

	public override void OnClosed ()
	{
		base.OnClosed ();
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch( iButton.name )
		{
		default:
			break;
		}
	}
	private IEnumerator Wait()
	{
		yield return new WaitForSeconds(3f);
	}

	private void CloseMySelf()
	{
		GUIManager.Close<Menu_Effect> ("None");
	}
	//============================
	#endregion
	//============================
}
