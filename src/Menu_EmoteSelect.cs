/*
 * Slide-out emote panel used in battle. The open/close button toggles between Show and Hide. These
 * animate the anchor's pixel offset between zero and 391 pixels on x with an iTween value tween,
 * and mirror the button sprite so it points the other way. Every other button maps, by its index
 * in emoteButtons, to PlayerEmoteHandler.Emote with that same index. Awake fills the labels from
 * the handler's messages, so the handler singleton must already exist when this menu wakes. Lock
 * greys out and disables the toggle, hiding the panel first when locking.
 */
using UnityEngine;
using System;
using System.Collections;

public class Menu_EmoteSelect : EX2D_GUIController
{
    #region Private Fields
    [SerializeField] private GUIAnchor anchor;
    [SerializeField] private EX2D_Button openCloseButton;
    [SerializeField] private EX2D_Button[] emoteButtons;

    [SerializeField] private TextMesh[] emoteTexts;
    [SerializeField] private TextMesh     titleText;

    private bool forceLocked = false;

    /// <summary>
    /// Anchor offset of the fully shown panel; the hidden panel sits at Vector3.zero.
    /// </summary>
    private Vector3 showPixelOffset = new Vector3(391.0f, 0, 0);
    #endregion

    #region Public Properties
    /// <summary>
    /// Counts the Show calls that got past the forceLocked check.
    /// </summary>
    public int OpenCount { get; private set; }
    #endregion

    #region Public Methods
    public override void OnButtonPressed(EX2D_Button iButton)
    {
        Debug.Log("Button Pressed " + iButton.name);

        // After toggling, the open/close button still falls through to the emote lookup below;
        // IndexOf gives -1 for it, which no case matches.
        if (iButton == openCloseButton)
        {
            if (IsShowing)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        if (Singleton<PlayerEmoteHandler>.I == null)
        {
            return;
        }

        // Holds the first status ring's player in co-op and the active player on the user's turn;
        // in versus mode on the other side's turn it stays 0.
        int targetPlayerId = 0;
        PlayerEmoteHandler emoteHandler = Singleton<PlayerEmoteHandler>.I;
        if(Singleton<DataTransferManager>.I.CoopMode) {
            targetPlayerId = GUIManager.GetMenu<Menu_FaceInGame>().StatusRings[0].Player.Id;
        } else {
            if (Singleton<BattleManager>.I.IsUserTurn)
            {
                targetPlayerId = Singleton<BattleManager>.I.ActivePlayerId;
            }
        }
        // Indices 0 to 11 emit the emote with the same number; -1 (button not in the array) and
        // anything above 11 emit nothing.
        int emoteNumber = Array.IndexOf(emoteButtons, iButton);
        switch (emoteNumber)
        {
        case 0: emoteHandler.Emote(0); break;
        case 1: emoteHandler.Emote(1); break;
        case 2: emoteHandler.Emote(2); break;
        case 3: emoteHandler.Emote(3); break;
        case 4: emoteHandler.Emote(4); break;
        case 5: emoteHandler.Emote(5); break;
        case 6: emoteHandler.Emote(6); break;
        case 7: emoteHandler.Emote(7); break;
        case 8: emoteHandler.Emote(8); break;
        case 9: emoteHandler.Emote(9); break;
        case 10: emoteHandler.Emote(10); break;
        case 11: emoteHandler.Emote(11); break;
        }

    }

    public override void OnOrientationChanged(OrientationManager.Orientation orientation)
    {

    }
    #endregion

    private void Awake()
    {
        // Label i shows message i, so emoteTexts must be ordered like the handler's messages.
        for (int i = 0; i < emoteTexts.Length; i++)
        {
            emoteTexts[i].text = Singleton<PlayerEmoteHandler>.I.GetEmoteMessage(i);
        }
    }

    protected override void OnUpdateSub()
    {
    }


    public void Show()
    {
        if (forceLocked)
        {
            return;
        }

        // Stopping the running slide keeps a reversed tween from fighting it; the new tween always
        // restarts at t = 0 from the fully hidden end, even if the previous slide was cut short.
        iTween.Stop(gameObject);
        IsShowing = true;
        OpenCount++;

        // Scale x -1 mirrors the toggle sprite; Commit makes the new scale take effect.
        openCloseButton.GetComponent<exSprite>().scale = new Vector2(-1.0f, 1.0f);
        openCloseButton.GetComponent<exSprite>().Commit();

        Hashtable tween = new Hashtable();
        tween["from"] = 0.0f;
        tween["to"] = 1.0f;
        tween["speed"] = 5.0f;
        // iTween feeds the eased t from 0 to 1; at t = 0.5 the offset is (195.5, 0, 0).
        tween["onupdate"] = new Action<float>(t =>
            {
                anchor.PixelOffset = Vector3.Lerp(Vector3.zero, showPixelOffset, t);
            });
        tween["easetype"] = iTween.EaseType.easeInOutCubic;

        iTween.ValueTo(gameObject, tween);
    }

    public void Hide()
    {
        if (!IsShowing)
        {
            return;
        }

        iTween.Stop(gameObject);
        IsShowing = false;

        openCloseButton.GetComponent<exSprite>().scale = new Vector2(1.0f, 1.0f);
        openCloseButton.GetComponent<exSprite>().Commit();

        Hashtable tween = new Hashtable();
        tween["from"] = 0.0f;
        tween["to"] = 1.0f;
        tween["speed"] = 5.0f;
        tween["onupdate"] = new Action<float>(t =>
            {
                // Same tween as Show with the ends swapped: t = 0 is fully shown, t = 1 is hidden.
                anchor.PixelOffset = Vector3.Lerp(showPixelOffset, Vector3.zero, t);
            });
        tween["easetype"] = iTween.EaseType.easeInOutCubic;

        iTween.ValueTo(gameObject, tween);
    }

    /// <summary>
    /// Passing false only re-enables the button and removes the grey; it does not reopen the panel.
    /// </summary>
    public void Lock(bool active)
    {
        if (IsShowing && active)
        {
            Hide();
        }

        openCloseButton.SetGrayScale(active);
        openCloseButton.ButtonEnable = !active;
    }

    public bool IsShowing { get; private set; }

    public void OnTurnMain()
    {
    }

    public void OnTurnEnd()
    {
        // At turn end the panel is hidden if open and the toggle is disabled.
        Lock(true);
    }
}
