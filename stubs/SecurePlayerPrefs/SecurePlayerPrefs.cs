// Stands for SecurePlayerPrefs (password-protected PlayerPrefs strings): the value is kept under its key, AES-encrypted with a key derived from the password.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class SecurePlayerPrefs
{
    private const int SaltSize = 16;
    private const int IvSize = 16;
    private const int MacSize = 32;
    private const int Iterations = 10000;

    // Stored as base64(salt | iv | ciphertext | HMAC-SHA256(salt | iv | ciphertext)).
    public static void SetString(string key, string value, string password)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
        byte[] encryptionKey;
        byte[] macKey;
        DeriveKeys(password, salt, out encryptionKey, out macKey);

        byte[] cipher;
        byte[] iv;
        using (Aes aes = Aes.Create())
        {
            aes.Key = encryptionKey;
            aes.GenerateIV();
            iv = aes.IV;
            cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value ?? string.Empty), iv, PaddingMode.PKCS7);
        }

        byte[] data = new byte[SaltSize + IvSize + cipher.Length + MacSize];
        Buffer.BlockCopy(salt, 0, data, 0, SaltSize);
        Buffer.BlockCopy(iv, 0, data, SaltSize, IvSize);
        Buffer.BlockCopy(cipher, 0, data, SaltSize + IvSize, cipher.Length);
        byte[] mac = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(data, 0, SaltSize + IvSize + cipher.Length));
        Buffer.BlockCopy(mac, 0, data, SaltSize + IvSize + cipher.Length, MacSize);

        PlayerPrefs.SetString(key, Convert.ToBase64String(data));
    }

    // The plain value, or "" when the key is missing or the password (or the stored data) does not match.
    public static string GetString(string key, string password)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return string.Empty;
        }

        byte[] data;
        try
        {
            data = Convert.FromBase64String(PlayerPrefs.GetString(key));
        }
        catch (FormatException)
        {
            return string.Empty;
        }
        if (data.Length < SaltSize + IvSize + MacSize)
        {
            return string.Empty;
        }

        byte[] salt = new byte[SaltSize];
        Buffer.BlockCopy(data, 0, salt, 0, SaltSize);
        byte[] encryptionKey;
        byte[] macKey;
        DeriveKeys(password, salt, out encryptionKey, out macKey);

        int signedLength = data.Length - MacSize;
        byte[] expected = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(data, 0, signedLength));
        if (!CryptographicOperations.FixedTimeEquals(expected, new ReadOnlySpan<byte>(data, signedLength, MacSize)))
        {
            return string.Empty;
        }

        byte[] iv = new byte[IvSize];
        Buffer.BlockCopy(data, SaltSize, iv, 0, IvSize);
        byte[] cipher = new byte[signedLength - SaltSize - IvSize];
        Buffer.BlockCopy(data, SaltSize + IvSize, cipher, 0, cipher.Length);
        try
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = encryptionKey;
                return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7));
            }
        }
        catch (CryptographicException)
        {
            return string.Empty;
        }
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    // PBKDF2-SHA256 gives 64 bytes: the AES-256 key, then the HMAC key.
    private static void DeriveKeys(string password, byte[] salt, out byte[] encryptionKey, out byte[] macKey)
    {
        byte[] material = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? string.Empty), salt, Iterations, HashAlgorithmName.SHA256, 64);
        encryptionKey = new byte[32];
        macKey = new byte[32];
        Buffer.BlockCopy(material, 0, encryptionKey, 0, 32);
        Buffer.BlockCopy(material, 32, macKey, 0, 32);
    }
}
