/*
 * Encrypts and decrypts byte arrays with AES in CBC mode. Encrypt writes a fresh random IV ahead
 * of the ciphertext, and Decrypt reads that first block back as the IV before decrypting the rest.
 * Both get their key setup from Create.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES (CBC, PKCS7)。鍵は文字列の SHA-256、データの先頭 16 バイトが IV。
/// </summary>
public static class AES
{
	public static byte[] Encrypt(byte[] data, string key)
	{
		using (Aes aes = Create(key)) {
			aes.GenerateIV();
			using (MemoryStream stream = new MemoryStream()) {
				stream.Write(aes.IV, 0, aes.IV.Length);
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
				stream.Write(cipher, 0, cipher.Length);
				return stream.ToArray();
			}
		}
	}

	public static byte[] Decrypt(byte[] data, string key)
	{
		using (Aes aes = Create(key)) {
			// BlockSize is in bits, so 128 / 8 gives a 16-byte IV; Array.Copy throws if data is
			// shorter than that.
			byte[] iv = new byte[aes.BlockSize / 8];
			System.Array.Copy(data, iv, iv.Length);
			aes.IV = iv;
			return aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
		}
	}

	private static Aes Create(string key)
	{
		Aes aes = Aes.Create();
		// A SHA-256 digest is 32 bytes, so any key string gives an AES-256 key.
		aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		return aes;
	}
}
