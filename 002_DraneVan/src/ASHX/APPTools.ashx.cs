/*
 * Serves a mobile client over HTTP, branching on the request's action value to return organization
 * and metering-point lists as hand-built JSON, a parameter table, or a login result. Both list
 * actions share one flow: look up the caller by account or phone, pick an organization scope
 * through _GetTable, drop rows whose parent is MS00, then attach each organization's rows from the
 * jld table. Every branch ends with Response.End, so only one action writes output per request,
 * and an unknown action returns an empty body. Database access goes through MySQLHelper, with user
 * input either escaped into the SQL text or passed as parameters.
 */
using MySql.Data.MySqlClient;
using DraneVan.Tools;
using System;
using System.Data;
using System.Linq;
using System.Web;

namespace DraneVan.ASHX
{
    /// <summary>
    /// APPTools 的摘要说明
    /// </summary>
    public class APPTools : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            // The JSON branches are also sent under this text/plain content type.
            context.Response.ContentType = "text/plain";
         
            #region 登录验证

            // The action checks are separate ifs rather than else-ifs; that holds together only
            // because each branch calls Response.End, which stops the request before the next
            // check runs.
            if (context.Request["action"] == "getJldMobile")
            {
                string user = context.Request.Form["phoneNo"];
                // A null phoneNo becomes an empty string before escaping; the appended text closes
                // the quoted literal that strSQL_User opens and also matches user_account and
                // phoneNo, so one value can be either an account or a phone number.
                string safeUser = MySql.Data.MySqlClient.MySqlHelper.EscapeString(user ?? "");
                //获取当前登录账号的身份，决定权限
                DataTable dtUser2 = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + safeUser + "' or user_account='" + safeUser + "' or phoneNo='" + safeUser + "'");
                // No matching user: the body is just the row count, "0", and Response.End stops
                // here, so the row indexing below never sees an empty table.
                if (dtUser2.Rows.Count < 1)
                {
                    context.Response.Write(dtUser2.Rows.Count);
                    context.Response.End();
                }
                // If several rows match, for example one user's account and another user's phone,
                // only the first row decides the name and organization.
                string userName = dtUser2.Rows[0]["user_name"].ToString();
                string ORG_ID = dtUser2.Rows[0]["ORG_ID"].ToString();
                DataTable dtOrg = new DataTable();
                // One hard-coded user name gets the MS00 scope, which makes _GetTable return every
                // organization; all other users get only their own organization and its direct
                // children.
                if (userName == "王明")
                {
                    dtOrg = _GetTable("MS00");
                }
                else
                {//根据用户所属办事处，决定可显示的计量点（同一办下所有计量点）
                    dtOrg = _GetTable(ORG_ID);
                }
                DataView dv3 = dtOrg.DefaultView;
                // Rows whose parent is MS00 are removed; the filter is set on the table's
                // DefaultView, and the loop below later replaces dv3 with the jld table's view.
                dv3.RowFilter = "ORG_PARENT_ID <> 'MS00'";
                DataTable dt3 = dv3.ToTable(false, "ORG_ID", "ORG_NAME");
                // The filtered organization list becomes the DWZC fragment of the reply.
                string dw = JSONConvert.ToJson(dt3, "DWZC");
                // dt3 is reassigned inside the loop to each organization's metering points, so the
                // loop walks this copy to keep the organization list intact.
                DataTable dt3Cope = dt3.Copy();
                // jld is one object, opened here and closed after the loop, holding one ToJson
                // fragment per organization keyed by its ORG_ID.
                string jld = "\"JLD\":[{";
                //这部分待查询到的计量点存入到取出字符串中
                DataTable dtJLD = MySQLHelper.ExecuteDataTable("select * from jld");
                for (int i = 0; i < dt3Cope.Rows.Count; i++)
                {
                    dv3 = dtJLD.DefaultView;
                    dv3.RowFilter = "ORG_ID='" + dt3Cope.Rows[i]["ORG_ID"] + "'";
                    dt3 = dv3.ToTable(false, "ID", "JLD_Name");
                    // An organization with no metering points still gets a fragment built from an
                    // empty table, so every organization key appears; both branches leave one
                    // comma after the fragment, the second by trimming any trailing commas first.
                    if (dt3.Rows.Count == 0) { jld += JSONConvert.ToJson(dt3, dt3Cope.Rows[i]["ORG_ID"].ToString()) + ","; }
                    else
                    {
                        jld += JSONConvert.ToJson(dt3, dt3Cope.Rows[i]["ORG_ID"].ToString());
                        jld = jld.TrimEnd(',') + ",";
                    }

                }
                // Drops the last separator and closes the object and the array; with no
                // organizations the result is "JLD":[{}].
                jld = jld.TrimEnd(',') + "}]";
                // Reply shape: a two-element array whose first object holds the DWZC fragment and
                // whose second holds the JLD fragment.
                string wd_jld = "[{" + dw + "},{" + jld + "}]";

