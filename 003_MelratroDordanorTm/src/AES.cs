using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Melratro.Dordanor.Tm
{
	/// <summary>
	/// Encrypts and decrypts the passwords and keys that the engine stores: the EncryptedPassword
	/// columns of the configuration database and the Password and AuthKey values of a .tmc file.
	/// The stored form is one line of Base64: a fresh IV followed by the AES (CBC, PKCS7) cipher
	/// text of the UTF-8 value, under the engine's own key.
	/// </summary>
	///     <threadsafety static="true" instance="false"/>
	public class AES
	{
		#region Private Data Members

		// The engine's own 256-bit key for stored values.
		private static readonly byte[] m_Key = new byte[]
		{
			0x4D, 0x21, 0x9C, 0x07, 0xE2, 0x5B, 0x38, 0xA1, 0x6F, 0xD4, 0x13, 0x8E, 0x72, 0xB9, 0x0C, 0x55,
			0xC3, 0x1A, 0x97, 0x64, 0x2E, 0xF8, 0x49, 0xB0, 0x85, 0x3D, 0xEA, 0x16, 0x7B, 0xCF, 0x52, 0x09
		};

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the encryptor.
		/// </summary>
		public AES()
		{
		}

		#endregion Constructor(s)

		#region Public Methods

		/// <summary>
		/// Encrypts a value into its stored form. An empty value stays empty.
		/// </summary>
		/// <param name="plainText">The value to encrypt.</param>
		/// <returns>The Base64 stored form.</returns>
		public string Encrypt(string plainText)
		{
			if ( (plainText == null) || (plainText.Length == 0) )
			{
				return string.Empty;
			}

			using (Aes aes = Aes.Create())
			{
				aes.Key = m_Key;
				aes.GenerateIV();
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
					byte[] cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
					byte[] stored = new byte[aes.IV.Length + cipherBytes.Length];
					Buffer.BlockCopy(aes.IV, 0, stored, 0, aes.IV.Length);
					Buffer.BlockCopy(cipherBytes, 0, stored, aes.IV.Length, cipherBytes.Length);
					return Convert.ToBase64String(stored);
				}
			}
		}

		/// <summary>
		/// Decrypts a stored value. An empty value gives an empty string; a value that is not a
		/// stored form throws as the framework throws (FormatException, CryptographicException).
		/// </summary>
		/// <param name="encryptedText">The Base64 stored form.</param>
		/// <returns>The plain value.</returns>
		public string Decrypt(string encryptedText)
		{
			if ( (encryptedText == null) || (encryptedText.Length == 0) )
			{
				return string.Empty;
			}

			byte[] stored = Convert.FromBase64String(encryptedText);
			using (Aes aes = Aes.Create())
			{
				byte[] iv = new byte[aes.BlockSize / 8];
				if (stored.Length <= iv.Length)
				{
					throw new CryptographicException("The value is too short to be an encrypted value.");
				}
				Buffer.BlockCopy(stored, 0, iv, 0, iv.Length);
				aes.Key = m_Key;
				aes.IV = iv;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plainBytes = decryptor.TransformFinalBlock(stored, iv.Length, stored.Length - iv.Length);
					return Encoding.UTF8.GetString(plainBytes);
				}
			}
		}

		#endregion Public Methods
	}
}
