/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns the 16-byte digest as lowercase hex.
 * eChatMain uses it to hash the password in Login and to check the old password in ChangePassword.
 */
using System.Text;

namespace RalvaRo.Common
{
    /// <summary>
    /// MD5 摘要
    /// </summary>
    public static class MD5
    {
        /// <summary>
        /// 取字符串（UTF-8）的 MD5，小写十六进制
        /// </summary>
        /// <param name="str">原文</param>
        /// <param name="code">32 返回全部32位</param>
        public static string md5(string str, int code)
        {
            byte[] hash;
            using (System.Security.Cryptography.MD5 m = System.Security.Cryptography.MD5.Create())
            {
                hash = m.ComputeHash(Encoding.UTF8.GetBytes(str));
            }
            StringBuilder sb = new StringBuilder(32);
            foreach (byte b in hash)
            {
                // x2 pads each byte to two lowercase digits, so 0x0A becomes 0a and the result is
                // always 32 characters.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
