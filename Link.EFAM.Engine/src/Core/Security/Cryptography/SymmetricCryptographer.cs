/*
 * Derives a 32-byte AES key and a 16-byte IV once per instance from the password and salt, then
 * reuses both for every call; text is turned into UTF-8 before encryption.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Link.Core.Security.Cryptography
{
	/// <summary>
	/// Encrypts text with AES, its key and IV derived from a password and a salt; the cipher text
	/// is Base64. Empty text stays empty both ways.
	/// </summary>
	public class SymmetricCryptographer
	{
		private byte[] m_key;
		private byte[] m_iv;

		public SymmetricCryptographer(String password, String salt)
		{
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}

			if (salt == null)
			{
				throw new ArgumentNullException("salt");
			}

			// The salt's UTF-8 form must be at least 8 bytes or Rfc2898DeriveBytes throws; both
			// GetBytes calls read one stream, so the key is its first 32 bytes and the IV the next
			// 16.
			using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), 1000))
			{
				m_key = derived.GetBytes(32);
				m_iv = derived.GetBytes(16);
			}
		}

		public String Encrypt(String plainText)
		{
			if (plainText == null)
			{
				throw new ArgumentNullException("plainText");
			}

			if (plainText.Length == 0)
			{
				return plainText;
			}

			using (Aes aes = Aes.Create())
			using (ICryptoTransform encryptor = aes.CreateEncryptor(m_key, m_iv))
			{
				byte[] data = Encoding.UTF8.GetBytes(plainText);
				// With the default CBC mode and PKCS7 padding, 3 UTF-8 bytes pad to one 16-byte
				// block, which is 24 Base64 characters.
				return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}

		public String Decrypt(String cipherText)
		{
			if (cipherText == null)
			{
				throw new ArgumentNullException("cipherText");
			}

			if (cipherText.Length == 0)
			{
				return cipherText;
			}

			using (Aes aes = Aes.Create())
			using (ICryptoTransform decryptor = aes.CreateDecryptor(m_key, m_iv))
			{
				// Text that is not Base64 throws a FormatException here.
				byte[] data = Convert.FromBase64String(cipherText);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}
	}
}
