using System;
using System.Text;

namespace Jalrivia.GameSystem.Analytics
{
    public static class MD5
    {
        /// <summary>
        /// A GUID made of the MD5 hash of the text, so the same text gives the same GUID.
        /// </summary>
        public static string GenerateGuid(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty))).ToString();
            }
        }
    }
}
