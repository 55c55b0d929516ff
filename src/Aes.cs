using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-CBC envelope of the server requests and replies, with one key and IV per Type.
/// </summary>
public static class Aes
{
	public enum Type
	{
		Default,
		Simple,
	}

	static readonly byte[] DEFAULT_KEY = Encoding.ASCII.GetBytes("dd-default-key-0123456789abcdef!");
	static readonly byte[] DEFAULT_IV = Encoding.ASCII.GetBytes("dd-default-iv-01");
	static readonly byte[] SIMPLE_KEY = Encoding.ASCII.GetBytes("dd-simple-key-01");
	static readonly byte[] SIMPLE_IV = Encoding.ASCII.GetBytes("dd-simple-iv-012");

	public static byte[] Encrypt(byte[] data, Type type)
	{
		using (System.Security.Cryptography.Aes aes = Create(type))
		using (ICryptoTransform encryptor = aes.CreateEncryptor())
		{
			return encryptor.TransformFinalBlock(data, 0, data.Length);
		}
	}

	/// <summary>
	/// False when the data is not a whole number of blocks or does not decrypt with this Type's key.
	/// </summary>
	public static bool Decrypt(byte[] data, Type type, out byte[] result)
	{
		result = null;
		if (data == null || data.Length == 0 || data.Length % 16 != 0)
		{
			return false;
		}

		try
		{
			using (System.Security.Cryptography.Aes aes = Create(type))
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				result = decryptor.TransformFinalBlock(data, 0, data.Length);
				return true;
			}
		}
		catch (CryptographicException)
		{
			return false;
		}
	}

	static System.Security.Cryptography.Aes Create(Type type)
	{
		System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = (type == Type.Simple) ? SIMPLE_KEY : DEFAULT_KEY;
		aes.IV = (type == Type.Simple) ? SIMPLE_IV : DEFAULT_IV;
		return aes;
	}
}
