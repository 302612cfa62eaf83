/*
 * Request verbs numbered 0 to 5, so Get is the default value.
 */
namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Head,
		Post,
		Put,
		Delete,
		Patch
	}
}
