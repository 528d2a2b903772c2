using System;
using System.Text.RegularExpressions;

namespace Elledex.Whonet
{
    public static class AgeTypeHelper
    {
        /// <summary>
        /// Accepts one or two digits, or 100 to 149, each with an optional trailing 'y'; "45y" and
        /// "120" match, while "150", "-3" and "2.5" do not and end as unknown.
        /// </summary>
        private const string _AGE_YEAR_EXPRESSION = @"^\d{1,2}y?$|^1[0-4][0-9]y?$";

        private const string _CODE_NEW = "new";
        private const string _CODE_PED = "ped";
        private const string _CODE_ADU = "adu";
        private const string _CODE_GER = "ger";
        private const string _CODE_OTH = "oth";
        private const string _CODE_UNK = "unk";

        /// <summary>
        /// <see href="https://whonet.medtrop.ox.ac.uk/Help/PatAge.htm"/>
        /// </summary>
        public static string GetAgeTypeByAgeValue(string dbAgeValue)
        {
            // Null, empty or blank input is unknown, which also keeps the last-character lookup
            // below from indexing an empty string.
            if (string.IsNullOrWhiteSpace(dbAgeValue))
            {
                return _CODE_UNK;
            }

            var age = dbAgeValue.Trim().ToLower();

            // The last character picks the unit after trimming and lower-casing, so "6M " reads as
            // months; any other final character, including a digit or 'y', goes to the year check.
            switch (age[age.Length - 1])
            {
                case 'm':
                    return GetMonthPatType(age);
                case 'd':
                    return GetDayPatType(age);
                case 'h':
                    return GetHourPatType(age);
                case 'w':
                    return GetWeekPatType(age);
                default:
                    return GetYearPatType(age);
            }
        }

        private static string GetMonthPatType(string ageValue)
        {
            // Replace removes every 'm', not only the suffix, before parsing; the parse follows
            // the current culture's number format.
            ageValue = ageValue.Replace("m", "");

            if (double.TryParse(ageValue, out var month))
            {
                // 0 months is a newborn, as in PatTypeHelper. 168 months = 14 years, the same
                // cut as the year branch.
                if (month == 0)
                {
                    return _CODE_NEW;
                }

                // Fractional months pass the zero check, so "0.5m" is paediatric, and "200m"
                // (about 16.7 years) falls through to adult.
                if (month <= 168)
                {
                    return _CODE_PED;
                }

                if (month <= 780) // 780m => 65y
                {
                    return _CODE_ADU;
                }

                return _CODE_GER;
            }

            return _CODE_UNK;
        }
        private static string GetDayPatType(string ageValue)
        {
            ageValue = ageValue.Replace("d", "");

            if (double.TryParse(ageValue, out var day))
            {
                // Days only split newborn from paediatric: "28d" is newborn, while "29d" and even
                // "9000d" are paediatric.
                if (day <= 28)
                {
                    return _CODE_NEW;
                }

                return _CODE_PED;
            }

            return _CODE_UNK;
        }
        private static string GetHourPatType(string ageValue)
        {
            ageValue = ageValue.Replace("h", "");

            if (double.TryParse(ageValue, out var hour))
            {
                // 28 × 24 = 672 hours, so the hour cut-off matches the 28-day cut-off: "672h" is
                // newborn, "673h" paediatric.
                if (hour <= 28 * 24)
                {
                    return _CODE_NEW;
                }

                return _CODE_PED;
            }

            return _CODE_UNK;
        }
        private static string GetWeekPatType(string ageValue)
        {
            ageValue = ageValue.Replace("w", "");

            if (double.TryParse(ageValue, out var week))
            {
                // Four weeks equals the same 28 days: "4w" is newborn, "5w" paediatric.
                if (week <= 4)
                {
                    return _CODE_NEW;
                }

                return _CODE_PED;
            }

            return _CODE_UNK;
        }
        private static string GetYearPatType(string aAgeValue)
        {
            if (Regex.IsMatch(aAgeValue, _AGE_YEAR_EXPRESSION, RegexOptions.IgnoreCase))
            {
                string age = aAgeValue;
                // After a match the only non-digit left can be the trailing 'y', so stripping it
                // leaves a plain integer.
                if (age.EndsWith("y", StringComparison.CurrentCultureIgnoreCase))
                {
                    age = age.Substring(0, age.Length - 1);
                }

                if (double.TryParse(age, out var year))
                {
                    // Zero years maps to "oth", unlike zero months, which maps to newborn.
                    if (year == 0)
                    {
                        return _CODE_OTH;
                    }
                    else if (year <= 14) //0~14岁
                    {
                        return _CODE_PED;
                    }
                    else if (year <= 65) //14岁~65岁
                    {
                        return _CODE_ADU;
                    }
                    else //65岁以上
                    {
                        return _CODE_GER;
                    }
                }

                return _CODE_UNK;
            }

            return _CODE_UNK;
        }
    }
}
