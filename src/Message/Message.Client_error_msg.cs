/*
 * Client error codes where MAX_NUM equals the count of codes before it, three.
 */
namespace Message
{
	public enum Client_error_msg
	{
		ERR_UNKNOWN,
		ERR_CONNECTION_TIMEOUT,
		ERR_UNCONNECTED,
		MAX_NUM
	}
}
