// Stand-in of the Unity engine: TextMesh, Font, CharacterInfo and the text enums.
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public struct CharacterInfo
	{
		public int index, size;
		public float width;
		public FontStyle style;
	}

	// Every font has the same made-up metrics: a glyph is as wide as the font size for wide (CJK, full-width)
	// characters and half of it for the others; the size 0 means 16.
	public sealed class Font : Object
	{
		public delegate void FontTextureRebuildCallback();

		static Font s_Default;
		Material m_Material;

		public Font() { }
		public Font(string name) { this.name = name; }

		internal static Font Default { get { return s_Default != null ? s_Default : s_Default = new Font("Arial"); } }

		public Material material
		{
			get { return m_Material != null ? m_Material : m_Material = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" }; }
			set { m_Material = value; }
		}
		public FontTextureRebuildCallback textureRebuildCallback { get; set; }

		/// <summary>
		/// Unity renders the glyphs into the font texture, which can fire textureRebuildCallback;
		/// this stub does nothing.
		/// </summary>
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
		{
			info = new CharacterInfo { index = ch, size = size, style = style, width = GlyphWidth(ch, size) };
			// True for any char from space up, requested or not, unlike Unity.
			return ch >= ' ';
		}

		internal static float GlyphWidth(char c, int size)
		{
			float s = size > 0 ? size : 16;
			bool wide = c >= 0x1100 && !(c >= 0xFF61 && c <= 0xFFDC) && !(c >= 0x2000 && c <= 0x206F);
			return wide ? s : s * 0.5f;
		}
	}

	// Keeps the text and its settings; the MeshRenderer's bounds come from LocalBounds (font metrics above,
	// a line being characterSize * fontSize / 10 high, rich text tags taking no room).
	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

		string m_Text = "";
		Font m_Font;
		Color m_Color = Color.white;
		float m_CharacterSize = 1f, m_LineSpacing = 1f;
		int m_FontSize;
		TextAnchor m_Anchor = TextAnchor.UpperLeft;
		TextAlignment m_Alignment = TextAlignment.Left;
		FontStyle m_FontStyle = FontStyle.Normal;

		public string text { get { return m_Text; } set { m_Text = value; } }
		public Font font { get { return m_Font != null ? m_Font : Font.Default; } set { m_Font = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
		public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
		public TextAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }

		internal Bounds LocalBounds()
		{
			string t = s_Tags.Replace(m_Text ?? "", "");
			if (t.Length == 0) return new Bounds();
			float unit = m_CharacterSize / 10f, size = m_FontSize > 0 ? m_FontSize : 16, w = 0f;
			string[] lines = t.Split('\n');
			foreach (string line in lines)
			{
				float lw = 0f;
				foreach (char c in line) lw += Font.GlyphWidth(c, m_FontSize);
				w = Mathf.Max(w, lw * unit);
			}
			float h = size * unit * (1f + (lines.Length - 1) * m_LineSpacing);
			int a = (int)m_Anchor;
			float left = a % 3 == 0 ? 0f : a % 3 == 1 ? -w / 2f : -w;
			float top = a / 3 == 0 ? 0f : a / 3 == 1 ? h / 2f : h;
			return new Bounds(new Vector3(left + w / 2f, top - h / 2f, 0f), new Vector3(w, h, 0f));
		}
	}
}
