/*
 * A dungeon list row with two modes. The plain mode shows a frame with a button and one background
 * picked by index. The banner mode shows a frame textured with an image. The texture-path overload
 * first shows the plain mode with background 1, then requests the image and switches to the banner
 * mode when the load callback runs. Each mode sets the dungeon name and the active button's
 * callback target, alias and id.
 */
using UnityEngine;

public class ListItemDungeon : MonoBehaviour
{
    [SerializeField]
    private TextMeshHelper m_TextDungeonName;
    [SerializeField]
    exSprite m_FrameNormal;
    [SerializeField]
    GameObject m_FrameBanner;
    [SerializeField]
    exSprite m_FrameDummy;
    [SerializeField]
    EX2D_Button m_ButtonNormal;
    [SerializeField]
    EX2D_Button m_ButtonBanner;
    [SerializeField]
    exSpriteBorder[] m_BgNormals;

    public void Setup(string dungeonName, GameObject callbackTarget, string buttonName, int callbackId, int bgNum)
    {
        m_FrameNormal.gameObject.SetActive(true);
        m_FrameBanner.gameObject.SetActive(false);
        m_FrameDummy.gameObject.SetActive(false);

        m_TextDungeonName.SetText(dungeonName);
        m_ButtonNormal.CallBackClass = callbackTarget;
        m_ButtonNormal.AliasName = buttonName;
        m_ButtonNormal.id = callbackId;
        for (int i = 0; i < m_BgNormals.Length; i++)
        {
            if (m_BgNormals[i] != null)
            {
                // Only the background whose index equals bgNum is active; a bgNum outside the
                // array hides them all.
                m_BgNormals[i].gameObject.SetActive(bgNum == i);
            }
        }
    }

    public void Setup(string dungeonName, string texturePath, GameObject callbackTarget, string buttonName, int callbackId)
    {
        Setup(dungeonName, callbackTarget, buttonName, callbackId, 1);

        Singleton<HTTPRequest2>.I.LoadImage(texturePath, (result, image_path) =>
        {
            // Replaces the plain layout with the banner layout once the image arrives.
            Setup(dungeonName, result, callbackTarget, buttonName, callbackId);
        });
    }

    public void Setup(string dungeonName, Texture2D texture, GameObject callbackTarget, string buttonName, int callbackId)
    {
        m_FrameNormal.gameObject.SetActive(false);
        m_FrameBanner.gameObject.SetActive(true);
        m_FrameDummy.gameObject.SetActive(false);

        m_TextDungeonName.SetText(dungeonName);
        m_FrameBanner.renderer.material.mainTexture = texture;
        m_FrameBanner.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		// The button's scale is set to the texture's pixel size, keeping the frame's z scale and
		// the button's pressed scale.
		m_ButtonBanner.SetScaleSetting (new Vector3 (texture.width, texture.height, m_FrameBanner.transform.localScale.z), m_ButtonBanner.PressedScale);
        m_ButtonBanner.CallBackClass = callbackTarget;
        m_ButtonBanner.AliasName = buttonName;
        m_ButtonBanner.id = callbackId;
    }
}
