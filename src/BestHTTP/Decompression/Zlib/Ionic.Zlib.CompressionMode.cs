/*
 * Picks the direction a stream works in: Compress is 0, Decompress is 1.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionMode
	{
		Compress,
		Decompress
	}
}
