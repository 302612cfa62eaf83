/*
 * Offers Google Play Games sign-in in a dialog that opens with "UpIn". The login button checks
 * Play Services: if they are available it starts native sign-in, otherwise it shows a
 * not-installed message. Every exit ends in OnEscape's "DownOut" close, and OnClosed then runs the
 * callback passed to OpenGoogleGameServiceDialog.
 */
using System;
using UnityEngine;

public class Menu_GooglePlayGamesDialog : EX2D_GUIController
{
	private Action onClosed;

	[SerializeField] private EX2D_Button buttonLogin;

	[SerializeField] private EX2D_Button buttonClose;
	
	/// <summary>
	/// Button handlers are bound in Awake, so they are ready before the dialog can open.
	/// </summary>
	private void Awake()
	{
		this.buttonLogin.SetOnPressedDelegate(new OnButtonPressedDelegate(this.OnButtonLoginPressed));
		this.buttonClose.SetOnPressedDelegate(new OnButtonPressedDelegate(this.OnButtonClosePressed));
	}

	public void OpenGoogleGameServiceDialog(Action onClosed)
	{
		this.onClosed = onClosed;
		this.Open("UpIn");
	}

	private void OnButtonLoginPressed(EX2D_Button btn)
	{
		if (this.CheckGoogleServiceAppIsInstalled())
		{
			this.GoGoogleSignin();
		}
		else
		{
			// The panel ignores input while the message is up; dismissing the message restores
			// input and then closes the panel.
			base.ControllerEnabled = false;
			Dialog.Open("None", GameString.GetString(Message.Common_msg.GOOGLE_PLUS_SERVICE_APP_NOT_INSTALLED), EX2D_DialogType.OK, delegate(EX2D_DialogButtonType btnType)
			{
				base.ControllerEnabled = true;
				this.OnEscape();
			});
		}
	}

	private void OnButtonClosePressed(EX2D_Button btn)
	{
		this.OnEscape();
	}

	private bool CheckGoogleServiceAppIsInstalled()
	{
		return NetworkNative.isGooglePlayServicesAvailable();
	}

	private void GoGoogleSignin()
	{
		// The panel closes right after sign-in starts, without waiting for the outcome.
		Native.goGooglePlayGamesSignIn();
		this.OnEscape();
	}

	public override void OnEscape()
	{
		this.Close("DownOut");
	}

	public override void OnClosed()
	{
		// The callback is not cleared, so it runs again on every later close unless it is
		// replaced.
		if (this.onClosed != null)
		{
			this.onClosed();
		}
		base.OnClosed();
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(base.gameObject, animationName);
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(base.gameObject, animationName);
	}
}
