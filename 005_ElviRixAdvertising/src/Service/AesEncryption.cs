/*
 * Encrypts UTF-8 text with AES under a caller-supplied key and IV and returns Base64, and
 * separately joins a dictionary into a key-sorted key=value&... string; the methods share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ElviRix.Advertising.Service
{
    /// <summary>
    /// Encryption
    /// </summary>
    internal static class AesEncryption
    {
        /// <summary>
        /// encyption string use aes 
        /// </summary>
        public static string EncryptAes(string plainText, string iv, string key)
        {
            try
            {
                using (SymmetricAlgorithm aes = new AesManaged())
                {
                    // Key and IV are raw UTF-8 bytes, so the key must encode to 16, 24 or 32 bytes
                    // and the IV to 16; other lengths throw.
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = Encoding.UTF8.GetBytes(iv);

                    // Encrypt the string to an array of bytes.
                    using (var msEncrypt = new MemoryStream())
                    {
                        using (var csEncrypt = new CryptoStream(msEncrypt, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            byte[] toEncrypt = Encoding.UTF8.GetBytes(plainText);
                            csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
                            // Writes the final padded block so the stream holds the complete
                            // ciphertext before it is read.
                            csEncrypt.FlushFinalBlock();
                        }

                        return Convert.ToBase64String(msEncrypt.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including null input or bad key sizes, returns "_" instead of
                // throwing.
                return "_";
            }
        }

        public static string GetPlainString(Dictionary<string, string> strDict)
        {
            // Sorting by key fixes the output order, e.g. {b:2, a:1} gives "a=1&b=2".
            var dic = strDict.OrderBy(pair => pair.Key);

            var sb = new StringBuilder(200);

            foreach (var pair in dic)
            {
                sb.Append(pair.Key).Append("=")
                    .Append(pair.Value).Append("&");
            }

            // Drops the trailing "&"; an empty dictionary yields "".
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }
    }
}
