/*
 * Provides two separate text transforms: a keyed AES cipher carried as uppercase hex, and a static
 * position-shifting cipher over the sixteen hex digits. The constructor derives the AES key from a
 * passphrase and fixes mode, padding and IV on one shared Aes instance. EncryptAes(string) turns
 * ASCII text into bytes, encrypts them and hex-encodes the result, and DecryptAes reverses those
 * steps, stripping the zero padding at the end. The hex helpers are public and serve both
 * directions.
 */
using System.IO;
using System.Security.Cryptography;
using System;
using System.Linq;
using System.Text;

namespace RENDANOR.Common
{
	public class CryptoHelper
	{
		/// <summary>
		/// Shared by every encrypt and decrypt call, each of which builds a fresh transform from
		/// it, so key and IV must be set before the first call.
		/// </summary>
		private Aes aes;

		public CryptoHelper(string aesPrivateKey)
		{
			// A 128-bit IV is required
			var IV = new byte[] { 0x01, 0x01, 0x02, 0x03, 0x05, 0x08, 0x0D, 0x15, 0x22, 0x37, 0x59, 0x90, 0xE9, 0xFF, 0xFF, 0xFF };

			var sha = SHA256.Create();
			var key = sha.ComputeHash(Encoding.ASCII.GetBytes(aesPrivateKey));
			aes = Aes.Create();
			aes.Mode = CipherMode.CFB;
			aes.Padding = PaddingMode.Zeros;
			aes.KeySize = 128;

			// Takes the first 16 of the 32 SHA-256 bytes because KeySize was set to 128 just
			// above; these two lines must stay in this order.
			aes.Key = key.Take(aes.KeySize / 8).ToArray();
			aes.IV = IV;
		}

		public static string   EncryptCaesar(string plainText)
		{
			// Valid encryption alphabet
			var encryptedText = new StringBuilder();
			char[] encryptionAlphabet = "0123456789ABCDEF".ToCharArray();
			int shift = 1;
			foreach (var sourceChar in plainText.ToCharArray())
			{
				//find the character position in the encryption Alphabet
				int sourcePosition = Array.IndexOf(encryptionAlphabet, sourceChar);
				if (sourcePosition == -1)
					throw new Exception(string.Format("character {0} not found in encryption alphabet", sourceChar));
				// The shift grows by one per character and wraps modulo 16: "00" becomes "12", and
				// 'F' in the first position becomes '0'.
				int encryptedPosition = (sourcePosition + shift++) % encryptionAlphabet.Length;
				encryptedText.Append(encryptionAlphabet[encryptedPosition]);
			}
			return encryptedText.ToString();
		}

		public static string DecryptCaesar(string cipherText)
		{
			//Decrypt a message previously encrypted with EncryptCaesar
			//where the shift is an incremental shift
			// Valid encryption alphabet
			var decryptedText = new StringBuilder();
			char[] encryptionAlphabet = "0123456789ABCDEF".ToCharArray();
			int shift = 1;

			foreach (var encryptedChar in cipherText.ToCharArray())
			{
				//find the character position in the encryption Alphabet
				int encryptedPosition = Array.IndexOf(encryptionAlphabet, encryptedChar);
				if (encryptedPosition == -1)
					throw new Exception(string.Format("character {0} not found in encryption alphabet", encryptedChar));
				// C# % keeps the sign of the left operand, so a negative result is moved back into
				// 0..15 below: '0' in the first position gives -1, then 15, which is 'F'.
				int decryptedPosition = (encryptedPosition - shift) % encryptionAlphabet.Length;
				shift++;
				if (decryptedPosition < 0)
					decryptedPosition += encryptionAlphabet.Length;
				decryptedText.Append(encryptionAlphabet[decryptedPosition]);
			}

			return decryptedText.ToString();
		}

		public string EncryptAes(string plainText)
		{
			var clearText = Encoding.ASCII.GetBytes(plainText);
			var encrypted = EncryptAes(clearText);
			return ByteArrayToHexString(encrypted);
		}

		public byte[] EncryptAes(byte[] plainBytes)
		{
			byte[] encryptedMessage;
			using (var ms = new MemoryStream())
			{
				ICryptoTransform encryptor = aes.CreateEncryptor();
				using (var cs2 = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
				{
					try
					{
						cs2.Write(plainBytes, 0, plainBytes.Length);
						// FlushFinalBlock writes the zero-padded final block; reading the stream
						// before it would lose the tail.
						cs2.FlushFinalBlock();
						encryptedMessage = ms.ToArray();
					}
					finally
					{
						cs2.Close();
					}
				}
			}
			return encryptedMessage;
		}

		public string DecryptAes(string cipherText)
		{
			if (string.IsNullOrEmpty(cipherText))
				return cipherText;
			// Checked here so an odd length raises ArgumentException rather than the general
			// Exception from HexStringToByteArray.
			if (cipherText.Length % 2 != 0)
				throw new ArgumentException("An encrypted string must have an even number of characters");

			using (var msDecrypt = new MemoryStream())
			{
				ICryptoTransform decryptor = aes.CreateDecryptor();
				using (var crypto = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write))
				{
					string output = string.Empty;
					try
					{
						byte[] data = HexStringToByteArray(cipherText);
						crypto.Write(data, 0, data.Length);
						crypto.FlushFinalBlock();
						// The decryptor does not remove zero padding, so trailing zero bytes are
						// stripped before the rest is read back as ASCII text.
						byte[] result = CutOffTrailingZeros(msDecrypt.ToArray());
						output = Encoding.ASCII.GetString(result, 0, result.Length);
					}
					finally
					{
						crypto.Close();
					}
					return output;
				}
			}
		}

		public static byte[] HexStringToByteArray(string hexString)
		{
			int hexStringLength = hexString.Length;

			if (hexStringLength % 2 != 0)
			{
				throw new Exception("The hex string cannot have an odd number of digits");
			}

			byte[] b = new byte[hexStringLength / 2];
			for (int i = 0; i < hexStringLength; i += 2)
			{
				// Each pair of hex digits, in either case, becomes one byte: "0AFF" gives {0x0A,
				// 0xFF}, and a non-hex pair makes Convert.ToByte throw.
				b[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
			}
			return b;
		}

		public static string ByteArrayToHexString(byte[] data)
		{
			StringBuilder sb = new StringBuilder(data.Length * 2);
			foreach (byte b in data)
			{
				sb.AppendFormat("{0:x2}", b);
			}
			return sb.ToString().ToUpper();
		}

		private byte[] CutOffTrailingZeros(byte[] source)
		{
			int i = source.Length - 1;

			while (source[i] == 0)
				--i;

			byte[] truncated = new byte[i + 1];
			Array.Copy(source, truncated, i + 1);

			return truncated;
		}
	}
}
