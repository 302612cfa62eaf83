/*
 * Deflate variants Store, Fast and Slow take the values 0, 1 and 2.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum DeflateFlavor
	{
		Store,
		Fast,
		Slow
	}
}