                context.Response.Write(wd_jld);
                context.Response.End();
            }

            if (context.Request["action"] == "getJldPar")
            {
                // Missing form fields become empty strings in the parameters, so they match no
                // rows rather than failing.
                string JLD_ID = context.Request.Form["jldid"];
                string GNMK = context.Request.Form["gnmk"];
                DataTable dt = MySQLHelper.ExecuteDataTable("select * from jldpar where JLD_ID=@jldid and gnmk=@gnmk", CommandType.Text,
                    new MySqlParameter[] { new MySqlParameter("@jldid", JLD_ID ?? ""), new MySqlParameter("@gnmk", GNMK ?? "") });
                
                // The rows are serialized by DataTableToJsonList and written as the whole reply.
                string str = JSONConvert.DataTableToJsonList(dt);
                context.Response.Write(str);
                context.Response.End();
            }

            // Same user lookup and organization scope as getJldMobile, but the reply is a nested
            // value/text tree in which each organization lists its metering points as children.
            if (context.Request["action"] == "getJldMobilePicker")
            {
                string user = context.Request.Form["phoneNo"];
                string safeUser = MySql.Data.MySqlClient.MySqlHelper.EscapeString(user ?? "");
                //获取当前登录账号的身份，决定权限
                DataTable dtUser2 = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + safeUser + "' or user_account='" + safeUser + "' or phoneNo='" + safeUser + "'");
                // Unknown user: writes "0" and ends, as in getJldMobile.
                if (dtUser2.Rows.Count < 1)
                {
                    context.Response.Write(dtUser2.Rows.Count);
                    context.Response.End();
                }
                string userName = dtUser2.Rows[0]["user_name"].ToString();
                string ORG_ID = dtUser2.Rows[0]["ORG_ID"].ToString();
                DataTable dtOrg = new DataTable();
                if (userName == "王明")
                {
                    dtOrg = _GetTable("MS00");
                }
                else
                {//根据用户所属办事处，决定可显示的计量点（同一办下所有计量点）
                    dtOrg = _GetTable(ORG_ID);
                }
                DataView dv3 = dtOrg.DefaultView;
                dv3.RowFilter = "ORG_PARENT_ID <> 'MS00'";
                DataTable dt3 = dv3.ToTable(false, "ORG_ID", "ORG_NAME");
                DataTable dtJLD = MySQLHelper.ExecuteDataTable("select * from jld");

                // For one organization A named N with metering point 5 named P, the result is
                // [{"value":"A","text":"N","children": [{"value":"5","text":"P"}]}].
                string str = "[";
                for (int i = 0; i < dt3.Rows.Count; i++)
                {
                    // ORG_ID and ORG_NAME pass through JavaScriptStringEncode so quotes or
                    // backslashes in them cannot end the JSON string early.
                    str += "{\"value\":\"" + HttpUtility.JavaScriptStringEncode(dt3.Rows[i]["ORG_ID"].ToString()) + "\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(dt3.Rows[i]["ORG_NAME"].ToString()) + "\"";
                    dv3 = dtJLD.DefaultView;
                    dv3.RowFilter = "ORG_ID='" + dt3.Rows[i]["ORG_ID"] + "'";
                    DataTable dtp = dv3.ToTable(false, "ID", "JLD_Name");
                    // The children key is written only when the organization has metering points;
                    // otherwise the object closes at once.
                    if (dtp.Rows.Count > 0)
                    {
                        str += ",\"children\": [";
                        for (int j = 0; j < dtp.Rows.Count; j++)
                        {
                            str += "{\"value\":\"" + dtp.Rows[j]["ID"] + "\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(dtp.Rows[j]["JLD_Name"].ToString()) + "\"},";
                        }
                        // Trims the comma after the last child, closes the children array and the
                        // organization object, and adds the separator for the next organization.
                        str = str.TrimEnd(',') + "]},";
                    }
                    else
                    {
                        str += "},";
                    }
                }
                // Removes the separator after the last organization; an empty list leaves only the
                // opening bracket, giving [].
                str = str.TrimEnd(',') + "]";
                context.Response.Write(str);
                context.Response.End();
            }

            // Checks account and password and, on success, records the login before answering.
            if (context.Request["action"] == "APPLogin")
            {
                JsEncryptHelper jeh = new JsEncryptHelper();
                string user = context.Request.Form["account"];
                string psw = context.Request.Form["password"];
                string user_psw = "";
                string safeUser = MySql.Data.MySqlClient.MySqlHelper.EscapeString(user ?? "");
                // Same escaped lookup as the list actions, so the account field may hold an
                // account name or a phone number.
                DataTable dtUser2 = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_User + safeUser + "' or user_account='" + safeUser + "' or phoneNo='" + safeUser + "'");
                if (dtUser2.Rows.Count > 0)//账户存在的时候才继续检测登录数据
                {
                    user_psw = dtUser2.Rows[0]["pswd"].ToString();
                    // PasswordHash.Verify compares the submitted password with the stored pswd
                    // value of the first matching row.
                    if (PasswordHash.Verify(psw, dtUser2.Rows[0]["pswd"].ToString()))
                    {
                        // The record stores the row's user_account rather than the typed value,
                        // the server's local time formatted by the current culture, and the client
                        // address or an empty string.
                        string strSQL_Login = "insert into loginrecord (user_id,login_DateTime,IP) values (@user_id,@login_DateTime,@IP)";
                        int rowStrSQL_Login = MySQLHelper.ExecuteNonQuery(strSQL_Login, CommandType.Text,
                            new MySqlParameter[] {
                                new MySqlParameter("@user_id", dtUser2.Rows[0]["user_account"].ToString()),
                                new MySqlParameter("@login_DateTime", DateTime.Now.ToString()),
                                new MySqlParameter("@IP", context.Request.UserHostAddress ?? "")
                            });
                        // Success is signalled by the bare text OK; the other branches answer with
                        // message text instead.
                        context.Response.Write("OK");
                        context.Response.End();
                    }
                    else
                    {
                        context.Response.Write("密码错误,请仔细想想....");
                        context.Response.End();
                    }
                }
                else
                {
                    context.Response.Write("没有这个用户,请仔细想想你注册时用名字...." + user + psw + user_psw);
                    context.Response.End();
                }
            }
            #endregion
            
        }
        /// <summary>
        /// MS00, which is also the default, returns every organization ordered by ID; any other
        /// value returns the organization with that ORG_ID plus rows whose ORG_PARENT_ID equals it,
        /// one level of children. A null argument is not MS00, so it queries with an empty string.
        /// </summary>
        public DataTable _GetTable(string strORG_PARENT_ID = "MS00")
        {
            DataTable dt2 = new DataTable();
            if (strORG_PARENT_ID == "MS00")
            {
                dt2 = MySQLHelper.ExecuteDataTable("select * from organization order by ID");
            }
            else
            {
                dt2 = MySQLHelper.ExecuteDataTable("select * from organization where ORG_ID=@org or ORG_PARENT_ID=@org", CommandType.Text,
                    new MySqlParameter[] { new MySqlParameter("@org", strORG_PARENT_ID ?? "") });
            }
            return dt2;
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request instead of
        /// reusing one.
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
