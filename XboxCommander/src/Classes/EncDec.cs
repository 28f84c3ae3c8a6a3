/*
 * Turns a string into Base64 AES ciphertext and back with a key string. Encrypt and Decrypt only
 * convert between text and bytes (UTF-8 and Base64), and both pass through Transform, which
 * derives the same key and IV from the key string and the fixed salt, so text decrypts only with
 * the key it was encrypted with.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace XboxCommander.Classes
{
    /// <summary>
    /// Encrypts and decrypts strings with AES; the key and IV are derived from the given key
    /// string, and the result is Base64 text.
    /// </summary>
    public class EncDec
    {
        /// <summary>
        /// The same salt is used for every call; changing it changes every derived key and IV, and
        /// existing ciphertext would no longer decrypt.
        /// </summary>
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("XboxCommander");

        public static string Encrypt(string clearText, string key)
        {
            byte[] clearBytes = Encoding.UTF8.GetBytes(clearText);
            return Convert.ToBase64String(Transform(clearBytes, key, true));
        }

        public static string Decrypt(string cipherText, string key)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(Transform(cipherBytes, key, false));
        }

        private static byte[] Transform(byte[] input, string key, bool encrypt)
        {
            Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, Salt);
            using (Aes aes = Aes.Create())
            {
                // The key takes the first 32 derived bytes and the IV the next 16, so these two
                // calls must stay in this order for encryption and decryption to agree.
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
                ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
                MemoryStream output = new MemoryStream();
                // Disposing the CryptoStream writes or checks the final padded block, so the bytes
                // are read only after the using block ends; with a wrong key that check usually
                // throws here.
                using (CryptoStream stream = new CryptoStream(output, transform, CryptoStreamMode.Write))
                {
                    stream.Write(input, 0, input.Length);
                }
                return output.ToArray();
            }
        }
    }
}
