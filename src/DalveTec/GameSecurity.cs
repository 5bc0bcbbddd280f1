/*
 * Data protection helpers for the game. An int keeps its value XOR-masked with a random key in
 * memory, and there is an MD5 hex digest. For save text, each encryption derives a fresh AES key
 * from a fixed pass phrase and a random salt, and packs salt, IV and ciphertext. Text posted to
 * the server uses one fixed key hashed with SHA-256 and packs IV and ciphertext.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GameSecurity
{
	/// <summary>
	/// Every construction, including implicit conversion and ++, picks a new key, so the stored
	/// bits change even when the value does not. default(safeInt) has key 0 and reads as 0.
	/// </summary>
	public struct safeInt
	{
		private static Random rnd = new Random();
		private int key;
		private int masked;

		public safeInt(int value)
		{
			// System.Random is not thread-safe, so the shared instance is locked while drawing a
			// key.
			lock (rnd)
				key = rnd.Next(int.MinValue, int.MaxValue);
			masked = value ^ key;
		}

		private int value { get { return masked ^ key; } }

		public static implicit operator int(safeInt s) { return s.value; }
		public static implicit operator safeInt(int v) { return new safeInt(v); }
		/// <summary>
		/// In the default unchecked context, incrementing int.MaxValue wraps to int.MinValue.
		/// </summary>
		public static safeInt operator ++(safeInt s) { return new safeInt(s.value + 1); }

		public override string ToString() { return value.ToString(); }
	}

	public static class EncryptionHash
	{
		public static string Md5Sum(string strToEncrypt)
		{
			byte[] hashBytes = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(strToEncrypt));
			StringBuilder hash = new StringBuilder(32);
			// Two lowercase hex digits per byte, so the 16 MD5 bytes give a 32-character string.
			for (int i = 0; i < hashBytes.Length; i++)
				hash.Append(hashBytes[i].ToString("x2"));
			return hash.ToString();
		}
	}

	//AES-256-CBC, key from the pass phrase (PBKDF2, random salt), random IV. Text out: base64(salt | iv | cipher).
	public static class StringCipher
	{
		private const string passPhrase = "Shepherd-Saga-2/DalveTec/save";
		private const int saltSize = 16, ivSize = 16, iterations = 1000;

		public static string Encrypt(string plainText)
		{
			byte[] salt = new byte[saltSize];
			// A new salt per call means the same text encrypts differently each time.
			RandomNumberGenerator.Create().GetBytes(salt);
			using (Aes aes = Aes.Create())
			{
				// Aes.Create supplies a random IV. It is written out after the salt so Decrypt can
				// rebuild both the key and the IV.
				aes.Key = DeriveKey(salt);
				byte[] plain = Encoding.UTF8.GetBytes(plainText);
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				MemoryStream ms = new MemoryStream();
				ms.Write(salt, 0, saltSize);
				ms.Write(aes.IV, 0, ivSize);
				ms.Write(cipher, 0, cipher.Length);
				// With 16-byte blocks and the default PKCS7 padding, a 10-byte text gives 16 salt
				// + 16 IV + 16 cipher = 48 bytes before base64.
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		//throws on a damaged text, so that the save's backup is read instead
		public static string Decrypt(string cipherText)
		{
			// Bad base64 throws FormatException, and input shorter than 32 bytes fails in
			// BlockCopy. A wrong key or damaged ciphertext usually fails the padding check with
			// CryptographicException.
			byte[] all = Convert.FromBase64String(cipherText);
			byte[] salt = new byte[saltSize], iv = new byte[ivSize];
			Buffer.BlockCopy(all, 0, salt, 0, saltSize);
			Buffer.BlockCopy(all, saltSize, iv, 0, ivSize);
			using (Aes aes = Aes.Create())
			{
				aes.Key = DeriveKey(salt);
				aes.IV = iv;
				byte[] plain = aes.CreateDecryptor().TransformFinalBlock(all, saltSize + ivSize, all.Length - saltSize - ivSize);
				return Encoding.UTF8.GetString(plain);
			}
		}

		private static byte[] DeriveKey(byte[] salt)
		{
			// This constructor uses HMAC-SHA1; 32 bytes give an AES-256 key.
			return new Rfc2898DeriveBytes(passPhrase, salt, iterations).GetBytes(32);
		}
	}

	//what the game posts to its server: AES-256-CBC with the game's post key, random IV, base64(iv | cipher)
	public static class postData
	{
		/// <summary>
		/// Computed once per process, so every post shares this key and only the IV differs between
		/// messages.
		/// </summary>
		private static readonly byte[] postKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Shepherd-Saga-2/DalveTec/post"));

		public static string Encrypt(string plainText)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = postKey;
				byte[] plain = Encoding.UTF8.GetBytes(plainText);
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				byte[] all = new byte[aes.IV.Length + cipher.Length];
				Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
				Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
				return Convert.ToBase64String(all);
			}
		}
	}
}
