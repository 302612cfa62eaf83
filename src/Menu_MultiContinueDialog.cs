/*
 * Shows a dialog with forward and back buttons, hiding whichever button has no callback.
 * OnOpenWithAction stores the callbacks, text and flags, shrinks the dialog to zero and calls
 * Open. OnOpened then lays out the buttons, sizes the frame, may schedule an auto-forward and
 * scales the dialog in. A button press moves the chosen callback into onClose and closes. Close
 * scales out, restores the button layout and runs onClose once the animation ends.
 */
using UnityEngine;

public class Menu_MultiContinueDialog:EX2D_GUIController
{
	[SerializeField] EX2D_Button forwardButton;
	[SerializeField] EX2D_Button backButton;
	[SerializeField] TextMesh titleText;
	[SerializeField] TextMesh descText;
	[SerializeField] exSprite bg;
	[SerializeField] exSpriteBorder frame;
	[SerializeField] exSpriteAnimation loadingAnimation;
	[SerializeField] exSprite icon;


	/// <summary>
	/// Button positions are captured on first open, so centering a lone button can be undone later.
	/// </summary>
	Vector3 originForwardPos;
	Vector3 originBackPos;
	System.Action onForward, onBack;
	System.Action onClose;


	bool auto_forward;

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		Debug.Log("Button Pressed "+ iButton.name);

		// Buttons are matched by name, not by reference.
		if (iButton.name == forwardButton.name)
		{
			// The callback goes into onClose, so it runs only after the close animation finishes.
			onClose = onForward;
			Close();
		}
		else if (iButton.name == backButton.name)
		{
			onClose = onBack;
			Close();
		}
		// Both pending callbacks are cleared after any press. An auto-forward timer that fires
		// later therefore finds onForward null.
		onForward = null;
		onBack = null;
	}

	protected override void OnUpdateSub()
	{
	}

	public void OnOpenWithAction(System.Action onForward = null, System.Action onBack = null, string title = null, string description = null, bool autoforward = false, bool loadingAnim = false)
	{
		auto_forward = autoforward;

		// Both positions being zero is taken to mean they have not been captured yet.
		if (originForwardPos == Vector3.zero && originBackPos == Vector3.zero)
		{
			originForwardPos = forwardButton.transform.localPosition;
			originBackPos =	backButton.transform.localPosition;
		}

		if (bg)
		{
			bg.renderer.enabled = false;
		}
		loadingAnimation.gameObject.SetActive(loadingAnim);
		icon.gameObject.SetActive(!loadingAnim);

		// Starting at zero scale lets the tween in OnOpened grow the dialog from nothing.
		transform.localScale = Vector3.zero;
		this.onForward = onForward;
		this.onBack = onBack;
		descText.text = description;
		titleText.text = title;

		Open();
	}

	public override void OnOpened()
	{
		ResetButtonPosition();
		if (onForward == null)
		{
			forwardButton.gameObject.SetActive(false);
			// AddX(-x) sets x to 0, which centers the remaining button; for example, x = 60
			// becomes 0.
			backButton.transform.localPosition = backButton.transform.localPosition.AddX(-backButton.transform.localPosition.x);
		}

		if (onBack == null)
		{
			backButton.gameObject.SetActive(false);
			forwardButton.transform.localPosition = forwardButton.transform.localPosition.AddX(-forwardButton.transform.localPosition.x);
		}

		// The frame is short (105) when no button shows or auto-forward is on, and tall (170)
		// otherwise.
		if ((onForward == null && onBack==null) || auto_forward)
		{
			frame.height = 105;
			frame.Commit();
		}
		else
		{
			frame.height = 170;
			frame.Commit();
		}

		if (auto_forward)
		{
			// After 3 s this runs onForward, if it is still set, and then closes. Here the
			// callback runs before the close animation, not after.
			AIUtil.InvokeAfterSeconds(this, ()=> 
			{
					if (onForward != null)
								onForward();
					Close();
			}, 3.0f);
			forwardButton.gameObject.SetActive(!auto_forward);

		}

		if (bg)
		{
			bg.renderer.enabled = true;
		}

		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"easetype", iTween.EaseType.easeOutBack,
			"time", .2f,
			"oncomplete", (System.Action)delegate()
			{
				// The base open handling waits until the scale-in finishes.
				base.OnOpened();
			}
		));
	}


	public override void Close(string animationName = "None")
	{
		if (bg)
		{
			bg.renderer.enabled = false;
		}

		loadingAnimation.gameObject.SetActive(false);

		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"easetype", iTween.EaseType.easeOutBack,
			"time", .2f,
			"oncomplete", (System.Action)delegate()
			{
				ResetButtonPosition();
				base.OnClosed();

				if (onClose != null)
				{
					onClose();
					// onClose is cleared after it runs, so it fires once per close.
					onClose = null;
				}
			}
		));
	}

	void ResetButtonPosition()
	{
		forwardButton.transform.localPosition = originForwardPos;
		backButton.transform.localPosition = originBackPos;
		forwardButton.gameObject.SetActive(true);
		backButton.gameObject.SetActive(true);
	}
}
