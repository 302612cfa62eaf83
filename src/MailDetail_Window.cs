/*
 * Fills and shows a mail detail window: title, body, a sender icon chosen by user id, and guard
 * controls that depend on whether the mail is archived. Show fades a black mask in and activates
 * the window. ChangeArchive swaps the guard and unguard buttons, greys the delete button for
 * archived mail and reports the new state through the callback handed to Show. Button presses go
 * to whichever object SetCallbackObject names.
 */
using UnityEngine;
using System;
using SmoothMoves;

public class MailDetail_Window : MonoBehaviour
{
    [SerializeField] private EX2D_Button m_MailCloseButton;
    [SerializeField] private EX2D_Button m_MailDeleteButton;
    [SerializeField] private EX2D_Button m_MailGuardButton;
    [SerializeField] private EX2D_Button m_MailUnguardButton;
    [SerializeField] private GameObject m_MailGuardIcon;
    [SerializeField] private TextMesh m_TitleText;
    [SerializeField] private TextMesh m_BodyText;
    [SerializeField] private exSpriteBorder m_BlackMask;
    [SerializeField] private exSprite m_SenderIcon;

    public EX2D_Button MailCloseButton { get { return m_MailCloseButton; } set { m_MailCloseButton = value; } }
    public EX2D_Button MailDeleteButton { get { return m_MailDeleteButton; } set { m_MailDeleteButton = value; } }
    public EX2D_Button MailGUardButton { get { return m_MailGuardButton; } set { m_MailGuardButton = value; } }
    public EX2D_Button MailUnguardButton { get { return m_MailUnguardButton; } set { m_MailUnguardButton = value; } }
    public GameObject MailGuardIcon { get { return m_MailGuardIcon; } set { m_MailGuardIcon = value; } }
    public TextMesh TitleText { get { return m_TitleText; } set { m_TitleText = value; } }
    public TextMesh BodyText { get { return m_BodyText; } set { m_BodyText = value; } }
    public exSprite SenderIcon { get { return m_SenderIcon; } set { m_SenderIcon = value; } }

    /// <summary>
    /// Set by Show; ChangeArchive reports each later archive change through it.
    /// </summary>
    private MailDetailWindowProtectionModifiedDelegate m_OnProtectionModified = null;

    public void Show(string title, string body, bool is_archive, int userId, MailDetailWindowProtectionModifiedDelegate onProtectionModified = null)
    {
        // Cleared before ChangeArchive so the initial setup doesn't report a change through the
        // previous caller's callback.
        m_OnProtectionModified = null;

        ChangeArchive(is_archive);
        this.m_OnProtectionModified = onProtectionModified;

        // User id 0 selects one icon name and any other id selects the other; Commit applies the
        // sprite change.
        SenderIcon.SetSprite(SenderIcon.atlas, SenderIcon.atlas.GetIndexByName(userId == 0 ? "icon_mail_040" : "icon_mail_050"), false);
        SenderIcon.Commit();

        m_TitleText.text = title;
        m_BodyText.text = body;

        // Tweens the mask from transparent to 60% opaque black over 0.2 seconds.
        iTween.ValueTo(
            gameObject,
            iTween.Hash(
                "from", new Color(0.0f, 0.0f, 0.0f, 0.0f),
                "to", new Color(0.0f, 0.0f, 0.0f, 0.6f),
                "time", 0.2f,
                "onupdate", (Action<Color>)((colorOut) =>
                {
                    if (m_BlackMask != null)
                    {
                        m_BlackMask.color = colorOut;
                        m_BlackMask.Commit();
                    }
                })));

        gameObject.SetActive(true);
    }

    public void ChangeArchive(bool is_archive)
    {
        // Archived mail shows the unguard button and the guard icon; unarchived mail shows the
        // guard button.
        m_MailGuardButton.gameObject.SetActive(!is_archive);
        m_MailUnguardButton.gameObject.SetActive(is_archive);
        MailGuardIcon.SetActive(is_archive);

        exSprite delete_btn_sprite = this.m_MailDeleteButton.GetComponent<exSprite>();
        BoxCollider delete_btn_collider = this.m_MailDeleteButton.GetComponent<BoxCollider>();
        // Resets to white and clickable first, so switching back from archived restores the delete
        // button. Archived mail then greys it and turns off its collider so it cannot be pressed.
        delete_btn_sprite.color = Color.white;
        delete_btn_collider.enabled = true;
        if (is_archive)
        {
            delete_btn_sprite.color = Color.gray;
            delete_btn_collider.enabled = false;
        }
        delete_btn_sprite.Commit();

        if (m_OnProtectionModified != null)
        {
            m_OnProtectionModified(is_archive);
        }
    }

    /// <summary>
    /// Only runs the completion action; nothing here hides the window.
    /// </summary>
    public void Close(System.Action complete = null)
    {
        if (complete != null)
        {
            complete();
        }
    }

    /// <summary>
    /// Sets each assigned button's CallBackClass and skips unassigned ones.
    /// </summary>
    public void SetCallbackObject(GameObject obj)
    {
        if (m_MailCloseButton != null)
        {
            m_MailCloseButton.CallBackClass = obj;
        }

        if (m_MailDeleteButton != null)
        {
            m_MailDeleteButton.CallBackClass = obj;
        }

        if (m_MailGuardButton != null)
        {
            m_MailGuardButton.CallBackClass = obj;
        }

        if (m_MailUnguardButton != null)
        {
            m_MailUnguardButton.CallBackClass = obj;
        }
    }
}
