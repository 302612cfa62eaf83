// Stand-in of the ex2D sprite plug-in: exPlane, exSpriteBase, exSprite, exSpriteBorder, exSpriteFont, exAtlas, exGUIBorder and the namespaces ex2D, ex2D.Detail.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ex2D { internal static class Ex2DNamespace { } }
namespace ex2D.Detail { internal static class Ex2DDetailNamespace { } }

/// <summary>
/// A flat mesh on the MeshFilter beside it, built in the x/y plane around the anchor. Setters mark it dirty;
/// Commit (or the end of the frame) rebuilds the mesh, keeping uv2 while the vertex count stays the same.
/// </summary>
[RequireComponent(typeof(MeshFilter)), RequireComponent(typeof(MeshRenderer))]
public class exPlane : MonoBehaviour
{
	/// <summary>Nine anchors; the compass, text-anchor and other names the code uses are aliases.</summary>
	public enum Anchor
	{
		UpperLeft = 0, NW = 0,
		UpperCenter = 1, NC = 1,
		UpperRight = 2, NE = 2,
		MiddleLeft = 3, CW = 3,
		MiddleCenter = 4, CC = 4,
		MiddleRight = 5, CE = 5,
		LowerLeft = 6, SW = 6,
		LowerCenter = 7, SC = 7, BottomCenter = 7,
		LowerRight = 8, SE = 8,
	}

	[SerializeField] Anchor anchor_ = Anchor.MiddleCenter;
	[SerializeField] Vector2 offset_;
	[SerializeField] Camera renderCamera_;
	int meshOf;
	protected bool dirty = true;

	public Anchor anchor { get { return anchor_; } set { anchor_ = value; dirty = true; } }
	public Vector2 offset { get { return offset_; } set { offset_ = value; dirty = true; } }
	public Camera renderCamera { get { return renderCamera_; } set { renderCamera_ = value; } }

	/// <summary>The MeshFilter beside the plane, holding this plane's own mesh (a copy of the plane gets a mesh of its own).</summary>
	public MeshFilter meshFilter
	{
		get {
			var mf = GetComponent<MeshFilter>();
			if (mf == null) mf = gameObject.AddComponent<MeshFilter>();
			if (mf.sharedMesh == null || meshOf != GetInstanceID()) {
				mf.sharedMesh = new Mesh();
				meshOf = GetInstanceID();
				dirty = true;
			}
			if (dirty) { dirty = false; Build(mf.sharedMesh); }
			return mf;
		}
	}

	protected virtual void Awake()
	{
		var mf = meshFilter;
	}

	void LateUpdate()
	{
		if (dirty) Commit();
	}

	public void Commit()
	{
		var mf = meshFilter;
	}

	/// <summary>Fills the mesh; a plane of its own has no vertices.</summary>
	protected virtual void Build(Mesh mesh)
	{
		SetMesh(mesh, new Vector3[0], new Vector2[0], new Color[0], new int[0]);
	}

	/// <summary>The lower left corner of a w x h box placed by the anchor and offset.</summary>
	protected Vector2 Corner(float w, float h)
	{
		int col = (int)anchor_ % 3, row = (int)anchor_ / 3;
		return new Vector2(-w * col * 0.5f, -h + h * row * 0.5f) + offset_;
	}

	protected static void SetMesh(Mesh mesh, Vector3[] vertices, Vector2[] uv, Color[] colors, int[] triangles)
	{
		if (mesh.vertices == null || mesh.vertices.Length != vertices.Length) mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
	}

	/// <summary>Adds the quads of a grid of corner positions xs by ys (uv us by vs), each colour from bottom to top.</summary>
	protected static void Grid(float[] xs, float[] ys, float[] us, float[] vs, Color bottom, Color top,
		List<Vector3> v, List<Vector2> uv, List<Color> c, List<int> tri)
	{
		int start = v.Count, w = xs.Length;
		for (int j = 0; j < ys.Length; j++)
			for (int i = 0; i < w; i++) {
				v.Add(new Vector3(xs[i], ys[j], 0f));
				uv.Add(new Vector2(us[i], vs[j]));
				c.Add(Color.Lerp(bottom, top, (float)j / (ys.Length - 1)));
			}
		for (int j = 0; j + 1 < ys.Length; j++)
			for (int i = 0; i + 1 < w; i++) {
				int q = start + j * w + i;
				tri.AddRange(new[] { q, q + w, q + w + 1, q, q + w + 1, q + 1 });
			}
	}

