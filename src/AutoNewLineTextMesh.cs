/*
 * Wraps a TextMesh so that assigned text gets line breaks wherever a line's summed glyph widths
 * would exceed the serialized width, and records the resulting text height. Setting the text
 * property runs InsertLF, which measures each character with the mesh's font and rebuilds the
 * string; height changes only through that setter.
 */
using UnityEngine;

[RequireComponent (typeof(TextMesh))]
public class AutoNewLineTextMesh : MonoBehaviour {

    [SerializeField]
    [AutoSet(isRecursive=false)]
    TextMesh textMesh;
    [SerializeField]
    float width;

    public string text
    {
        get
        {
            return (textMesh.text);
        }
        set
        {
            textMesh.text = InsertLF(value);
        }
    }

    public float height
    {
        get;
        private set;
    }

    string InsertLF(string text)
    {
        textMesh.text = text;

        int lfCnt = 0;
        char[] text_cs = text.ToCharArray();
        System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length + 10);
        CharacterInfo characterInfo;
        float currentWidth = 0f;
        for (int i = 0; i < text_cs.Length; i++)
        {
            char c = text_cs[i];
            if (c == '\n' && i != text_cs.Length - 1)
            {
                sb.Append(c);
                currentWidth = 0f;
                lfCnt++;
                continue;
            }

            // Characters the font cannot measure are dropped from the output.
            if (textMesh.font.GetCharacterInfo(c, out characterInfo, textMesh.fontSize, textMesh.fontStyle) == false)
            {
                Debug.Log("No CharacterInfo: " + c);
                continue;
            }

            currentWidth += characterInfo.width;
            // With width 10 and glyphs 4 wide, the running sum goes 4, 8, then 12, so a break is
            // inserted before the third glyph and the sum restarts at 4.
            if (currentWidth > width)
            {
                sb.Append('\n');
                lfCnt++;
                currentWidth = characterInfo.width;
            }
            sb.Append(c);
        }

        int actualFontSize = textMesh.fontSize;
        // A fontSize of 0 is treated here as 16.
        if (actualFontSize == 0) actualFontSize = 16;
        float textmeshCharacterSize = (textMesh.characterSize * actualFontSize) / 10f;
        // With characterSize 1, fontSize 20 and lineSpacing 1, the size is 2; one break gives 2*2
        // + (4-2)*1 = 6.
        height = textmeshCharacterSize * (lfCnt + 1) + (textmeshCharacterSize * textMesh.lineSpacing * 2f - (textmeshCharacterSize)) * lfCnt;
        
        return (sb.ToString());
    }
    
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Vector3 lossyScale = transform.lossyScale;
        // Left anchors shift the box right by half its width so its left edge sits on the
        // position; other anchors center it.
        switch (textMesh.anchor)
        {
            case TextAnchor.UpperLeft:
                Gizmos.DrawWireCube(transform.position + new Vector3(width * 0.5f * lossyScale.x, 0f, 0f), new Vector3(width * lossyScale.x, 30f, 0f));
                break;
            case TextAnchor.MiddleLeft:
                Gizmos.DrawWireCube(transform.position + new Vector3(width * 0.5f * lossyScale.x, 0f, 0f), new Vector3(width * lossyScale.x, 30f, 0f));
                break;
            default:
                Gizmos.DrawWireCube(transform.position, new Vector3(width * lossyScale.x, 30f, 0f));
                break;
        }
    }
}
