/*
 * Compression strategies numbered 0 to 2, with Default as the zero value.
 */
namespace BestHTTP.Decompression.Zlib
{
	public enum CompressionStrategy
	{
		Default,
		Filtered,
		HuffmanOnly
	}
}
