/*
 * Fits a dungeon button's background quad and touch collider to a given size, with the texture
 * given directly or loaded by name from Resources. The name overload builds a path under
 * UI/World/01/Textures and forwards only when the load succeeds, so an empty name or missing
 * texture leaves the button unchanged.
 */
using UnityEngine;

public class QuestButtonDungeon : MonoBehaviour
{
    // 選択ボタン
    public EX2D_Button m_Button = null;

    // タッチ判定
    public BoxCollider m_Collider = null;

    // 背景テクスチャ
    public Renderer m_BgMaterial = null;

    public void SetData(string texName, Vector2 size)
    {
        if (string.IsNullOrEmpty(texName))
            return;

        var texPath = @"UI/World/01/Textures/" + texName;
        var tex = (Texture2D)Resources.Load(texPath);

        if (tex != null)
        {
            SetData(tex, size);
        }
    }

    // 表示設定
    public void SetData(Texture2D tex, Vector2 size)
    {
        if (m_BgMaterial != null && m_BgMaterial.material != null)
        {
            m_BgMaterial.material.mainTexture = tex;

            var tr = m_BgMaterial.transform;

            tr.localScale = new Vector3(size.x, size.y, 1.0f);

            var pos = tr.localPosition;
            // Raising the quad by half its height puts its bottom edge on the local origin; a
            // height of 200 gives y = 100.
            pos.y = size.y/2;
            tr.localPosition = pos;

            tr.localRotation = Quaternion.Euler(20, 0, 0);
        }

        if(m_Collider != null)
        {
            m_Collider.size = size;
            // The collider center gets the same half-height lift, so the touch area lines up with
            // the quad.
            m_Collider.center = new Vector3(0, size.y/2);
        }
    }
}
