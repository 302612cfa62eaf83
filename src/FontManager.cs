/*
 * Hooks the rebuild callback of the font used by the TextMesh on this object. When the font
 * texture is rebuilt, every TextMesh in the scene gets its text reassigned so its mesh is
 * regenerated against the new texture.
 */
using UnityEngine;

/// <summary>
/// フォントマネージャー
/// </summary>
public class FontManager : Singleton<FontManager> {

    private bool isRebuild = false;
    
    private Font font;
    
    /// <summary>
    /// 初期化処理
    /// </summary>
    protected override void Initialize() {
    }
    
    /// <summary>
	/// フォントに関するコールバックメソッドの登録
	/// </summary>
    void Awake ()
    {
        TextMesh textObj = this.gameObject.GetComponent<TextMesh>();
        font = textObj.font;
        Font.FontTextureRebuildCallback callback = new Font.FontTextureRebuildCallback(this.CallBack);
        font.textureRebuildCallback = callback;
    }
    
    // コールバックメソッドの処理
    void CallBack()
    {
        if (!isRebuild)
        {
            font.RequestCharactersInTexture("ABCD", 999);
            isRebuild = true;
        }
        
        UpdateText();
        
        isRebuild = false;
    }

    // 文字更新
    void UpdateText()
    {
        TextMesh[] textObjs = (TextMesh[])FindObjectsOfType(typeof(TextMesh));
        foreach (TextMesh textObj in textObjs)
        {
            string text = textObj.text;
            // Clearing and restoring the text forces the TextMesh to rebuild its mesh although the
            // string is unchanged.
            textObj.text = "";
            textObj.text = text;
            textObj.font.RequestCharactersInTexture(textObj.text, textObj.fontSize, textObj.fontStyle);
        }
    }
}
