/*
 * Subclass of EX2D_GUIController that passes its open, close and closed steps to the base class.
 * On open it moves itself to local zero, and for the "Default" animation it calls OnOpened at
 * once. Button presses are ignored.
 */
using UnityEngine;
using System.Collections.Generic;


public class Menu_Template : EX2D_GUIController
{
    public Menu_Template()
    {
    }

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

        // Other animation names don't call OnOpened here.
        if (animationName.Equals("Default"))
        {
            this.OnOpened();
        }
    }

    public override void OnOpened()
    {
		base.OnOpened();
    }

    protected override void PlayCloseAnimation(string animationName)
    {
		base.PlayCloseAnimation(animationName);
    }

    public override void OnClosed()
    {
		base.OnClosed();
    }

    public override void OnButtonPressed(EX2D_Button iButton)
    {
		switch(iButton.name)
        {
            default:
                break;
        }
    }

    private static Dictionary<string, int> bue;
}
