// Working replacement for the maker's conversion helpers and terminal identity: this POS id and
// the signed-in employee come from the environment variables POS_ID and EMP_NO.
using System;

namespace ZENMETOR.Util
{
    public static class clsUtil
    {
        public static float str2float(object value)
        {
            float result;
            return float.TryParse(Convert.ToString(value), out result) ? result : 0;
        }

        public static int str2int32(string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : 0;
        }

        public static DateTime str2datetime(string value)
        {
            DateTime result;
            return DateTime.TryParse(value, out result) ? result : DateTime.MinValue;
        }

        public static string getposid()
        {
            return Environment.GetEnvironmentVariable("POS_ID") ?? "";
        }

        public static string getempno()
        {
            return Environment.GetEnvironmentVariable("EMP_NO") ?? "";
        }
    }
}
