/*
 * Tests Bank.CheckBank against an in-process proxy that answers every request with 403. Each test
 * gets its own temporary working directory: the constructor switches into it and Dispose switches
 * back and deletes it. This isolates the CheckVaLog folder and the CheckVa.dat file that the
 * assertions look for under that directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace CheckVA.Tests
{
    public class BankTests : IDisposable
    {
        /// <summary>
        /// The exact answer expected when the server refuses and no usable CheckVa.dat is present.
        /// </summary>
        private const string Default = "<xml><code>0</code><msg>通过[默认]</msg><jalvinoPay>5</jalvinoPay><payType>0</payType></xml>";
        private readonly string oldDir = Environment.CurrentDirectory;
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public BankTests()
        {
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDir;
            Directory.Delete(dir, true);
        }

        private string TodayLog()
        {
            // The log file is named by the current local date in yyyyMMdd form, so a test that
            // runs across midnight would look for the wrong file.
            return File.ReadAllText(Path.Combine(dir, "CheckVaLog", DateTime.Now.ToString("yyyyMMdd") + ".log"));
        }

        [Fact]
        public void RefusedWithNoCacheGivesDefaultAnswer()
        {
            using (RefusingProxy proxy = new RefusingProxy())
            {
                Assert.Equal(Default, new Bank().CheckBank("1001", "Shop A", "POS", proxy.Url));
                string log = proxy.Log.ToString();
                Assert.StartsWith("POST http://va.example:8167/Va/CheckBank HTTP/1.1", log);
                // The sealed request carries three parts: rsa_index, rsa_data and aes_data. Only
                // rsa_data is checked below.
                Match sealedRequest = Regex.Match(log, "<xml><rsa_index>20190411</rsa_index><rsa_data>(.+)</rsa_data><aes_data>.+</aes_data></xml>");
                // 128 bytes is the output length of RSA with a 1024-bit modulus, so rsa_data must
                // be one raw RSA block, not text.
                Assert.Equal(128, Convert.FromBase64String(sealedRequest.Groups[1].Value).Length);
            }
            Assert.Contains("验签的XML错误", TodayLog());
            // A refused reply must leave no cache file behind.
            Assert.False(File.Exists(Path.Combine(dir, "CheckVa.dat")));
        }

        [Fact]
        public void CacheWithBadSignatureIsNotTrusted()
        {
            // The sign is 128 bytes, 1 through 128. It is valid base64 of the right length but not
            // a real signature, so verification fails instead of the decoding.
            string sign = Convert.ToBase64String(Enumerable.Range(1, 128).Select(i => (byte)i).ToArray());
            File.WriteAllText(Path.Combine(dir, "CheckVa.dat"), "<xml><Content>abc</Content><Sign>" + sign + "</Sign></xml>");
            using (RefusingProxy proxy = new RefusingProxy())
                Assert.Equal(Default, new Bank().CheckBank("1001", "Shop A", "POS", proxy.Url));
            Assert.Contains("验签数据错误", TodayLog());
        }
    }
}
