/*
 * AES-CBC encryption with HMAC-SHA256 over IV plus cipher text, where the MAC is checked before
 * any decryption. Both keys come from PBKDF2 over a fixed password and salt, so every instance
 * derives the same keys and can read what another instance wrote. The string overloads wrap the
 * byte overloads with UTF-8 and Base64. For example, a 5-byte text pads to one 16-byte block,
 * giving 16 + 16 + 32 = 64 bytes, which is 88 Base64 characters.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Velverix.MediaSync.WpfClient40.Code
{
    /// <summary>
    /// Encrypts the stored settings and media files with AES and signs them with HMAC-SHA256:
    /// the output is IV, cipher text and MAC. Data that this cipher did not encrypt throws
    /// CryptographicException.
    /// </summary>
    public class SimpleCipher
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("MediaSync.WpfClient40");
        /// <summary>
        /// This is the AES block size, which is also the length that GenerateIV produces.
        /// </summary>
        private const int IV_LENGTH = 16;
        /// <summary>
        /// This is the output length of HMAC-SHA256.
        /// </summary>
        private const int MAC_LENGTH = 32;

        private readonly byte[] aesKey;
        private readonly byte[] macKey;

        public SimpleCipher()
        {
            using (var derive = new Rfc2898DeriveBytes("MediaSync local storage", Salt, 1000))
            {
                aesKey = derive.GetBytes(32);
                // Two GetBytes calls return consecutive slices of the derived stream, so the AES
                // key and the MAC key differ.
                macKey = derive.GetBytes(32);
            }
        }

        public string Encrypt(string text)
        {
            // Null and empty both map to an empty string in either direction, so an empty text is
            // stored as empty rather than as 64 encrypted bytes.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text)));
        }

        public string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            byte[] data;
            try
            {
                data = Convert.FromBase64String(text);
            }
            catch (FormatException e)
            {
                // Rethrown as CryptographicException so callers only need to catch one exception
                // type for unreadable stored text.
                throw new CryptographicException("Not an encrypted text.", e);
            }
            return Encoding.UTF8.GetString(Decrypt(data));
        }

        public byte[] Encrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.GenerateIV();
                byte[] cipherText;
                using (var encryptor = aes.CreateEncryptor())
                {
                    cipherText = encryptor.TransformFinalBlock(data, 0, data.Length);
                }
                byte[] body = aes.IV.Concat(cipherText).ToArray();
                // The MAC covers the whole body, IV included, so changing the IV also fails the
                // check.
                return body.Concat(Mac(body, body.Length)).ToArray();
            }
        }

        public byte[] Decrypt(byte[] data)
        {
            // Fewer than 48 bytes leaves no room for an IV and a MAC.
            if (data == null || data.Length < IV_LENGTH + MAC_LENGTH)
            {
                throw new CryptographicException("Data too short to be encrypted.");
            }

            int bodyLength = data.Length - MAC_LENGTH;
            // The MAC of the first bodyLength bytes must equal the last 32 bytes; on a mismatch
            // nothing reaches the decryptor.
            if (!Mac(data, bodyLength).SequenceEqual(data.Skip(bodyLength)))
            {
                throw new CryptographicException("Data was not encrypted by this cipher.");
            }

            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.IV = data.Take(IV_LENGTH).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    // Only the cipher text between the IV and the MAC is decrypted: bodyLength -
                    // 16 bytes starting at offset 16.
                    return decryptor.TransformFinalBlock(data, IV_LENGTH, bodyLength - IV_LENGTH);
                }
            }
        }

        /// <summary>
        /// Hashing only the first length bytes lets Decrypt check the body in place without copying
        /// it.
        /// </summary>
        private byte[] Mac(byte[] data, int length)
        {
            using (var hmac = new HMACSHA256(macKey))
            {
                return hmac.ComputeHash(data, 0, length);
            }
        }
    }
}
