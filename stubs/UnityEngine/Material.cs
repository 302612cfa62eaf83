// Stand-in of the Unity engine: Material, MaterialPropertyBlock, Shader, Graphics, GL, LightmapSettings, LightmapData.
using System.Collections.Generic;

namespace UnityEngine
{
	// A property bag keyed by name; nothing is drawn.
	public class Material : Object
	{
		Shader m_Shader;
		int m_RenderQueue = -1;
		Dictionary<string, object> m_Props = new Dictionary<string, object>();
		internal Object owner; // the renderer that made this copy for itself

		public Material(Shader shader) { m_Shader = shader; }
		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			m_RenderQueue = source.m_RenderQueue;
			m_Props = new Dictionary<string, object>(source.m_Props);
			name = source.name;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		/// <summary>
		/// An unset queue reads as 2000 whatever the shader, where Unity reports the shader's own
		/// queue.
		/// </summary>
		public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; } set { m_RenderQueue = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		T Get<T>(string name, T fallback) { object o; return m_Props.TryGetValue(name, out o) && o is T ? (T)o : fallback; }

		/// <summary>
		/// True for _Color and _MainTex on any material and for any name set on it, where Unity
		/// answers from the properties the shader declares.
		/// </summary>
		public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex"; }
		public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetColor(string propertyName, Color value) { m_Props[propertyName] = value; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetTexture(string propertyName, Texture value) { m_Props[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetMatrix(string propertyName, Matrix4x4 value) { m_Props[propertyName] = value; }
		public void SetTextureOffset(string propertyName, Vector2 value) { m_Props[propertyName + "#offset"] = value; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "#offset", Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 value) { m_Props[propertyName + "#scale"] = value; }
		public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "#scale", Vector2.one); }
		/// <summary>
		/// Draws nothing and always returns true; Unity's SetPass can return false when the pass
		/// cannot be used.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

		public void AddFloat(string name, float value) { m_Props[name] = value; }
		public void AddVector(string name, Vector4 value) { m_Props[name] = value; }
	}

	// Find gives one Shader per name, whatever the name.
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

		public Shader() { }

		public static Shader Find(string name)
		{
			Shader s;
			// Unity's Find returns null for a name no shader has; here such a name still gets a
			// new Shader.
			if (!s_Found.TryGetValue(name, out s) || s == null) s_Found[name] = s = new Shader { name = name };
			return s;
		}

		public static void WarmupAllShaders() { }
	}

	public sealed class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public sealed class GL
	{
		public const int LINES = 1;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex(Vector3 v) { }
		public static void Color(Color c) { }
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
	}

	public sealed class LightmapSettings
	{
		static LightmapData[] s_Lightmaps = new LightmapData[0];

		static LightmapSettings() { EngineLoop.ResetAll += () => s_Lightmaps = new LightmapData[0]; }

		public static LightmapData[] lightmaps
		{
			get { return (LightmapData[])s_Lightmaps.Clone(); }
			set { s_Lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
		}
	}
}
