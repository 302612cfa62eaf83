// Plain stand-in of the game's API server and of its co-op WebSocket relay, on localhost.
// POST /ajax/<api> answers with the JSON file data/<api>.json of its data folder (the player's state
// on the server); user/create and user/login set the session cookie; the session that created a lobby
// gets the lobbies of its answers as their owner; the web pages are plain HTML;
// /relay relays co-op frames between the two players of a lobby. It prints each request it serves.
// Usage: mono GameServer.exe [port (8103)] [data folder (data/ beside the program)]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

public static class GameServer
{
	public static int Port = 8103;
	public static string DataFolder;
	/// <summary>The session of the player who created the last lobby (coop/create).</summary>
	static string owner;

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? int.Parse(args[0]) : 8103,
			args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
		Console.WriteLine("GameServer: listening on localhost:" + Port + ", data " + DataFolder);
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Starts listening on a background thread; used by Main and by the tests.</summary>
	public static void Start(int port, string dataFolder)
	{
		Port = port;
		DataFolder = dataFolder;
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() => {
			while (true) {
				TcpClient client;
				try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
	}

	static void Serve(TcpClient client)
	{
		using (client) {
			try {
				var stream = client.GetStream();
				string[] request = ReadLine(stream).Split(' ');
				var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				for (string line = ReadLine(stream); line != ""; line = ReadLine(stream)) {
					int colon = line.IndexOf(':');
					headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
				string contentLength;
				byte[] body = new byte[headers.TryGetValue("Content-Length", out contentLength) ? int.Parse(contentLength) : 0];
				for (int read = 0; read < body.Length; )
					read += stream.Read(body, read, body.Length - read);
				string path = request[1], query = "";
				if (path.Contains("?")) {
					query = path.Substring(path.IndexOf('?') + 1);
					path = path.Substring(0, path.IndexOf('?'));
				}
				if (headers.ContainsKey("Sec-WebSocket-Key")) {
					Relay.Serve(stream, headers["Sec-WebSocket-Key"]);
					return;
				}
				string session;
				headers.TryGetValue("Cookie", out session);
				Answer(stream, request[0], path, Form(query + "&" + Encoding.UTF8.GetString(body)), session);
			} catch (Exception e) {
				Console.WriteLine("GameServer: " + e.Message);
			}
		}
	}

	static void Answer(Stream stream, string method, string path, Dictionary<string, string> form, string session)
	{
		var fields = new List<string>();
		foreach (var f in form)
			fields.Add(f.Key + "=" + f.Value);
		Console.WriteLine("GameServer: " + method + " " + path + " " + string.Join(" ", fields.ToArray()));
		if (!path.StartsWith("/ajax/")) {
			string file = DataPath(path.TrimStart('/'));
			if (File.Exists(file))
				Send(stream, "200 OK", "application/octet-stream", File.ReadAllBytes(file), null);
			else if (path.StartsWith("/assets/") || path.StartsWith("/images/"))
				Send(stream, "404 Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"), null);
			else
				Send(stream, "200 OK", "text/html; charset=utf-8", Encoding.UTF8.GetBytes(Page(path)), null);
			return;
		}
		string api = path.Substring("/ajax/".Length).TrimEnd('/');
		string json = DataPath(api + ".json");
		string text;
		if (File.Exists(json))
			text = File.ReadAllText(json).Replace("{relay}", "ws://localhost:" + Port + "/relay");
		else if (api == "errortrace/unityerror" || api == "errortrace/unitywserror" || api == "user/lastlogin")
			text = "[]";
		else
			text = "{\"error\":[\"1001\",\"no data for " + api + "\"]}";
		if (api == "coop/create")
			owner = session;
		else if (session != null && session == owner && text.Contains("\"userLobby\""))
			text = AsOwner(text);
		string cookie = null;
		if (api == "user/create" || api == "user/login")
			cookie = "slingshotpt=" + Guid.NewGuid().ToString("N") + "; expires=" +
				DateTime.UtcNow.AddDays(30).ToString("R") + "; path=/; domain=localhost";
		Send(stream, "200 OK", "application/json; charset=utf-8", Encoding.UTF8.GetBytes(text), cookie);
	}

	/// <summary>The answer with its lobby as the player who created it sees it where the data file holds it as the guest
	/// sees it (both ask coop/charas): the game's server tells the two by their session.</summary>
	static string AsOwner(string text)
	{
		JsonData answer = JsonMapper.ToObject(text), lobby = answer["userLobby"];
		if ((bool)lobby["isOwner"])
			return text;
		JsonData f = lobby["f"], userId = lobby["userId"];
		lobby["isOwner"] = true;
		lobby["f"] = lobby["t"];
		lobby["t"] = f;
		lobby["userId"] = lobby["partnerUserId"];
		lobby["partnerUserId"] = userId;
		return answer.ToJson();
	}

	static string DataPath(string relative)
	{
		string full = Path.GetFullPath(Path.Combine(DataFolder, relative));
		return full.StartsWith(Path.GetFullPath(DataFolder)) ? full : "";
	}

	static string Page(string path)
	{
		return "<html><head><title>" + WebUtility.HtmlEncode(path) + "</title></head><body><h1>" + WebUtility.HtmlEncode(path) +
			"</h1><p><a href=\"mailto:support@localhost\">mail</a> <a href=\"browser:http://localhost:" + Port +
			"/tos/agreement\">terms</a></p></body></html>";
	}

	static void Send(Stream stream, string status, string type, byte[] body, string cookie)
	{
		var head = new StringBuilder("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length +
			"\r\nConnection: close\r\n");
		if (cookie != null)
			head.Append("Set-Cookie: " + cookie + "\r\n");
		byte[] bytes = Encoding.ASCII.GetBytes(head.Append("\r\n").ToString());
		stream.Write(bytes, 0, bytes.Length);
		stream.Write(body, 0, body.Length);
	}

	static Dictionary<string, string> Form(string text)
	{
		var form = new Dictionary<string, string>();
		foreach (string pair in text.Split('&')) {
			if (pair == "")
				continue;
			string[] kv = pair.Split(new[] { '=' }, 2);
			form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
		}
		return form;
	}

	internal static string ReadLine(Stream stream)
	{
		var line = new StringBuilder();
		for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte()) {
			if (b < 0)
				throw new IOException("connection closed");
			if (b != '\r')
				line.Append((char)b);
		}
		return line.ToString();
	}
}
