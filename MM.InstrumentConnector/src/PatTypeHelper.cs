/*
 * Turns an age string into a patient-type code: new, ped, adu, ger or oth. GetPatType picks a
 * parser by the last character, h, d, w or m, and sends anything else to the year parser; each
 * unit parser strips its letter, parses the rest as a double and compares it to fixed limits,
 * answering oth when parsing fails.
 */
using System;
using System.Text.RegularExpressions;

namespace Elledex.InstrumentConnector
{
    public static class PatTypeHelper
    {
        /// <summary>
        /// Accepts one or two digits plus one unit character from the class, or a bare number of up
        /// to three digits whose first digit, when there are three, is 0 or 1.
        /// </summary>
        public const string AgeExpression = @"(^\d?\d[d|m|w|m|y]$)|(^[0-1]?\d?\d$)";
        /// <summary>
        /// Matches 0 to 149 with an optional trailing y, e.g. 7, 65y or 120; used with IgnoreCase,
        /// so Y works too.
        /// </summary>
        public const string AgeYearExpression = @"^\d{1,2}y?$|^1[0-4][0-9]y?$";

        public static string GetMonthPatType(string ageValue)
        {
            double d = 0;
            ageValue = ageValue.Replace("m", "");
            if (double.TryParse(ageValue, out d))
            {
                // Only 0 months counts as new, so "0m" gives new and "1m" gives ped.
                if (d == 0)
                {
                    return "new";
                }
                return "ped";
            }
            return "oth";
        }

        public static string GetDayPatType(string ageValue)
        {
            double d = 0;
            ageValue = ageValue.Replace("d", "");
            if (double.TryParse(ageValue, out d))
            {
                // "28d" gives new and "29d" gives ped.
                if (d <= 28)
                {
                    return "new";
                }
                return "ped";
            }
            return "oth";
        }

        public static string GetWeekPatType(string ageValue)
        {
            double d = 0;
            ageValue = ageValue.Replace("w", "");
            if (double.TryParse(ageValue, out d))
            {
                // Four weeks lines up with the 28-day limit: "4w" gives new, "5w" gives ped.
                if (d <= 4)
                {
                    return "new";
                }
                return "ped";
            }
            return "oth";
        }

        public static string GetYearPatType(string ageValue)
        {
            double d = 0;
            // A value outside 0 to 149 fails here, so "150" gives oth without parsing.
            if (Regex.IsMatch(ageValue, AgeYearExpression, RegexOptions.IgnoreCase))
            {
                string v = ageValue;
                if (v.EndsWith("y", StringComparison.CurrentCultureIgnoreCase))
                {
                    v = v.Substring(0, v.Length - 1);
                }
                if (double.TryParse(v, out d))
                {
                    if (d == 0)
                    {
                        return "oth";//default value in Cams_V2.dict_pat_type:oth
                    }
                    // "14Y" passes the case-insensitive regex, loses its Y and gives ped; "66y"
                    // passes both limits and gives ger.
                    if (d <= 14)
                    {
                        return "ped";//儿童
                    }
                    if (d <= 65)
                    {
                        return "adu";//成人
                    }
                    return "ger";//老年
                }
                return "oth";//default value in Cams_V2.dict_pat_type:oth
            }
            return "oth";//default value in Cams_V2.dict_pat_type:oth
        }

        public static string GetPatType(string ageValue)
        {
            if (string.IsNullOrWhiteSpace(ageValue))
            {
                return "oth";//default value in Cams_V2.dict_pat_type:oth
            }
            // The switch is case-sensitive, so "3D" reaches the year parser, fails its regex and
            // gives oth.
            switch (ageValue[ageValue.Length - 1])
            {
                case 'h':
                    return GetHourPatType(ageValue);
                case 'd':
                    return GetDayPatType(ageValue);
                case 'w':
                    return GetWeekPatType(ageValue);
                case 'm':
                    return GetMonthPatType(ageValue);
                default:
                    return GetYearPatType(ageValue);
            }
        }

        public static string GetHourPatType(string ageValue)
        {
            double d = 0;
            ageValue = ageValue.Replace("h", "");
            if (double.TryParse(ageValue, out d))
            {
                if (d <= 672d)//24h*28=4w
                {
                    return "new";
                }
                return "ped";
            }
            return "oth";
        }
    }
}
