// Stand-in of BestHTTP's WebSocket client (WebSocket and WebSocketFrameTypes), over System.Net.WebSockets.ClientWebSocket.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.WebSocket.Frames
{
	public enum WebSocketFrameTypes : byte
	{
		Continuation = 0,
		Text = 1,
		Binary = 2,
		ConnectionClose = 8,
		Ping = 9,
		Pong = 10
	}
}

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

	/// <summary>
	/// A WebSocket connection whose callbacks run on the main thread, from the player loop: OnOpen once connected,
	/// OnMessage per text message, OnClosed with the close code and reason, or OnError (and nothing after it; also when
	/// the server does not answer the opening handshake within 20 seconds).
	/// Sends go out in order; a Send before the connection is open or after it closed is dropped. Once the host started
	/// again (UnityHost.Reset), nothing more is delivered for a connection made before.
	/// Create, Open, Send and Close on the main thread.
	/// </summary>
	public sealed class WebSocket
	{
		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;
		public OnWebSocketClosedDelegate OnClosed;
		public OnWebSocketErrorDelegate OnError;

		const int ConnectTimeoutMs = 20000;

		readonly Uri uri;
		readonly ClientWebSocket socket = new ClientWebSocket();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly object sync = new object();
		Task sending = Task.FromResult(0);
		bool finished;
		readonly int generation;

		public WebSocket(Uri uri)
		{
			this.uri = uri;
			PluginLoop.Ensure();
			generation = PluginLoop.Generation;
		}

		bool IsOpen { get { return socket.State == WebSocketState.Open; } }

		public void Open()
		{
			PluginLoop.Ensure();
			Task.Run(Run);
		}

		async Task Run()
		{
			try {
				using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token)) {
					timeout.CancelAfter(ConnectTimeoutMs);
					try { await socket.ConnectAsync(uri, timeout.Token).ConfigureAwait(false); }
					catch (OperationCanceledException) when (!cancel.IsCancellationRequested) { throw new TimeoutException("WebSocket: no answer from " + uri); }
				}
				Deliver(() => { if (OnOpen != null) OnOpen(this); });
				var buffer = new byte[8192];
				var message = new MemoryStream();
				while (true) {
					var part = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token).ConfigureAwait(false);
					if (part.MessageType == WebSocketMessageType.Close) {
						ushort code = (ushort)(socket.CloseStatus ?? WebSocketCloseStatus.Empty);
						string reason = socket.CloseStatusDescription ?? string.Empty;
						if (socket.State == WebSocketState.CloseReceived)
							await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
						Deliver(() => { if (OnClosed != null) OnClosed(this, code, reason); }, true);
						return;
					}
					message.Write(buffer, 0, part.Count);
					if (!part.EndOfMessage) continue;
					if (part.MessageType == WebSocketMessageType.Text) {
						string text = Encoding.UTF8.GetString(message.ToArray());
						Deliver(() => { if (OnMessage != null) OnMessage(this, text); });
					}
					message.SetLength(0);
				}
			} catch (Exception e) {
				Fail(e);
			}
		}

		public void Send(string message)
		{
			PluginLoop.Ensure();
			if (!IsOpen) return;
			var bytes = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));
			Queue(() => socket.SendAsync(bytes, WebSocketMessageType.Text, true, cancel.Token));
		}

		/// <summary>Starts the closing handshake; OnClosed follows when the server answers.</summary>
		public void Close()
		{
			PluginLoop.Ensure();
			if (socket.State == WebSocketState.Open)
				Queue(() => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None));
			else if (socket.State == WebSocketState.Connecting || socket.State == WebSocketState.None) {
				cancel.Cancel();
				Deliver(() => { if (OnClosed != null) OnClosed(this, (ushort)WebSocketCloseStatus.NormalClosure, string.Empty); }, true);
			}
		}

		void Queue(Func<Task> send)
		{
			lock (sync) {
				sending = sending.ContinueWith(_ => {
					try { send().Wait(); }
					catch (Exception e) { Fail(e is AggregateException ? e.InnerException : e); }
				}, TaskScheduler.Default);
			}
		}

		void Fail(Exception e)
		{
			if (cancel.IsCancellationRequested) return;
			Deliver(() => { if (OnError != null) OnError(this, e); }, true);
			cancel.Cancel();
		}

		/// <summary>Runs a callback on the main thread unless the connection already ended (nothing follows OnClosed or
		/// OnError) or belongs to a run before the host started again.</summary>
		void Deliver(Action callback, bool last = false)
		{
			PluginLoop.Post(() => {
				if (finished || generation != PluginLoop.Generation) return;
				if (last) finished = true;
				callback();
			});
		}
	}
}
