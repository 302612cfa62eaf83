/*
 * Shows a level-up dialog whose text is a localized heading plus optional stamina and cost lines,
 * and which pops in and out with a 0.2-second scale tween. Open hides the background, collapses
 * the scale to zero and then calls the base open. OnOpened shows the button and background and
 * grows the dialog to full size. Close hides the background and shrinks the dialog back to zero.
 */
using UnityEngine;
using Message;

public class Menu_LevelUpDetailDialog : EX2D_GUIController
{
    [SerializeField]
    EX2D_Button forwardButton;

    [SerializeField]
    TextMesh descText;

    [SerializeField]
    exSprite bg;

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        Debug.Log("Button Pressed " + iButton.name);
        // Buttons are matched by GameObject name, so any button with the same name as
        // forwardButton also closes the dialog.
        if (iButton.name == forwardButton.name)
        {
            Close();
        }
    }

    public void Open(int increasedMaxAction, int increasedMaxCost)
    {
        if (bg)
            bg.renderer.enabled = false;

        // Starting at zero scale lets the OnOpened tween grow the dialog from nothing.
        transform.localScale = Vector3.zero;
        string descString = GameString.GetString(Ingame_msg.LEVELUP_DETAIL);
        // A line is added only for a positive increase: Open(3, 0) adds only the stamina line, and
        // Open(0, 0) leaves just the heading.
        if (increasedMaxAction > 0)
        {
            descString += string.Format(GameString.GetString(Ingame_msg.LEVELUP_DETAIL_STAMINA), increasedMaxAction.ToString());
        }

        if (increasedMaxCost > 0)
        {
            descString += string.Format(GameString.GetString(Ingame_msg.LEVELUP_DETAIL_COST), increasedMaxCost.ToString());
        }

        descText.text = descString;

        base.Open();
    }

    public override void OnOpened()
    {
        forwardButton.gameObject.SetActive(true);
        if (bg)
            bg.renderer.enabled = true;

        iTween.ScaleTo(this.gameObject, iTween.Hash(
                               "scale", Vector3.one,
                               "easetype", iTween.EaseType.easeOutBack,
                               "time", 0.2f,
                               "oncomplete", (System.Action)(() => { base.OnOpened(); })
                           ));
    }

    public override void Close(string animationName = "None")
    {
        if (bg)
            bg.renderer.enabled = false;

        iTween.ScaleTo(this.gameObject, iTween.Hash(
                               "scale", Vector3.zero,
                               "easetype", iTween.EaseType.easeOutBack,
                               "time", 0.2f,
                               "oncomplete", (System.Action)(() => { base.OnClosed(); })
                           ));
    }
}
