/*
 * Lifecycle states for a connection, taking implicit values 0 through 7 in declared order.
 */
namespace BestHTTP
{
	internal enum HTTPConnectionStates
	{
		Initial,
		Processing,
		Redirected,
		Upgraded,
		WaitForProtocolShutdown,
		WaitForRecycle,
		Free,
		Closed
	}
}
