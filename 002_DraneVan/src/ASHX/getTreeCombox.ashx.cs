/*
 * Serves AJAX requests by reading the "action" parameter and writing a plain-text reply, mostly
 * JSON for tree, combo and datagrid widgets built from MySQL tables. Before any dispatch it checks
 * the six grid-editing actions against the userGridTables allow-list, unless the session user name
 * equals the hard-coded privileged name, which also widens most queries to all rows. Each action
 * block writes its reply and calls Response.End, which stops further processing, so later blocks
 * do not run. Tree actions load organization rows with _GetTable, may graft jld or gsc rows in as
 * extra child rows, and render through _GetTree, which fills the shared result and sb builders.
 * Editing actions take a delimited "par" string, build SQL text with EscapeValue and
 * QuoteIdentifier, and run it through MySQLHelper.
 */
using System;
using System.Web;
using System.Text;
using System.Data;
using System.Web.SessionState;
using DraneVan.Tools;
using MySql.Data.MySqlClient;

namespace DraneVan.ASHX
{
    /// <summary>
    /// IRequiresSessionState gives the handler read/write Session access, which every action
    /// depends on through the userAccount, userName, userOrgID and regDateTime keys.
    /// </summary>
    public class getTreeCombox : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// result accumulates the finished JSON across the recursive calls of _GetTree and
        /// _GetChildTree, while sb holds the fragment still being built; IsReusable is false, so
        /// each request gets a new instance and both builders start empty.
        /// </summary>
        StringBuilder result = new StringBuilder();
        StringBuilder sb = new StringBuilder();
        DataTable dtMenu = new DataTable();

        private string strUserID = "";

        /// <summary>
        /// 表格操作（getDataGrid、delData、updateData、insertData、SaveDataGrid、SaveOneDataGrid）的表：
        /// 一般用户只能操作这些表，其余表（用户、购买、登录记录等）只有王明远能操作
        /// </summary>
        private static readonly string[] userGridTables = { "organization", "jld", "gsc", "message", "buy_detail" };

