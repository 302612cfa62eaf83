// Stand-in of the unity-webview plug-in's WebViewObject (with this code's SetCookie): it fetches pages over HTTP and shows nothing.
// Host hook: Click(link) follows a link of the loaded page as a tap would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// LoadURL fetches the page (with the cookies set by SetCookie) in the background. A click on a link of the page
/// whose address is http(s) or relative loads it; any other link (mailto:, browser:, goto: ...) goes to the callback
/// given to Init, as the page's script hands it to the game on a device.
/// </summary>
public class WebViewObject : MonoBehaviour
{
	static readonly Regex Anchor = new Regex("<a\\b[^>]*?\\bhref\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
	static readonly Regex Tag = new Regex("<[^>]*>");
	static readonly Regex Scheme = new Regex("^([A-Za-z][A-Za-z0-9+.-]*):");

	Action<string> callback;
	readonly CookieContainer cookies = new CookieContainer();
	Task<string> page = Task.FromResult(string.Empty);
	string url;
	bool visible;
	int marginLeft, marginTop, marginRight, marginBottom;
	readonly List<string> scripts = new List<string>();

	public void Init(Action<string> cb)
	{
		callback = cb;
	}

	public void LoadURL(string address)
	{
		if (address.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) {
			if (address.Contains("location.reload") && url != null) LoadURL(url);
			else EvaluateJS(address.Substring("javascript:".Length));
			return;
		}
		url = address;
		var jar = cookies;
		page = Task.Run(() => {
			var request = (HttpWebRequest)WebRequest.Create(address);
			request.CookieContainer = jar;
			request.Timeout = 30000;
			using (var response = request.GetResponse())
			using (var reader = new StreamReader(response.GetResponseStream()))
				return reader.ReadToEnd();
		});
	}

	/// <summary>No script engine runs here; the scripts are kept in order.</summary>
	public void EvaluateJS(string js)
	{
		scripts.Add(js);
	}

	public void SetVisibility(bool v)
	{
		visible = v;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		marginLeft = left; marginTop = top; marginRight = right; marginBottom = bottom;
	}

	public void SetCookie(string host, string name, string value)
	{
		cookies.Add(new Cookie(name, value, "/", host.Split(':')[0]));
	}

	/// <summary>The loaded page's HTML (waits for the load; empty if it failed).</summary>
	public string Html
	{
		get {
			try { return page.Result; }
			catch (AggregateException) { return string.Empty; }
		}
	}

	/// <summary>Host hook: taps the link of the page whose address or text is link. Returns false if there is none.</summary>
	public bool Click(string link)
	{
		foreach (Match m in Anchor.Matches(Html)) {
			string href = WebUtility.HtmlDecode(m.Groups[1].Value);
			string text = WebUtility.HtmlDecode(Tag.Replace(m.Groups[2].Value, string.Empty)).Trim();
			if (href != link && text != link) continue;
			Match scheme = Scheme.Match(href);
			if (!scheme.Success) LoadURL(new Uri(new Uri(url), href).AbsoluteUri);
			else if (Regex.IsMatch(scheme.Groups[1].Value, "^(https?|javascript)$", RegexOptions.IgnoreCase)) LoadURL(href);
			else if (callback != null) callback(href);
			return true;
		}
		return false;
	}
}
