using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the purchase server's params field: AES (CBC, PKCS7) of the UTF-8 JSON text, in Base64.
/// </summary>
public static class DGCipher
{
    // Placeholders in the style of Define: the purchase server's own key and IV are not kept here.
    static readonly byte[] KEY = Encoding.UTF8.GetBytes("YOUR_PURCHASE_SERVER_AES_KEY_32B");
    static readonly byte[] IV = Encoding.UTF8.GetBytes("YOUR_AES_IV_16B!");

    public static string EncryptParam(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = KEY;
            aes.IV = IV;
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] encrypted = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            return Convert.ToBase64String(encrypted);
        }
    }
}
