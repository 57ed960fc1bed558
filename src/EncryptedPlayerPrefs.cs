using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs whose values are stored AES-encrypted, so the saved text cannot be read or edited.
/// </summary>
public static class EncryptedPlayerPrefs
{
    private const string PASSPHRASE = "TelraTia.EncryptedPlayerPrefs";

    private static readonly byte[] m_Key = SHA256.HashData(Encoding.UTF8.GetBytes(PASSPHRASE));

    public static void SetValue(string key, string value)
    {
        PlayerPrefs.SetString(key, Encrypt(value ?? string.Empty));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The value saved under key; empty when there is none or it cannot be decrypted.
    /// </summary>
    public static string GetValue(string key)
    {
        return PlayerPrefs.HasKey(key) ? Decrypt(PlayerPrefs.GetString(key)) : string.Empty;
    }

    /// <summary>
    /// Base64 of a random IV followed by the AES-CBC cipher text of the UTF-8 text.
    /// </summary>
    internal static string Encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = m_Key;
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            byte[] data = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, data, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, data, aes.IV.Length, cipher.Length);
            return Convert.ToBase64String(data);
        }
    }

    internal static string Decrypt(string encrypted)
    {
        try
        {
            byte[] data = Convert.FromBase64String(encrypted);
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_Key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }
        catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
        {
            Debug.LogWarning("EncryptedPlayerPrefs: a value could not be decrypted: " + e.Message);
            return string.Empty;
        }
    }
}
