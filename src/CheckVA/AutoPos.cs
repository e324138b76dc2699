/*
 * Sends a check request carrying a number, user name, product and quantity to a remote service and
 * returns the service's decrypted XML reply. The request XML is AES-encrypted with a fresh key
 * made for each call, and that key is RSA-encrypted with the embedded platform public key, so the
 * server gets both parts inside one envelope. The reply is decrypted with the same per-call key.
 * When no proxy is given and the machine looks offline, a code-0 result is returned without any
 * request, and any exception becomes a code-3 result carrying its message.
 */
using System;
using System.Net;

namespace CheckVA
{
    public class AutoPos
    {
        [System.Runtime.InteropServices.DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        /// <summary>
        /// 检查otherpos
        /// </summary>
        public string CheckAutoPos(string no, string username, string product, string qty, string proxy)
        {
            // The connectivity test runs before any crypto work; a non-empty proxy always counts
            // as connected.
            if (!IsConnectNetwork(proxy))
            {
                return string.Format("<xml><code>{0}</code><msg>{1}</msg></xml>",
                    "0",
                    "通过[断网]");
            }
            try
            {
                string _rsaCharSet = "UTF-8";
                //平台公钥
                string pub_key = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDAIc6ejeuKbvcqo4lZvKuej6BouV8n8lcOE1bVOSyW/Ocq7F4dOYSqIX6R/cWFe6FbbNzVWC6zQoKQVPYQsfnd9wn8kJNRV6hZJN3z+ZlR4NyzV/l7F8k45BpeygjQmUolRFF0AVyQ71MNi/uPYljl2gvvW+mSnybvuLtIN/isdwIDAQAB";
                //rsa密钥索引
                string rsaIndex = "20190411";
                //获取随机的aes密钥
                string aesKeyNum = Guid.NewGuid().ToString("N");
                //rsa加密aes密钥
                string rsapsw = Aop.Api.Util.AlipaySignature.RSAEncrypt(aesKeyNum, pub_key, _rsaCharSet, false);

                // Long user names are cut to their first 60 characters before being placed in the
                // XML, e.g. a 75-character name keeps characters 1 to 60.
                if (username.Length > 60) username = username.Substring(0, 60);
                //aes加密数据
                string aesxml = CheckBank_AES.Encrypt(string.Format("<xml><no>{0}</no><username>{1}</username><product>{2}</product><qty>{3}</qty></xml>",
                    no, username, product, qty), aesKeyNum);
                //组装数据
                string provideXml = string.Format("<xml><rsa_index>{0}</rsa_index><rsa_data>{1}</rsa_data><aes_data>{2}</aes_data></xml>",
                    rsaIndex,
                    rsapsw,
                    aesxml);
                //加密后数据发送访问接口
                string checkData = MU.HttpReqXml("http://va.example:8167/AutoPos/CheckAutoPos", proxy, provideXml, 10);
                //解密接收数据
                return CheckBank_AES.Decrypt(checkData, aesKeyNum);
            }
            catch (System.Exception ex)
            {
                // Every failure in the encrypt, send or decrypt steps ends here, so callers always
                // get an XML string and never an exception.
                return string.Format("<xml><code>{0}</code><msg>{1}</msg></xml>",
                    "3",
                    "调用异常:" + ex.Message);
            }
        }
        /// <summary>
        /// 检测是否联网
        /// </summary>
        public static bool IsConnectNetwork(string proxy)
        {
            // Any non-empty proxy is taken as connectivity, skipping both probes below.
            if (!String.IsNullOrEmpty(proxy))
                return true;
            try
            {
                int dwFlag = 0;
                // WinINet reports whether the machine has any connection at all; the flags written
                // to dwFlag are not read.
                if (!InternetGetConnectedState(ref dwFlag, 0))
                    return false;
                if (System.Net.Dns.GetHostAddresses("www.baidu.com")[0].ToString().Length >= 7)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;

            }
        }
    }
}
