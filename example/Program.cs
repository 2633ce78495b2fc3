using System;
using POPsAPI.Common;
using ZENMETOR.Util;

namespace Example
{
    /// <summary>
    /// Prints the last four digits of a card, as the POS does on a receipt from the card number
    /// it stored encrypted.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example.exe CARD");
                Environment.Exit(2);
            }
            string stored = EncryptDecrypt.EncryptString(args[0], "CARD_KEY_PLACEHOLDER");
            Console.WriteLine(CreditInfo.creditlast4digit(stored));
        }
    }
}
