/*
 * Serves the desktop login endpoint with the same plain-text actions as the mobile page: login,
 * password change, registration and SMS code sending. It also provides the getCode generator that
 * both pages call. An SMS request stores the phone number and a fresh code in the session, and
 * registration in that same session succeeds only if its decrypted phone number and submitted code
 * match that pair. Login, password change and registration look users up by name, account or phone
 * using escaped values, and act on the first matching row. A successful login here also records
 * the client address.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DraneVan.Tools;
using System.Data;
using MySql.Data.MySqlClient;

using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;
using Aliyun.Acs.Core.Exceptions;


namespace DraneVan
{
    public partial class frmLoginPC : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A handler that replies calls Response.End, which aborts the request, so after a
            // match the remaining action checks do not run.
            if (Request["action"] == "login")
            {
                _Login();
            }
            if (Request["action"] == "modPass")
            {
                _modPass();
            }
            if (Request["action"] == "ZC")
            {
                _ZC();
            }
            if (Request["action"] == "YANZHENG")
            {
                _YANZHENG();
            }
        }

        /// <summary>
        /// Null becomes an empty string; any other value gets its quotes and backslashes escaped.
        /// This keeps it inside the single-quoted literals that each lookup closes right after the
        /// value.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// 短信验证  提取验证码
        /// </summary>
        public static String getCode()
        {
            // Draws four random bytes per digit from a cryptographic generator and turns them into
            // an unsigned integer. Reducing mod 9 and adding 1 puts each digit in 1..9, so codes
            // span 9^6 = 531441 values. For example, a draw of 4000000000 leaves 4 and yields
            // digit 5.
            String strNum = "";
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < 6; i++)
                {
                    rng.GetBytes(buffer);
                    uint value = BitConverter.ToUInt32(buffer, 0);
                    strNum = strNum + (1 + value % 9); //去掉0是因为0开头会当8进制
                }
            }
            return strNum;

        }



        /// <summary>
        /// 发送短信验证码
        /// </summary>
        private void _YANZHENG()
        {
            // Replies with an empty body when the send call returns, or with the failure text on a
            // server or client exception from the SMS service; other exceptions propagate.
            Response.ContentType = "text/plain";

            String phoneNo = Request["phoneNo"];
            String code = getCode();
            // Stores the phone number exactly as sent, paired with the code, e.g. "555,482915". A
            // later _ZC in the same session must rebuild exactly that string, and each new request
            // replaces the earlier pair.
            Session["smsCode"] = phoneNo + "," + code;


            String accessKeyId = "YOUR_ACCESS_KEY_ID";
            String accessKeySecret = "YOUR_ACCESS_KEY_SECRET";


            // Targets the Alibaba Cloud SMS SendSms action in the cn-hangzhou region, with the
            // phone number, signature, template and the digits-only code as template parameter.
            IClientProfile profile = DefaultProfile.GetProfile("cn-hangzhou", accessKeyId, accessKeySecret);
            DefaultAcsClient client = new DefaultAcsClient(profile);
            CommonRequest request = new CommonRequest();
            request.Method = MethodType.POST;
            request.Domain = "dysmsapi.aliyuncs.com";
            request.Version = "2017-05-25";
            request.Action = "SendSms";
            request.AddQueryParameters("PhoneNumbers", phoneNo);
            request.AddQueryParameters("SignName", "DraneVan");
            request.AddQueryParameters("TemplateCode", "YOUR_SMS_TEMPLATE_CODE");//验证码模板
            request.AddQueryParameters("TemplateParam", "{\"code\":\"" + code + "\"}");

            String ret = "";
            try
            {
                // The response data is only written to the console, so every call that returns
                // without an exception counts as a successful send.
                CommonResponse response = client.GetCommonResponse(request);
                System.Console.WriteLine(response.Data);
            }
            catch (ServerException e1)
            {
                System.Console.WriteLine(e1);
                ret = "短信发送失败";
            }
            catch (ClientException e11)
            {
                System.Console.WriteLine(e11);
                ret = "短信发送失败";
            }

            Response.Write(ret);
            Response.End();
        }

        /// <summary>
        /// 注册账户
        /// </summary>
        private void _ZC()
        {
            // Empty strings stand in for absent fields, and all four fields, password included, go
            // through enc.Decrypt before use.
            Response.ContentType = "text/plain";
            DraneVan.Tools.JsEncryptHelper enc = new DraneVan.Tools.JsEncryptHelper("", "");
            String userAccount = Request["userAccount"] == null ? "" : Request["userAccount"];
            String userName = Request["userName"] == null ? "" : Request["userName"];
            String passwd = Request["passwd"] == null ? "" : Request["passwd"];
            String phoneNo = Request["phoneNo"] == null ? "" : Request["phoneNo"];

            string userAccount1 = enc.Decrypt(userAccount);
            string userName1 = enc.Decrypt(userName);
            string passwd1 = enc.Decrypt(passwd);
            string phoneNo1 = enc.Decrypt(phoneNo);
            // A session without a stored code gives null from the as cast, which never matches.
            // After a mismatch, Response.End aborts the request before any database work.
            if (Session["smsCode"] as string != phoneNo1 + "," + Request["code"])
            {
                Response.Write("验证码错误");
                Response.End();
            }

            // Any existing row with the same name, account or phone blocks registration. For
            // example, a new account reusing a registered phone number is rejected.
            DataTable dt1 = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + EscapeSql(userName1) + "' or user_account='" + EscapeSql(userAccount1) + "' or phoneNo='" + EscapeSql(phoneNo1) + "'", CommandType.Text);
            if (dt1.Rows.Count == 0)
            {
                string strSQL1 = "insert into user (";
                strSQL1 = strSQL1 + "user_account,";
                strSQL1 = strSQL1 + "user_name,";
                strSQL1 = strSQL1 + "pswd,";
                strSQL1 = strSQL1 + "ORG_ID,";
                strSQL1 = strSQL1 + "regDateTime,";
                strSQL1 = strSQL1 + "phoneNo) values(";
                strSQL1 = strSQL1 + "@userAccount,";
                strSQL1 = strSQL1 + "@userName,";
                strSQL1 = strSQL1 + "@passwd,";
                strSQL1 = strSQL1 + "@orgID,";
                strSQL1 = strSQL1 + "@regDateTime,";
                strSQL1 = strSQL1 + "@phoneNo)";

                int n = 0;
                // Stores the PasswordHash.Hash result instead of the password. It derives ORG_ID
                // as the account plus "00" (account abc gives abc00) and records the server's
                // local time as culture-formatted text.
                n = MySQLHelper.ExecuteNonQuery(strSQL1, CommandType.Text,
                    new MySqlParameter("@userAccount", userAccount1),
                    new MySqlParameter("@userName", userName1),
                    new MySqlParameter("@passwd", PasswordHash.Hash(passwd1)),
                    new MySqlParameter("@orgID", userAccount1 + "00"),
                    new MySqlParameter("@regDateTime", DateTime.Now.ToString()),
                    new MySqlParameter("@phoneNo", phoneNo1));
                // After the user row, an organization row is added under the same ORG_ID, named
                // after the user name plus "00", with a fixed parent and type.
                if (n >= 0)
                {
                    strSQL1 = "insert into organization (";
                    strSQL1 = strSQL1 + "ORG_ID,";
                    strSQL1 = strSQL1 + "ORG_Name,";
                    strSQL1 = strSQL1 + "ORG_PARENT_ID,";
                    strSQL1 = strSQL1 + "ORG_TYPE) values(";
                    strSQL1 = strSQL1 + "@orgID,";
                    strSQL1 = strSQL1 + "@orgName,";
                    strSQL1 = strSQL1 + "'MS00',";
                    strSQL1 = strSQL1 + "'公司')";

                    n = 0;
                    n = MySQLHelper.ExecuteNonQuery(strSQL1, CommandType.Text,
                        new MySqlParameter("@orgID", userAccount1 + "00"),
                        new MySqlParameter("@orgName", userName1 + "00"));
                    Response.Write("ok");
                    Response.End();
                }
                else
                {
                    Response.Write("注册失败");
                    Response.End();
                }
            }
            else
            {
                Response.Write("账户、电话号码或姓名已被注册，请重新输入！");
                Response.End();
            }
        }

        /// <summary>
        /// Verifies the old password against the stored hash of the first user whose name, account
        /// or phone equals the decrypted identifier, then replaces it with a hash of the new one.
        /// </summary>
        private void _modPass()
        {
            Response.ContentType = "text/plain";

            DraneVan.Tools.JsEncryptHelper enc1 = new DraneVan.Tools.JsEncryptHelper("", "");
            String userName = Request["username"] == null ? "" : Request["username"];
            String oldpasswd = Request["oldpasswd"] == null ? "" : Request["oldpasswd"];
            String newpasswd = Request["newpasswd"] == null ? "" : Request["newpasswd"];

            string user_name = enc1.Decrypt(userName);
            string oldpasswd1 = enc1.Decrypt(oldpasswd);
            string newpasswd1 = enc1.Decrypt(newpasswd);

            DataTable dt1 = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + EscapeSql(user_name) + "' or user_account='" + EscapeSql(user_name) + "' or phoneNo='" + EscapeSql(user_name) + "'", CommandType.Text);
            if (dt1.Rows.Count > 0)
            {
                if (PasswordHash.Verify(oldpasswd1, dt1.Rows[0]["pswd"].ToString()))
                {
                    // Updating by the matched row's user_account means an identifier given as a
                    // name or phone still changes that one account.
                    string strSQL1 = "update user set pswd=@newpasswd where user_account=@userAccount";
                    int n = 0;
                    n = MySQLHelper.ExecuteNonQuery(strSQL1, CommandType.Text,
                        new MySqlParameter("@newpasswd", PasswordHash.Hash(newpasswd1)),
                        new MySqlParameter("@userAccount", dt1.Rows[0]["user_account"].ToString()));
                    if (n >= 0)
                    {
                        Response.Write("ok");
                        Response.End();
                    }
                }
                else
                {
                    Response.Write("用户名或密码有误,请仔细想想....");
                    Response.End();
                }
            }
            else
            {
                Response.Write("没有这个用户！");
                Response.End();
            }
        }



        /// <summary>
        /// 登录
        /// </summary>
        private void _Login()
        {
            // Signs in the first user matching the decrypted identifier by name, account or phone,
            // provided loginflag allows it and the password verifies. Success replies with
            // uppercase "OK".
            Response.ContentType = "text/plain";
            DraneVan.Tools.JsEncryptHelper enc = new DraneVan.Tools.JsEncryptHelper("", "");
            String username = Request["username"] == null ? "" : Request["username"];
            String passwd = Request["passwd"] == null ? "" : Request["passwd"];
            String username1 = enc.Decrypt(username);
            String passwd1 = enc.Decrypt(passwd);
            DataTable dt1 = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + EscapeSql(username1) + "' or user_account='" + EscapeSql(username1) + "' or phoneNo='" + EscapeSql(username1) + "'", CommandType.Text);
            if (dt1.Rows.Count > 0)
            {
                // ToString turns a DBNull loginflag into an empty string, so unflagged rows pass
                // like "0". A flag of "1", as set below, rejects the login as active on another
                // client.
                if (dt1.Rows[0]["loginflag"].ToString() == "0" || dt1.Rows[0]["loginflag"].ToString() == "")
                {
                    if (PasswordHash.Verify(passwd1, dt1.Rows[0]["pswd"].ToString()))
                    {
                        // Seven columns of the matched row go into the session before the login
                        // flag is set.
                        Session["userName"] = dt1.Rows[0]["user_name"].ToString();
                        Session["userAccount"] = dt1.Rows[0]["user_account"].ToString();
                        Session["userOrgID"] = dt1.Rows[0]["ORG_ID"].ToString();
                        Session["userRole"] = dt1.Rows[0]["role"].ToString();
                        Session["userAuthority"] = dt1.Rows[0]["authority"].ToString();
                        Session["phoneNo"] = dt1.Rows[0]["phoneNo"].ToString();
                        Session["regDateTime"] = dt1.Rows[0]["regDateTime"].ToString();
                        // Marking loginflag as '1' makes the check above turn away further logins
                        // to the account while it stays set.
                        string strSQL1 = "update user set loginflag='1' ,logintime=@logintime where user_account=@userAccount";
                        int n = MySQLHelper.ExecuteNonQuery(strSQL1, CommandType.Text,
                            new MySqlParameter("@logintime", DateTime.Now.ToString()),
                            new MySqlParameter("@userAccount", dt1.Rows[0]["user_account"].ToString()));

                        // Session.Timeout counts minutes, so an idle session ends after 5 minutes.
                        Session.Timeout = 5;

                        //登录记录


                        strSQL1 = "insert into loginrecord (user_id,login_DateTime,IP) values (@userID,@loginDateTime,@IP)";
                        // Each successful login adds a record with the account, the server time as
                        // text and Request.UserHostAddress, the address the request arrived from.
                        n = MySQLHelper.ExecuteNonQuery(strSQL1, CommandType.Text,
                            new MySqlParameter("@userID", dt1.Rows[0]["user_account"].ToString()),
                            new MySqlParameter("@loginDateTime", DateTime.Now.ToString()),
                            new MySqlParameter("@IP", Request.UserHostAddress));

                        Response.Write("OK");
                        Response.End();
                    }
                    else
                    {
                        Response.Write("密码错误,请仔细想想....");
                        Response.End();
                    }
                }
                else
                {
                    Response.Write("这个账户在别的客户端已登录");
                    Response.End();
                }
            }
            else
            {
                Response.Write("没有这个用户,请仔细想想你注册时用名字....");
                Response.End();
            }
        }
        /// <summary>
        /// Turns Base64 text into a string with the given encoding, e.g. "aGk=" in UTF-8 becomes
        /// "hi". If decoding throws, for malformed text or null, the original input is returned.
        /// </summary>
        public static string DecodeBase64(System.Text.Encoding encode, string result)
        {
            string decode = "";
            try
            {
                byte[] bytes = Convert.FromBase64String(result);
                decode = encode.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }
    }
}
