/*
 * Protocols a connection can carry: HTTP is 0 and WebSocket is 1.
 */
namespace BestHTTP
{
	internal enum SupportedProtocols
	{
		HTTP,
		WebSocket
	}
}
