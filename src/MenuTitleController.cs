/*
 * Shows a title on one of two frames, one with a face and one without, and keeps only the frame in
 * use active. ShowTitle writes and commits the text, then slides the frame in from 300 units to
 * the left. DismissTitle slides any active frame back out to the left.
 */
using UnityEngine;


public class MenuTitleController : Singleton<MenuTitleController>
{
    [SerializeField]
    PositionOrientationHandler m_TitleBg;
    [SerializeField]
    PositionOrientationHandler m_TitleBgWithFace;

    [SerializeField]
    exSpriteFont m_TextTitle;
    [SerializeField]
    exSpriteFont m_TextTitleWithFace;

    protected override void Initialize()
    {
    }

    public void ShowTitle(string title, bool face, bool animate)
    {
        if (face)
        {
            Activate(m_TitleBgWithFace, m_TitleBg);
            m_TextTitleWithFace.text = title;
            m_TextTitleWithFace.Commit();
            ShowAnimation(m_TitleBgWithFace.gameObject);
        }
        else
        {
            Activate(m_TitleBg, m_TitleBgWithFace);
            m_TextTitle.text = title;
            m_TextTitle.Commit();
            ShowAnimation(m_TitleBg.gameObject);
        }
    }

	public void DismissTitle(bool animate)
    {
        if (m_TitleBg.gameObject.activeInHierarchy)
            DismissAnimation(m_TitleBg.gameObject);

        if (m_TitleBgWithFace.gameObject.activeInHierarchy)
            DismissAnimation(m_TitleBgWithFace.gameObject);
    }

    void Activate(PositionOrientationHandler active, PositionOrientationHandler deactive)
    {
        // An already active frame may still sit where a dismiss left it, so it is repositioned; an
        // inactive frame is only activated.
        if (active.gameObject.activeInHierarchy)
        {
            active.Reposition();
        }
        else
        {
            active.gameObject.SetActive(true);
        }
        deactive.gameObject.SetActive(false);
    }

    void ShowAnimation(GameObject title)
    {
        // Jumps 300 units left first, so the +300 MoveBy, after a 0.3 second delay and over 0.5
        // seconds, ends at the starting spot.
        title.transform.position += Vector3.left * 300.0f;
        iTween.MoveBy(
            title,
            iTween.Hash(
                "amount", Vector3.right * 300.0f,
                "delay", 0.3f,
                "time", 0.5f));
    }

    /// <summary>
    /// Slides 300 units left and stays there; the next ShowTitle puts the frame back in place before
    /// sliding it in.
    /// </summary>
    void DismissAnimation(GameObject title)
    {
        iTween.MoveBy(
            title,
            iTween.Hash(
                "amount", Vector3.left * 300.0f,
                "delay", 0.3f,
                "time", 0.5f));
    }
}
