using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace DraneVan.Tools
{
    /// <summary>
    /// 解密登录页用 jsencrypt（RSA 公钥，PKCS#1 v1.5，base64）加密的字段
    /// </summary>
    public class JsEncryptHelper
    {
        private readonly string privateKey;

        public JsEncryptHelper() : this("", "")
        {
        }

        /// <summary>
        /// Empty keys mean the site's own key pair, the RSAPrivateKey setting in Web.config (the
        /// XML form of RSA.ToXmlString, which holds the public key too).
        /// </summary>
        public JsEncryptHelper(string privateKey, string publicKey)
        {
            this.privateKey = string.IsNullOrEmpty(privateKey) ? ConfigurationManager.AppSettings["RSAPrivateKey"] : privateKey;
        }

        public string Decrypt(string encrypted)
        {
            if (string.IsNullOrEmpty(encrypted))
            {
                return "";
            }
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(privateKey);
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encrypted), false));
            }
        }
    }
}
