/*
 * Returns the last four characters of a card number: a four-character numeric string comes back
 * unchanged, otherwise the value is decrypted with a fixed key and cut to its final four.
 */
using ZENMETOR.Util;
using Models;
using Models.AdapterExtend;

namespace POPsAPI.Common
{
    public static class CreditInfo
    {
        public static string creditlast4digit(string value)
        {
            int n;
            if (value.Length == 4 && int.TryParse(value, out n))
            {
                return value;
            }

            string resultTemp = EncryptDecrypt.DecryptString(value, "CARD_KEY_PLACEHOLDER");
            if (resultTemp.Length > 4)
            {
                return resultTemp.Substring(resultTemp.Length - 4, 4);
            }
            return resultTemp;
        }
    }
}
