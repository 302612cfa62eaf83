/*
 * Contract for objects that report a frame type and serialize themselves into a byte array.
 */
namespace BestHTTP.WebSocket.Frames
{
	public interface IWebSocketFrameWriter
	{
		WebSocketFrameTypes Type
		{
			get;
		}

		byte[] Get();
	}
}
