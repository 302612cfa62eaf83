/*
 * Sets a TextMesh's text, color and an optional drop shadow, either from a localization key
 * through GameString or from a literal string. All text passes through SetText, which applies the
 * configured color and optional automatic line breaks, then mirrors the result into a child
 * "Shadow" TextMesh with the same font settings. Non-dynamic instances re-read KeyString on each
 * enable and, with AdjustLocalizeSize, shrink the character size when a translation runs long.
 * Outside play mode, OnDrawGizmos shows the same text in the editor.
 */
using System;
using UnityEngine;

public class TextMeshHelper : MonoBehaviour {
    
    private TextMesh m_TextMesh = null;

    public bool IsShadow;

    /// <summary>
    /// メッセージIDによって表示されるテキストをセットしていた場合、そのIDの文字列を格納する
    /// </summary>
    public string KeyString;

    [SerializeField]
    private GameObject m_ShadowTextMesh;

    [SerializeField]
    bool IsColor = true;

    public Color Color = Color.white;
    public Color ShadowColor = Color.black;
    public Vector2 ShadowOffset = new Vector2(1f, -1f);
    /// <summary>
    /// Rebuilt from ShadowOffset on every SetText; its fixed z of 0.1 offsets the shadow from the
    /// main text in depth.
    /// </summary>
    Vector3 m_ShadowOffset = new Vector3(1f, -1f, 0.1f);   //こいつはShadowOffsetからゲット

    /// <summary>
    /// When true, the key-based paths leave the text alone, so only SetText, SetKey or the text
    /// setter change it.
    /// </summary>
    public bool IsDynamic = false;

    public bool AdjustLocalizeSize = false;

    /// <summary>
    /// Above 0, text goes through GameString.InsertNewLineAuto with this count; 0 or less leaves it
    /// as given.
    /// </summary>
    public int IsAutoNewLineCount = 0;

    public TextMesh textMesh
    {
        get{ return m_TextMesh;}
    }

    public string text
    {
        get
        {
            // The TextMesh is looked up lazily so the getter also works before Awake; without one
            // it returns an empty string.
            if (m_TextMesh == null)
            {
                m_TextMesh = GetComponent<TextMesh>();
            }
            return m_TextMesh != null ? m_TextMesh.text : string.Empty;
        }
        set { SetText(value); }
    }

    private float m_baseCharacterSize;

    //Text要素を扱う場合は、コレを読んで情報取得を行う。
    //ShadowMeshも内部で扱う。
    void Awake()
    {
        m_TextMesh = GetComponent<TextMesh>();
        // The size at wake-up is the base that AdjustLocalizeSize scales from, so repeated shrinks
        // never compound.
        m_baseCharacterSize = m_TextMesh.characterSize;

        if (m_TextMesh != null)
        {
            if (IsColor)
            {
                m_TextMesh.color = Color;
            }
            if( string.IsNullOrEmpty( KeyString ) == false)
            {
                UpdateText();
            }
        }
    }

	// Use this for initialization
	void Start () {
	}

    void OnEnable()
    {
        // Re-applies KeyString from GameString each time the object is enabled.
        if( IsDynamic == false )
        {
            SetTextByKeyString(KeyString);
        }
    }


    public void UpdateText()
    {
        SetTextByKeyString( KeyString );
    }

    //キーとなる文字列データによってテキストを表記する
    //Textデータベースのキー名と同じであること。
    public void SetTextByKeyString( string keyString)
    {
        if (IsDynamic == true) { return; }
        string localizedText = GameString.GetString(keyString);
        SetText( localizedText );
        
        if (AdjustLocalizeSize)
        {
            // KeyString must name a Message.Common_msg member here, or Enum.Parse throws.
            Message.Common_msg str = (Message.Common_msg)Enum.Parse(typeof(Message.Common_msg), keyString);
            int length = Singleton<GameString>.I.GetBaseCommonMessageStringLength(str);
            // Shrinks only when the localized text is longer than twice the base message length: a
            // base of 10 and 25 localized characters give 20 / 25, so 0.8 of the base size.
            // Shorter text keeps whatever size is current.
            if ((length * 2) < localizedText.Length)
            {
                GetComponent<TextMesh>().characterSize = m_baseCharacterSize * ((float)(length * 2) / (float)(localizedText.Length));
            }
        }
    }

    public void SetText(string text)
    {
        TextMesh mt = GetComponent<TextMesh>();
        if (IsColor)
        {
            mt.color = Color;
        }

        if (IsAutoNewLineCount > 0)
        {
            text = GameString.InsertNewLineAuto(text, IsAutoNewLineCount);
        }

        mt.text = text;

        if (IsShadow)
        {
            if (m_ShadowTextMesh == null)
            {
                // An existing child named Shadow is reused, otherwise one is created under this
                // transform; either way a TextMesh is added to it.
                Transform t = transform.FindChild("Shadow");

                if (t == null)
                {
                    m_ShadowTextMesh = new GameObject("Shadow");
                    m_ShadowTextMesh.transform.parent = transform;
                    m_ShadowTextMesh.AddComponent<TextMesh>();
                }
                else
                {
                    m_ShadowTextMesh = t.gameObject;
                    m_ShadowTextMesh.AddComponent<TextMesh>();
                }
                m_ShadowTextMesh.transform.ClearLocal();
            }

            //コレ変数に落とせそう・・
            m_ShadowOffset = new Vector3(ShadowOffset.x, ShadowOffset.y, 0.1f);
            m_ShadowTextMesh.transform.localPosition = m_ShadowOffset;

            //SetText
            TextMesh src = mt;
            TextMesh dest = m_ShadowTextMesh.GetComponent<TextMesh>();

            // Font, size, material, anchor, alignment, spacing and layer are copied from the main
            // mesh on every call, so the shadow follows later changes to them; only its color
            // differs.
            dest.text = text;
            dest.font = src.font;
            dest.fontSize = src.fontSize;
            dest.characterSize = src.characterSize;
            dest.renderer.material = src.font.material;
            dest.anchor = src.anchor;
            dest.alignment = src.alignment;
            dest.color = ShadowColor;
            dest.lineSpacing = src.lineSpacing;
            dest.gameObject.layer = src.gameObject.layer;

        }
    }

    public void SetKey(Message.Common_msg key)
    {
        // Ignores IsDynamic and AdjustLocalizeSize, unlike SetTextByKeyString.
        SetText(GameString.GetString(key, -1));
    }

    void OnDrawGizmos()
    {
        // Acts only as an edit-mode preview; in play mode the runtime paths set the text.
        if( Application.isPlaying == true )
        {
            return;
        }

        if (IsDynamic == false && Singleton<GameString>.I != null && !string.IsNullOrEmpty(KeyString))
        {
            SetText(GameString.GetString(KeyString));
        }
        else if (IsDynamic == true)
        {
            // Dynamic text is set to itself, which refreshes color and shadow without changing the
            // string.
            SetText(text);
        }
    }
}
