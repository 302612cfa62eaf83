/*
 * Request states NONE through ERROR, numbered 0 to 4 in declared order.
 */
using System.Runtime.CompilerServices;

public enum RequestStatus
{
	NONE,
	CONNECTING,
	TIMED_OUT,
	SUCCEEDED,
	ERROR
}
