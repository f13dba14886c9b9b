using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using MySql.Data.MySqlClient;

namespace DraneVan.Tests.Site
{
    /// <summary>
    /// A browser's view of the running site (start.sh serves it at 127.0.0.1:8080): one cookie
    /// session, and login fields encrypted with the site's public key as jsencrypt does.
    /// </summary>
    public class SiteClient
    {
        public const string BaseUrl = "http://127.0.0.1:8080/";
        private static readonly XmlDocument config = ReadConfig();
        private static readonly string keyXml = config.SelectSingleNode("//appSettings/add[@key='RSAPrivateKey']").Attributes["value"].Value;
        private readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(BaseUrl) };

        public string Get(string path)
        {
            return http.GetStringAsync(path).Result;
        }

        public HttpStatusCode Status(string path)
        {
            return http.GetAsync(path).Result.StatusCode;
        }

        public string Post(string path, params string[] nameValues)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                form.Add(new KeyValuePair<string, string>(nameValues[i], nameValues[i + 1]));
            }
            HttpResponseMessage response = http.PostAsync(path, new FormUrlEncodedContent(form)).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        public static string Encrypt(string text)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(keyXml);
                rsa.FromXmlString(rsa.ToXmlString(false));
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), false));
            }
        }

        /// <summary>
        /// A new account: account name, user name, password and phone number, all unused.
        /// </summary>
        public static string[] NewAccount()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 10);
            return new[] { "a" + id, "u" + id, "p" + id, "1" + id };
        }

        /// <summary>
        /// Registers an account; the login pages first send the phone a code (SmsCode) and want it back.
        /// </summary>
        public string Register(string page, string[] account, string code = null)
        {
            code = code ?? (page.EndsWith(".aspx") ? SmsCode(page, account[3]) : "");
            return Post(page + "?action=ZC", "userAccount", Encrypt(account[0]), "userName", Encrypt(account[1]), "passwd", Encrypt(account[2]), "phoneNo", Encrypt(account[3]), "code", code);
        }

        /// <summary>
        /// Asks the page to send the phone a code, and reads the code from what the SMS stand-in
        /// reports in the server's output, which start.sh logs.
        /// </summary>
        public string SmsCode(string page, string phone)
        {
            Post(page + "?action=YANZHENG", "phoneNo", phone);
            MatchCollection sent = Regex.Matches(File.ReadAllText("/tmp/dranevan/fastcgi.log"), "\"PhoneNumbers\":\"" + phone + "\".*?code\\W+(\\d+)");
            return sent[sent.Count - 1].Groups[1].Value;
        }

        /// <summary>
        /// The first value of a query on the site's database, on a connection of its own (no pool
        /// left open when the test run ends).
        /// </summary>
        public static string Sql(string query, string name, string value)
        {
            return Convert.ToString(MySqlHelper.ExecuteScalar(config.SelectSingleNode("//connectionStrings/add[@name='DBConnectionString']").Attributes["connectionString"].Value + ";Pooling=false", query, new MySqlParameter(name, value)));
        }

        public string Login(string page, string user, string password)
        {
            return Post(page + "?action=login", "username", Encrypt(user), "passwd", Encrypt(password));
        }

        /// <summary>
        /// Registers and logs in a new account through login.ashx.
        /// </summary>
        public string[] LoginNewAccount()
        {
            string[] account = NewAccount();
            Register("ASHX/login.ashx", account);
            string result = Login("ASHX/login.ashx", account[0], account[2]);
            if (result != "OK") throw new InvalidOperationException(result);
            return account;
        }

        private static XmlDocument ReadConfig()
        {
            DirectoryInfo dir = new FileInfo(typeof(SiteClient).Assembly.Location).Directory;
            while (!File.Exists(Path.Combine(dir.FullName, "DraneVan.sln")))
            {
                dir = dir.Parent;
            }
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(dir.FullName, "002_DraneVan", "src", "Web.config"));
            return config;
        }
    }
}
