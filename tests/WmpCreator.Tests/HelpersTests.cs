/*
 * Checks two helpers. AesCryptoHelper.Decrypt must restore text produced by Encrypt with the same
 * Base64 key and IV. ActivationHelper must refuse a serial key outside its pattern and report the
 * saved key as invalid when the tests run.
 */
using System;
using WmpCreator.Helpers;
using Xunit;

namespace WmpCreator.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void DecryptGivesBackWhatEncryptMade()
        {
            var key = Convert.ToBase64String(new byte[32] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32 });
            var iv = Convert.ToBase64String(new byte[32] { 32, 31, 30, 29, 28, 27, 26, 25, 24, 23, 22, 21, 20, 19, 18, 17, 16, 15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 });
            var helper = new AesCryptoHelper();

            // The accented text checks that non-ASCII characters survive the encrypt and decrypt
            // round trip unchanged.
            var encrypted = helper.Encrypt("Interprète original", key, iv);

            Assert.NotEqual("Interprète original", encrypted);
            Assert.Equal("Interprète original", helper.Decrypt(encrypted, key, iv));
        }

        [Fact]
        public void KeyOutsideThePatternIsRefusedAndNoSavedKeyIsValid()
        {
            var helper = new ActivationHelper();

            Assert.False(helper.ValidateSerialKey("abc12-AB123-not-a-key"));
            // The test expects no valid saved key to be found in the test environment.
            Assert.False(helper.ValidateSavedSerialKey());
        }
    }
}
