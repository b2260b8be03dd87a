using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DG.Utils
{
	/// <summary>
	/// Encryption of the texts exchanged with the services (Base64 texts, UTF-8 plain texts).
	/// </summary>
	public static class Encryption
	{
		/// <summary>
		/// Decrypts a Base64 DES (CBC) text; the 8-byte key is also the IV.
		/// </summary>
		public static string DESDecrypt(string cipherText, string key)
		{
			byte[] keyBytes = Encoding.UTF8.GetBytes(key.Substring(0, 8));
			using (DES des = DES.Create())
			using (ICryptoTransform decryptor = des.CreateDecryptor(keyBytes, keyBytes))
			{
				byte[] cipher = Convert.FromBase64String(cipherText);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}

		/// <summary>
		/// Encrypts a text with AES (CBC); the 256-bit key is the SHA-256 of the key given, the IV its first 16 bytes.
		/// Returns Base64.
		/// </summary>
		public static string AESEncrypt(string plainText, string key)
		{
			byte[] keyBytes = SHA256.HashData(Encoding.UTF8.GetBytes(key));
			byte[] iv = new byte[16];
			Array.Copy(keyBytes, iv, 16);
			using (Aes aes = Aes.Create())
			using (ICryptoTransform encryptor = aes.CreateEncryptor(keyBytes, iv))
			{
				byte[] plain = Encoding.UTF8.GetBytes(plainText);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}
	}
}
