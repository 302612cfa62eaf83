// The start's eyes and finger: a hidden object that prints the panels of the scene's GUIManager as they open and
// close and the API answers as they come (with their error code), and taps the buttons it was asked to press, as a
// device's touch screen would, once each can be pressed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class Monitor : MonoBehaviour
{
	/// <summary>The game's API host (HTTP_HOST.LOCAL); its /ajax/ requests go through ApiWatch.</summary>
	const string ApiPrefix = "http://localhost:8103/ajax/";

	static Action<string> s_Print;
	static readonly ConcurrentQueue<string> s_Posted = new ConcurrentQueue<string>();
	static readonly Queue<string> s_Presses = new Queue<string>();
	static readonly HashSet<string> s_Opened = new HashSet<string>();
	readonly Dictionary<EX2D_GUIController, string> shown = new Dictionary<EX2D_GUIController, string>();
	float readySince = -1f;

	static Monitor()
	{
		WebRequest.RegisterPrefix(ApiPrefix, new ApiWatch());
	}

	/// <summary>Starts watching (after UnityHost.Reset): lines go to print, presses are button names to tap in turn.</summary>
	public static void Begin(Action<string> print, IEnumerable<string> presses)
	{
		s_Print = print;
		s_Opened.Clear();
		s_Presses.Clear();
		foreach (var p in presses) s_Presses.Enqueue(p);
		string ignored;
		while (s_Posted.TryDequeue(out ignored)) { }
		var g = new GameObject("Monitor");
		g.hideFlags = HideFlags.HideAndDontSave;
		DontDestroyOnLoad(g);
		g.AddComponent<Monitor>();
	}

	/// <summary>Prints a line stamped with the game time.</summary>
	public static void Line(string text)
	{
		if (s_Print != null) s_Print(string.Format("{0,8:0.00}  {1}", Time.realtimeSinceStartup, text));
	}

	/// <summary>True once a panel of that name has opened.</summary>
	public static bool Opened(string panel) { return s_Opened.Contains(panel); }

	void Update()
	{
		string text;
		while (s_Posted.TryDequeue(out text)) Line(text);
		WatchPanels();
		Press();
	}

	void LateUpdate()
	{
		WatchPanels();
	}

	void OnLevelWasLoaded(int level)
	{
		shown.Clear();
	}

	void WatchPanels()
	{
		var gui = Singleton<GUIManager>.I;
		if (gui == null) return;
		foreach (var kv in gui.MenuDict) {
			var c = kv.Value;
			bool open = c != null && c.gameObject.activeInHierarchy && c.CurrentState == EX2D_GUIController.State.Opened;
			if (open == shown.ContainsKey(c)) continue;
			if (open) {
				shown[c] = kv.Key;
				s_Opened.Add(kv.Key);
			} else shown.Remove(c);
			var dialog = c as Dialog;
			Line((open ? "open  " : "close ") + kv.Key + (open && dialog != null ? ": " + DialogText(dialog) : ""));
		}
	}

	/// <summary>What a dialog says (its description and error code).</summary>
	static string DialogText(Dialog dialog)
	{
		var text = "";
		foreach (var field in new[] { "Description", "m_ErrorCode" }) {
			var mesh = typeof(Dialog).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog) as TextMesh;
			if (mesh != null && !string.IsNullOrEmpty(mesh.text)) text += (text == "" ? "" : " ") + mesh.text.Replace("\n", " ");
		}
		return text;
	}

	void Press()
	{
		var button = s_Presses.Count > 0 ? Pressable(s_Presses.Peek()) : null;
		if (button == null) { readySince = -1f; return; }
		// A user takes a moment to see the button.
		if (readySince < 0f) readySince = Time.realtimeSinceStartup;
		if (Time.realtimeSinceStartup - readySince < 2f) return;
		var camera = button.CallBackClass.GetComponent<EX2D_GUIController>().GUICamera;
		Vector3 p = camera.WorldToScreenPoint(button.transform.position);
		UnityHost.Tap(new Vector2(p.x, p.y));
		Line("tap   " + s_Presses.Dequeue() + " at " + (int)p.x + "," + (int)p.y);
		readySince = -1f;
	}

	/// <summary>The active button of that name (or alias) whose panel takes input now, if any.</summary>
	static EX2D_Button Pressable(string name)
	{
		foreach (EX2D_Button b in FindObjectsOfType(typeof(EX2D_Button))) {
			if (b.name != name && b.GetAliasNameOrObjectName() != name || !b.enabled || !b.ButtonEnable || b.collider == null || !b.collider.enabled ||
					b.CallBackClass == null)
				continue;
			var c = b.CallBackClass.GetComponent<EX2D_GUIController>();
			var bg = Singleton<GUIBgManager>.I;
			// A panel takes taps once it has opened; a controller that is no panel (the quest map's globe) while it is enabled.
			if (c != null && c.ControllerEnabled && (c.CurrentState == EX2D_GUIController.State.Opened || !Singleton<GUIManager>.I.MenuDict.ContainsValue(c)) &&
					c.GUICamera != null &&
					(bg == null || !bg.IsFading || c.gameObject.layer == LayerMask.NameToLayer("Dialog")))
				return b;
		}
		return null;
	}

	/// <summary>Sees each API request the game's WWW makes (through WebRequest.Create) and posts its answer's error
	/// code: the first number of the answer's "error" list, none when the list is missing or empty.</summary>
	sealed class ApiWatch : IWebRequestCreate
	{
		public WebRequest Create(Uri uri) { return new Request(uri); }

		static string Api(Uri uri) { return uri.AbsolutePath.Substring("/ajax".Length); }

		sealed class Request : WebRequest
		{
			readonly HttpWebRequest inner;

			public Request(Uri uri) { inner = WebRequest.CreateHttp(uri); }

			public override string Method { get { return inner.Method; } set { inner.Method = value; } }
			public override string ContentType { get { return inner.ContentType; } set { inner.ContentType = value; } }
			public override long ContentLength { get { return inner.ContentLength; } set { inner.ContentLength = value; } }
			public override WebHeaderCollection Headers { get { return inner.Headers; } set { inner.Headers = value; } }
			public override Uri RequestUri { get { return inner.RequestUri; } }
			public override Stream GetRequestStream() { return inner.GetRequestStream(); }
			public override void Abort() { inner.Abort(); }

			public override WebResponse GetResponse()
			{
				try {
					return new Response(Api(inner.RequestUri), inner.GetResponse());
				} catch (WebException e) {
					if (e.Response == null) {
						s_Posted.Enqueue("api   " + Api(inner.RequestUri) + ": no answer (" + e.Message + ")");
						throw;
					}
					throw new WebException(e.Message, e, e.Status, new Response(Api(inner.RequestUri), e.Response));
				}
			}
		}

		sealed class Response : WebResponse
		{
			static readonly Regex s_Error = new Regex("\"error\"\\s*:\\s*\\[\\s*\"?(-?\\d+)");
			readonly WebResponse inner;
			readonly byte[] body;

			public Response(string api, WebResponse inner)
			{
				this.inner = inner;
				var copy = new MemoryStream();
				using (var s = inner.GetResponseStream()) s.CopyTo(copy);
				body = copy.ToArray();
				var m = s_Error.Match(Encoding.UTF8.GetString(body));
				int code = m.Success ? int.Parse(m.Groups[1].Value) : (int)ErrorCode.NON_ERROR;
				string name = code == (int)ErrorCode.NON_ERROR ? "NON_ERROR" : Enum.IsDefined(typeof(ErrorCode), code) ? ((ErrorCode)code).ToString() : "";
				s_Posted.Enqueue("api   " + api + ": " + code + " " + name);
			}

			public override WebHeaderCollection Headers { get { return inner.Headers; } }
			public override long ContentLength { get { return body.Length; } set { } }
			public override string ContentType { get { return inner.ContentType; } set { } }
			public override Uri ResponseUri { get { return inner.ResponseUri; } }
			public override Stream GetResponseStream() { return new MemoryStream(body); }
			public override void Close() { inner.Close(); }
		}
	}
}
