/*
 * Shows a queue of dialogue lines one at a time, with or without a character face beside them.
 * Callers fill the queue with SetMessages and pick a face with SetChara. While the panel is open,
 * each press or touch shows the next line through Talk. Once the queue is empty and the last line
 * has finished, a press runs OnForward once and then clears it. isTalking blocks advancing from
 * the moment a line starts until half a second after its text finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Menu_TalkInGame : EX2D_GUIController
{

    [SerializeField]
    private UICharaFace charaIcon;

    [SerializeField]
    private SpeechText speech;

    [SerializeField]
    private Transform talkFrame;

    [SerializeField]
    private Renderer speak;

    [SerializeField]
    private Renderer nospeak;

    /// <summary>
    /// True from the start of Talk until 0.5 s after SpeechText reports the line done; ClearText
    /// resets it early.
    /// </summary>
    public bool IsTalking { get { return isTalking; } }
    bool isTalking = false;

    /// <summary>
    /// Pending lines, taken from the front by Talk; serialized, so lines can also be preset in the
    /// inspector.
    /// </summary>
    [SerializeField]
    private List<string> messages = new List<string>();

    public override void OnOpened()
    {
        base.OnOpened();

        // When DataTransferManager.I is missing, the default face is shown.
        if (DataTransferManager.I != null && DataTransferManager.I.IsFirstBattle)
        {
            // 最初のバトルの時はキャラ無しで
            SetChara(UICharaFace.FACE_TYPE.NONE, null);
        }
        else
        {
            SetChara(UICharaFace.FACE_TYPE.ERIE_NORMAL, null);
        }
    }

    /// <summary>
    /// Replaces rather than appends: ClearText drops any queued lines and the shown text before the
    /// new lines are copied in.
    /// </summary>
    public void SetMessages(List<string> messages)
    {
        ClearText();
        this.messages.AddRange(messages);
    }

    public void SetChara(UICharaFace.FACE_TYPE type, Action onload = null)
    {

        // With no face, the frame sits at the origin and the nospeak renderer is used; with a
        // face, the frame shifts 64 units right to make room for the icon.
        if (type == UICharaFace.FACE_TYPE.NONE)
        {
            charaIcon.gameObject.SetActive(false);
            talkFrame.localPosition = Vector3.zero;
            speak.enabled = false;
            nospeak.enabled = true;
        }
        else
        {
            charaIcon.gameObject.SetActive(true);
            talkFrame.localPosition = Vector3.right * 64;
            speak.enabled = true;
            nospeak.enabled = false;

            // onload may be null; it runs only when SetIcon invokes its callback.
            charaIcon.SetIcon(type, () =>
            {
                if (onload != null)
                    onload();
            });
        }
    }

    public void Talk()
    {
        // With an empty queue nothing happens and isTalking keeps its value.
        if (this.messages.Count > 0)
        {
            isTalking = true;

            speech.Clear();

            var message = this.messages.First();
            this.messages.Remove(message);

            // Order matters: a backslash followed by n becomes a line break before the last
            // Replace deletes every remaining backslash; reversed, it would become a plain n.
            message = message.Replace("\\n", "\n").Replace("<BR>", "\n").Replace("<CM>", ",").Replace("\\","");

            speech.SetText(message, () =>
            {
                // OnUpdateSub reads the held button state every frame, so while the button is held
                // this delay is the only pause between one line ending and the next starting.
                UnityUtils.InvokeAfterSeconds(this, 0.5f, () =>
                {
                    isTalking = false;
                });

            });
        }
    }

    protected override void OnUpdateSub()
    {
        if (this.GetState() == State.Opened)
        {
            // GetMouseButton is true for as long as the button is held, not just on the frame of
            // the click, so holding it keeps advancing, paced by isTalking.
            if (Input.GetMouseButton(0) || Input.touches.Length > 0)
            {
                if (this.messages.Count == 0 && !isTalking)
                {
                    if (this.OnForward != null && !isTalking)
                    {
                        // Cleared after the call so one assignment fires at most once.
                        this.OnForward();
                        this.OnForward = null;
                    }
                }
                else if (!isTalking)
                {
                    this.Talk();
                    Sounds.I.PlayUISE(Sounds.I.UISEParameter.Click, 1F, 1F);
                }
            }
        }
    }

    /// <summary>
    /// ゲーム内メッセージのレンダラーの表示を切り替える
    /// </summary>
    /// <param name="active"></param>
    public void SetRendererActive(bool active)
    {
        // Covers this object's own renderers too, and by default only active objects.
        var renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            renderers[i].enabled = active;
        }
    }

    public void ClearText()
    {
        this.messages.Clear();
        this.speech.Clear();
        this.isTalking = false;
    }

    public override void OnClosed()
    {
        // Emptied before the base close so a reopened panel starts with no leftover lines.
        ClearText();
        base.OnClosed();
    }

    public Action OnForward = null;
}
