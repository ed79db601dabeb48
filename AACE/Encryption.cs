using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AACE.Encryption
{
    public static class Base64
    {
        public static string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText ?? ""));
        }
    }

    public static class EncryptionFactory
    {
        /// <summary>
        /// How the AES key is derived from the client id.
        /// </summary>
        public enum EncyptType
        {
            SHA256,
            MD5
        }
    }

    /// <summary>
    /// Encrypts files with AES (CBC, PKCS7) under a key derived from the shop's client id:
    /// SHA-256 of the id gives a 256-bit key, MD5 a 128-bit one. The output is the random IV
    /// followed by the cipher text.
    /// </summary>
    public class ClientDataEncrypt
    {
        private readonly byte[] key;

        public ClientDataEncrypt(int clientId, EncryptionFactory.EncyptType type)
        {
            byte[] id = Encoding.UTF8.GetBytes(clientId.ToString());
            using (HashAlgorithm hash = type == EncryptionFactory.EncyptType.MD5
                ? (HashAlgorithm)System.Security.Cryptography.MD5.Create()
                : System.Security.Cryptography.SHA256.Create())
            {
                key = hash.ComputeHash(id);
            }
        }

        public byte[] EncryptFile(string path)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = File.ReadAllBytes(path);
                        crypto.Write(data, 0, data.Length);
                    }
                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Throws CryptographicException when the file was encrypted under another key.
        /// </summary>
        public byte[] DecryptFile(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }
    }
}
