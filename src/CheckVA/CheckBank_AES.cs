/*
 * AES in CBC mode with PKCS7 padding, taking and producing Base64 text, used for the request and
 * reply bodies of the check classes. The key is the UTF-8 bytes of the key string and the IV is a
 * fixed class-wide value, so the same key and plaintext always give the same ciphertext. The key
 * string must have a valid AES length in bytes, otherwise setting Key throws.
 */
using System;
using System.Text;

namespace CheckVA {
	public class CheckBank_AES {
		//向量
		private static string _iv = "abcdefghABCDEFGH";
		/// <summary>
		/// aes加密
		/// </summary>
		public static string Encrypt(string encryptStr, string key) {
			byte[] mIV = System.Text.Encoding.UTF8.GetBytes(_iv);
			// A 32-character hex key from Guid.ToString("N") gives 32 bytes, selecting AES-256;
			// the 16-character IV gives the 16 bytes one block needs.
			byte[] mKey = System.Text.Encoding.UTF8.GetBytes(key);

			System.Security.Cryptography.RijndaelManaged rijndaelCipher = new System.Security.Cryptography.RijndaelManaged();
			rijndaelCipher.Key = mKey;
			rijndaelCipher.IV = mIV;
			rijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
			rijndaelCipher.Mode = System.Security.Cryptography.CipherMode.CBC;

			System.Security.Cryptography.ICryptoTransform transform = rijndaelCipher.CreateEncryptor(rijndaelCipher.Key, rijndaelCipher.IV);

			// The plaintext is encoded twice; the second encoding only supplies the byte count.
			byte[] resultArray = transform.TransformFinalBlock(System.Text.Encoding.UTF8.GetBytes(encryptStr), 0, System.Text.Encoding.UTF8.GetBytes(encryptStr).Length);
			transform.Dispose();

			return Convert.ToBase64String(resultArray);
		}

		/// <summary>
		/// aes解密
		/// </summary>
		public static string Decrypt(string decryptStr, string key) {
			byte[] mIV = Encoding.UTF8.GetBytes(_iv);
			System.Security.Cryptography.RijndaelManaged rijndaelCipher = new System.Security.Cryptography.RijndaelManaged();
			rijndaelCipher.Key = Encoding.UTF8.GetBytes(key);
			rijndaelCipher.IV = mIV;
			rijndaelCipher.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
			rijndaelCipher.Mode = System.Security.Cryptography.CipherMode.CBC;

			// Non-Base64 input throws FormatException, and a wrong key or altered data usually
			// fails the padding check in TransformFinalBlock; callers catch both.
			byte[] encryptedData = Convert.FromBase64String(decryptStr);
			System.Security.Cryptography.ICryptoTransform transform = rijndaelCipher.CreateDecryptor(rijndaelCipher.Key, rijndaelCipher.IV);

			byte[] resultArray = transform.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
			transform.Dispose();

			return Encoding.UTF8.GetString(resultArray);
		}
	}
}
