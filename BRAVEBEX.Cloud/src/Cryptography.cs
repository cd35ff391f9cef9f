/*
 * Makes salted SHA-256 password hashes in the form HEX:SALT, checks passwords against them, and
 * pads logins to 16 characters with random letters and digits. Salt and padding share one alphabet
 * and one locked random generator.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BRAVEBEX.Cloud
{
    public static class Cryptography
    {
        private static readonly HashAlgorithm algorithm = new SHA256CryptoServiceProvider();
        private static readonly string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private static readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

        /// <summary>
        /// Takes four random bytes as an unsigned integer modulo length, so for 36 the index is 0
        /// to 35.
        /// </summary>
        private static int NextIndex(int length)
        {
            var buffer = new byte[4];
            lock (rng)
                rng.GetBytes(buffer);
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)length);
        }

        public static string ComputeHash(string input)
		{
            var salt = new string(Enumerable.Repeat(chars, 16)
                .Select(s => s[NextIndex(s.Length)]).ToArray());

            byte[] saltedInput = Encoding.UTF8.GetBytes(input + salt);
            byte[] hashBytes;
            lock (algorithm)
                hashBytes = algorithm.ComputeHash(saltedInput);
            // Uppercase hex without dashes, 64 characters for the 32-byte digest.
            var hashValue = BitConverter.ToString(hashBytes).Replace("-", "");

            return hashValue + ":" + salt;
        }

        public static bool VerifyHash(string password, string saltedHash)
        {
            // The input must contain a colon, or parts[1] throws.
            var parts = saltedHash.Split(':');

            byte[] saltedInput = Encoding.UTF8.GetBytes(password + parts[1]);
            byte[] hashBytes;
            lock (algorithm)
                hashBytes = algorithm.ComputeHash(saltedInput);

            var storedHash = parts[0];

            // Ordinal, case-sensitive match against the uppercase hex from ComputeHash.
            return storedHash == BitConverter.ToString(hashBytes).Replace("-", "");
        }

        public static string GenerateLogin(string login)
        {
            // Truncating to 12 leaves room for at least four random characters.
            if (login.Length > 12)
                login = login.Substring(0, 12);

            // For "bob", 13 characters are added, giving 16 before uppercasing.
            login += new string(Enumerable.Repeat(chars, 16 - login.Length)
                .Select(s => s[NextIndex(s.Length)]).ToArray());

            return login.ToUpper();
        }
    }
}
