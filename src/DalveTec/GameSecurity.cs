using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GameSecurity
{
	public struct safeInt
	{
		private static Random rnd = new Random();
		private int key;
		private int masked;

		public safeInt(int value)
		{
			lock (rnd)
				key = rnd.Next(int.MinValue, int.MaxValue);
			masked = value ^ key;
		}

		private int value { get { return masked ^ key; } }

		public static implicit operator int(safeInt s) { return s.value; }
		public static implicit operator safeInt(int v) { return new safeInt(v); }
		public static safeInt operator ++(safeInt s) { return new safeInt(s.value + 1); }

		public override string ToString() { return value.ToString(); }
	}

	public static class EncryptionHash
	{
		public static string Md5Sum(string strToEncrypt)
		{
			byte[] hashBytes = MD5.HashData(Encoding.UTF8.GetBytes(strToEncrypt));
			StringBuilder hash = new StringBuilder(32);
			for (int i = 0; i < hashBytes.Length; i++)
				hash.Append(hashBytes[i].ToString("x2"));
			return hash.ToString();
		}
	}

	//AES-256-CBC, key from the pass phrase (PBKDF2, random salt), random IV, HMAC-SHA256 over it all.
	//Text out: base64(salt | iv | cipher | mac). Decrypt throws on anything Encrypt did not make.
	public static class StringCipher
	{
		private const string passPhrase = "Shepherd-Saga-2/DalveTec/save";
		private const int saltSize = 16, ivSize = 16, macSize = 32, iterations = 1000;

		public static string Encrypt(string plainText)
		{
			byte[] salt = RandomNumberGenerator.GetBytes(saltSize);
			byte[] iv = RandomNumberGenerator.GetBytes(ivSize);
			byte[] keys = DeriveKeys(salt);
			byte[] cipher;
			using (Aes aes = Aes.Create())
			{
				aes.Key = Slice(keys, 0, 32);
				cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv);
			}
			MemoryStream ms = new MemoryStream();
			ms.Write(salt, 0, salt.Length);
			ms.Write(iv, 0, iv.Length);
			ms.Write(cipher, 0, cipher.Length);
			byte[] mac = HMACSHA256.HashData(Slice(keys, 32, 32), ms.ToArray());
			ms.Write(mac, 0, mac.Length);
			return Convert.ToBase64String(ms.ToArray());
		}

		public static string Decrypt(string cipherText)
		{
			byte[] all = Convert.FromBase64String(cipherText);
			if (all.Length < saltSize + ivSize + 16 + macSize)
				throw new CryptographicException("Not a saved cipher text");
			byte[] keys = DeriveKeys(Slice(all, 0, saltSize));
			int bodyLength = all.Length - macSize;
			byte[] mac = HMACSHA256.HashData(Slice(keys, 32, 32), Slice(all, 0, bodyLength));
			if (!CryptographicOperations.FixedTimeEquals(mac, Slice(all, bodyLength, macSize)))
				throw new CryptographicException("Cipher text was changed");
			using (Aes aes = Aes.Create())
			{
				aes.Key = Slice(keys, 0, 32);
				byte[] plain = aes.DecryptCbc(Slice(all, saltSize + ivSize, bodyLength - saltSize - ivSize), Slice(all, saltSize, ivSize));
				return Encoding.UTF8.GetString(plain);
			}
		}

		private static byte[] DeriveKeys(byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, iterations, HashAlgorithmName.SHA256, 64);
		}

		internal static byte[] Slice(byte[] data, int start, int length)
		{
			byte[] part = new byte[length];
			Buffer.BlockCopy(data, start, part, 0, length);
			return part;
		}
	}

	//what the game posts to its server: AES-256-CBC with the game's post key, random IV, base64(iv | cipher)
	public static class postData
	{
		private static readonly byte[] postKey = SHA256.HashData(Encoding.UTF8.GetBytes("Shepherd-Saga-2/DalveTec/post"));

		public static string Encrypt(string plainText)
		{
			byte[] iv = RandomNumberGenerator.GetBytes(16);
			using (Aes aes = Aes.Create())
			{
				aes.Key = postKey;
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv);
				byte[] all = new byte[iv.Length + cipher.Length];
				Buffer.BlockCopy(iv, 0, all, 0, iv.Length);
				Buffer.BlockCopy(cipher, 0, all, iv.Length, cipher.Length);
				return Convert.ToBase64String(all);
			}
		}
	}
}
