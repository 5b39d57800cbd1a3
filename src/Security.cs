using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace ZalraDex
{
    /// <summary>
    /// Hashes and salts as the server expects them.
    /// </summary>
    internal static class Security
    {
        internal static CultureInfo ServerCulture { get; } = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// The SHA-256 of the text's UTF-8 bytes, as 64 upper-case hex digits.
        /// </summary>
        internal static string CreateHash(string text)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return ToHex(sha256.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        /// <summary>
        /// The salt that follows a SHA-256 hash: the hash of today's UTC date.
        /// </summary>
        internal static string CreateSalt()
        {
            return CreateHash(Today);
        }

        /// <summary>
        /// The salt that follows an older SHA-1 hash: the SHA-1 of today's UTC date.
        /// </summary>
        internal static string CreateSHA1Salt()
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return ToHex(sha1.ComputeHash(Encoding.UTF8.GetBytes(Today)));
            }
        }

        private static string Today => DateTime.UtcNow.ToString("d", ServerCulture);

        private static string ToHex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }
    }
}
