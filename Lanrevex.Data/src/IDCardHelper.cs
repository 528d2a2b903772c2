/*
 * Converts and inspects identity numbers in their 15- and 18-character forms. VerifyIdCardLength
 * is the only structural check, and the other methods slice fixed positions: a two- or four-digit
 * year starting at index 6, then month and day, an odd-or-even digit that encodes sex, and, in the
 * 18-character form, a final check character computed by GetIDCardVerifyCode. Numbers in the
 * 15-character form are assumed to be from the 1900s when they are widened or dated.
 */
using System;
using System.Collections.Generic;

namespace Lanrevex.Data
{
    public static class IdCardHelper
    {
        /// <summary>
        /// 将15位身份证号码转换为18位
        /// </summary>
        /// <param name="idCard15">15位身份编号</param>
        /// <returns>18位身份编号</returns>
        public static string IDCard15ToIDCard18(string idCard15)
        {
            // Inserting "19" after the first six characters widens the two-digit year; for
            // example, "123456780101123" becomes the 17 characters "12345619780101123" before the
            // check character is appended. No length check is made here.
            string id17 = idCard15.Insert(6, "19");
            string res = GetIDCardVerifyCode(id17);

            return id17 + res;
        }

        /// <summary>
        /// 将18位身份证号码转换为15位
        /// </summary>
        /// <param name="idCard18">18位身份编号</param>
        /// <returns>15位身份编号</returns>
        public static string IDCard18ToIDCard15(string idCard18)
        {
            // Drops the check character at index 17 and then the two century digits at indexes 6
            // and 7, so "12345619780101123X" gives "123456780101123". Input shorter than 17
            // characters throws ArgumentOutOfRangeException.
            return idCard18.Substring(0, 17).Remove(6, 2);
        }