	protected static void SetMesh(Mesh mesh, List<Vector3> v, List<Vector2> uv, List<Color> c, List<int> tri)
	{
		SetMesh(mesh, v.ToArray(), uv.ToArray(), c.ToArray(), tri.ToArray());
	}
}

/// <summary>A plane with a size scale (applied to the mesh, not the transform).</summary>
public class exSpriteBase : exPlane
{
	[SerializeField] Vector2 scale_ = Vector2.one;

	public Vector2 scale { get { return scale_; } set { scale_ = value; dirty = true; } }
}

/// <summary>A sprite showing one element of an atlas as a quad of width x height.</summary>
public class exSprite : exSpriteBase
{
	[SerializeField] exAtlas atlas_;
	[SerializeField] int index_;
	[SerializeField] bool customSize_;
	[SerializeField] float width_, height_;
	[SerializeField] Color color_ = Color.white;

	public exAtlas atlas { get { return atlas_; } }
	public int index { get { return index_; } }
	public float width { get { return width_; } set { width_ = value; dirty = true; } }
	public float height { get { return height_; } set { height_ = value; dirty = true; } }
	public Color color { get { return color_; } set { color_ = value; dirty = true; } }

	/// <summary>When false the size follows the atlas element (set back to false, it takes the element's size again).</summary>
	public bool customSize
	{
		get { return customSize_; }
		set {
			customSize_ = value;
			if (!value) FitElement();
		}
	}

	/// <summary>Shows element index of the atlas (nothing happens if there is none); sized from its trim rect unless customSize. changeDefault also makes it the sprite an exSpriteAnimation beside it returns to.</summary>
	public void SetSprite(exAtlas atlas, int index, bool changeDefault = false)
	{
		if (atlas == null || atlas.elements == null || index < 0 || index >= atlas.elements.Length) return;
		if (atlas != atlas_ && atlas.material != null) GetComponent<Renderer>().sharedMaterial = atlas.material;
		atlas_ = atlas;
		index_ = index;
		if (!customSize_) FitElement();
		if (changeDefault) {
			var anim = GetComponent<exSpriteAnimation>();
			if (anim != null) anim.SetDefaultSprite(atlas, index);
		}
		dirty = true;
	}

	void FitElement()
	{
		if (atlas_ == null || atlas_.elements == null || index_ < 0 || index_ >= atlas_.elements.Length) return;
		var el = atlas_.elements[index_];
		width = el.rotated ? el.trimRect.height : el.trimRect.width;
		height = el.rotated ? el.trimRect.width : el.trimRect.height;
	}

	protected override void Build(Mesh mesh)
	{
		float w = width_ * scale.x, h = height_ * scale.y;
		Vector2 p = Corner(w, h);
		Rect uv = exAtlas.Coords(atlas_, index_);
		var v = new List<Vector3>(); var uvs = new List<Vector2>(); var c = new List<Color>(); var tri = new List<int>();
		Grid(new[] { p.x, p.x + w }, new[] { p.y, p.y + h }, new[] { uv.xMin, uv.xMax }, new[] { uv.yMin, uv.yMax }, color_, color_, v, uvs, c, tri);
		SetMesh(mesh, v, uvs, c, tri);
	}
}

/// <summary>A nine-slice sprite: the border insets of its exGUIBorder keep their size, the middle stretches (16 vertices).</summary>
public class exSpriteBorder : exSpriteBase
{
	[SerializeField] exGUIBorder guiBorder_;
	[SerializeField] exAtlas atlas_;
	[SerializeField] int index_;
	[SerializeField] float width_, height_;
	[SerializeField] Color color_ = Color.white;

	public exGUIBorder guiBorder { get { return guiBorder_; } }
	public exAtlas atlas { get { return atlas_; } }
	public float width { get { return width_; } set { width_ = value; dirty = true; } }
	public float height { get { return height_; } set { height_ = value; dirty = true; } }
	public Color color { get { return color_; } set { color_ = value; dirty = true; } }

	public void SetBorder(exGUIBorder border, exAtlas atlas, int index)
	{
		if (atlas != null && atlas != atlas_ && atlas.material != null) GetComponent<Renderer>().sharedMaterial = atlas.material;
		guiBorder_ = border;
		atlas_ = atlas;
		index_ = index;
		dirty = true;
	}

