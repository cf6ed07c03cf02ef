using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace GameTool.Utils
{
	/// <summary>
	/// Turns save text into compressed (deflate), AES-encrypted base64 text and back. The key and
	/// IV are fixed, so a file written on one run reads back on the next.
	/// </summary>
	public class SimpleAES
	{
		static readonly byte[] Key = {
			0x3A, 0x91, 0x5C, 0xE2, 0x07, 0xB4, 0x6F, 0x18, 0xD3, 0x42, 0x8E, 0x29, 0xF5, 0x60, 0xAB, 0x14,
			0x7D, 0xC8, 0x33, 0x9F, 0x52, 0xE6, 0x0B, 0x84, 0x4A, 0xBD, 0x27, 0x71, 0xFA, 0x1E, 0x95, 0x6C
		};
		static readonly byte[] IV = {
			0xB2, 0x19, 0x64, 0xCF, 0x3E, 0x87, 0x50, 0xAD, 0x0C, 0xF1, 0x2B, 0x96, 0x48, 0xE5, 0x7A, 0x13
		};

		public string CompressEncrypt(string text)
		{
			byte[] compressed;
			using (MemoryStream output = new MemoryStream())
			{
				using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress))
				{
					byte[] raw = Encoding.UTF8.GetBytes(text);
					deflate.Write(raw, 0, raw.Length);
				}
				compressed = output.ToArray();
			}

			using (Aes aes = Aes.Create())
			using (ICryptoTransform encryptor = aes.CreateEncryptor(Key, IV))
			{
				return Convert.ToBase64String(encryptor.TransformFinalBlock(compressed, 0, compressed.Length));
			}
		}

		/// <summary>
		/// Throws when the text is not base64, was not encrypted with this key, or does not
		/// decompress.
		/// </summary>
		public string DecryptDecompress(string encrypted)
		{
			byte[] cipher = Convert.FromBase64String(encrypted.Trim());
			byte[] compressed;
			using (Aes aes = Aes.Create())
			using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV))
			{
				compressed = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
			}

			using (DeflateStream deflate = new DeflateStream(new MemoryStream(compressed), CompressionMode.Decompress))
			using (StreamReader reader = new StreamReader(deflate, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
