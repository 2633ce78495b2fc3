// Working replacement for the maker's date text helper.
using System;

namespace RegistrationHelpers
{
    public static class Util
    {
        public static string DateTimeToString(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
