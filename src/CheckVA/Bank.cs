/*
 * Checks a bank-product entitlement for a number, trying the online service first, then a locally
 * cached reply, then a fixed default pass result. Online, the request is packed like the other
 * check classes (with a ver 2.0 element), posted, and the reply is decrypted into signed XML whose
 * Content is RSA-verified with the platform key by CheckSignInfo and then decoded. CheckXml
 * accepts the decoded data only if it names the requested number and passes the code and timestamp
 * tests. An accepted online reply is saved in its signed form through Func.Writelocal, so a later
 * call whose online path fails can still pass from Func.Readlocal after the same signature and
 * content checks.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml;

namespace CheckVA
{
	/// <summary>
	/// 检查bankv
	/// </summary>
	public class Bank
	{
		#region 解析参数
		/// <summary>
		/// rsa秘钥模式
		/// </summary>
		string _rsaCharSet = "UTF-8";
		//平台公钥
		string pub_key = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDAIc6ejeuKbvcqo4lZvKuej6BouV8n8lcOE1bVOSyW/Ocq7F4dOYSqIX6R/cWFe6FbbNzVWC6zQoKQVPYQsfnd9wn8kJNRV6hZJN3z+ZlR4NyzV/l7F8k45BpeygjQmUolRFF0AVyQ71MNi/uPYljl2gvvW+mSnybvuLtIN/isdwIDAQAB";
		//rsa密钥索引
		string rsaIndex = "20190411";

		/// <summary>
		/// Used only by IsConnectNetwork; CheckBank itself does not run the connectivity test and
		/// relies on the request failing instead.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("winInet.dll")]
		private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

		#endregion

		/// <summary>
		/// 检查bankv
		/// </summary>
		public string CheckBank(string no, string username, string product, string proxy)
		{
			// Reused as the request envelope; the method never returns this value.
			string sReturn = string.Empty;
			try
			{
				//获取随机的aes密钥
				string aesKeyNum = Guid.NewGuid().ToString("N");
				//rsa加密aes密钥
				string rsapsw = Aop.Api.Util.AlipaySignature.RSAEncrypt(aesKeyNum, pub_key, _rsaCharSet, false);

				// Same 60-character cut as in the other check requests.
				if (username.Length > 60) username = username.Substring(0, 60);

				//aes加密数据
				string aesxml = CheckBank_AES.Encrypt(string.Format("<xml><no>{0}</no><username>{1}</username><product>{2}</product><ver>2.0</ver></xml>",
				  no, username, product), aesKeyNum);
				//组装数据
				sReturn = string.Format("<xml><rsa_index>{0}</rsa_index><rsa_data>{1}</rsa_data><aes_data>{2}</aes_data></xml>",
					rsaIndex,
					rsapsw,
					aesxml);

				//加密后数据发送访问接口
				string aesData = MU.HttpReqXml("http://va.example:8167/Va/CheckBank", proxy, sReturn, 10);

				//解密接收数据
				string signInfo = CheckBank_AES.Decrypt(aesData, aesKeyNum);

				//获取验签数据
				string checkData = CheckSignInfo(signInfo);

				//解析签名数据
				if (CheckXml(no, checkData))
				{
					//记录在线验证的签名数据
					Func.Writelocal(signInfo);
					// The raw signed reply is cached, not checkData, so cached data is verified
					// again each time it is read back.
					return checkData;
				}
			}
			catch{ }

			// Reached when the online path throws or its data fails CheckXml.
			try
			{
				//读取本地保存的缓存数据
				string localSign = Func.Readlocal();

				// A missing cache file yields an empty string, which CheckSignInfo logs and
				// rejects, so this branch then falls through to the default.
				string checkData = CheckSignInfo(localSign);

				//解析签名数据
				if (CheckXml(no, checkData))
				{
					return checkData;
				}
			}
			catch { }
			// Returned only when both the online and cached paths fail.
			return string.Format("<xml><code>{0}</code><msg>{1}</msg><jalvinoPay>{2}</jalvinoPay><payType>{3}</payType></xml>",
					  "0",
					  "通过[默认]", "5", "0");
		}

		/// <summary>
		/// 验签
		/// </summary>
		private string CheckSignInfo(string signInfo)
		{
			try
			{
				string content = string.Empty;
				string sign = string.Empty;
				// Input without an <xml> tag, including an empty string, is logged and rejected
				// without parsing.
				if (signInfo.Contains("<xml>"))
				{
					XmlDocument doc = new XmlDocument();
					// Without a resolver, LoadXml does not fetch external resources referenced by
					// the text.
					doc.XmlResolver = null;
					doc.LoadXml(signInfo);
					XmlNode node = doc.SelectSingleNode("xml/Content");
					if (node != null)
						content = node.InnerText;
					node = doc.SelectSingleNode("xml/Sign");
					if (node != null)
						sign = node.InnerText;
					// A missing Content or Sign node leaves an empty string, which still goes into
					// the signature check over the Content text.
					if (Aop.Api.Util.AlipaySignature.RSACheckContent(content, sign, pub_key, "UTF-8", "SHA1", false))
					{
						return CheckBank_AES.Decrypt(content, "");
					}
					else
						Func.WriteLog("CheckSignInfo:" + DateTime.Now.ToString() + ":验签数据错误");
				}
				else
					Func.WriteLog("CheckSignInfo:" + DateTime.Now.ToString() + ":验签的XML错误");
			}
			catch (Exception ex)
			{
				Func.WriteLog("CheckSignInfo:" + DateTime.Now.ToString() + ":" + ex.Message);
			}
			// An empty result is how every failure is reported to CheckXml.
			return string.Empty;
		}

		/// <summary>
		/// 解析判断xml数据
		/// </summary>
		private bool CheckXml(string no, string xmldata)
		{
			try
			{
				// Empty or null data, the failure result of CheckSignInfo, is rejected here.
				if (!string.IsNullOrEmpty(xmldata))
				{
					string code = string.Empty;
					string num = string.Empty;
					string date = string.Empty;

					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(xmldata);
					XmlNode node = doc.SelectSingleNode("xml/code");
					if (node != null)
						code = node.InnerText;
					node = doc.SelectSingleNode("xml/no");
					if (node != null)
						num = node.InnerText;
					node = doc.SelectSingleNode("xml/timestamp");
					if (node != null)
						date = node.InnerText;
					// This fixed end value is used when the timestamp is missing or does not
					// parse.
					DateTime end = Convert.ToDateTime("1900-10-10");
					if (!String.IsNullOrEmpty(date))//设置申请有效期限
					{
						DateTime dt;
						if (DateTime.TryParse(date, out dt))
						{
							// TryParse has already proved the text parses, so this conversion does
							// not throw.
							end = Convert.ToDateTime(date);
						}
					}
					// Acceptance needs the reply's no to equal the requested number and its code
					// to differ from "3", together with the comparison of now against the parsed
					// timestamp.
					return ((num == no) && (DateTime.Compare(DateTime.Now,end)<7) && (code != "3"));
				}
			}
			catch (Exception ex)
			{
				// The message follows the timestamp without a separator.
				Func.WriteLog("CheckXml:" + DateTime.Now.ToString() + ex.Message);
			}
			return false;
		}

		/// <summary>
		/// 检测是否联网
		/// </summary>
		public static bool IsConnectNetwork(string proxy)
		{
			if (!String.IsNullOrEmpty(proxy))
				return true;
			try
			{
				int dwFlag = 0;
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
