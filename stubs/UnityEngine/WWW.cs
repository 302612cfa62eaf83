// Stand-in of the Unity engine: WWW and WWWForm, doing real HTTP (and file://) on a background thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly StringBuilder m_Body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (m_Body.Length > 0) m_Body.Append('&');
			Escape(fieldName);
			m_Body.Append('=');
			Escape(value);
		}

		void Escape(string s)
		{
			foreach (byte b in Encoding.UTF8.GetBytes(s ?? "")) {
				if (b >= 'a' && b <= 'z' || b >= 'A' && b <= 'Z' || b >= '0' && b <= '9' || b == '-' || b == '_' || b == '.' || b == '*') m_Body.Append((char)b);
				else if (b == ' ') m_Body.Append('+');
				else m_Body.Append('%').Append(b.ToString("X2"));
			}
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(m_Body.ToString()); } }
	}

	// GET without post data, else POST (as a form unless the headers name another Content-Type). error stays null
	// until the request is done; then it is null for a 2xx answer, "<code> <reason>" for another status (the body
	// and headers are still read) or the exception's message. responseHeaders has upper-case names and the status
	// line as STATUS. While in flight it counts in EngineLoop.PendingRequests.
	public sealed class WWW : IDisposable
	{
		readonly string m_Url;
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		float m_Progress;
		WebRequest m_Request;
		readonly int m_Generation = s_Generation;
		static int s_Generation;	// UnityHost.Reset zeroes PendingRequests: a request from before does not count down

		AssetBundle m_Bundle;
		Texture2D m_Texture;

		static WWW()
		{
			EngineLoop.ResetAll += () => s_Generation++;
			ServicePointManager.DefaultConnectionLimit = 16;	// a device has no limit of 2 connections per host
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			m_Url = url;
			Interlocked.Increment(ref EngineLoop.PendingRequests);
			ThreadPool.QueueUserWorkItem(_ => Run(postData, headers));
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : m_Progress; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }

		// A bundle made from the downloaded bytes (see AssetBundle.CreateFromMemory).
		public AssetBundle assetBundle {
			get { return m_Bundle ?? (m_Bundle = m_Done && m_Error == null ? AssetBundle.FromBytes(m_Bytes) : null); }
		}

		// A texture of the image's size (PNG and JPEG headers are read); other data gives the 8x8 "no image" one.
		public Texture2D textureNonReadable {
			get {
				if (m_Texture == null && m_Done) {
					int w = 8, h = 8;
					ImageSize(m_Bytes, ref w, ref h);
					m_Texture = new Texture2D(w, h);
				}
				return m_Texture;
			}
		}

		public void Dispose()
		{
			WebRequest r = m_Request;
			if (!m_Done && r != null) r.Abort();
		}

		void Run(byte[] postData, Hashtable headers)
		{
			try {
				WebRequest req = WebRequest.Create(m_Url);
				m_Request = req;
				var http = req as HttpWebRequest;
				if (postData != null) {
					req.Method = "POST";
					req.ContentType = "application/x-www-form-urlencoded";
				}
				if (headers != null) {
					foreach (DictionaryEntry e in headers) {
						if (e.Value == null) continue;
						string name = e.Key.ToString(), value = e.Value.ToString();
						switch (name.ToLowerInvariant()) {
						case "content-type": req.ContentType = value; break;
						case "user-agent": if (http != null) http.UserAgent = value; break;
						case "accept": if (http != null) http.Accept = value; break;
						case "referer": if (http != null) http.Referer = value; break;
						default: req.Headers[name] = value; break;
						}
					}
				}
				if (postData != null) {
					req.ContentLength = postData.Length;
					using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				WebResponse resp;
				try {
					resp = req.GetResponse();
				} catch (WebException e) {
					if (e.Response == null) throw;
					resp = e.Response;
				}
				using (resp) Read(resp);
			} catch (Exception e) {
				m_Error = e.Message;
			} finally {
				m_Done = true;
				if (m_Generation == s_Generation) Interlocked.Decrement(ref EngineLoop.PendingRequests);
			}
		}

		void Read(WebResponse resp)
		{
			var headers = new Dictionary<string, string>();
			var http = resp as HttpWebResponse;
			if (http != null) {
				int code = (int)http.StatusCode;
				headers["STATUS"] = "HTTP/" + http.ProtocolVersion + " " + code + " " + http.StatusDescription;
				if (code < 200 || code > 299) m_Error = code + " " + http.StatusDescription;
			}
			foreach (string name in resp.Headers.AllKeys) headers[name.ToUpperInvariant()] = resp.Headers[name];
			long length = resp.ContentLength;
			var body = new MemoryStream();
			using (Stream s = resp.GetResponseStream()) {
				var buffer = new byte[16384];
				int n;
				while ((n = s.Read(buffer, 0, buffer.Length)) > 0) {
					body.Write(buffer, 0, n);
					if (length > 0) m_Progress = Math.Min(1f, (float)body.Length / length);
				}
			}
			m_Headers = headers;
			m_Bytes = body.ToArray();
		}

		static void ImageSize(byte[] b, ref int w, ref int h)
		{
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') {
				w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
				h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
				return;
			}
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return;
			// JPEG: walk the segments to a start-of-frame marker (C0-CF but C4, C8 and CC).
			for (int i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + (b[i + 2] << 8 | b[i + 3])) {
				int m = b[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {
					h = b[i + 5] << 8 | b[i + 6];
					w = b[i + 7] << 8 | b[i + 8];
					return;
				}
			}
		}
	}
}
