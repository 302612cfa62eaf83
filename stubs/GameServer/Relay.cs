// Plain stand-in of the co-op WebSocket relay: the first frame (REGISTER) registers a client by its
// token "f"; later frames go to the client whose token is their "t"; a HEARTBEAT is answered to its
// sender with "lt", the seconds since the partner last sent a frame (0 while there is none).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;

public static class Relay
{
	const int REGISTER = 1, HEARTBEAT = 1000;
	static readonly Dictionary<string, Stream> clients = new Dictionary<string, Stream>();
	static readonly Dictionary<string, DateTime> lastFrame = new Dictionary<string, DateTime>();

	public static void Serve(Stream stream, string key)
	{
		string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(
			Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
		byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\n" +
			"Connection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
		stream.Write(head, 0, head.Length);
		string token = null;
		try {
			for (string text = Receive(stream); text != null; text = Receive(stream)) {
				Console.WriteLine("GameServer: relay " + text);
				JsonData packet = JsonMapper.ToObject(text);
				int c = (int)packet["c"];
				string from = (string)packet["f"], to = packet.Keys.Contains("t") ? (string)packet["t"] : null;
				lock (clients) {
					if (c == REGISTER) {
						token = from;
						clients[token] = stream;
					}
					lastFrame[from] = DateTime.UtcNow;
					if (c == HEARTBEAT) {
						DateTime partner;
						packet["lt"] = !string.IsNullOrEmpty(to) && lastFrame.TryGetValue(to, out partner)
							? (DateTime.UtcNow - partner).TotalSeconds : 0.0;
						Send(stream, packet.ToJson());
					} else if (c != REGISTER && !string.IsNullOrEmpty(to) && clients.ContainsKey(to)) {
						Send(clients[to], text);
					}
				}
			}
		} catch (IOException) {
		}
		lock (clients) {
			if (token != null && clients.ContainsKey(token) && clients[token] == stream)
				clients.Remove(token);
		}
	}

	/// <summary>Reads one message; null when the client closes.</summary>
	static string Receive(Stream stream)
	{
		var message = new MemoryStream();
		while (true) {
			int first = stream.ReadByte(), second = stream.ReadByte();
			if (first < 0 || second < 0)
				return null;
			long length = second & 0x7f;
			if (length >= 126) {
				byte[] ext = Read(stream, length == 126 ? 2 : 8);
				length = 0;
				foreach (byte b in ext)
					length = (length << 8) | b;
			}
			byte[] mask = (second & 0x80) != 0 ? Read(stream, 4) : null;
			byte[] payload = Read(stream, (int)length);
			for (int i = 0; mask != null && i < payload.Length; i++)
				payload[i] ^= mask[i % 4];
			int opcode = first & 0x0f;
			// A close frame ends reading here and no close frame is sent back, unlike the
			// WebSocket standard, where the receiver answers a close with a close.
			if (opcode == 8)
				return null;
			// Pings are dropped without a pong in this stub, while the WebSocket standard has the
			// receiver answer each ping with a pong.
			if (opcode == 9 || opcode == 10)
				continue;
			message.Write(payload, 0, payload.Length);
			if ((first & 0x80) != 0)
				return Encoding.UTF8.GetString(message.ToArray());
		}
	}

	static byte[] Read(Stream stream, int count)
	{
		byte[] bytes = new byte[count];
		for (int read = 0; read < count; ) {
			int n = stream.Read(bytes, read, count - read);
			if (n <= 0)
				throw new IOException("connection closed");
			read += n;
		}
		return bytes;
	}

	static void Send(Stream stream, string text)
	{
		byte[] payload = Encoding.UTF8.GetBytes(text);
		var frame = new MemoryStream();
		frame.WriteByte(0x81);
		if (payload.Length < 126) {
			frame.WriteByte((byte)payload.Length);
		} else {
			frame.WriteByte(126);
			frame.WriteByte((byte)(payload.Length >> 8));
			frame.WriteByte((byte)payload.Length);
		}
		frame.Write(payload, 0, payload.Length);
		lock (stream)
			stream.Write(frame.ToArray(), 0, (int)frame.Length);
	}
}
