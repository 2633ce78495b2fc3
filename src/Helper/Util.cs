using System;
using System.Globalization;
using POPsAPI.Models.Enum;
using ZENMETOR;
using ZENMETOR.Util;

namespace POPsAPI.Helper
{
    /// <summary>
    /// Groups HDATE (yyyyMMdd text) columns by the period a report is asked for.
    /// </summary>
    public static class Util
    {
        private static string GetHdateFormat(SelectedPeriodTabEnum? period)
        {
            switch (period)
            {
                case SelectedPeriodTabEnum.Month:
                    return "yyyyMM";
                case SelectedPeriodTabEnum.Year:
                    return "yyyy";
                default:
                    return "yyyyMMdd";
            }
        }

        /// <summary>
        /// The SQL expression that groups the column by period: its first six (Month) or four
        /// (Year) characters, else the column itself.
        /// </summary>
        public static string GetHdateColumnByPeriod(SelectedPeriodTabEnum? period, string column)
        {
            int length = GetHdateFormat(period).Length;
            return length == 8 ? column : string.Format("LEFT({0}, {1})", column, length);
        }

        public static string GetWhereHdateColumnByPeriod(SelectedPeriodTabEnum? period, DateTime from, DateTime to, string column)
        {
            return string.Format("{0} BETWEEN '{1}' AND '{2}'", column, from.ToHdateFormat(), to.ToHdateFormat());
        }

        /// <summary>
        /// The key that GetHdateColumnByPeriod yields for the date.
        /// </summary>
        public static string GetHdateByPeriod(SelectedPeriodTabEnum period, DateTime date)
        {
            return date.ToString(GetHdateFormat(period));
        }

        public static DateTime GetDateTimePeriod(SelectedPeriodTabEnum period, string key)
        {
            return DateTime.ParseExact(key, GetHdateFormat(period), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Whole calendar months from from to to.
        /// </summary>
        public static int GetMonthDifference(DateTime to, DateTime from)
        {
            return (to.Year - from.Year) * 12 + to.Month - from.Month;
        }

        /// <summary>
        /// The number with the configured decimals (FM101, value 3).
        /// </summary>
        public static string GetNumberByCurrentPrecision(double value)
        {
            return value.ToString("F" + clsUtil.str2int32(clsConfig.codevals("FM101", 3)));
        }
    }
}