	protected override void Build(Mesh mesh)
	{
		float w = width_ * scale.x, h = height_ * scale.y;
		Vector2 p = Corner(w, h);
		float l = 0f, r = 0f, t = 0f, btm = 0f;
		if (guiBorder_ != null) { l = guiBorder_.left; r = guiBorder_.right; t = guiBorder_.top; btm = guiBorder_.bottom; }
		Rect uv = exAtlas.Coords(atlas_, index_);
		Rect size = atlas_ != null && atlas_.elements != null && index_ >= 0 && index_ < atlas_.elements.Length ? atlas_.elements[index_].trimRect : new Rect(0f, 0f, l + r + 1f, t + btm + 1f);
		float du = uv.width / Mathf.Max(1f, size.width), dv = uv.height / Mathf.Max(1f, size.height);
		var v = new List<Vector3>(); var uvs = new List<Vector2>(); var c = new List<Color>(); var tri = new List<int>();
		Grid(new[] { p.x, p.x + l, p.x + w - r, p.x + w }, new[] { p.y, p.y + btm, p.y + h - t, p.y + h },
			new[] { uv.xMin, uv.xMin + l * du, uv.xMax - r * du, uv.xMax }, new[] { uv.yMin, uv.yMin + btm * dv, uv.yMax - t * dv, uv.yMax },
			color_, color_, v, uvs, c, tri);
		SetMesh(mesh, v, uvs, c, tri);
	}
}

/// <summary>
/// Text as one quad per character. With no glyph data the metrics are fixed: lines are 32 units high, a character
/// below U+1100 is 16 units wide and any other 32, all times scale; boundingRect is the text's box in local units.
/// </summary>
public class exSpriteFont : exSpriteBase
{
	const float LineHeight = 32f;

	[SerializeField] string text_ = string.Empty;
	[SerializeField] Color topColor_ = Color.white, botColor_ = Color.white;

	public string text { get { return text_; } set { text_ = value ?? string.Empty; dirty = true; } }
	public Color topColor { get { return topColor_; } set { topColor_ = value; dirty = true; } }
	public Color botColor { get { return botColor_; } set { botColor_ = value; dirty = true; } }

	public Rect boundingRect
	{
		get {
			string[] lines = text_.Split('\n');
			float w = 0f;
			foreach (var line in lines) w = Mathf.Max(w, Advance(line, line.Length));
			w *= scale.x;
			float h = lines.Length * LineHeight * scale.y;
			Vector2 p = Corner(w, h);
			return new Rect(p.x, p.y, w, h);
		}
	}

	static float Advance(string line, int count)
	{
		float x = 0f;
		for (int i = 0; i < count; i++) x += line[i] < '\u1100' ? LineHeight * 0.5f : LineHeight;
		return x;
	}

	protected override void Build(Mesh mesh)
	{
		Rect box = boundingRect;
		string[] lines = text_.Split('\n');
		float lh = LineHeight * scale.y;
		var v = new List<Vector3>(); var uvs = new List<Vector2>(); var c = new List<Color>(); var tri = new List<int>();
		for (int j = 0; j < lines.Length; j++) {
			float y = box.yMax - (j + 1) * lh;
			for (int i = 0; i < lines[j].Length; i++) {
				if (char.IsWhiteSpace(lines[j][i])) continue;
				float x = box.x + Advance(lines[j], i) * scale.x, cw = (Advance(lines[j], i + 1) - Advance(lines[j], i)) * scale.x;
				Grid(new[] { x, x + cw }, new[] { y, y + lh }, new[] { 0f, 1f }, new[] { 0f, 1f }, botColor_, topColor_, v, uvs, c, tri);
			}
		}
		SetMesh(mesh, v, uvs, c, tri);
	}
}

/// <summary>Sprites packed in one texture: each element's name, its rectangle in pixels (trimRect) and in uv (coords).</summary>
public class exAtlas : ScriptableObject
{
	[Serializable]
	public class Element
	{
		public string name;
		public Rect trimRect;
		public Rect coords = new Rect(0f, 0f, 1f, 1f);
		public bool rotated;
	}

	public Material material;
	public Element[] elements = new Element[0];

	/// <summary>The index of the element with that name, or -1.</summary>
	public int GetIndexByName(string name)
	{
		if (elements != null)
			for (int i = 0; i < elements.Length; i++)
				if (elements[i] != null && elements[i].name == name) return i;
		return -1;
	}

	internal static Rect Coords(exAtlas atlas, int index)
	{
		if (atlas == null || atlas.elements == null || index < 0 || index >= atlas.elements.Length) return new Rect(0f, 0f, 1f, 1f);
		return atlas.elements[index].coords;
	}
}

/// <summary>The border insets (in pixels) of a nine-slice sprite.</summary>
public class exGUIBorder : ScriptableObject
{
	public float left, right, top, bottom;
}
