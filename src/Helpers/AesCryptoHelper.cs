using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace WmpCreator.Helpers
{
	public class AesCryptoHelper
	{
		/// <summary>
		/// The key and IV are Base64 text and must decode to 32 bytes each for these settings.
		/// Decrypt must use the same key, IV and settings.
		/// </summary>
		public string Encrypt(string data, string privateKey, string initVector)   
		{
			// generate encryption object
			RijndaelManaged rj = new RijndaelManaged();
			rj.KeySize = 256;
			// Each block is 256 bits, so PKCS7 pads to a multiple of 32 bytes: 10 UTF-8 bytes
			// become 32 bytes, 44 Base64 chars; 32 bytes become 64.
			rj.BlockSize = 256;
			rj.Padding = PaddingMode.PKCS7;
			rj.Mode = CipherMode.CBC;
			rj.Key = Convert.FromBase64String(privateKey);
            rj.IV = Convert.FromBase64String(initVector);
			ICryptoTransform encryptor=rj.CreateEncryptor(rj.Key, rj.IV);
			
			byte[] encryptedBytes = null;
			
			// convert the data to be encrypted into a byte array
			using (MemoryStream ms = new MemoryStream()) {
				using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write)) {
					byte[] dataByteArray = Encoding.UTF8.GetBytes(data);
					cs.Write(dataByteArray, 0, dataByteArray.Length);
				}
				// Read only after the CryptoStream is disposed, since disposing writes the final
				// padded block.
				encryptedBytes =  ms.ToArray();
			}
			
			// convert the encrypted byte array to a Base64 encoded string
			return Convert.ToBase64String(encryptedBytes);
		}
		
		public string Decrypt(string data, string privateKey, string initVector)
		{
			// generate decryption object
			RijndaelManaged rj = new RijndaelManaged();
			rj.KeySize = 256;
			rj.BlockSize = 256;
			rj.Padding = PaddingMode.PKCS7;
			rj.Mode = CipherMode.CBC;
			rj.Key = Convert.FromBase64String(privateKey);
			rj.IV = Convert.FromBase64String(initVector);
            ICryptoTransform decryptor = rj.CreateDecryptor(rj.Key, rj.IV);

			byte[] dataByteArray = null;
			// decode the Base64 encoded string 
			using (MemoryStream ms = new MemoryStream()) {
				using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write)) {
					// Malformed Base64 throws FormatException. A wrong key or IV, or altered data,
					// fails the padding check when the CryptoStream is disposed.
					dataByteArray = Convert.FromBase64String(data);
					cs.Write(dataByteArray, 0, dataByteArray.Length);
				}
				dataByteArray = ms.ToArray();
			}
			
			// convert the byte [array] to a normal string
			return Encoding.UTF8.GetString(dataByteArray);
		}
		}
	}
