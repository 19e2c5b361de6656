/*
 * Returns the MD5 of the input's ASCII bytes as uppercase hex: 16 bytes become 32 characters.
 * Non-ASCII characters are encoded as '?' before hashing, and a null input throws.
 */
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace TeldaTec.Infrastructure
{
    public static class MD5HashCreator
    {
        public static string CalculateHash(string input)
        {
            using MD5 md5 = MD5.Create();
            byte[] inputBytes = Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
            
        }
    }
}
