/*
 * Covers the whole screen with one flat colour during OnGUI by stretching a 1x1 texture over a
 * screen-sized rectangle. TexColor sets the colour, Alpha sets its opacity, and IsDraw turns
 * drawing on and off.
 */
using UnityEngine;

/// <summary>
/// バトル中のフィルターの制御プログラム
/// </summary>
public class PlaneFilter : MonoBehaviour
{
    // --------------------------
    // member
    // --------------------------
    /// <summary>
    /// テクスチャ本体
    /// </summary>
    private Texture2D m_Tex;

    /// <summary>
    /// 画面矩形
    /// </summary>
    private Rect m_Rect;

    /// <summary>
    /// テクスチャの色
    /// </summary>
    private Color m_Color;

    /// <summary>
    /// アルファ値
    /// </summary>
    private float m_Alpha = 1f;

    /// <summary>
    /// 描画フラグ
    /// </summary>
    private bool m_IsDraw = true;


    // --------------------------
    // property
    // --------------------------
    /// <summary>
    /// 描画フラグ
    /// </summary>
    public bool IsDraw
    {
        get { return m_IsDraw; }
        set { m_IsDraw = value; }
    }

    public float Alpha
    {
        get { return m_Alpha; }
        set { m_Alpha = value; }
    }

    /// <summary>
    /// テクスチャの色
    /// </summary>
    public Color TexColor
    {
        // The alpha of a colour assigned here is replaced by Alpha on every draw.
        get { return m_Color; }
        set { m_Color = value; }
    }

    // --------------------------
    //  functions
    // --------------------------
    void Awake()
    {
        // テクスチャを作成
        m_Tex = new Texture2D(1, 1);

        // 画像の初期化
        m_Rect.Set(0f, 0f, Screen.width, Screen.height);

        // カラーの初期化
        m_Color.r = 0.0f;
        // The screen rectangle above is taken only once, in Awake. The colour starts black, with
        // m_Alpha (1 by default) as its opacity.
        m_Color.g = 0.0f;
        m_Color.b = 0.0f;
        m_Color.a = m_Alpha;
    }

    /// <summary>
    /// Releases the texture created in Awake.
    /// </summary>
    void OnApplicationQuit()
    {
        // アプリケーション終了時にテクスチャを削除
        Destroy(m_Tex);
    }

    void OnGUI()
    {
        if (m_IsDraw)
        {
            m_Color.a = m_Alpha;
            // The pixel is rewritten and Apply is called on every OnGUI call, so Alpha or TexColor
            // changes show up on the next call.
            m_Tex.SetPixel(0, 0, m_Color);
            m_Tex.Apply();

            GUI.DrawTexture(m_Rect, m_Tex);
        }
    }
}