        /// <summary>
        /// Loaded once per handler instance, so once per request, even for actions that never use
        /// it; getStrColumnName searches it to turn a column name (field_text) into its display
        /// title (field_name).
        /// </summary>
        public DataTable dtFieldName = MySQLHelper.ExecuteDataTable("select * from field_name order by ID");


        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // ToString on a missing session key throws NullReferenceException, so every action
            // requires a session with userAccount set.
            strUserID = context.Session["userAccount"].ToString();
            string action = context.Request["action"];
            // The table name is the first token of par split on ',' or '@', which covers both
            // formats: "table,col~value" for getDataGrid/delData/updateData/insertData and
            // "table@insert@update@delete" for the two Save actions. For example "jld@[...]@[]@[]"
            // yields "jld" and passes, while "user,ID~3" yields "user" and is refused for
            // non-privileged users. A missing par becomes "", which is not in the list, so it is
            // refused as well.
            if ((action == "getDataGrid" || action == "delData" || action == "updateData" || action == "insertData" || action == "SaveDataGrid" || action == "SaveOneDataGrid")
                && context.Session["userName"].ToString() != "王明远" && Array.IndexOf(userGridTables, (context.Request.Form["par"] ?? "").Split(',', '@')[0]) < 0)
            {
                context.Response.Write("没有权限！");
                context.Response.End();
            }
            // Replies with two parts: the lower-level organizations (DWZC) and, keyed by each
            // organization's ORG_ID, the jld rows that belong to it.
            if (context.Request["action"] == "getJldSelect")
            {
                // Despite its name, this holds the session's organization ID, which _GetTable uses
                // to load that organization plus its direct children.
                string userOrgName = context.Session["userOrgID"].ToString();
                DataTable dt = new DataTable();
                // The privileged user passes "MS00", which _GetTable treats as a request for the
                // whole organization table.
                if (context.Session["userName"].ToString() == "王明远")
                {
                    dt = _GetTable("MS00");
                }
                else
                {
                    dt = _GetTable(userOrgName);
                }

                DataView view = dt.DefaultView;
                // Drops the organizations whose parent is MS00, so DWZC lists only units below
                // that first level.
                view.RowFilter = "ORG_PARENT_ID <> 'MS00'";
                // ToTable(false, ...) keeps duplicate rows and projects just the ID and name
                // columns that the combo needs.
                DataTable dtDwzc = view.ToTable(false, new string[] { "ORG_ID", "ORG_NAME" });

                string strDWZC = JSONConvert.ToJson(dtDwzc, "DWZC");
                // A copy is iterated because dtDwzc is reused for each organization's jld rows
                // inside the loop.
                DataTable dtTemp = dtDwzc.Copy();
                string theJLD = "\"JLD\":[{";
                // All jld rows are read in a single query and then filtered in memory for each
                // organization, instead of issuing one query per organization.
                DataTable dtALLJLDTable = MySQLHelper.ExecuteDataTable("select * from jld");
                for (int i = 0; i < dtTemp.Rows.Count; i++)
                {
                    view = dtALLJLDTable.DefaultView;
                    // The shared DefaultView gets a new RowFilter on each pass, so only the
                    // current organization's jld rows pass through.
                    view.RowFilter = "ORG_ID='" + dtTemp.Rows[i]["ORG_ID"]?.ToString() + "'";
                    dtDwzc = view.ToTable(false, new string[] { "ID", "JLD_Name" });
                    // Both branches leave exactly one comma after each organization's entry; the
                    // non-empty branch first trims any commas the generated JSON itself ended
                    // with.
                    if (dtDwzc.Rows.Count == 0)
                    {
                        theJLD += JSONConvert.ToJson(dtDwzc, dtTemp.Rows[i]["ORG_ID"].ToString()) + ",";
                    }
                    else
                    {
                        theJLD += JSONConvert.ToJson(dtDwzc, dtTemp.Rows[i]["ORG_ID"].ToString());
                        theJLD = theJLD.TrimEnd(',') + ",";
                    }

                }
                // Removes the comma after the last entry and closes the object. With organizations
                // A and B the result is "JLD":[{ jsonA , jsonB }], and with no organizations it is
                // "JLD":[{}].
                theJLD = theJLD.TrimEnd(',') + "}]";


                // The final shape is [{DWZC part},{JLD part}], which the client reads by position.
                string ret = "[{" + strDWZC + "},{" + theJLD + "}]";
                context.Response.Write(ret);
                context.Response.End();
            }
            // Builds one tree where jld rows hang under their organizations: each jld row is added
            // to dt as a pseudo-organization whose ORG_ID is the jld ID, whose ORG_NAME is
            // JLD_NAME and whose parent is the owning organization.
            if (context.Request["action"] == "getJld")
            {
                string userOrgName = context.Session["userOrgID"].ToString();
                DataTable dt = new DataTable();
                if (context.Session["userName"].ToString() == "王明远")
                {
                    dt = _GetTable("MS00");
                }
                else
                {
                    dt = _GetTable(userOrgName);
                }
                DataTable dtALLJLDTable = MySQLHelper.ExecuteDataTable("select * from jld");
                // dt.Rows.Count is re-read on every pass, so the jld rows added below are visited
                // too; they only gain children of their own if some jld row's ORG_ID equals that
                // jld ID.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataView view = dtALLJLDTable.DefaultView;
                    view.RowFilter = "ORG_ID='" + dt.Rows[i]["ORG_ID"]?.ToString() + "'";
                    DataTable dtTemp = view.ToTable();
                    if (dtTemp.Rows.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        for (int j = 0; j < dtTemp.Rows.Count; j++)
                        {
                            DataRow drNew = dt.NewRow();
                            drNew["ORG_ID"] = dtTemp.Rows[j]["ID"];
                            drNew["ORG_NAME"] = dtTemp.Rows[j]["JLD_NAME"];
                            drNew["ORG_PARENT_ID"] = dt.Rows[i]["ORG_ID"];
                            dt.Rows.Add(drNew);
                        }
                    }
                }
                // The tree starts from rows whose parent is MS00. A non-privileged user whose own
                // organization is not directly under MS00 therefore gets "[]". DataTable column
                // lookup is case-insensitive, so ORG_Parent_ID resolves to ORG_PARENT_ID.
                string retData = _GetTree(dt, "ORG_ID", "ORG_NAME", "ORG_Parent_ID", "MS00");
                context.Response.Write(retData);
                context.Response.End();
            }
            // Same grafting as getJld, but with gsc rows: SRJ becomes the node id and CPH the node
            // text under the owning organization.
            if (context.Request["action"] == "getGSC")
            {
                string userOrgName = context.Session["userOrgID"].ToString();
                DataTable dt = new DataTable();
                if (context.Session["userName"].ToString() == "王明远")
                {
                    dt = _GetTable("MS00");
                }
                else
                {
                    dt = _GetTable(userOrgName);
                }
                DataTable dtGSC = MySQLHelper.ExecuteDataTable("select * from gsc");
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataView view = dtGSC.DefaultView;
                    view.RowFilter = "ORG_ID='" + dt.Rows[i]["ORG_ID"]?.ToString() + "'";
                    DataTable dtTemp = view.ToTable();
                    if (dtTemp.Rows.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        for (int j = 0; j < dtTemp.Rows.Count; j++)
                        {
                            DataRow drNew = dt.NewRow();
                            drNew["ORG_ID"] = dtTemp.Rows[j]["SRJ"];
                            drNew["ORG_NAME"] = dtTemp.Rows[j]["CPH"];
                            drNew["ORG_PARENT_ID"] = dt.Rows[i]["ORG_ID"];
                            dt.Rows.Add(drNew);
                        }
                    }
                }
                string retData = _GetTree(dt, "ORG_ID", "ORG_NAME", "ORG_Parent_ID", "MS00");
                context.Response.Write(retData);
                context.Response.End();
            }

            // type "yjh" selects rows with payFlag '1' and any other value selects payFlag '0';
            // the privileged user reads every user's rows, and everyone else reads only rows for
            // their own session account.
            if (context.Request["action"] == "getOrder")
            {
                string strUserAccount = context.Session["userAccount"].ToString();
                string type = context.Request.QueryString["type"];
                DataTable dtAccs = new DataTable();
                if (context.Session["userName"].ToString() == "王明远")
                {
                    if (type == "yjh")
                    {
                        dtAccs = MySQLHelper.ExecuteDataTable("select * from buy_detail where   payFlag='1'");
                    }
                    else
                    {
                        dtAccs = MySQLHelper.ExecuteDataTable("select * from buy_detail where   payFlag='0'");
                    }

                }
                else
                {
                    if (type == "yjh")
                    {
                        dtAccs = MySQLHelper.ExecuteDataTable("select * from buy_detail where USER_ID=@userId and payFlag='1'", CommandType.Text, new MySqlParameter[] { new MySqlParameter("@userId", strUserAccount) });
                    }
                    else
                    {
                        dtAccs = MySQLHelper.ExecuteDataTable("select * from buy_detail where USER_ID=@userId and payFlag='0'", CommandType.Text, new MySqlParameter[] { new MySqlParameter("@userId", strUserAccount) });
                    }
                }

                DataView view = dtAccs.DefaultView;
                // ToTable(true, ...) keeps only distinct USER_ID/ORDER_ID pairs, so repeated
                // detail lines of one order appear as one node.
                DataTable dtTemp = view.ToTable(true, new string[] { "USER_ID", "ORDER_ID" });

                // Roots are the rows whose USER_ID equals the session account, and a node only
                // gets children if some USER_ID equals its ORDER_ID. The usual output is therefore
                // a flat list of that account's distinct order IDs.
                string retData = _GetTree(dtTemp, "ORDER_ID", "ORDER_ID", "USER_ID", strUserAccount);
                context.Response.Write(retData);
                context.Response.End();
            }
            // The plain organization tree with the same visibility rules as the other tree
            // actions: everything for the privileged user, otherwise the user's own organization
            // and its direct children.
            if (context.Request["action"] == "getORG")
            {
                string userOrgName = context.Session["userOrgID"].ToString();
                DataTable dt = new DataTable();
                if (context.Session["userName"].ToString() == "王明远")
                {
                    dt = _GetTable("MS00");
                }
                else
                {
                    dt = _GetTable(userOrgName);
                }
                string retData = _GetTree(dt, "ORG_ID", "ORG_NAME", "ORG_Parent_ID", "MS00");
                context.Response.Write(retData);
                context.Response.End();
            }
            if (context.Request["action"] == "getJldPar")
            {
                string userOrgName = context.Session["userOrgID"].ToString();
                DataTable dt = new DataTable();
                if (context.Session["userName"].ToString() == "王明远")
                {
                    dt = _GetTable("MS00");
                }
                else
                {
                    dt = _GetTable(userOrgName);
                }
                // The jld ID and gnmk pair selects the parameter rows; missing form values are
                // sent as empty strings, which match only rows that store empty strings.
                string jldid = context.Request.Form["jldid"];
                string gnmk = context.Request.Form["gnmk"];
                string sql = "select * from jldpar where JLD_ID=@jldid and gnmk=@gnmk";
                DataTable dtJSON = MySQLHelper.ExecuteDataTable(sql, CommandType.Text, new MySqlParameter[] { new MySqlParameter("@jldid", jldid ?? ""), new MySqlParameter("@gnmk", gnmk ?? "") });
                string Ret = JSONConvert.DataTableToJsonList(dtJSON);
                context.Response.Write(Ret);
                context.Response.End();
            }
            // The menu query must return Menu_ID, Menu_Name, Menu_URL, Parent_ID and iconCls
            // columns, because _GetChildTree reads all of them; M00 is the root parent value.
            if (context.Request["action"] == "getTree")
            {
                DataTable dtMenu = _GetMenuTable();
                string strRet = _GetChildTree(dtMenu, "Menu_ID", "Menu_Name", "Menu_URL", "Parent_ID", "M00");
                context.Response.Write(strRet);
                context.Response.End();
            }
            // Answers "1" when the user may open a paid menu and "0" otherwise. This path can
            // consume one use from remaintimes through setRemainTimes, while getEnable only
            // reports and never changes counts.
            if (context.Request["action"] == "setRemainTimes")
            {
                if (context.Session["userName"].ToString() == "王明远")
                {
                    context.Response.Write("1");
                    context.Response.End();
                }
                else
                {
                    // The comparison is inclusive, so a user registered nine days ago is still
                    // inside the window (registration plus 10 days lies ahead of now) and gets "1"
                    // without any count being touched. An empty regDateTime skips the parse, and
                    // text DateTime.Parse cannot read throws.
                    if (context.Session["regDateTime"].ToString() != "" && DateTime.Parse(context.Session["regDateTime"].ToString()).AddDays(10) >= DateTime.Now)
                    {
                        context.Response.Write("1");
                        context.Response.End();
                    }
                    else
                    {
                        // The buy_total row is chosen by the posted userID and menuID, not by the
                        // session account.
                        string userID = context.Request.Form["userID"];
                        string menuID = context.Request.Form["menuID"];
                        context.Response.Write(setRemainTimes(userID, menuID).ToString());
                        context.Response.End();
                    }
                }
            }
            // par has the form "table,col~value"; an empty col or value returns the whole table.
            if (context.Request["action"] == "getDataGrid")
            {
                string strTableName = context.Request.Form["par"];
                context.Response.Write(getData(strTableName));
                context.Response.End();
            }
            if (context.Request["action"] == "delData")
            {
                context.Response.Write(delData(context.Request.Form["par"]));
                context.Response.End();
            }
            if (context.Request["action"] == "updateData")
            {
                context.Response.Write(updateData(context.Request.Form["par"]));
                context.Response.End();
            }
            if (context.Request["action"] == "insertData")
            {
                context.Response.Write(insertData(context.Request.Form["par"]));
                context.Response.End();
            }
            if (context.Request["action"] == "SaveDataGrid")
            {
                context.Response.Write(SaveDataGrid(context.Request.Form["par"]));
                context.Response.End();
            }
            if (context.Request["action"] == "SaveOneDataGrid")
            {
                context.Response.Write(SaveOneDataGrid(context.Request.Form["par"]));
                context.Response.End();
            }
            // Par is one JSON object of column/value pairs, wrapped in brackets so JsonToDatatable
            // sees an array. An existing row for the jld/gnmk pair is updated, otherwise a new row
            // is inserted with JLD_ID and GNMK added.
            if (context.Request["action"] == "saveJldPar")
            {
                string jldid = context.Request.Form["jldid"];
                string gnmk = context.Request.Form["gnmk"];

                string sPar = "[" + context.Request.Form["Par"] + "]";
                DataTable dtTemps;
                dtTemps = JSONConvert.JsonToDatatable(sPar);
                string retRtings = "";
                string strSQL = "select * from jldpar where jld_id=@jldid and gnmk=@gnmk";
                DataTable dataTable = MySQLHelper.ExecuteDataTable(strSQL, CommandType.Text, new MySqlParameter[] { new MySqlParameter("@jldid", jldid ?? ""), new MySqlParameter("@gnmk", gnmk ?? "") });
                if (dataTable.Rows.Count > 0)
                {
                    //Update
                    string strSQl = "update jldpar set ";
                    // getUpdateSQLOne supplies the SET list and a WHERE on both JLD_ID and gnmk,
                    // so only the row for this pair is changed.
                    strSQl += getUpdateSQLOne(dtTemps, jldid, gnmk);
                    int iCount = MySQLHelper.ExecuteNonQuery(strSQl);
                    if (iCount > 0)
                    {
                        retRtings = "成功修改ID为" + jldid + "的计量参数！";
                    }
                    else
                    {
                        retRtings = "保存失败！";
                    }
                }
                else
                {
                    //insert
                    string strfld = getInsertFieldName(dtTemps);
                    string strValue = getInsertFieldValue(dtTemps);
                    string strSQl = "insert into jldpar(";
                    // Inserting at strfld.Length just appends, turning "`A`,`B`" into
                    // "`A`,`B`,JLD_ID,GNMK".
                    strSQl = strSQl + strfld.Insert(strfld.Length, ",JLD_ID,GNMK") + ") values ";
                    // strValue ends with ")", so inserting at Length-1 places the two extra values
                    // inside the last tuple: "('a','b')" becomes "('a','b','J1','G1')". Par must
                    // therefore describe exactly one row.
                    strSQl += strValue.Insert(strValue.Length - 1, ",'" + EscapeValue(jldid) + "','" + EscapeValue(gnmk) + "'");
                    int iCount = MySQLHelper.ExecuteNonQuery(strSQl);
                    if (iCount > 0)
                    {
                        retRtings = "成功添加ID为" + jldid + "的计量参数！";
                    }
                    else
                    {
                        retRtings = "保存失败！";
                    }
                }
                context.Response.Write(retRtings);
                context.Response.End();
            }
            if (context.Request["action"] == "saveMessage")
            {
                // ly_date must contain at least one space, because both the first and second parts
                // are read; any text after a second space is ignored.
                string[] strDate = context.Request.Form["ly_date"].ToString().Split(' ');
                string sPar = "[" + context.Request.Form["Par"] + "]";
                DataTable dtTemps;
                dtTemps = JSONConvert.JsonToDatatable(sPar);
                string retRtings = "";
                string strfld = getInsertFieldName(dtTemps);
                string strValue = getInsertFieldValue(dtTemps);
                DateTime d = DateTime.Parse(strDate[0] + " " + strDate[1]);
                string strSQl = "insert into message(";
                strSQl = strSQl + strfld.Insert(strfld.Length, ",ly_date") + ") values ";
                // The parsed time is written back in yyyy-MM-dd HH:mm:ss form, whatever layout the
                // client sent, as long as DateTime.Parse can read it.
                strSQl += strValue.Insert(strValue.Length - 1, ",'" + d.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                int iCount = MySQLHelper.ExecuteNonQuery(strSQl);
                // The reply is the session user's full message list after the insert, so the
                // client can refresh its view in one round trip; the insert count is not checked.
                DataTable dt = MySQLHelper.ExecuteDataTable("select * from message where user_Name=@userName", CommandType.Text, new MySqlParameter[] { new MySqlParameter("@userName", context.Session["userName"]?.ToString() ?? "") });
                retRtings = "[" + JSONConvert.DataTableToJsonList(dt).ToString() + "]";
                context.Response.Write(retRtings);
                context.Response.End();
            }
            if (context.Request["action"] == "getMessage")
            {
                string retRtings = "";
                DataTable dt = new DataTable();
                // The privileged user sees every message, and others see only rows whose user_Name
                // matches their session name.
                if (context.Session["userName"].ToString() == "王明远")
                {
                    dt = MySQLHelper.ExecuteDataTable("select * from message");
                }
                else
                {
                    dt = MySQLHelper.ExecuteDataTable("select * from message where user_Name=@userName", CommandType.Text, new MySqlParameter[] { new MySqlParameter("@userName", context.Session["userName"]?.ToString() ?? "") });
                }
                retRtings = "[" + JSONConvert.DataTableToJsonList(dt) + "]";
                context.Response.Write(retRtings);
                context.Response.End();
            }
            // Reports 1 or 0 for whether the session account may use menuID, without changing any
            // counts.
            if (context.Request["action"] == "getEnable")
            {
                int ret = 0;
                if (context.Session["userName"].ToString() == "王明远")
                {
                    ret = 1;
                }
                else
                {
                    string userID = context.Request.Form["userID"];
                    string menuID = context.Request.Form["menuID"];
                    DataTable dt = MySQLHelper.ExecuteDataTable("select * from buy_total where user_id=@userId", CommandType.Text, new MySqlParameter[] { new MySqlParameter("@userId", context.Session["userAccount"].ToString()) });
                    // Single quotes in menuID are doubled so the value stays inside the quoted
                    // literal of the Select expression.
                    DataRow[] dr = dt.Select("Menu_ID='" + menuID?.Replace("'", "''") + "'");
                    if (dr.Length != 0)
                    {
                        // The Buy_Type value 无限制 grants access whatever endDate or remaintimes
                        // hold.
                        if (dr[0]["Buy_Type"].ToString() == "无限制")
                        {
                            ret = 1;
                        }
                        else
                        {
                            // With no endDate, access depends only on remaintimes being present
                            // and not "0"; for example "3" gives 1, and "" or "0" give 0.
                            if (dr[0]["endDate"].ToString() == "")
                            {
                                if (dr[0]["remaintimes"].ToString() == "" || dr[0]["remaintimes"].ToString() == "0")
                                {
                                    ret = 0;
                                }
                                else
                                {
                                    ret = 1;
                                }
                            }
                            else
                            {
                                // A set endDate must lie strictly in the future. Unlike
                                // setRemainTimes, an expired endDate yields 0 here even when
                                // remaintimes is left.
                                DateTime d = DateTime.Parse(dr[0]["endDate"].ToString());
                                if (d > DateTime.Now)
                                {
                                    ret = 1;
                                }
                                else
                                {
                                    ret = 0;
                                }
                            }
                        }

                    }
                    else
                    {
                        ret = 0;
                    }
                    // The 10-day window after registration overrides every result above, so a
                    // recently registered user always gets 1.
                    if (context.Session["regDateTime"].ToString() != "")
                    {
                        if (DateTime.Parse(context.Session["regDateTime"].ToString()).AddDays(10) >= DateTime.Now)
                        {
                            ret = 1;
                        }
                    }
                }
                // The int is written through its string form, so the client receives "0" or "1".
                context.Response.Write(ret);
                context.Response.End();
            }
        }

        /// <summary>
        /// Returns 1 to allow one use and 0 to refuse, and decrements remaintimes when it grants a
        /// counted use. With no buy_total row for the pair it returns 0; Buy_Type 无限制 or an endDate
        /// not yet passed return 1 without any write.
        /// </summary>
        public int setRemainTimes(string userID, string Menu_ID)
        {
            int retInt = 0;
            DataTable dtInfomation = MySQLHelper.ExecuteDataTable("select * from buy_total where user_id=@userId and Menu_ID=@menuId", CommandType.Text, new MySqlParameter[] { new MySqlParameter("@userId", userID ?? ""), new MySqlParameter("@menuId", Menu_ID ?? "") });
            if (dtInfomation.Rows.Count > 0)
            {
                if (dtInfomation.Rows[0]["Buy_Type"].ToString() == "无限制")
                {
                    retInt = 1;
                }
                else if (dtInfomation.Rows[0]["endDate"].ToString() != "")
                {
                    DateTime d = DateTime.Parse(dtInfomation.Rows[0]["endDate"].ToString());
                    if (d >= DateTime.Now)
                    {
                        retInt = 1;
                    }
                    else
                    {

                        // Reached when endDate has passed, so a remaining count can still be spent
                        // after expiry. The non-short-circuit & evaluates both string comparisons,
                        // which has no side effects here.
                        if (dtInfomation.Rows[0]["remaintimes"].ToString() != "" & dtInfomation.Rows[0]["remaintimes"].ToString() != "0")
                        {
                            // int.Parse throws on non-numeric text. The decremented value is
                            // stored before being checked: "3" is stored as 2 and returns 1; "1"
                            // is stored as 0 and returns 1; the next call sees "0" and returns 0
                            // without writing.
                            int intremaintimes = int.Parse(dtInfomation.Rows[0]["remaintimes"].ToString());
                            intremaintimes = intremaintimes - 1;
                            string strSQL2 = "update  buy_total set remaintimes=@remaintimes where user_id=@userId and menu_id=@menuId";
                            MySQLHelper.ExecuteNonQuery(strSQL2, CommandType.Text, new MySqlParameter[] { new MySqlParameter("@remaintimes", intremaintimes.ToString()), new MySqlParameter("@userId", userID ?? ""), new MySqlParameter("@menuId", Menu_ID ?? "") });
                            // Only a negative stored count reaches 0 here; for example "-1" passes
                            // the checks above, is written back as -2, and returns 0.
                            if (intremaintimes >= 0)
                            {
                                retInt = 1;
                            }
                            else
                            {
                                retInt = 0;
                            }
                        }
                        else
                        {
                            retInt = 0;
                        }
                    }

                }
                else
                {
                    // The same counted-use path as above, for rows that have no endDate; when
                    // remaintimes is empty or "0", retInt stays 0.
                    if (dtInfomation.Rows[0]["remaintimes"].ToString() != "" & dtInfomation.Rows[0]["remaintimes"].ToString() != "0")
                    {
                        int intremaintimes = int.Parse(dtInfomation.Rows[0]["remaintimes"].ToString());
                        intremaintimes = intremaintimes - 1;
                        string strSQL2 = "update  buy_total set remaintimes=@remaintimes where user_id=@userId and menu_id=@menuId";
                        MySQLHelper.ExecuteNonQuery(strSQL2, CommandType.Text, new MySqlParameter[] { new MySqlParameter("@remaintimes", intremaintimes.ToString()), new MySqlParameter("@userId", userID ?? ""), new MySqlParameter("@menuId", Menu_ID ?? "") });
                        if (intremaintimes >= 0)
                        {
                            retInt = 1;
                        }
                        else
                        {
                            retInt = 0;
                        }
                    }
                }
            }

            return retInt;
        }

        public int _SaveJldPar(string strPar)
        {
            DataTable dtTemps;
            string sPar = "[" + strPar + "]";
            dtTemps = JSONConvert.JsonToDatatable(sPar);
            int iResult = 0;
            return iResult;
        }

        /// <summary>
        /// par must split on '@' into at least four parts, "table@insert@update@delete", or the
        /// indexing throws; each part is a serialized name/value form array.
        /// </summary>
        private string SaveOneDataGrid(string strPar)
        {
            string[] strValues = strPar.Split('@');

            string strTableName = strValues[0];

            // Turns a name/value array into one object. For
            // [{"name":"A","value":"1"},{"name":"B","value":"2"}], the first replace gives
            // [{"name":"A","value":"1","name":"B","value":"2"}], the second
            // [{"A","value":"1","B","value":"2"}], and the third [{"A":"1","B":"2"}]. All pairs
            // merge, so each part yields at most one row.
            string strInsert = strValues[1].Replace("},{", ",").Replace("\"name\":", "").Replace(",\"value\"", "");
            string strUpdate = strValues[2].Replace("},{", ",").Replace("\"name\":", "").Replace(",\"value\"", "");
            string strDelete = strValues[3].Replace("},{", ",").Replace("\"name\":", "").Replace(",\"value\"", "");

            DataTable dtInsert = JSONConvert.JsonToDatatable(strInsert);
            DataTable dtUpdate = JSONConvert.JsonToDatatable(strUpdate);
            DataTable dtDelete = JSONConvert.JsonToDatatable(strDelete);

            string retTips = "";
            if (dtInsert.Rows.Count > 0)
            {
                DataTable dtTemps = dtInsert.Copy();
                // The ID column is removed so the insert does not write ID;
                // DataColumnCollection.Remove throws if the form had no ID field.
                dtTemps.Columns.Remove("ID");
                string strInsertSQL = "INSERT INTO " + QuoteIdentifier(strTableName) + "(";
                strInsertSQL = strInsertSQL + getInsertFieldName(dtTemps) + ") Values";
                strInsertSQL += getInsertFieldValue(dtTemps);
                int iCountInsert = MySQLHelper.ExecuteNonQuery(strInsertSQL);
                // The reply echoes the submitted row as grid JSON, including the submitted ID.
                // Later non-empty parts overwrite retTips, so a delete message takes precedence
                // over an update echo, and both over an insert echo.
                retTips = DataTableToJson(dtInsert, false);
            }
            if (dtUpdate.Rows.Count > 0)
            {
                string strUpdateSQL = "update " + QuoteIdentifier(strTableName) + " set ";
                strUpdateSQL += getUpdateSQL(dtUpdate);
                int iCountUpdate = MySQLHelper.ExecuteNonQuery(strUpdateSQL);
                retTips = DataTableToJson(dtUpdate, false);
            }
            if (dtDelete.Rows.Count > 0)
            {
                // Rows are deleted by ID with an IN list: IDs 1 and 2 give "where ID in
                // ('1','2')".
                string strDeleteSQL = "delete from " + QuoteIdentifier(strTableName) + " where ID in (";
                string strTemp = "";
                for (int i = 0; i < dtDelete.Rows.Count; i++)
                {
                    strTemp = strTemp + "'" + EscapeValue(dtDelete.Rows[i]["ID"]?.ToString()) + "',";
                }
                strDeleteSQL = strDeleteSQL + strTemp.TrimEnd(',') + ")";
                int iCountDelete = MySQLHelper.ExecuteNonQuery(strDeleteSQL);
                retTips = "成功删除" + iCountDelete.ToString() + "条记录！";
            }
            return retTips;
        }
        /// <summary>
        /// Unlike SaveOneDataGrid, the three parts are taken as ready-made JSON row arrays, and the
        /// result messages are concatenated in insert, update, delete order.
        /// </summary>
        private string SaveDataGrid(string strPar)
        {
            string[] strValues = strPar.Split('@');

            string strTableName = strValues[0];

            string strInsert = strValues[1];
            string strUpdate = strValues[2];
            string strDelete = strValues[3];

            DataTable dtInsert = new DataTable();
            DataTable dtUpdate = new DataTable();
            DataTable dtDelete = new DataTable();
            string retTips = "";
            // For buy_detail only the insert part is used as row data, while the update slot
            // carries three underscore-separated values that fill USER_ID, ORG_ID and ORDER_ID on
            // every inserted row.
            if (strTableName == "buy_detail")
            {
                dtInsert = JSONConvert.JsonToDatatable(strInsert);
                if (dtInsert.Rows.Count > 0)
                {
                    // The last parsed row is dropped before the insert is built, so it is never
                    // written.
                    dtInsert.Rows.RemoveAt(dtInsert.Rows.Count - 1);
                    string buys = "";
                    for (int j = 0; j < dtInsert.Rows.Count; j++)
                    {
                        buys += "(";
                        for (int i = 0; i < dtInsert.Columns.Count; i++)
                        {
                            buys = buys + "'" + EscapeValue(dtInsert.Rows[j][i].ToString()) + "',";
                        }
                        // Each tuple gets the row's values plus the three values from the update
                        // slot and payFlag '0'. Columns A,B with values a,b and an update slot
                        // "u_o_r" give ('a','b','u','o','r','0').
                        buys = buys.TrimEnd(',') + ",'" + EscapeValue(strUpdate.Split('_')[0]) + "','" + EscapeValue(strUpdate.Split('_')[1]) + "','" + EscapeValue(strUpdate.Split('_')[2]) + "','0'),";

                    }
                    buys = buys.TrimEnd(',');
                    string ty = "";
                    for (int i = 0; i < dtInsert.Columns.Count; i++)
                    {
                        ty = ty + QuoteIdentifier(dtInsert.Columns[i].ColumnName) + ",";
                    }
                    ty = ty.TrimEnd(',');
                    string strInsertSQL = "INSERT INTO " + QuoteIdentifier(strTableName) + "(";
                    strInsertSQL = strInsertSQL + ty + ",USER_ID,ORG_ID,ORDER_ID,payFlag) Values";
                    strInsertSQL += buys;
                    int iCountInsert = MySQLHelper.ExecuteNonQuery(strInsertSQL);
                    retTips = retTips + "成功购买" + iCountInsert.ToString() + "模块！";
                    // buy_detail returns here after its insert. When its insert part has no rows,
                    // execution falls through with empty tables and "" is returned.
                    return retTips;
                }
            }
            else
            {
                dtInsert = JSONConvert.JsonToDatatable(strInsert);
                dtUpdate = JSONConvert.JsonToDatatable(strUpdate);
                dtDelete = JSONConvert.JsonToDatatable(strDelete);
            }

            if (dtInsert.Rows.Count > 0)
            {
                string strInsertSQL = "INSERT INTO " + QuoteIdentifier(strTableName) + "(";
                strInsertSQL = strInsertSQL + getInsertFieldName(dtInsert) + ") Values";
                strInsertSQL += getInsertFieldValue(dtInsert);
                int iCountInsert = MySQLHelper.ExecuteNonQuery(strInsertSQL);
                retTips = retTips + "成功添加" + iCountInsert.ToString() + "条记录！";
            }
            if (dtUpdate.Rows.Count > 0)
            {
                string strUpdateSQL = "update " + QuoteIdentifier(strTableName) + " set ";
                strUpdateSQL += getUpdateSQL(dtUpdate);
                int iCountUpdate = MySQLHelper.ExecuteNonQuery(strUpdateSQL);
                retTips = retTips + "成功修改" + iCountUpdate.ToString() + "条记录！";
            }
            if (dtDelete.Rows.Count > 0)
            {
                string strDeleteSQL = "delete from " + QuoteIdentifier(strTableName) + " where ID in (";
                string strTemp = "";
                for (int i = 0; i < dtDelete.Rows.Count; i++)
                {
                    strTemp = strTemp + "'" + EscapeValue(dtDelete.Rows[i]["ID"]?.ToString()) + "',";
                }
                strDeleteSQL = strDeleteSQL + strTemp.TrimEnd(',') + ")";
                int iCountDelete = MySQLHelper.ExecuteNonQuery(strDeleteSQL);
                retTips = retTips + "成功删除" + iCountDelete.ToString() + "条记录！";
            }


            return retTips;
        }

        /// <summary>
        /// Builds a multi-row UPDATE body in one statement. Columns ID,NAME with rows (1,a),(2,b)
        /// give "`NAME` = case ID when '1' then 'a' when '2' then 'b'  end where ID in ('1','2')".
        /// </summary>
        private string getUpdateSQL(DataTable dtTemp)
        {
            string strSQL = "";
            string strCols = "";
            string[] colD = new string[dtTemp.Columns.Count];
            for (int j = 0; j < dtTemp.Columns.Count; j++)
            {
                // The ID column's slot in colD stays null, and string.Join writes null as empty
                // text, so an ID column at either end leaves a stray comma at that end.
                if (dtTemp.Columns[j].ColumnName != "ID")
                {
                    colD[j] = QuoteIdentifier(dtTemp.Columns[j].ColumnName) + " = case ID ";
                    for (int i = 0; i < dtTemp.Rows.Count; i++)
                    {
                        colD[j] += "when '" + EscapeValue(dtTemp.Rows[i]["ID"]?.ToString()) + "' then '" + EscapeValue(dtTemp.Rows[i][j]?.ToString()) + "' ";
                    }
                    colD[j] += " end";
                }
            }



            strSQL = string.Join(",", colD);
            // TrimEnd removes the stray comma left when ID is the last column; the TrimStart at
            // the return removes the one left when ID is first.
            strSQL = strSQL.TrimEnd(',');

            string[] colID = new string[dtTemp.Rows.Count];
            for (int i = 0; i < dtTemp.Rows.Count; i++)
            {
                colID[i] = EscapeValue(dtTemp.Rows[i]["ID"].ToString());
            }
            strCols = string.Join("','", colID);

            strSQL += " where ID in ('" + strCols + "')";
            return strSQL.TrimStart(',');
        }
        /// <summary>
        /// Every WHEN tests the same strID, so SQL CASE takes the first row's value for each
        /// column; with the one-row Par from saveJldPar there is exactly one WHEN per column.
        /// </summary>
        private string getUpdateSQLOne(DataTable dtTemp, string strID, string strGN)
        {
            string strSQL = "";
            string strCols = "";
            string[] colD = new string[dtTemp.Columns.Count];
            for (int j = 0; j < dtTemp.Columns.Count; j++)
            {
                colD[j] = QuoteIdentifier(dtTemp.Columns[j].ColumnName) + " = case JLD_ID ";
                for (int i = 0; i < dtTemp.Rows.Count; i++)
                {
                    colD[j] += "when '" + EscapeValue(strID) + "' then '" + EscapeValue(dtTemp.Rows[i][j]?.ToString()) + "' ";
                }
                colD[j] += " end";
            }

            strSQL = string.Join(",", colD);
            strSQL = strSQL.TrimEnd(',');

            strSQL += " where JLD_ID = '" + EscapeValue(strID) + "' and gnmk='" + EscapeValue(strGN) + "'";
            return strSQL.TrimStart(',');
        }
        /// <summary>
        /// Produces the backtick-quoted column list, for example "`A`,`B`"; a table without columns
        /// gives "".
        /// </summary>
        private string getInsertFieldName(DataTable dtTemp)
        {
            string strReute = "";
            for (int i = 0; i < dtTemp.Columns.Count; i++)
            {
                strReute = strReute + QuoteIdentifier(dtTemp.Columns[i].ColumnName) + ",";
            }
            strReute = strReute.TrimEnd(',');
            return strReute;
        }
        /// <summary>
        /// Produces one quoted tuple per row, for example "('1','2'),('3','4')". Every value is
        /// sent as a string literal, DBNull becomes '' through ToString, and a table without rows
        /// gives "".
        /// </summary>
        private string getInsertFieldValue(DataTable dtTemp)
        {
            string strReute = "";

            for (int j = 0; j < dtTemp.Rows.Count; j++)
            {
                strReute += "(";
                for (int i = 0; i < dtTemp.Columns.Count; i++)
                {
                    strReute = strReute + "'" + EscapeValue(dtTemp.Rows[j][i].ToString()) + "',";
                }
                strReute = strReute.TrimEnd(',') + "),";
            }
            strReute = strReute.TrimEnd(',');
            return strReute;
        }

        /// <summary>
        /// A null value becomes "". Callers always place the result inside single quotes, and
        /// MySqlHelper.EscapeString escapes the quote and backslash characters that would otherwise
        /// end that literal.
        /// </summary>
        private static string EscapeValue(string value)
        {
            if (value == null)
            {
                return "";
            }
            return MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Wraps a name in backticks and doubles any backtick inside, so a`b becomes `a``b`; null
        /// becomes an empty quoted name.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name ?? "").Replace("`", "``") + "`";
        }

        /// <summary>
        /// par "table,col~value" becomes "delete from `table` where `col`='value'". A missing part
        /// throws inside the try and its message is returned instead of running SQL; commas or
        /// tildes inside the value are taken as separators.
        /// </summary>
        private string delData(string strPar)
        {
            string[] sPars = strPar.Split(',');
            string strSQL = "delete from ";
            try
            {
                string tableName = sPars[0];
                string[] wp = sPars[1].Split('~');
                strSQL = strSQL + QuoteIdentifier(tableName) + " where ";
                strSQL = strSQL + QuoteIdentifier(wp[0]) + "='";
                strSQL = strSQL + EscapeValue(wp[1]) + "'";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            int i = MySQLHelper.ExecuteNonQuery(strSQL);
            return "成功删除" + i.ToString() + "条记录！";
        }
        /// <summary>
        /// par "table,wcol~wval,c1~v1~c2~v2" sets c1 and c2 on rows where wcol equals wval. An odd
        /// number of items in the third part makes up[i+1] throw, and that message is returned.
        /// </summary>
        private string updateData(string strPar)
        {
            string[] sPars = strPar.Split(',');
            string strSQL = "update ";
            try
            {
                string tableName = sPars[0];
                string[] wp = sPars[1].Split('~');
                string[] up = sPars[2].Split('~');
                strSQL = strSQL + QuoteIdentifier(tableName) + " set ";
                for (int i = 0; i < up.Length; i = i + 2)
                {
                    strSQL = strSQL + QuoteIdentifier(up[i]) + "='" + EscapeValue(up[i + 1]) + "',";
                }
                strSQL = strSQL.TrimEnd(',');
                strSQL += " where ";
                strSQL = strSQL + QuoteIdentifier(wp[0]) + "='";
                strSQL = strSQL + EscapeValue(wp[1]) + "'";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            int iCount = MySQLHelper.ExecuteNonQuery(strSQL);
            return "成功保存" + iCount.ToString() + "条记录！";
        }
        /// <summary>
        /// The second part is parsed but not used in the statement; it must still be present, or
        /// sPars[2] throws. The third part supplies alternating column names and values.
        /// </summary>
        private string insertData(string strPar)
        {
            string[] sPars = strPar.Split(',');
            string strSQL = "insert into ";
            try
            {
                string tableName = sPars[0];
                string[] wp = sPars[1].Split('~');
                string[] up = sPars[2].Split('~');
                strSQL = strSQL + QuoteIdentifier(tableName) + " (";
                for (int i = 0; i < up.Length; i = i + 2)
                {
                    strSQL = strSQL + QuoteIdentifier(up[i]) + ",";
                }
                strSQL = strSQL.TrimEnd(',');
                strSQL += ") values(";
                for (int i = 0; i < up.Length; i = i + 2)
                {
                    strSQL = strSQL + "'" + EscapeValue(up[i + 1]) + "',";
                }
                strSQL = strSQL.TrimEnd(',') + ")";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            int iCount = MySQLHelper.ExecuteNonQuery(strSQL);
            return "成功添加" + iCount.ToString() + "条记录！";
        }

        /// <summary>
        /// For the user table only the listed columns are selected, so other columns of that table
        /// are never returned. An empty column or value in the second part selects the whole table,
        /// and a missing second part returns the exception message.
        /// </summary>
        private string getData(string strPar)
        {
            string[] sPars = strPar.Split(',');
            string strSQL = "";
            DataTable dt = new DataTable();
            try
            {
                string tableName = sPars[0];
                if (tableName == "user")
                {
                    strSQL = "select user_account,user_name,ORG_ID,phoneNo,authority from ";
                }
                else
                {
                    strSQL = "select * from ";
                }
                string[] wp = sPars[1].Split('~');
                if (wp[0] == "" || wp[1] == "")
                {
                    strSQL = strSQL + QuoteIdentifier(tableName);
                }
                else
                {
                    strSQL = strSQL + QuoteIdentifier(tableName) + " where ";
                    strSQL = strSQL + QuoteIdentifier(wp[0]) + "='";
                    strSQL = strSQL + EscapeValue(wp[1]) + "'";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            dt = MySQLHelper.ExecuteDataTable(strSQL);
            // multRow is true, so rows is always a JSON array, even when exactly one row matches.
            string strRet = DataTableToJson(dt, true);
            return strRet;
        }
        /// <summary>
        /// The default "MS00" returns every organization ordered by ID; any other value returns
        /// only that organization and its direct children, not deeper levels.
        /// </summary>
        public DataTable _GetTable(string strORG_PARENT_ID = "MS00")
        {
            DataTable dtTemps = new DataTable();
            if (strORG_PARENT_ID == "MS00")
            {
                dtTemps = MySQLHelper.ExecuteDataTable("select * from organization order by ID");
            }
            else
            {
                dtTemps = MySQLHelper.ExecuteDataTable("select * from organization where ORG_ID=@orgId or ORG_PARENT_ID=@orgId", CommandType.Text, new MySqlParameter[] { new MySqlParameter("@orgId", strORG_PARENT_ID ?? "") });
            }
            return dtTemps;
        }
        public DataTable _GetMenuTable()
        {
            DataTable dtTemp = MySQLHelper.ExecuteDataTable(stringSQL.strSQL_Menu);
            return dtTemp;
        }
        /// <summary>
        /// Recursively renders the rows whose rela column equals pId as a JSON array of
        /// {id,text,state[,children]} nodes. A row A under MS00 with a child B gives
        /// [{"id":"A","text":..,"state":"closed","children":[{"id":"B","text":..,"state":"open"}]}].
        /// Only the text is JavaScript-encoded.
        /// </summary>
        private string _GetTree(DataTable tabel, string idCol, string txtCol, string rela, object pId)
        {
            // Flushes whatever the caller left in sb, for example the pending
            // "{...,\"children\":", into result, so nested output lands in document order.
            result.Append(sb.ToString());
            sb.Clear();

            sb.Append("[");

            string filter = string.Format("{0}='{1}'", rela, pId);



            DataRow[] roots = tabel.Select(filter);
            if (roots.Length != 0)
            {
                foreach (DataRow row in roots)
                {
                    DataView view = tabel.DefaultView;
                    view.RowFilter = rela + "='" + row[idCol].ToString() + "'";
                    // A node is marked "closed" when at least one row names it as parent and
                    // "open" when it is a leaf.
                    if (view.ToTable().Rows.Count > 0)
                    {
                        sb.Append("{\"id\":\"" + row[idCol]?.ToString() + "\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(row[txtCol]?.ToString()) + "\",\"state\":\"closed\"");
                    }
                    else
                    {
                        sb.Append("{\"id\":\"" + row[idCol]?.ToString() + "\",\"text\":\"" + HttpUtility.JavaScriptStringEncode(row[txtCol]?.ToString()) + "\",\"state\":\"open\"");
                    }

                    if (tabel.Select(string.Format("{0}='{1}'", rela, row[idCol])).Length != 0)
                    {
                        sb.Append(",\"children\":");
                        // The nested call appends its whole subarray to result itself; its return
                        // value is ignored.
                        _GetTree(tabel, idCol, txtCol, rela, row[idCol]);
                        result.Append(sb.ToString());
                        sb.Clear();
                    }
                    result.Append(sb.ToString());
                    sb.Clear();

                    // The "}," stays in sb and is flushed at the start of the next node; after the
                    // last node it is still in sb, so the Remove below strips exactly that comma.
                    sb.Append("},");
                }
                sb = sb.Remove(sb.Length - 1, 1);
            }
            sb.Append("]");
            result.Append(sb.ToString());
            sb.Clear();
            // Returns everything accumulated so far, so the outermost call returns the whole tree;
            // with no matching rows the output is "[]".
            return result.ToString();

        }
        /// <summary>
        /// Like _GetTree, but each node also carries the URL as attributes and the row's iconCls.
        /// The child test reads parent_id and Menu_ID directly, so the table must have those
        /// columns. An empty table adds nothing and returns "" rather than "[]".
        /// </summary>
        private string _GetChildTree(DataTable tabel, string idCol, string txtCol, string url, string rela, object pId)
        {
            result.Append(sb.ToString());
            sb.Clear();
            if (tabel.Rows.Count > 0)
            {
                sb.Append("[");

                string filter = string.Format("{0}='{1}'", rela, pId);



                DataRow[] roots = tabel.Select(filter);
                if (roots.Length != 0)
                {
                    foreach (DataRow row in roots)
                    {
                        DataView view = tabel.DefaultView;
                        view.RowFilter = "parent_id='" + row["Menu_ID"].ToString() + "'";
                        if (view.ToTable().Rows.Count > 0)
                        {
                            sb.Append("{\"id\":\"" + row[idCol]?.ToString() + "\",\"text\":\"" + row[txtCol]?.ToString() + "\",\"attributes\":\"" + row[url]?.ToString() + "\",\"state\":\"closed\",\"iconCls\":\"" + row["iconCls"]?.ToString() + "\"");
                        }
                        else
                        {
                            sb.Append("{\"id\":\"" + row[idCol]?.ToString() + "\",\"text\":\"" + row[txtCol]?.ToString() + "\",\"attributes\":\"" + row[url]?.ToString() + "\",\"state\":\"open\",\"iconCls\":\"" + row["iconCls"]?.ToString() + "\"");
                        }

                        if (tabel.Select(string.Format("{0}='{1}'", rela, row[idCol])).Length != 0)
                        {
                            sb.Append(",\"children\":");
                            _GetChildTree(tabel, idCol, txtCol, url, rela, row[idCol]);
                            result.Append(sb.ToString());
                            sb.Clear();
                        }
                        result.Append(sb.ToString());
                        sb.Clear();

                        sb.Append("},");
                    }
                    sb = sb.Remove(sb.Length - 1, 1);
                }
                sb.Append("]");
                result.Append(sb.ToString());
                sb.Clear();
            }
            return result.ToString();
        }




        /// <summary>
        /// Produces {"total":n,"rows":...,"title":[...]} for a datagrid: rows holds the data and
        /// title the column definitions, headed by a checkbox column.
        /// </summary>
        public string DataTableToJson(DataTable dt, bool multRow)
        {
            //datagrid是直接获取JOSN中的rows属性的值，来进行加载数据显示的

            StringBuilder sb = new StringBuilder();
            {
                sb.Append("{\"total\"");
                sb.Append(":");
                sb.Append(dt.Rows.Count);
                sb.Append(",\"rows\":");

                // When exactly one row is present and multRow is false, rows becomes a bare object
                // instead of an array, for example {"total":1,"rows":{"A":"1"},...}.
                if (dt.Rows.Count != 1 | multRow)
                    sb.Append("[");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sb.Append("{");
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        sb.Append("\"");
                        sb.Append(dt.Columns[j].ColumnName);
                        sb.Append("\":\"");
                        // The RQ column keeps only the text before the first space, which drops
                        // the time part of a date-time string.
                        if (dt.Columns[j].ColumnName == "RQ")
                        {
                            sb.Append(HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString().Split(' ')[0]));
                        }
                        else
                        {
                            sb.Append(HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString()));
                        }
                        sb.Append("\",");
                    }
                    sb.Remove(sb.Length - 1, 1);
                    sb.Append("},");
                }
                // The comma after the last row object is removed only when rows exist; with no
                // rows, rows is "[]".
                if (dt.Rows.Count > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }

                if (dt.Rows.Count != 1 | multRow)
                {
                    sb.Append("],");
                }
                else
                {
                    sb.Append(",");
                }
                sb.Append("\"title");
                sb.Append("\":[");
                sb.Append("{\"title\": \"\", \"field\":\"ck\",\"checkbox\":\"true\",\"sortable\":\"false\"},");
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    sb.Append("{");
                    sb.Append("\"field");
                    sb.Append("\":\"");
                    sb.Append(dt.Columns[i].ColumnName);
                    sb.Append("\",");
                    sb.Append("\"title");
                    sb.Append("\":\"");
                    sb.Append(getStrColumnName(dt.Columns[i].ColumnName));
                    sb.Append("\",\"sortable\":\"true\"");

                    sb.Append("},");
                }

                // The remove, append and remove steps together just strip the comma after the last
                // column definition before the array is closed.
                sb.Remove(sb.Length - 1, 1);
                sb.Append("},");
                sb.Remove(sb.Length - 2, 2);

                sb.Append("]");
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Finds the display title whose field_text equals the column name. When nothing matches,
        /// the [0] index throws and the catch returns "", so that column gets an empty title.
        /// </summary>
        private string getStrColumnName(string strName)
        {
            try
            {
                string str = dtFieldName.Select("field_text='" + strName + "'")[0]["field_name"].ToString();
                return str;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request, so the instance
        /// fields and dtFieldName are not shared between requests.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
    }
}
