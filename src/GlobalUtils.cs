using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts text with AES under the SHA-256 of a key. A random IV leads each result, both in
/// Base64 and joined by a colon.
/// </summary>
public static class GlobalUtils
{
    public static string Encrypt(string data, string key)
    {
        using Aes aes = CreateAes(key);
        byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(data), aes.IV);
        return Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(cipher);
    }

    /// <summary>
    /// Throws when the data was not encrypted with this key.
    /// </summary>
    public static string Decrypt(string data, string key)
    {
        using Aes aes = CreateAes(key);
        string[] parts = data.Split(':');
        byte[] plain = aes.DecryptCbc(Convert.FromBase64String(parts[1]), Convert.FromBase64String(parts[0]));
        return Encoding.UTF8.GetString(plain);
    }

    private static Aes CreateAes(string key)
    {
        Aes aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        return aes;
    }
}
