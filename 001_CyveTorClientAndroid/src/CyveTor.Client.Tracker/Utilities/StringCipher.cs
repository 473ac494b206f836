/*
 * Turns strings into Base64 AES ciphertext and back. Encrypt runs the UTF-8 bytes through the
 * encryptor and then Base64-encodes them, and Decrypt undoes the Base64 and decrypts to UTF-8.
 * Both methods use the same fixed key and IV, so only text produced by Encrypt decrypts back. Null
 * or empty input returns null in both directions.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

internal static class StringCipher
{
    internal static string Decrypt(string encryptedText)
    {
        if (string.IsNullOrEmpty(encryptedText))
        {
            return null;
        }

        var cryptographicProvider = new AesCryptoServiceProvider();
        // Each character becomes one byte, so the 16 characters give a 16-byte key, which selects
        // AES-128, and the IV matches the 16-byte block size.
        var key = "c8bbc064e9d04ece".Select(c => (byte)c).ToArray();
        var iv = "7f18af8723df41d7".Select(c => (byte)c).ToArray();

        var decryptor = cryptographicProvider.CreateDecryptor(key, iv);
        var byteArray = Convert.FromBase64String(encryptedText);

        var bytes = decryptor.TransformFinalBlock(byteArray, 0, byteArray.Length);
        
        return Encoding.UTF8.GetString(bytes);
    }

    internal static string Encrypt(string plainText)
    {
        if (string.IsNullOrEmpty(plainText))
        {
            return null;
        }

        var cryptographicProvider = new AesCryptoServiceProvider();
        var key = "c8bbc064e9d04ece".Select(c => (byte)c).ToArray();
        var iv = "7f18af8723df41d7".Select(c => (byte)c).ToArray();

        var encryptor = cryptographicProvider.CreateEncryptor(key, iv);

        var byteArray = Encoding.UTF8.GetBytes(plainText);
        return Convert.ToBase64String(encryptor.TransformFinalBlock(byteArray, 0, byteArray.Length));
    }
}
