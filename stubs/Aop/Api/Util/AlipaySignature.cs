// 替身: 代替支付宝开放平台 SDK 的 Aop.Api.Util.AlipaySignature (NuGet 上取不到), 只含 CheckVA 调用的两个方法, RSA 运算交给 BouncyCastle.
#region

using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Security;

#endregion

namespace Aop.Api.Util {
  /// <summary>
  /// RSA 加密与验签
  /// </summary>
  public class AlipaySignature {
    /// <summary>
    /// 用公钥加密 (PKCS#1 v1.5), 返回 base64
    /// </summary>
    public static string RSAEncrypt(string content, string publicKey, string charset, bool keyFromFile) {
      try {
        IAsymmetricBlockCipher cipher = new Pkcs1Encoding(new RsaEngine());
        cipher.Init(true, PublicKey(publicKey, keyFromFile));
        byte[] data = Encoding.GetEncoding(charset).GetBytes(content);
        return Convert.ToBase64String(cipher.ProcessBlock(data, 0, data.Length));
      } catch (Exception ex) {
        throw new AopException("RSA加密失败:" + ex.Message, ex);
      }
    }

    /// <summary>
    /// 用公钥验证 sign (base64) 是 content 的签名, signType 为摘要算法名 (如 SHA1)
    /// </summary>
    public static bool RSACheckContent(string content, string sign, string publicKey, string charset, string signType, bool keyFromFile) {
      try {
        ISigner signer = SignerUtilities.GetSigner(signType + "withRSA");
        signer.Init(false, PublicKey(publicKey, keyFromFile));
        byte[] data = Encoding.GetEncoding(charset).GetBytes(content);
        signer.BlockUpdate(data, 0, data.Length);
        return signer.VerifySignature(Convert.FromBase64String(sign));
      } catch (Exception ex) {
        throw new AopException("RSA验签失败:" + ex.Message, ex);
      }
    }

    /// <summary>
    /// 读取 base64 DER 公钥, keyFromFile 时 publicKey 为存放它的文件
    /// </summary>
    private static AsymmetricKeyParameter PublicKey(string publicKey, bool keyFromFile) {
      return PublicKeyFactory.CreateKey(Convert.FromBase64String(keyFromFile ? File.ReadAllText(publicKey) : publicKey));
    }
  }
}
