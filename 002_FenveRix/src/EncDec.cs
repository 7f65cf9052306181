using System;
using System.Security.Cryptography;
using System.Text;


namespace FenveRix
{
    /// <summary>
    /// Encrypts and decrypts the auto-login text with Rijndael (AES) under a key made from the caller's
    /// key string; the cipher text is kept as Base64.
    /// </summary>
    public class EncDec
    {
        public static string Encrypt(string text, string key)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);

            byte[] encrypted = CreateAlgorithm(key).CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);

            return Convert.ToBase64String(encrypted, 0, encrypted.Length);
        }

        /// <summary>
        /// With another key the padding check throws, or the text comes back as garbage that
        /// fails the caller's parse.
        /// </summary>
        public static string Decrypt(string content, string key)
        {
            byte[] bytes = Convert.FromBase64String(content);

            byte[] decrypted = CreateAlgorithm(key).CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length);

            return Encoding.UTF8.GetString(decrypted);
        }

        private static Aes CreateAlgorithm(string key)
        {
            // Our encryption needs the key to be a fixed size, 32 bytes: cut longer keys and
            // pad shorter ones with '!'.
            byte[] keyBytes = Encoding.UTF8.GetBytes(key.PadRight(32, '!'));
            Array.Resize(ref keyBytes, 32);

            Aes algorithm = Aes.Create();
            algorithm.Key = keyBytes;
            algorithm.Mode = CipherMode.ECB;
            algorithm.Padding = PaddingMode.PKCS7;
            return algorithm;
        }
    }
}
