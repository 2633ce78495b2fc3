// Working replacement for the maker's date helper: the HDATE text of a date.
using System;

namespace ZENMETOR
{
    public static class DateExtensions
    {
        public static string ToHdateFormat(this DateTime date)
        {
            return date.ToString("yyyyMMdd");
        }
    }
}
