using System.IO;
using System.Text;
using Snippets;

namespace TordeNo
{
	/// <summary>
	/// Encrypts a saved file keyed by its file name.
	/// </summary>
	static class MemoryStreamEncryption
	{
		static Encryption encryption = new Encryption();

		public static MemoryStream getEncryptedMemoryStream(MemoryStream ms, string fileName)
		{
			return new MemoryStream(Encoding.ASCII.GetBytes(encryption.encryptToBase64(ms.ToArray(), fileName)));
		}

		/// <summary>
		/// Null for data that does not decrypt.
		/// </summary>
		public static MemoryStream getDecryptedMemoryStream(MemoryStream ms, string fileName)
		{
			bool ok = false;
			byte[] data = encryption.decryptToArray(Encoding.ASCII.GetString(ms.ToArray()), fileName, ref ok);
			return ok ? new MemoryStream(data) : null;
		}
	}
}
