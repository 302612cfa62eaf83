/*
 * Checks both AES paths. A token encrypted with an empty key string must come back through
 * DecryptSharedKey. A zlib-compressed JSON body encrypted with a user key and Base64-encoded must
 * come back through Decrypt as the original JSON.
 */
using Xunit;

public class CryptoTests
{
	[Fact]
	public void SharedKeyEncryptionRoundTripsTheRequestToken()
	{
		string token = AES.Encrypt("2:1700000000", string.Empty);

		Assert.NotEqual("2:1700000000", token);
		Assert.Equal("2:1700000000", AES.DecryptSharedKey(token));
	}

	[Fact]
	public void UserKeyDecryptsWhatItEncryptedAndInflates()
	{
		const string userKey = "0123456789abcdef0123456789abcdef";
		byte[] zlib = Ionic.Zlib.ZlibStream.CompressBuffer(System.Text.Encoding.UTF8.GetBytes("{\"id\":1}"));
		string body = System.Convert.ToBase64String(AES.Encrypt(zlib, userKey));

		Assert.Equal("{\"id\":1}", AES.Decrypt(body, userKey, true));
	}
}
