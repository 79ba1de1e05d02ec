using System.Security.Cryptography;
using System.Text;

namespace GalrolixExperienceCommon.Code
{
    /// <summary>
    /// Hash helpers for the Web API security header.
    /// </summary>
    public static class HashCodeManager
    {
        /// <summary>
        /// Gets the MD5 digest of the UTF-8 text as lower-case hex, e.g. 32 characters.
        /// </summary>
        /// <param name="md5Hash">The MD5 instance.</param>
        /// <param name="input">The text to hash.</param>
        /// <returns></returns>
        public static string GetMd5Hash(MD5 md5Hash, string input)
        {
            var data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            var sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }
    }
}
