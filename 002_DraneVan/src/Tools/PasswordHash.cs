/*
 * Hashes and checks passwords with PBKDF2-HMAC-SHA256 at 10,000 iterations, a new 16-byte random
 * salt per hash and a 32-byte key. Each stored value is the base64 salt, a colon, then the base64
 * key. Hash and Verify both go through Derive, so changing Iterations or the key length makes
 * every stored value fail Verify.
 */
using System;
using System.Security.Cryptography;

namespace DraneVan.Tools
{
    /// <summary>
    /// user表pswd列保存的密码散列：PBKDF2（HMAC-SHA256），"盐:散列"，均为base64
    /// </summary>
    public class PasswordHash
    {
        private const int Iterations = 10000;

        public static string Hash(string password)
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Derive(password, salt));
        }

        public static bool Verify(string password, string stored)
        {
            // A null or colon-less value leaves parts with one element, so parts[1] throws and the
            // catch returns false. Any text after a second colon is ignored.
            string[] parts = (stored ?? "").Split(':');
            try
            {
                byte[] expected = Convert.FromBase64String(parts[1]);
                byte[] actual = Derive(password, Convert.FromBase64String(parts[0]));
                // Seeding diff with the length XOR makes a length mismatch fail, and the loop runs
                // over every shared byte without stopping at the first difference.
                int diff = expected.Length ^ actual.Length;
                for (int i = 0; i < expected.Length && i < actual.Length; i++)
                {
                    diff |= expected[i] ^ actual[i];
                }
                return diff == 0;
            }
            catch (Exception)
            {
                // 不是散列（如旧的明文密码）
                return false;
            }
        }

        private static byte[] Derive(string password, byte[] salt)
        {
            // A null password is hashed as the empty string.
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password ?? "", salt, Iterations, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(32);
            }
        }
    }
}
