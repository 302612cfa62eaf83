/*
 * Encrypts and decrypts strings and byte arrays with Rijndael in CBC mode with PKCS7 padding, a
 * 256-bit key and a 256-bit block. Every path uses the shared IV string, with either a caller key
 * or the shared key. String encryption returns Base64. String decryption reverses it and can
 * inflate the bytes before UTF-8 decoding. Both decrypt paths read through ReadAll into a buffer
 * the size of the ciphertext, then trim it to the bytes actually produced.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Ionic.Zlib;

/// <summary>
/// AESで暗号化
/// </summary>
public class AES
{
    /// <summary>
    /// 共通キー
    /// </summary>
    private static string m_SharedKey = "PLACEHOLDER_SHARED_KEY_32_BYTES_";
    /// <summary>
    /// 共通IV
    /// </summary>
    private static string m_SharedIV = "PLACEHOLDER_SHARED_IV_0000000000";

    /// <summary>
    /// 暗号化する
    /// </summary>
    /// <param name="baseString">暗号化したいテキスト</param>
    /// <param name="ckey">独自キー 指定がなければデフォルトのキー</param>
    public static string Encrypt(string baseString, string ckey = "")
    {
        string plnText = baseString;

        RijndaelManaged aes = new RijndaelManaged();
        aes.Padding = PaddingMode.PKCS7;
        aes.Mode = CipherMode.CBC;
        aes.KeySize = 256;
        // A 256-bit block makes this Rijndael rather than standard AES, so data only round-trips
        // with code using the same block size, and the IV's UTF-8 bytes must number 32.
        aes.BlockSize = 256;

        byte[] src, enc;
        byte[] keyHash   = new byte[0];
        byte[] shareHash = new byte[0];

        // keyは32byte
        if (String.IsNullOrEmpty(ckey))
        {
            // A null or empty key falls back to the shared key. The key bytes are the raw UTF-8 of
            // the string, so a 32-character ASCII key gives the 256-bit key.
            ckey = m_SharedKey;
        }
        keyHash   = Encoding.UTF8.GetBytes( ckey );
        shareHash = Encoding.UTF8.GetBytes( m_SharedIV );

        ICryptoTransform encryptor = aes.CreateEncryptor(keyHash, shareHash);

        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);

        // PKCS7 always adds 1 to 32 bytes, so 10 UTF-8 bytes become one 32-byte block, which
        // Base64 turns into 44 characters.
        enc = Encoding.UTF8.GetBytes(plnText);
        cs.Write(enc, 0, enc.Length);
        // Writes the padded last block; before this call ms lacks the final block.
        cs.FlushFinalBlock();

        src = ms.ToArray();

        return Convert.ToBase64String(src);
    }



    /// <summary>
    /// Shared by both string decrypt entry points; the input must be Base64 of ciphertext made with
    /// the same key and the shared IV, and invalid Base64 throws a FormatException.
    /// </summary>
    private static string DecryptInner( string baseString , string keyHash , bool withGzDecompress = false)
    {
        string base64Text = baseString;

        RijndaelManaged aes = new RijndaelManaged();
        aes.Padding = PaddingMode.PKCS7;
        aes.Mode = CipherMode.CBC;
        aes.KeySize = 256;
        aes.BlockSize = 256;

        byte[] key = new byte[0];
        byte[] iv  = new byte[0];
        
        key = Encoding.UTF8.GetBytes(keyHash);
        iv = Encoding.UTF8.GetBytes(m_SharedIV);

        ICryptoTransform decryptor = aes.CreateDecryptor(key, iv);

        byte[] src = Convert.FromBase64String(base64Text);

        // Plaintext is never longer than the ciphertext because padding adds at least one byte; 64
        // ciphertext bytes yield at most 63 plaintext bytes.
        byte[] dec = new byte[src.Length];

        MemoryStream ms = new MemoryStream(src);
        CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read );

        int total = ReadAll(cs, dec);
        // Trims the unused tail of the buffer so it is not decoded into the string.
        Array.Resize(ref dec, total);

        // Inflation must come before UTF-8 decoding, since the decrypted bytes are then compressed
        // data, not text.
        if (withGzDecompress)
        {
            // GZip解凍
            dec = GzDecompress( dec );
        }

        return Encoding.UTF8.GetString(dec);
    }


    /// <summary>
    /// Loops because one Read may return fewer bytes than asked; it stops when the buffer is full
    /// or the stream returns 0, and returns the count read.
    /// </summary>
    private static int ReadAll(Stream stream, byte[] buffer)
    {
        int total = 0;
        int read;
        while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
        {
            total += read;
        }
        return total;
    }


    /// <summary>
    /// 復号化
    /// </summary>
    /// <param name="baseString"></param>
    /// <param name="keyHash"></param>
    /// <param name="withGzDecompress"></param>
    /// <returns></returns>
    public static string Decrypt(string baseString, string keyHash, bool withGzDecompress = false)
    {
        return DecryptInner(baseString, keyHash, withGzDecompress);
    }


    /// <summary>
    /// 復号化 キーは固定
    /// </summary>
    /// <param name="baseString">base64</param>
    /// <param name="withGzDecompress">GZ解凍するか</param>
    /// <returns></returns>
    public static string DecryptSharedKey(string baseString, bool withGzDecompress = false)
    {
        return DecryptInner(baseString, m_SharedKey, withGzDecompress);
    }




    /// <summary>
    /// Inflates zlib-format data through Ionic.Zlib's ZlibStream and returns the uncompressed
    /// bytes.
    /// </summary>
    public static byte[] GzDecompress(byte[] gzEncrypted)
    {
        byte[] data = ZlibStream.UncompressBuffer(gzEncrypted);

        return data;
    }



    /// <summary>
    /// bytesを暗号化 ckeyは暗号化と復号化で同じものを使わないとダメ
    /// </summary>
    /// <param name="baseBytes"></param>
    /// <param name="ckey"></param>
    /// <returns></returns>
    public static byte[] Encrypt(byte[] baseBytes, string ckey)
    {
        // Same cipher settings as the string path but with no Base64 or text encoding, and ckey
        // has no fallback to the shared key.
        RijndaelManaged aes = new RijndaelManaged();
        aes.Padding   = PaddingMode.PKCS7;
        aes.Mode      = CipherMode.CBC;
        aes.KeySize   = 256;
        aes.BlockSize = 256;

        byte[] src;
        byte[] keyHash   = Encoding.UTF8.GetBytes(ckey);;
        byte[] shareHash = Encoding.UTF8.GetBytes(m_SharedIV);

        using( ICryptoTransform encryptor = aes.CreateEncryptor(keyHash, shareHash))
        {
            using( MemoryStream ms = new MemoryStream() )
            using( CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write) )
            {
                cs.Write(baseBytes, 0 , baseBytes.Length);
                cs.FlushFinalBlock();
                src = ms.ToArray();
            }
        }
       
        return src;
    }


    /// <summary>
    /// AESで暗号化されたBytesを復号化
    /// </summary>
    /// <param name="encryptedBytes"></param>
    /// <param name="cKey"></param>
    /// <returns></returns>
    public static byte[] Decrypt( byte[] encryptedBytes , string cKey )
    {
        RijndaelManaged aes = new RijndaelManaged();
        aes.Padding = PaddingMode.PKCS7;
        aes.Mode = CipherMode.CBC;
        aes.KeySize = 256;
        aes.BlockSize = 256;

        byte[] key   = Encoding.UTF8.GetBytes(cKey);
        byte[] iv    = Encoding.UTF8.GetBytes(m_SharedIV);

        ICryptoTransform decryptor = aes.CreateDecryptor( key , iv );

        // Sized to the ciphertext length, the upper bound on plaintext, then trimmed to ReadAll's
        // count.
        byte[] decryptedBytes = new byte[encryptedBytes.Length];

        using( MemoryStream ms = new MemoryStream(encryptedBytes) )
        using( CryptoStream cs = new CryptoStream( ms , decryptor , CryptoStreamMode.Read ) )
        {
            int total = ReadAll(cs, decryptedBytes);
            Array.Resize(ref decryptedBytes, total);
        }

        return decryptedBytes;
    }
}
