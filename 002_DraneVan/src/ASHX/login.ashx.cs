/*
 * An HTTP handler for login, password change and registration, chosen by the "action" request
 * value. Each branch reads request values, usually passes them through JsEncryptHelper.Decrypt,
 * and finds the user by matching one identifier against several columns through MySQLHelper. It
 * checks the password with PasswordHash. Login writes the user's fields into the session, sets the
 * loginflag column to '1' and adds a loginrecord row. Each branch writes a plain-text reply and
 * ends the response.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Data;
using MySql.Data.MySqlClient;
using DraneVan.Tools;

namespace DraneVan.ASHX
{
    /// <summary>
    /// Implements IRequiresSessionState so that context.Session is available and writable when
    /// login stores the user's fields.
    /// </summary>
    public class login : IHttpHandler, IRequiresSessionState
    {

        /// <summary>
        /// Picks a branch by comparing the "action" value with fixed strings; an unmatched or
        /// missing action writes nothing and leaves the response empty.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            JsEncryptHelper decl = new JsEncryptHelper("","");
            string _userGet = "";     //传入参数
            string _passGet = "";     //传入参数
            string _user = "";        //解码后的值
            string _pass = "";        //解码后的值

            context.Response.ContentType = "text/plain";


            //==================================================
            //登录
            if (context.Request["action"] == "login")
            {
                context.Response.ContentType = "text/plain";
                // A non-empty form field UID takes priority; otherwise username and passwd are
                // read from any request collection, with null turned into "".
                if (!string.IsNullOrEmpty(context.Request.Form["UID"]))
                {
                    _userGet = context.Request.Form["UID"];
                    _passGet = context.Request.Form["P"];
                }
                else
                {
                    _userGet = context.Request["username"] == null ? "" : context.Request["username"];
                    _passGet = context.Request["passwd"] == null ? "" : context.Request["passwd"];

                }

                // Both values arrive encrypted and are decrypted with the same helper before they
                // are used in the lookup or the password check.
                _user = decl.Decrypt(_userGet);
                _pass = decl.Decrypt(_passGet);

                string _result = "";                    //返回结果

                // One input is matched against the condition started in strSQL_User and against
                // user_account and phoneNo, so a user may log in with any of these identifiers.
                // Each copy is passed through _escape first.
                DataTable _dt = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + _escape(_user) + "' or user_account='" + _escape(_user) + "' or phoneNo='" + _escape(_user) + "'");
                // If several rows match, only the first row is used for the flag check, the
                // password check and the session values.
                if (_dt.Rows.Count > 0)
                {
                    // A loginflag of "0" or empty counts as logged out; any other value, such as
                    // the "1" written below, rejects the login as active on another client.
                    if (_dt.Rows[0]["loginflag"].ToString() == "0" || _dt.Rows[0]["loginflag"].ToString() == "")
                    {
                        // The plain password is checked against the stored hash in pswd; the
                        // session and database are changed only when this check passes.
                        if (PasswordHash.Verify(_pass, _dt.Rows[0]["pswd"].ToString()))
                        {
                            // These session keys hold the logged-in user's identity, role and
                            // authority for the rest of the session.
                            context.Session["userName"] = _dt.Rows[0]["user_name"].ToString();
                            context.Session["userAccount"] = _dt.Rows[0]["user_account"].ToString();
                            context.Session["userOrgID"] = _dt.Rows[0]["ORG_ID"].ToString();
                            context.Session["userRole"] = _dt.Rows[0]["role"].ToString();
                            context.Session["userAuthority"] = _dt.Rows[0]["authority"].ToString();
                            context.Session["phoneNo"] = _dt.Rows[0]["phoneNo"].ToString();
                            context.Session["regDateTime"] = _dt.Rows[0]["regDateTime"].ToString();
                            //设置用户登录状态，1为登录，0为退出


                            string _sqlForUpdate = "update user set loginflag='1' ,logintime='" + DateTime.Now.ToString() + "' where user_account='" + _escape(_dt.Rows[0]["user_account"].ToString()) + "'";
                            // Marks the account as logged in so later logins are rejected by the
                            // loginflag check. The timestamp uses DateTime.Now.ToString(), so its
                            // text follows the server culture.
                            int r = MySQLHelper.ExecuteNonQuery(_sqlForUpdate);

                            // HttpSessionState.Timeout is in minutes, so an idle session ends
                            // after five minutes.
                            context.Session.Timeout = 5;
                            //记录到历史登录表里
                            _sqlForUpdate = "insert into loginrecord (user_id,login_DateTime,IP) values ('" + _escape(_dt.Rows[0]["user_account"].ToString()) + "','" + DateTime.Now.ToString() + "','" + _escape(context.Request.UserHostAddress) + "')";
                            // Adds a history row with the account, the login time and the client
                            // address from UserHostAddress.
                            r = MySQLHelper.ExecuteNonQuery(_sqlForUpdate);

                            // A successful login replies with exactly "OK", while each failure
                            // replies with a readable message.
                            _result = "OK";
                        }
                        else
                        {
                            _result = "密码错误,请仔细想想....";
                        }
                    }
                    else
                    {
                        _result = "这个账户在别的客户端已登录";
                    }
                }
                else
                {
                    _result = "没有这个用户,请仔细想想你注册时用名字....";
                }
                context.Response.Write(_result);
                context.Response.End();
            }
            //==================================================
            //手机登录
            if (context.Request["action"] == "loginMobile")
            {
                context.Response.ContentType = "text/plain";

                // This branch reads only the form fields UID and P and uses them without calling
                // Decrypt, so the client sends the account and password as they are.
                _userGet = context.Request.Form["UID"];
                _passGet = context.Request.Form["P"];

                
                string _result = "";                    //返回结果

                // The lookup and the steps after it match the login branch, using the undecrypted
                // values.
                DataTable _dt = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + _escape(_userGet) + "' or user_account='" + _escape(_userGet) + "' or phoneNo='" + _escape(_userGet) + "'");
                if (_dt.Rows.Count > 0)
                {
                    if (_dt.Rows[0]["loginflag"].ToString() == "0" || _dt.Rows[0]["loginflag"].ToString() == "")
                    {
                        if (PasswordHash.Verify(_passGet, _dt.Rows[0]["pswd"].ToString()))
                        {
                            context.Session["userName"] = _dt.Rows[0]["user_name"].ToString();
                            context.Session["userAccount"] = _dt.Rows[0]["user_account"].ToString();
                            context.Session["userOrgID"] = _dt.Rows[0]["ORG_ID"].ToString();
                            context.Session["userRole"] = _dt.Rows[0]["role"].ToString();
                            context.Session["userAuthority"] = _dt.Rows[0]["authority"].ToString();
                            context.Session["phoneNo"] = _dt.Rows[0]["phoneNo"].ToString();
                            context.Session["regDateTime"] = _dt.Rows[0]["regDateTime"].ToString();
                            //设置用户登录状态，1为登录，0为退出


                            string _sqlForUpdate = "update user set loginflag='1' ,logintime='" + DateTime.Now.ToString() + "' where user_account='" + _escape(_dt.Rows[0]["user_account"].ToString()) + "'";
                            int r = MySQLHelper.ExecuteNonQuery(_sqlForUpdate);

                            context.Session.Timeout = 5;
                            //记录到历史登录表里
                            _sqlForUpdate = "insert into loginrecord (user_id,login_DateTime,IP) values ('" + _escape(_dt.Rows[0]["user_account"].ToString()) + "','" + DateTime.Now.ToString() + "','" + _escape(context.Request.UserHostAddress) + "')";
                            r = MySQLHelper.ExecuteNonQuery(_sqlForUpdate);

                            _result = "OK";
                        }
                        else
                        {
                            _result = "密码错误,请仔细想想....";
                        }
                    }
                    else
                    {
                        _result = "这个账户在别的客户端已登录";
                    }
                }
                else
                {
                    _result = "没有这个用户,请仔细想想你注册时用名字....";
                }
                context.Response.Write(_result);
                context.Response.End();
            }
            //==================================================
            //修改密码
            if (context.Request["action"] == "modPass")
            {
                context.Response.ContentType = "text/plain";

                // The three values are read with null turned into "" and each is decrypted before
                // _modPass is called.
                _userGet = context.Request["username"] == null ? "" : context.Request["username"];
                string _oldpassGet = context.Request["oldpasswd"] == null ? "" : context.Request["oldpasswd"];
                string _newpassGet = context.Request["newpasswd"] == null ? "" : context.Request["newpasswd"];

                _user = decl.Decrypt(_userGet);
                string _oldpass = decl.Decrypt(_oldpassGet);
                string _newpass = decl.Decrypt(_newpassGet);
                context.Response.Write(_modPass(_user, _oldpass, _newpass));
                context.Response.End();
            }

            // Registration: the four encrypted values are decrypted and passed to _ZC, whose reply
            // is written as the response.
            if (context.Request["action"] == "ZC")
            {
                string _userAccountGet = context.Request["userAccount"] == null ? "" : context.Request["userAccount"];
                string _userNameGet = context.Request["userName"] == null ? "" : context.Request["userName"];
                string _passwdGet = context.Request["passwd"] == null ? "" : context.Request["passwd"];
                string _phoneNoGet = context.Request["phoneNo"] == null ? "" : context.Request["phoneNo"];

                string _userAccount = decl.Decrypt(_userAccountGet);
                _user = decl.Decrypt(_userNameGet);
                string _passwd = decl.Decrypt(_passwdGet);
                string _phoneNo = decl.Decrypt(_phoneNoGet);


                context.Response.Write(_ZC(_userAccount, _user, _passwd, _phoneNo));
                context.Response.End();

            }



        }

        /// <summary>
        /// Turns null into "" and otherwise applies MySqlHelper.EscapeString so a value can sit
        /// inside the single-quoted literals built in this class.
        /// </summary>
        private static string _escape(string value)
        {
            return value == null ? "" : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }


        #region 注册

        /// <summary>
        /// Registers a user and a matching organization row, returning "OK", a failure text, or a
        /// duplicate message.
        /// </summary>
        private string _ZC(string userAccount, string userName, string passwd, string phoneNo)
        {
            string _ret = "";
            // The new user is rejected if any row matches its name, account or phone number, so
            // none of the three may already be in use.
            DataTable _dt = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + _escape(userName) + "' or user_account='" + _escape(userAccount) + "' or phoneNo='" + _escape(phoneNo) + "'");
            if (_dt.Rows.Count == 0)
            {
                string _strSQL = "insert into user (";
                _strSQL = _strSQL + "user_account,";
                _strSQL = _strSQL + "user_name,";
                _strSQL = _strSQL + "pswd,";
                _strSQL = _strSQL + "ORG_ID,";
                _strSQL = _strSQL + "regDateTime,";
                _strSQL = _strSQL + "phoneNo) values(";
                _strSQL = _strSQL + "'" + _escape(userAccount) + "',";
                _strSQL = _strSQL + "'" + _escape(userName) + "',";
                // Only the PasswordHash.Hash result is stored, never the plain password, which is
                // what the Verify calls in the login branches expect.
                _strSQL = _strSQL + "'" + _escape(PasswordHash.Hash(passwd)) + "',";
                // The organization id is the account followed by "00"; for example, the account
                // "abc" gives ORG_ID "abc00", which is also the id of the organization row
                // inserted next.
                _strSQL = _strSQL + "'" + _escape(userAccount) + "00',";
                _strSQL = _strSQL + "'" + DateTime.Now.ToString() + "',";
                _strSQL = _strSQL + "'"  + _escape(phoneNo) + "')";
                int r = 0;
                r = MySQLHelper.ExecuteNonQuery(_strSQL);
                // The organization row is inserted only when the user insert returns a
                // non-negative count; the count from the organization insert is not checked before
                // replying "OK".
                if (r >= 0)
                {
                    _strSQL = "insert into organization (";
                    _strSQL = _strSQL + "ORG_ID,";
                    _strSQL = _strSQL + "ORG_Name,";
                    _strSQL = _strSQL + "ORG_PARENT_ID,";
                    _strSQL = _strSQL + "ORG_TYPE) values(";
                    _strSQL = _strSQL + "'" + _escape(userAccount) + "00',";
                    _strSQL = _strSQL + "'" + _escape(userName) + "00',";
                    // Each new organization is placed under the parent id 'MS00' and given the
                    // fixed type '公司'.
                    _strSQL = _strSQL + "'MS00',";
                    _strSQL = _strSQL + "'公司')";
                    r = 0;
                    r = MySQLHelper.ExecuteNonQuery(_strSQL);
                    _ret = "OK";
                }
                else
                {
                    _ret = "注册失败";
                }
            }
            else
            {
                _ret = "账户、电话号码或姓名已被注册，请重新输入！";
            }
            return _ret;
        }
        #endregion

        #region 修改密码

        /// <summary>
        /// Changes a password after checking the old one, using the same three-column lookup as
        /// login.
        /// </summary>
        private string _modPass(string userName, string oldpasswd, string newpasswd)
        {
            string _ret = "";
            DataTable _dt = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + _escape(userName) + "' or user_account='" + _escape(userName) + "' or phoneNo='" + _escape(userName) + "'");
            if (_dt.Rows.Count > 0)
            {
                // Verifies the old password against the stored hash of the first matching row.
                if (PasswordHash.Verify(oldpasswd, _dt.Rows[0]["pswd"].ToString()))
                {
                    // The new hash is written by that row's user_account, so a user found by name
                    // or phone number still updates the correct account.
                    string _strSQL = "update user set pswd='" + _escape(PasswordHash.Hash(newpasswd)) + "' where user_account='" + _escape(_dt.Rows[0]["user_account"].ToString()) + "'";
                    int r = 0;
                    r = MySQLHelper.ExecuteNonQuery(_strSQL);
                    // Success replies with lowercase "ok", unlike the "OK" of login and
                    // registration; a negative count leaves the reply as an empty string.
                    if (r >= 0)
                    {
                        _ret = "ok";
                    }
                }
                else
                {
                    _ret = "用户名或密码有误,请仔细想想....";
                }
            }
            else
            {
                _ret = "没有这个用户！";
            }
            return _ret;
        }
        #endregion

        /// <summary>
        /// Returning false means ASP.NET does not reuse this handler instance for another request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
