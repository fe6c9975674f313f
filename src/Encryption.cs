using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Text encryption for the files the game writes and reads back itself. The key string is hashed
/// with SHA-256 into an AES-256 key; each result is base64 of a random 16-byte IV followed by the
/// CBC ciphertext of the UTF-8 text, so only text written by Encrypt with the same key decrypts.
/// </summary>
public static class Encryption
{
	public static string Encrypt(string plainText, string key)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Encryption.deriveKey(key);
			aes.GenerateIV();
			using (MemoryStream output = new MemoryStream())
			{
				output.Write(aes.IV, 0, aes.IV.Length);
				using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] plain = Encoding.UTF8.GetBytes(plainText);
					crypto.Write(plain, 0, plain.Length);
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}
	}

	/// <summary>
	/// Only text that Encrypt wrote with the same key decrypts: bad base64 throws
	/// FormatException, and a wrong key or damaged data almost always throws
	/// CryptographicException (bad padding).
	/// </summary>
	public static string Decrypt(string cipherText, string key)
	{
		byte[] data = Convert.FromBase64String(cipherText);
		using (Aes aes = Aes.Create())
		{
			aes.Key = Encryption.deriveKey(key);
			byte[] iv = new byte[aes.BlockSize / 8];
			Array.Copy(data, iv, iv.Length);
			aes.IV = iv;
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
				return Encoding.UTF8.GetString(plain);
			}
		}
	}

	/// <summary>
	/// Names a product from its plain key "bbm.i.&lt;store&gt;.&lt;itemId&gt;.&lt;quantity&gt;",
	/// e.g. "bbm.i.currency.900001.100" gives "currency 900001 x100".
	/// </summary>
	public static string getProductName(string productKey)
	{
		string[] parts = productKey.Split('.');
		return parts[2] + " " + parts[3] + " x" + parts[4];
	}

	private static byte[] deriveKey(string key)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
		}
	}
}
