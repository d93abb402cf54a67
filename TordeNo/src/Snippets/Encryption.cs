using System;
using System.Linq;
using System.Security.Cryptography;

namespace Snippets
{
	/// <summary>
	/// Password encryption on .NET's own cryptography: AES with a key made from the password and a
	/// random salt, and an HMAC that tells a whole message from anything else.
	/// </summary>
	class Encryption
	{
		const int SaltSize = 16, MacSize = 32, Iterations = 10000;

		static void deriveKeys(string password, byte[] salt, out byte[] aesKey, out byte[] macKey)
		{
			byte[] keys = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 64);
			aesKey = keys.Take(32).ToArray();
			macKey = keys.Skip(32).ToArray();
		}

		public string encryptToBase64(byte[] data, string password)
		{
			byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
			byte[] aesKey, macKey;
			deriveKeys(password, salt, out aesKey, out macKey);
			using (Aes aes = Aes.Create())
			{
				aes.Key = aesKey;
				byte[] body = salt.Concat(aes.IV).Concat(aes.EncryptCbc(data, aes.IV)).ToArray();
				return Convert.ToBase64String(body.Concat(HMACSHA256.HashData(macKey, body)).ToArray());
			}
		}

		/// <summary>
		/// ok is false, and the result empty, for anything that encryptToBase64 did not make with
		/// this password.
		/// </summary>
		public byte[] decryptToArray(string base64, string password, ref bool ok)
		{
			ok = false;
			try
			{
				byte[] all = Convert.FromBase64String(base64);
				if (all.Length < SaltSize + 16 + 16 + MacSize)
					return new byte[0];
				byte[] body = all.Take(all.Length - MacSize).ToArray();
				byte[] aesKey, macKey;
				deriveKeys(password, body.Take(SaltSize).ToArray(), out aesKey, out macKey);
				if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(macKey, body), all.Skip(body.Length).ToArray()))
					return new byte[0];
				using (Aes aes = Aes.Create())
				{
					aes.Key = aesKey;
					byte[] ret = aes.DecryptCbc(body.Skip(SaltSize + 16).ToArray(), body.Skip(SaltSize).Take(16).ToArray());
					ok = true;
					return ret;
				}
			}
			catch (FormatException)
			{
				return new byte[0];
			}
			catch (CryptographicException)
			{
				return new byte[0];
			}
		}
	}
}
