/*
 * Checks that creditlast4digit returns a four-character input as it is, and otherwise decrypts the
 * value with the card key and keeps its last four characters, or all of them when fewer.
 */
using POPsAPI.Common;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    public class CreditInfoTests
    {
        [Fact]
        public void Creditlast4digit_keeps_four_digits_and_decrypts_the_rest()
        {
            // Exactly four characters are returned untouched, without decryption.
            Assert.Equal("1234", CreditInfo.creditlast4digit("1234"));
            Assert.Equal("1111", CreditInfo.creditlast4digit(EncryptDecrypt.EncryptString("4111111111111111", "CARD_KEY_PLACEHOLDER")));
            // A decrypted value shorter than four characters comes back whole.
            Assert.Equal("987", CreditInfo.creditlast4digit(EncryptDecrypt.EncryptString("987", "CARD_KEY_PLACEHOLDER")));
        }
    }
}
