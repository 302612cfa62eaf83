/*
 * Dialog with disintegration, box extension and cancel buttons whose actions the caller supplies
 * through SetDelegates. Each button, and the back key for cancel, calls its stored action only
 * when one is set, and Reset clears all three. The BoxExtend component is pointed at this
 * controller in Awake and can be repointed with SetParentGUIController. It receives
 * bgMaskColliderLayer each time the dialog opens.
 */
using System;
using UnityEngine;

public class Menu_BoxFullDialog : EX2D_GUIController
{
	[SerializeField]
	private EX2D_Button buttonDisintegration;

	[SerializeField]
	private EX2D_Button buttonBoxExtend;

	[SerializeField]
	private EX2D_Button buttonCancel;

	private Action onButtonDisintegrationPressed;

	private Action onButtonBoxExtendPressed;

	private Action onButtonCancelPressed;

	/// <summary>
	/// Copied to the BoxExtend component in OnOpened, so a change takes effect on the next open.
	/// </summary>
	public LayerMaskDef bgMaskColliderLayer = LayerMaskDef.GUI;

	private void Awake()
	{
		buttonDisintegration.SetOnPressedDelegate(OnButtonDisintegrationPressed);
		buttonBoxExtend.SetOnPressedDelegate(OnButtonBoxExtendPressed);
		buttonCancel.SetOnPressedDelegate(OnButtonCancelPressed);
		buttonBoxExtend.GetComponent<BoxExtend>().SetGUIControler(this);
	}

	public void SetDelegates(Action onButtonDisintegrationPressed, Action onButtonBoxExtendPressed, Action onButtonCancelPressed)
	{
		this.onButtonDisintegrationPressed = onButtonDisintegrationPressed;
		this.onButtonBoxExtendPressed = onButtonBoxExtendPressed;
		this.onButtonCancelPressed = onButtonCancelPressed;
	}

	public void SetParentGUIController(EX2D_GUIController guiController)
	{
		buttonBoxExtend.GetComponent<BoxExtend>().SetGUIControler(guiController);
	}

	/// <summary>
	/// The back key acts as the cancel button. With no cancel delegate set it does nothing, and
	/// base.OnEscape is not called.
	/// </summary>
	public override void OnEscape()
	{
		if (onButtonCancelPressed != null)
		{
			onButtonCancelPressed();
		}
	}

	/// <summary>
	/// Runs the base animation handling, then also plays the named animation on this object through
	/// EX2D_GUITransition; closing works the same way.
	/// </summary>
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

	public override void OnOpened()
	{
		base.OnOpened();
		buttonBoxExtend.GetComponent<BoxExtend>().bgMaskColliderLayer = bgMaskColliderLayer;
	}

	public void Reset()
	{
		onButtonDisintegrationPressed = null;
		onButtonBoxExtendPressed = null;
		onButtonCancelPressed = null;
	}

	private void OnButtonDisintegrationPressed(EX2D_Button btn)
	{
		if (onButtonDisintegrationPressed != null)
		{
			onButtonDisintegrationPressed();
		}
	}

	private void OnButtonBoxExtendPressed(EX2D_Button btn)
	{
		if (onButtonBoxExtendPressed != null)
		{
			onButtonBoxExtendPressed();
		}
	}

	private void OnButtonCancelPressed(EX2D_Button btn)
	{
		if (onButtonCancelPressed != null)
		{
			onButtonCancelPressed();
		}
	}
}
