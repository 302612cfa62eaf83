// Stand-in of the Unity engine: Texture, Texture2D, RenderTexture and their enums.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, RGBA4444 = 13 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		internal int m_Width, m_Height;

		public Texture() { }

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	// Pixels are kept (from the first SetPixel/GetPixel on); nothing is rendered, so ReadPixels reads nothing.
	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		/// <summary>
		/// mipmap is ignored; Unity builds a mip chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width; m_Height = height; this.format = format;
		}

		public TextureFormat format { get; private set; }

		Color[] Pixels { get { return m_Pixels ?? (m_Pixels = new Color[m_Width * m_Height]); } }

		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color; }
		public Color GetPixel(int x, int y)
		{
			// Always clamped here; Unity clamps or repeats out-of-range coordinates by wrapMode.
			x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels == null ? Color.clear : m_Pixels[y * m_Width + x];
		}
		public void Apply() { }
		public void ReadPixels(Rect source, int destX, int destY) { }

		// A plain RGBA PNG of the kept pixels (row 0 of the texture is the bottom one).
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++)
				{
					Color c = GetPixel(x, y);
					foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f));
				}
			}
			byte[] pixels = raw.ToArray();
			var z = new MemoryStream();
			z.WriteByte(0x78); z.WriteByte(0x01);
			using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(pixels, 0, pixels.Length);
			uint s1 = 1, s2 = 0;
			foreach (byte b in pixels) { s1 = (s1 + b) % 65521; s2 = (s2 + s1) % 65521; }
			WriteUInt(z, s2 << 16 | s1);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new MemoryStream();
			WriteUInt(ihdr, (uint)m_Width); WriteUInt(ihdr, (uint)m_Height);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteUInt(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteUInt(s, (uint)data.Length);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ crc >> 1 : crc >> 1;
			}
			WriteUInt(s, ~crc);
		}

		// Lays the textures out in rows (pixels are not copied), sizes this texture to fit and returns their UV rects.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int x = 0, y = 0, row = 0, w = 1, h = 1;
			var at = new int[textures.Length, 2];
			for (int i = 0; i < textures.Length; i++)
			{
				int tw = textures[i].width, th = textures[i].height;
				if (x > 0 && x + tw > maximumAtlasSize) { x = 0; y += row + padding; row = 0; }
				at[i, 0] = x; at[i, 1] = y;
				x += tw + padding; row = Math.Max(row, th);
				w = Math.Max(w, x - padding); h = Math.Max(h, y + row);
			}
			m_Width = Math.Min(Mathf.CeilToInt(Mathf.Pow(2f, Mathf.Ceil((float)Math.Log(w, 2)))), maximumAtlasSize);
			m_Height = Math.Min(Mathf.CeilToInt(Mathf.Pow(2f, Mathf.Ceil((float)Math.Log(h, 2)))), maximumAtlasSize);
			m_Pixels = null;
			var rects = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
				rects[i] = new Rect((float)at[i, 0] / m_Width, (float)at[i, 1] / m_Height, (float)textures[i].width / m_Width, (float)textures[i].height / m_Height);
			return rects;
		}
	}

	public sealed class RenderTexture : Texture
	{
		static RenderTexture() { EngineLoop.ResetAll += () => active = null; }

		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }

		public int depth { get; set; }
		public static RenderTexture active { get; set; }

		/// <summary>
		/// Always a new texture; Unity reuses released temporaries, and ReleaseTemporary here does
		/// nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}
}
