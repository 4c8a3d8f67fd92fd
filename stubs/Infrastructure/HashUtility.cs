// Stands in for the product infrastructure's hash utility: a text's SHA-256 hash as lower-case hexadecimal, usable as a file name.
using System.Security.Cryptography;
using System.Text;

namespace MELRILIX.Infrastructure.Utils
{
    public static class HashUtility
    {
        public static string CreateHash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                var hex = new StringBuilder(64);
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)))
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
