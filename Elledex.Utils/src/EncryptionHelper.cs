/*
 * Both methods hash the UTF-8 bytes of a string and return uppercase hex without separators: 40
 * characters for SHA-1 and 32 for MD5. A null value throws from Encoding.GetBytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Elledex.Utils
{
    /// <summary>
    /// 字符串摘要：UTF-8 编码，大写十六进制，无分隔符。
    /// </summary>
    public static class EncryptionHelper
    {
        public static string GetStringSHA1HashCode(string value)
        {
            using (var sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(value))).Replace("-", "");
            }
        }

        public static string GetMD5String(string value)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(value))).Replace("-", "");
            }
        }
    }
}
