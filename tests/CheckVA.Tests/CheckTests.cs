/*
 * Runs AutoPos and OtherAutoPos checks through the refusing proxy and asserts the error code each
 * one returns. Also checks that CheckBank_AES decrypts only with the key it encrypted with.
 */
using System;
using System.Security.Cryptography;
using Xunit;

namespace CheckVA.Tests
{
    public class CheckTests
    {
        [Fact]
        public void AutoPosAsksThroughProxyAndRefusedGivesCode3()
        {
            using (RefusingProxy proxy = new RefusingProxy())
            {
                // A refused AutoPos call gives code 3 with a 调用异常 message, not a default pass like
                // CheckBank.
                string answer = new AutoPos().CheckAutoPos("1001", "Shop A", "POS", "2", proxy.Url);
                Assert.StartsWith("<xml><code>3</code><msg>调用异常:", answer);
                Assert.StartsWith("POST http://va.example:8167/AutoPos/CheckAutoPos HTTP/1.1", proxy.Log.ToString());
            }
        }

        [Fact]
        public void CheckWhiteRefusedGivesCode2AndOfflinePasses()
        {
            using (RefusingProxy proxy = new RefusingProxy())
            {
                // IsConnectNetwork reports true through the proxy even though every request there
                // is answered with 403.
                Assert.True(OtherAutoPos.IsConnectNetwork(proxy.Url));
                Assert.StartsWith("<xml><code>2</code><msg>调用异常:", new OtherAutoPos().CheckWhite("1001", proxy.Url));
                Assert.StartsWith("POST http://autoposwhite.example/Check/CheckAutoPos HTTP/1.1", proxy.Log.ToString());
            }
            // With an empty proxy string, CheckWhite returns the offline pass, code 0.
            Assert.Equal("<xml><code>0</code><msg>通过[断网]</msg></xml>", new OtherAutoPos().CheckWhite("1001", ""));
        }

        [Fact]
        public void AesRoundTripNeedsSameKey()
        {
            string text = "<xml><username>收银台一号</username></xml>";
            string cipher = CheckBank_AES.Encrypt(text, "0123456789abcdef0123456789abcdef");
            Assert.Equal(text, CheckBank_AES.Decrypt(cipher, "0123456789abcdef0123456789abcdef"));
            string other;
            try
            {
                other = CheckBank_AES.Decrypt(cipher, "fedcba9876543210fedcba9876543210");
            }
            catch (CryptographicException)
            {
                other = null;
            }
            Assert.NotEqual(text, other);
        }
    }
}
