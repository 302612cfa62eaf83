// The start's eyes and finger: a hidden object that prints the panels of the scene's GUIManager as they open and
// close, the API answers as they come (with their error code) and a co-op battle's bars as they fill, taps the
// buttons it was asked to press, as a device's touch screen would, once each can be pressed, types on the keyboard a
// tap opens, taps links of the open web view's page, pulls the sling of the battle's player when it waits for the
// finger and shakes the enhancement's bottle.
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
	static readonly Queue<KeyValuePair<string, string>> s_Presses = new Queue<KeyValuePair<string, string>>();
	static readonly HashSet<string> s_Opened = new HashSet<string>();
	static bool s_Sling, s_Shake;
	static string s_Typing;
	static float s_PressedAt;
	static readonly Dictionary<EX2D_GUIController, string> s_Shown = new Dictionary<EX2D_GUIController, string>();
	float readySince = -1f, aimSince = -1f, pulledAt = -1f;
	int drags = -1;
	float coopPoints;	// the co-op bars' points last printed
	Component next;	// the button of the next press while it can be pressed (Press looks for it each frame)

	/// <summary>The text of a press that taps the link of that address or text on the open web view's page.</summary>
	public const string Link = "\u0001link";

	static Monitor()
	{
		WebRequest.RegisterPrefix(ApiPrefix, new ApiWatch());
	}

	/// <summary>Starts watching (after UnityHost.Reset): lines go to print, presses are button names to tap in turn,
	/// each with the text to type on the keyboard its tap opens (null: none; Link: a link to tap instead); sling pulls
	/// the sling at each turn, shake shakes the bottle while it is shown.</summary>
	public static void Begin(Action<string> print, IEnumerable<KeyValuePair<string, string>> presses, bool sling, bool shake)
	{
		s_Print = print;
		s_Opened.Clear();
		s_Presses.Clear();
		foreach (var p in presses) s_Presses.Enqueue(p);
		s_Sling = sling;
		s_Shake = shake;
		s_Typing = null;
		s_Shown.Clear();
		s_PressedAt = 0f;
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

	/// <summary>True once the presses are made and a panel of that name has opened since the last press or, a moment
	/// after it (when what the press closes has closed), is open.</summary>
	public static bool Opened(string panel)
	{
		return s_Presses.Count == 0 && s_Typing == null &&
			(s_Opened.Contains(panel) || Time.realtimeSinceStartup - s_PressedAt >= 1f && s_Shown.ContainsValue(panel));
	}

	void Update()
	{
		string text;
		while (s_Posted.TryDequeue(out text)) Line(text);
		WatchPanels();
		WatchBars();
		Press();
		if (s_Sling) Sling();
		if (s_Shake) Shake();
	}

	void LateUpdate()
	{
		WatchPanels();
	}

	void OnLevelWasLoaded(int level)
	{
		s_Shown.Clear();
	}

	void WatchPanels()
	{
		var gui = Singleton<GUIManager>.I;
		if (gui == null) return;
		foreach (var kv in gui.MenuDict) {
			var c = kv.Value;
			bool open = c != null && c.gameObject.activeInHierarchy && c.CurrentState == EX2D_GUIController.State.Opened;
			if (open == s_Shown.ContainsKey(c)) continue;
			if (open) {
				s_Shown[c] = kv.Key;
				s_Opened.Add(kv.Key);
			} else s_Shown.Remove(c);
			var dialog = c as Dialog;
			Line((open ? "open  " : "close ") + kv.Key + (open && dialog != null ? ": " + DialogText(dialog) : ""));
		}
	}

	/// <summary>Prints the co-op bars' points (this device's and the partner's) as they fill or empty.</summary>
	void WatchBars()
	{
		var manager = BattleManager.I != null && CoopManager.I != null && CoopManager.I.IsCoop ? AllSlingSkillManager.I : null;
		if (manager == null || manager.CoopPoints == coopPoints) return;
		coopPoints = manager.CoopPoints;
		Line("bars  " + manager.MainCoopPoints + " + " + manager.SubCoopPoints);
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
		// The keyboard the last tap opened takes the text.
		if (s_Typing != null) {
			next = null;
			if (Type(s_Typing)) s_Typing = null;
			return;
		}
		bool link = s_Presses.Count > 0 && s_Presses.Peek().Value == Link;
		var page = link ? Page() : null;
		var button = next = s_Presses.Count > 0 && !link ? (Component)Pressable(s_Presses.Peek().Key) ?? Clickable(s_Presses.Peek().Key) : null;
		if (button == null && page == null) { readySince = -1f; return; }
		// A user takes a moment to see the button or the page.
		if (readySince < 0f) readySince = Time.realtimeSinceStartup;
		if (Time.realtimeSinceStartup - readySince < 2f || link && !page.Click(s_Presses.Peek().Key)) return;
		var press = s_Presses.Dequeue();
		if (link) Line("tap   link " + press.Key);
		else {
			Vector2 p = Tap(button);
			Line("tap   " + press.Key + " at " + (int)p.x + "," + (int)p.y);
			s_Typing = press.Value;
		}
		s_Opened.Clear();
		s_PressedAt = Time.realtimeSinceStartup;
		readySince = -1f;
	}

	/// <summary>Types text on the keyboard that is open, as a finger does; false when none is.</summary>
	public static bool Type(string text)
	{
		if (!UnityHost.TypeOnKeyboard(text)) return false;
		Line("type  " + text);
		return true;
	}

	/// <summary>Taps the button (or what GUIClicker clicks) as a finger does: a touch where the GUI camera of its panel
	/// (or the GUI camera) shows it. Returns the point.</summary>
	public static Vector2 Tap(Component button)
	{
		var panel = button is EX2D_Button ? ((EX2D_Button)button).CallBackClass.GetComponent<EX2D_GUIController>() : null;
		var camera = panel != null ? panel.GUICamera : GameObject.Find("GUI").camera;
		Vector2 p = camera.WorldToScreenPoint(button.transform.position);
		UnityHost.Tap(p);
		return p;
	}

	/// <summary>The page of the open web view, if any.</summary>
	static WebViewObject Page()
	{
		foreach (var c in s_Shown.Keys) {
			var view = c as Menu_WebView;
			if (view != null && view.webViewObject != null) return view.webViewObject;
		}
		return null;
	}

	/// <summary>While the enhancement's bottle is shown, a finger on the middle of the screen drags 60 pixels to and fro
	/// each frame; it lets go when the bottle is gone.</summary>
	void Shake()
	{
		bool bottle = false;
		foreach (var c in s_Shown.Keys) bottle |= c is Menu_GouseiShaker;
		if (!bottle) {
			if (drags >= 0) {
				UnityHost.TouchUp();
				Line("lift  after " + drags + " drags");
			}
			drags = -1;
			return;
		}
		var middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
		if (drags < 0) UnityHost.TouchDown(middle);
		else UnityHost.TouchMove(middle + new Vector2(drags % 2 == 0 ? 30f : -30f, 0f));
		drags++;
	}

	void Sling()
	{
		// The in-battle help waits for a tap anywhere; a user takes a moment to read it.
		var help = BattleManager.I != null ? GUIManager.GetMenu<Menu_HelpInGame>() : null;
		if (help != null && help.CurrentState == EX2D_GUIController.State.Opened && GUIManager.I.BattleHelpWindow.helpImageLoaded &&
				!GUIManager.I.BattleHelpWindow.IsTalking && help.OnForward != null) {
			if (aimSince < 0f) aimSince = Time.realtimeSinceStartup;
			else if (Time.realtimeSinceStartup - aimSince >= 1f) {
				UnityHost.Tap(new Vector2(10f, 10f));
				Line("tap   the help");
				aimSince = Time.realtimeSinceStartup;
			}
			return;
		}
		var player = AtTurn();
		// A user makes the presses asked for first: no pull while the next button can be pressed or the last tap's panel opens.
		if (player == null || Time.realtimeSinceStartup - s_PressedAt < 1f || next != null) {
			aimSince = pulledAt = -1f;
			return;
		}
		// A user takes a moment to aim; a pull the battle did not take (its input still locked) is made again.
		if (aimSince < 0f) aimSince = Time.realtimeSinceStartup;
		if (Time.realtimeSinceStartup - aimSince < 1f || pulledAt >= 0f && Time.realtimeSinceStartup - pulledAt < 5f) return;
		Pull(player);
		Line("pull  " + player.name + " (turn " + BattleManager.I.TurnNo + ")");
		pulledAt = Time.realtimeSinceStartup;
	}

	/// <summary>The battle's player whose sling waits for this device's finger, else null.</summary>
	public static Player AtTurn()
	{
		var battle = BattleManager.I;
		if (battle == null || battle.State == null || battle.State.CurrentStateNo != BATTLE_STATE.TURN_MAIN) return null;
		// In co-op the partner's player is moved by the partner's finger, also in the all-sling skill, where each device's
		// own player waits for its finger.
		if (CoopManager.I != null && CoopManager.I.IsCoop) {
			foreach (var own in StageObjectManager.I.Players)
				if (own.State.Current == Logic_Character_State.STATE.ALL_SLING_SKILL && CoopManager.I.IsControllablePlayer(own.Id)) return own;
			if (CoopManager.I.CurrentNetworkMode != COOP_NETWORK_MODE.SENDER) return null;
		}
		var player = battle.CurrentPlayer;
		return player != null && (player.State.Current == Logic_Character_State.STATE.ATTACK_HOLD ||
			player.State.Current == Logic_Character_State.STATE.SLING_HOLD) ? player : null;
	}

	/// <summary>A finger on the player pulls the sling 2 units (power 0.8) straight away from the nearest monster (with
	/// none left, toward the camera) and lets go.</summary>
	public static void Pull(Player player)
	{
		var at = player.CacheTrans.position;
		var target = StageObjectUtils.NearestOpponent(player);
		var away = target != null ? at - target.CacheTrans.position : Vector3.back;
		away.y = 0f;
		var camera = BattleManager.I.BattleCamera.camera;
		Vector2 from = camera.WorldToScreenPoint(at), to = camera.WorldToScreenPoint(at + away.normalized * 2f);
		UnityHost.TouchDown(from);
		for (int i = 1; i <= 4; i++)
			UnityHost.TouchMove(Vector2.Lerp(from, to, i / 4f));
		UnityHost.TouchUp();
	}

	/// <summary>The active button of that name (its alias, or "Parent/Name" where names repeat) where match holds whose
	/// panel takes input now, if any.</summary>
	public static EX2D_Button Pressable(string name, Func<EX2D_Button, bool> match = null)
	{
		return Pressable(b => (b.name == name || b.GetAliasNameOrObjectName() == name || b.transform.parent != null && b.transform.parent.name + "/" + b.name == name) &&
			(match == null || match(b)));
	}

	/// <summary>The active object of that name in the GUI layer that takes OnGUIClick, which a GUIClicker sends it on a
	/// press.</summary>
	static Collider Clickable(string name)
	{
		var g = FindObjectOfType(typeof(GUIClicker)) != null ? GameObject.Find(name) : null;
		if (g == null || g.layer != Scenes.GUILayer) return null;
		foreach (var c in g.GetComponents<MonoBehaviour>())
			if (c.GetType().GetMethod("OnGUIClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) return g.collider;
		return null;
	}

	/// <summary>The active button where match holds whose panel takes input now, if any; a dialog's first, as it is in front.</summary>
	public static EX2D_Button Pressable(Func<EX2D_Button, bool> match)
	{
		EX2D_Button found = null;
		foreach (EX2D_Button b in FindObjectsOfType(typeof(EX2D_Button))) {
			if (!b.enabled || !b.ButtonEnable || b.collider == null || !b.collider.enabled || b.CallBackClass == null || !match(b))
				continue;
			var c = b.CallBackClass.GetComponent<EX2D_GUIController>();
			var bg = Singleton<GUIBgManager>.I;
			bool dialog = c != null && c.gameObject.layer == LayerMask.NameToLayer("Dialog");
			// A panel takes taps once it has opened; a controller that is no panel (the quest map's globe) while it is enabled.
			if (c != null && c.ControllerEnabled && (c.CurrentState == EX2D_GUIController.State.Opened || !Singleton<GUIManager>.I.MenuDict.ContainsValue(c)) &&
					c.GUICamera != null && (bg == null || !bg.IsFading || dialog) && (found == null || dialog))
				found = b;
		}
		return found;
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
