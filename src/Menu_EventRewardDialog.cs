/*
 * Shows a reward popup that scales in and out with iTween. Open hides the background, shrinks the
 * panel to zero and fills the title, shadow and message before calling base.Open. OnOpened plays a
 * sound, emits particles, shows the button and background, and scales the panel to full size,
 * calling base.OnOpened only when that tween ends. The forward button runs Close, which scales the
 * panel back down and then calls base.OnClosed.
 */
using System;
using UnityEngine;

public class Menu_EventRewardDialog : EX2D_GUIController
{
    [SerializeField]
    ParticleSystem effect;
    [SerializeField]
    TextMesh title;
    [SerializeField]
    TextMesh titleShadow;

    [SerializeField]
    EX2D_Button forwardButton;

    [SerializeField]
    TextMesh descText;

    [SerializeField]
    exSprite bg;

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        Debug.Log("Button Pressed " + iButton.name);
        if (iButton.name == forwardButton.name)
        {
            Close();
        }
    }


    public void Open(EventRewardModel reward)
    {

        if (bg)
        {
            bg.renderer.enabled = false;
        }


        this.transform.localScale = Vector3.zero;

        this.title.text = reward.title;
        titleShadow.text = reward.title;

        // Literal backslash-n and <BR> become newlines and <CM> becomes a comma, so "A<CM>B<BR>C"
        // turns into "A,B" followed by a new line with "C".
        this.descText.text = reward.message.Replace("\\n", "\n").Replace("<BR>", "\n").Replace("<CM>", ",");

        base.Open();
    }

    public override void OnOpened()
    {
        Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.RewardGet);
        
        effect.Emit(100);
        this.forwardButton.gameObject.SetActive(true);

        if (bg)
        {
            bg.renderer.enabled = true;
        }

        // base.OnOpened runs from the tween's oncomplete callback, 0.2 seconds later, not at once.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f, "oncomplete", (Action)(() => { base.OnOpened(); })));
    }


    /// <summary>
    /// animationName is ignored. base.Close is not called; base.OnClosed runs after the 0.2-second
    /// shrink.
    /// </summary>
    public override void Close(string animationName = "None")
    {
        if (bg)
        {
            bg.renderer.enabled = false;
        }

        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f, "oncomplete", (Action)(() => { base.OnClosed(); })));
    }
}
