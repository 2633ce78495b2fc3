// Working replacement for the maker's text cipher (the card numbers' data encoding): base64 text decrypted with AES, whose key is
// the SHA-256 of the passphrase and whose IV is the MD5 of it.
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZENMETOR.Util
{
    public static class EncryptDecrypt
    {
        private static byte[] Transform(byte[] data, string key, bool encrypt)
        {
            byte[] passphrase = Encoding.UTF8.GetBytes(key);
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            using (var md5 = MD5.Create())
            {
                aes.Key = sha.ComputeHash(passphrase);
                aes.IV = md5.ComputeHash(passphrase);
                using (var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                    return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        /// <summary>How the POS stores a card number.</summary>
        public static string EncryptString(string text, string key)
        {
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(text), key, true));
        }

        public static string DecryptString(string text, string key)
        {
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(text), key, false));
        }
    }
}
