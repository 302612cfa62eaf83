/*
 * Shows a target character's name and a localized weak-types label, and plays that character's
 * Libra arrow while the panel is shown.
 */
using UnityEngine;
using Message;

public class Menu_Libra : EX2D_GUIController
{
    CharacterBase character;

    [SerializeField]
    TextMesh nameText;

    [SerializeField]
    TextMesh weakText;

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        if (iButton.name == "Close_Button")
        {
            Close();
        }
    }

    public void Show(CharacterBase target)
    {
        character = target;
        nameText.text = character.DisplayName;
        weakText.text = GameString.GetString(Ingame_msg.WEAKTYPES) + ":";

        character.UI.LibraArrow.Play();
        Open();
    }

    public override void OnOpened()
    {
        base.OnOpened();
    }

    public override void OnClosed()
    {
        // Until Show has been called, character is null and there is no arrow to stop.
        if (character != null)
        {
            character.UI.LibraArrow.Stop();
        }
        base.OnClosed();
    }
}