        /// <summary>
        /// 计算身份编号验证码,对17位字符计算,并返回校验码
        /// </summary>
        /// <param name="idCard">三代或二代身份证</param>
        /// <returns>计算得到的验证码</returns>
        public static string GetIDCardVerifyCode(string idCard)
        {
            // One weight for each of the first 17 positions. An 18th character, if present, is
            // ignored, so a full 18-character number can be passed directly.
            int[] weights = new int[] { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
            int i;
            int temp;
            int weightsCount = weights.Length;
            int mod;
            int tempSum = 0;
            // Indexed by the weighted sum mod 11: a remainder of 0 gives "1", 1 gives "0", 2 gives
            // "X", and so on.
            string[] valNum = new string[] { "1", "0", "X", "9", "8", "7", "6", "5", "4", "3", "2" };

            for (i = 0; i < weightsCount; i++)
            {
                // Each position must be a digit, or int.Parse throws FormatException; fewer than
                // 17 characters throws from Substring.
                temp = int.Parse(idCard.Substring(i, 1));
                tempSum += temp * weights[i];
            }
            // For example, seventeen 1s give the sum of the weights, 100; 100 % 11 = 1, so the
            // code is valNum[1] = "0".
            mod = tempSum % 11;

            return valNum[mod];
        }

        /// <summary>
        /// 解析完整的身份证号码(15或18位)为15位和18位,两个参数必须用out修饰。
        /// </summary>
        /// <param name="aIdCard">15或18位身份证号码(必须是合格的)</param>
        /// <param name="idCard15">解析成功的15位身份证号</param>
        /// <param name="idCard18">解析成功的18位身份证号</param>
        public static void GetDoubleIDCard(string aIdCard, out string idCard15, out string idCard18)
        {
            // Only the length is checked here. Non-digit content shows up later as an exception
            // from GetIDCardVerifyCode in the 15-character branch.
            if (!VerifyIdCardLength(aIdCard))
                throw new Exception(string.Format("要进行转换的身份证号码 {0} 不合法，要法度长度只能为 15 或 18 位，并且不能有空格。", aIdCard));

            if (aIdCard.Length == 15)
            {
                idCard15 = aIdCard;
                idCard18 = IDCard15ToIDCard18(idCard15);
            }
            else
            {
                idCard18 = aIdCard;
                idCard15 = IDCard18ToIDCard15(idCard18);
            }
        }

        /// <summary>
        /// 解析完整的身份证号码(15或18位)为15位和18位,两个参数必须用out修饰。
        /// </summary>
        /// <param name="aIdCard">15或18位身份证号码(有可能是不合格的)</param>
        /// <param name="idCard15">解析成功的15位身份证号</param>
        /// <param name="idCard18">解析成功的18位身份证号</param>
        /// <return>如果身份证号长度不正确，则返回 false</return>
        public static bool GetDoubleIDCardEx(string aIdCard, ref string idCard15, ref string idCard18)
        {
            // Unlike GetDoubleIDCard, a bad length returns false and leaves both ref arguments as
            // the caller passed them.
            if (!VerifyIdCardLength(aIdCard))
                return false;

            if (aIdCard.Length == 15)
            {
                idCard15 = aIdCard;
                idCard18 = IDCard15ToIDCard18(idCard15);
            }
            else
            {
                idCard18 = aIdCard;
                idCard15 = IDCard18ToIDCard15(idCard18);
            }
            return true;
        }

        /// <summary>
        /// 根据性别标志字符返回相应的性别索引值。
        /// </summary>
        /// <param name="aBit">性别标志字符</param>
        /// <returns>0 为女性，1 为男性</returns>
        private static int GetSexByBit(char aBit)
        {
            // Any odd digit maps to 1; even digits and any other character, including 'X', map to
            // 0.
            switch (aBit)
            {
                case '1':
                case '3':
                case '5':
                case '7':
                case '9':
                    return 1;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// 从身份证（15或18位）中获取性别信息，0：女，1：男。
        /// </summary>
        /// <param name="aIdCard">15或18位身份证号。如果为 null，或长度不是15，也不是18位，则返回 -1。</param>
        /// <returns>整型性别索引，0：女，1：男</returns>
        public static int GetSexFromIdCard(string aIdCard)
        {
            if (!VerifyIdCardLength(aIdCard))
                return -1;

            char temp;
            // The deciding character is the last one of a 15-character number (index 14), or the
            // one before the check character of an 18-character number (index 16).
            if (aIdCard.Length == 15)
                temp = aIdCard[14];
            else
                temp = aIdCard[16];

            return GetSexByBit(temp);
        }

        /// <summary>
        /// 从身份号码（15或18位）中获取当事人的出身日期
        /// </summary>
        /// <param name="aIdCard">15或18位身份证号。如果为 null，或长度不是15，也不是18位，则返回 -1。</param>
        /// <param name="aBirthDate">返回解析出的出身日期，如果解析不成功，则返回 DateTime.MinValue</param>
        /// <returns>获得成功时返回 1；其它情况返回负数</returns>
        public static int GetBirthDateFromIdCard(string aIdCard, out DateTime aBirthDate)
        {
            aBirthDate = DateTime.MinValue;

            if (!VerifyIdCardLength(aIdCard))
                return -1;

            string s;
            if (aIdCard.Length == 15)
            {
                // The 15-character form holds a two-digit year at index 6, so "19" is prefixed;
                // for example, "780101" gives "1978-01-01".
                s = "19" + aIdCard.Substring(6, 2) + "-" + aIdCard.Substring(8, 2) + "-" + aIdCard.Substring(10, 2);
            }
            else
            {
                // The 18-character form holds a four-digit year at index 6, followed by month and
                // day.
                s = aIdCard.Substring(6, 4) + "-" + aIdCard.Substring(10, 2) + "-" + aIdCard.Substring(12, 2);
            }

            try
            {
                // Convert.ToDateTime parses with the current culture. An impossible date, such as
                // month 13, or non-digits throws and returns -2, leaving aBirthDate at MinValue.
                aBirthDate = Convert.ToDateTime(s);
                return 1;
            }
            catch
            {
                return -2;
            }
        }

        /// <summary>
        /// 验证给定的单个身份证号码字符串长度是否合法（15或18位）。
        /// </summary>
        /// <param name="aIdCard">单个身份证号</param>
        /// <returns>如果身份证长度合格（15或18位），则返回 true；否则返回 false </returns>
        public static bool VerifyIdCardLength(string aIdCard)
        {
            if (aIdCard == null)
                return false;

            int len = aIdCard.Length;
            // Only the length counts; spaces or letters inside a 15- or 18-character string still
            // pass.
            return len == 15 || len == 18;
        }

        /// <summary>
        /// 验证当个身份证号码是否与给定的性别、出生年月相同
        /// </summary>
        /// <param name="aIdCard">单个身份证号码（15或18位）</param>
        /// <param name="aSex">性别，男 true，女 false</param>
        /// <param name="aBirthDate">出生日期</param>
        /// <returns>如果两个数据全部匹配且合法，则返回 1；否则返回其它相应的错误代码。</returns>
        public static int VerifyIdCard(string aIdCard, bool aSex, DateTime aBirthDate)
        {
            if (!VerifyIdCardLength(aIdCard))
                return -1;

            DateTime temp;
            // The return codes show which check failed first: -1 for length, -2 for an unparsable
            // date, -3 for a date mismatch, -4 for a sex mismatch.
            if (GetBirthDateFromIdCard(aIdCard, out temp) != 1)
                return -2;

            // The parsed date has no time part, so only the date portion of aBirthDate is
            // compared.
            if (temp.CompareTo(aBirthDate.Date) != 0)
                return -3;

            // aSex true expects 1 (an odd digit); false expects 0.
            if (GetSexFromIdCard(aIdCard) != (aSex ? 1 : 0))
                return -4;

            return 1;
        }
    }
}
