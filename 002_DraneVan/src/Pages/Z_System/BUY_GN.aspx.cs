/*
 * Serves two posted actions for a purchase page. getDataGrid returns the menu price list as grid
 * JSON with display titles, and activeOrderNo settles a user's unpaid order. sumBuyMenu_ID reads
 * the order's unpaid buy_detail rows and the user's buy_total rows, and splits the order lines
 * into updates (the menu already has a buy_total row) and inserts. It sets payFlag to '1' on each
 * line, then writes buy_total first and buy_detail second, each detail write only if the totals
 * write affected rows. getUpdateSQL, getInsertFieldName and getInsertFieldValue build the batch
 * SQL text from those tables.
 */
using DraneVan.Tools;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

namespace DraneVan.Pages.Z_System
{
    public class BUY_GN : System.Web.UI.Page
    {
        /// <summary>
        /// This field initializer runs a query each time the page object is created, which is once
        /// per request and before Page_Load. getStrColumnName looks up display titles in it.
        /// </summary>
        public DataTable dtFieldName = MySQLHelper.ExecuteDataTable("select * from field_name order by  ID");
        protected void Page_Load(object sender, EventArgs e)
        {
            // The action is found through Request, which searches every request collection, while
            // the other inputs are read only from the posted form.
            if (Request["action"] == "getDataGrid")
            {
                Response.Write(getData(Request.Form["par"]));
                Response.End();
            }
            // Response.End above ends the request, so this check is only reached when the first
            // action did not match.
            if (Request["action"] == "activeOrderNo")
            {
                string userID = Request.Form["userID"];
                string orderID = Request.Form["orderID"];
                Response.Write(sumBuyMenu_ID(userID,orderID));
                Response.End();
            }
        }
        public static string sumBuyMenu_ID(string userID,string orderID)
        {
            #region 取数据
            // Only lines with payFlag '0' for this user and order are read, so a repeated call for
            // the same order finds nothing and returns an empty string.
            DataTable dtBuyMenuID = MySQLHelper.ExecuteDataTable("select * from buy_detail where user_id=@userID and payFlag='0' and ORDER_ID=@orderID", CommandType.Text, new MySqlParameter("@userID", userID), new MySqlParameter("@orderID", orderID));
            DataTable dtMenuIDTimes = MySQLHelper.ExecuteDataTable("select * from buy_total where user_id=@userID", CommandType.Text, new MySqlParameter("@userID", userID));
            // Clone copies only the schema, so these work tables start empty with their source's
            // columns, which the SQL builders use as column names.
            DataTable dtUpdateMenuIDTimes = dtMenuIDTimes.Clone();
            DataTable dtInsertMenuIDTimes = dtMenuIDTimes.Clone();
            DataTable dtUpdateMenuID = dtBuyMenuID.Clone();
            DataTable dtInsertMenuID = dtBuyMenuID.Clone();
            #endregion
            #region 构造更新数据及构造新加数据
            if (dtBuyMenuID.Rows.Count > 0)
            {
                // If the user has no buy_total rows at all, every order line goes to the insert
                // tables in the else branch. Otherwise each line is matched by Menu_ID.
                if (dtMenuIDTimes.Rows.Count > 0)
                {
                    for (int i = 0; i < dtBuyMenuID.Rows.Count; i++)
                    {
                        DataRow[] foundRows;
                        // Only the first matching buy_total row is changed, even if several share
                        // the Menu_ID.
                        foundRows = dtMenuIDTimes.Select("Menu_ID='" + dtBuyMenuID.Rows[i]["Menu_ID"].ToString() + "'");
                        if (foundRows.Length != 0)
                        {
                            // "包月" extends endDate by buy_num months. "买次数" adds buy_num to
                            // remaintimes, for example 5 + 10 = 15. "无限制" overwrites buy_type. Any
                            // other type changes no field, but the row is still queued for update
                            // and marked paid.
                            if (dtBuyMenuID.Rows[i]["buy_type"].ToString() == "包月")
                            {
                                // The extension counts from the stored end date, wherever that
                                // date lies. An empty or null endDate gives an empty string, which
                                // DateTime.Parse rejects with FormatException.
                                foundRows[0]["endDate"] = DateTime.Parse(foundRows[0]["endDate"].ToString()).AddMonths(Int32.Parse(dtBuyMenuID.Rows[i]["buy_num"].ToString()));
                            }
                            if (dtBuyMenuID.Rows[i]["buy_type"].ToString() == "买次数")
                            {
                                foundRows[0]["remaintimes"] = Int32.Parse(foundRows[0]["remaintimes"].ToString()) + Int32.Parse(dtBuyMenuID.Rows[i]["buy_num"].ToString());
                            }
                            if (dtBuyMenuID.Rows[i]["buy_type"].ToString() == "无限制")
                            {
                                foundRows[0]["buy_type"] = "无限制";
                            }
                            // ItemArray copies the values into a new row of the update table, and
                            // the original row stays in dtMenuIDTimes.
                            DataRow dr = dtUpdateMenuIDTimes.NewRow();
                            dr.ItemArray = foundRows[0].ItemArray;
                            dtUpdateMenuIDTimes.Rows.Add(dr);
                            // The flag is set before the detail row is copied on the next lines,
                            // so the copied row carries the new payFlag.
                            dtBuyMenuID.Rows[i]["payFlag"] = '1';
                            dr = dtUpdateMenuID.NewRow();
                            dr.ItemArray = dtBuyMenuID.Rows[i].ItemArray;
                            dtUpdateMenuID.Rows.Add(dr);
                        }
                        else
                        {
                            // A new total row gets only user, org, menu and type, plus endDate or
                            // remaintimes. Monthly purchases count from now, so buy_num 3 gives
                            // the current time plus 3 months.
                            DataRow newRow = dtInsertMenuIDTimes.NewRow();
                            newRow["USER_ID"] = dtBuyMenuID.Rows[i]["USER_ID"];
                            newRow["ORG_ID"] = dtBuyMenuID.Rows[i]["ORG_ID"];
                            newRow["Menu_ID"] = dtBuyMenuID.Rows[i]["Menu_ID"];
                            newRow["buy_type"] = dtBuyMenuID.Rows[i]["buy_type"];
                            if (dtBuyMenuID.Rows[i]["buy_type"].ToString() == "包月")
                            {
                                newRow["endDate"] = DateTime.Now.AddMonths(Int32.Parse(dtBuyMenuID.Rows[i]["buy_num"].ToString()));
                            }
                            if (dtBuyMenuID.Rows[i]["buy_type"].ToString() == "买次数")
                            {
                                newRow["remaintimes"] = Int32.Parse(dtBuyMenuID.Rows[i]["buy_num"].ToString());
                            }
                            if (dtBuyMenuID.Rows[i]["buy_type"].ToString() == "无限制")
                            {
                                newRow["buy_type"] = "无限制";
                            }
                            dtInsertMenuIDTimes.Rows.Add(newRow);
                            dtBuyMenuID.Rows[i]["payFlag"] = '1';
                            DataRow dr = dtInsertMenuID.NewRow();
                            dr.ItemArray = dtBuyMenuID.Rows[i].ItemArray;
                            dtInsertMenuID.Rows.Add(dr);
                        }
                    }
                }
                else
                {
                    // Builds rows the same way as the unmatched case above, for a user with no
                    // buy_total rows.
                    for (int i = 0; i < dtBuyMenuID.Rows.Count; i++)
                    {
                        DataRow dr = dtInsertMenuIDTimes.NewRow();
                        dr["USER_ID"] = dtBuyMenuID.Rows[i]["USER_ID"];
                        dr["ORG_ID"] = dtBuyMenuID.Rows[i]["ORG_ID"];
                        dr["Menu_ID"] = dtBuyMenuID.Rows[i]["Menu_ID"];
                        dr["buy_type"] = dtBuyMenuID.Rows[i]["buy_type"];
                        if (dtBuyMenuID.Rows[i]["buy_type"].ToString() == "包月")
                        {
                            dr["endDate"] = DateTime.Now.AddMonths(Int32.Parse(dtBuyMenuID.Rows[i]["buy_num"].ToString()));
                        }
                        if (dtBuyMenuID.Rows[i]["buy_type"].ToString() == "买次数")
                        {
                            dr["remaintimes"] = Int32.Parse(dtBuyMenuID.Rows[i]["buy_num"].ToString());
                        }
                        if (dtBuyMenuID.Rows[i]["buy_type"].ToString() == "无限制")
                        {
                            dr["buy_type"] = "无限制";
                        }
                        dtInsertMenuIDTimes.Rows.Add(dr);
                        dtBuyMenuID.Rows[i]["payFlag"] = '1';
                        dr = dtInsertMenuID.NewRow();
                        dr.ItemArray = dtBuyMenuID.Rows[i].ItemArray;
                        dtInsertMenuID.Rows.Add(dr);
                    }
                }
            }
            #endregion
            #region 写入数据库
            // Totals are written before detail lines. If the buy_total statement affects no rows,
            // or ExecuteNonQuery returns -1 on error, the payFlag update is skipped and those
            // lines remain unpaid for a later call.
            string strSQL = "";
            int effectiveRows = 0;
            string strRE = "";
            if (dtUpdateMenuIDTimes.Rows.Count > 0)
            {
                strSQL = "update buy_total set ";
                strSQL += getUpdateSQL(dtUpdateMenuIDTimes);
                // One multi-row UPDATE is sent, so effectiveRows counts every changed row
                // together.
                effectiveRows = MySQLHelper.ExecuteNonQuery(strSQL);
                if (effectiveRows > 0)
                {
                    effectiveRows = 0;
                    strSQL = "update buy_detail set ";
                    strSQL += getUpdateSQL(dtUpdateMenuID);
                    effectiveRows = (MySQLHelper.ExecuteNonQuery(strSQL));
                    if (effectiveRows > 0)
                    {
                        // Reports the number of buy_detail rows updated. As the first message, it
                        // is assigned rather than appended.
                        strRE = "续费已开通" + effectiveRows.ToString() + "项功能！";
                    }
                }
            }
            // The insert path runs whatever the update path returned, and it appends its message
            // to strRE.
            if (dtInsertMenuIDTimes.Rows.Count > 0)
            {
                strSQL = "INSERT INTO buy_total (";
                strSQL = strSQL + getInsertFieldName(dtInsertMenuIDTimes) + ") Values";
                strSQL += getInsertFieldValue(dtInsertMenuIDTimes);
                effectiveRows = MySQLHelper.ExecuteNonQuery(strSQL);
                if (effectiveRows > 0)
                {
                    effectiveRows = 0;
                    strSQL = "update buy_detail set ";
                    strSQL += getUpdateSQL(dtInsertMenuID);
                    effectiveRows=MySQLHelper.ExecuteNonQuery(strSQL);
                    if (effectiveRows > 0)
                    {
                        strRE = strRE + "新购买" + effectiveRows.ToString() + "项功能！";
                    }
                }
            }
            #endregion
            // Empty when the order had no unpaid lines or when no write affected any rows.
            return strRE;
        }
        /// <summary>
        /// Builds the body of one multi-row UPDATE. Each non-ID column becomes col = case ID when
        /// 'id' then 'value' ... end, the columns are joined with commas, and where ID in (...)
        /// follows. Two rows with IDs 7 and 9 and a column A give: A = case ID when '7' then 'x'
        /// when '9' then 'y'  end where ID in ('7','9'). Every value is escaped and quoted as a
        /// string literal, and the table needs an ID column.
        /// </summary>
        public static string getUpdateSQL(DataTable dtTemp)
        {
            string strSQL = "";
            string strIN = "";
            string[] strSQLPer = new string[dtTemp.Columns.Count];
            for (int i = 0; i < dtTemp.Columns.Count; i++)
            {
                if (dtTemp.Columns[i].ColumnName != "ID")
                {
                    strSQLPer[i] = dtTemp.Columns[i].ColumnName + " = " + "case ID ";
                    for (int j = 0; j < dtTemp.Rows.Count; j++)
                    {
                        strSQLPer[i] += "when '" + MySqlHelper.EscapeString(dtTemp.Rows[j]["ID"].ToString()) + "' then '" + MySqlHelper.EscapeString(dtTemp.Rows[j][i].ToString()) + "' ";
                    }
                    strSQLPer[i] += " end";
                }
            }
            // The ID column's slot stays null, and Join treats null as empty text. An ID column
            // that comes last leaves a trailing comma, which is removed here before the where
            // clause is added. An ID column that comes first leaves a leading comma, which
            // TrimStart removes at the end.
            strSQL = string.Join(",", strSQLPer);
            strSQL = strSQL.TrimEnd(',');

            // The escaped IDs are joined with "','" so that wrapping them in "('" and "')" yields
            // ('7','9').
            string[] xID = new string[dtTemp.Rows.Count];
            for (int j = 0; j < dtTemp.Rows.Count; j++)
            {
                xID[j] = MySqlHelper.EscapeString(dtTemp.Rows[j]["ID"].ToString());
            }
            strIN = string.Join("','", xID);

            strSQL = strSQL + " where ID in ('" + strIN + "')";
            
            return strSQL.TrimStart(',');
        }

        /// <summary>
        /// Lists every column except ID in table order, matching the value order from
        /// getInsertFieldValue, so columns ID, A, B give "A,B".
        /// </summary>
        public static string getInsertFieldName(DataTable dtTemp)
        {
            string strSQL = "";
            for (int i = 0; i < dtTemp.Columns.Count; i++)
            {
                if (dtTemp.Columns[i].ColumnName != "ID")
                {
                    strSQL = strSQL + dtTemp.Columns[i].ColumnName + ",";
                }
            }
            strSQL = strSQL.TrimEnd(',');
            return strSQL;
        }

        /// <summary>
        /// Writes one parenthesised tuple per row, skipping ID as getInsertFieldName does so the
        /// two lists line up. Two rows give "('a','b'),('c','d')". Unset DBNull fields become ''
        /// because DBNull.ToString returns an empty string.
        /// </summary>
        public static string getInsertFieldValue(DataTable dtTemp)
        {
            string strSQL = "";
            for (int j = 0; j < dtTemp.Rows.Count; j++)
            {
                strSQL += "(";
                for (int i = 0; i < dtTemp.Columns.Count; i++)
                {
                    if (dtTemp.Columns[i].ColumnName != "ID")
                    {
                        strSQL = strSQL + "'" + MySqlHelper.EscapeString(dtTemp.Rows[j][i].ToString()) + "',";
                    }
                }
                strSQL = strSQL.TrimEnd(',') + "),";
            }
            strSQL = strSQL.TrimEnd(',');
            return strSQL;
        }
        
        /// <summary>
        /// strPar is not used. The method returns the system_menu rows whose parent_id is neither
        /// M10 nor M00, ordered by parent_id and showorder. Any exception, such as a missing
        /// column, yields an empty string.
        /// </summary>
        private string getData(string strPar)
        {
            string sql = "";
            try
            {
                sql = "select * from system_menu where parent_id <> 'M10' and parent_id <> 'M00' order by parent_id,showorder";
                DataTable dt = MySQLHelper.ExecuteDataTable(sql);
                DataView dv = dt.DefaultView;
                // ToTable(false, ...) keeps all rows but only the named columns. The second
                // ToTable reorders them so the two added, empty columns Buy_Type and Buy_Num
                // follow Menu_Name.
                DataTable dtTemp = dv.ToTable(false, "ID", "Menu_ID", "Menu_Name", "MDJG", "CSJG", "BNJG");
                dtTemp.Columns.Add("Buy_Type", Type.GetType("System.String"));
                dtTemp.Columns.Add("Buy_Num", Type.GetType("System.String"));
                dv = dtTemp.DefaultView;
                dt = dv.ToTable(false, "ID", "Menu_ID", "Menu_Name", "Buy_Type", "Buy_Num", "MDJG", "CSJG", "BNJG");
                string reString = DataTableToJson(dt, true);
                return reString;
            }
            catch(Exception)
            {
                return "";
            }
        }
        //将DataTable转换为Json格式
        public string DataTableToJson(DataTable dt, Boolean multRow)
        {
            // Produces {"total":n,"rows":...,"title":[...]}, with every cell written as a JSON
            // string escaped by JavaScriptStringEncode. rows is an array when multRow is true or
            // the count is not 1. With multRow false and exactly one row, it is a bare object.
            StringBuilder jsonBuilder = new StringBuilder();
            jsonBuilder.Append("{\"total\"");
            jsonBuilder.Append(":");
            jsonBuilder.Append(dt.Rows.Count);
            jsonBuilder.Append(",\"rows\":");

            if (dt.Rows.Count != 1 | multRow)
                jsonBuilder.Append("[");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                jsonBuilder.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    jsonBuilder.Append("\"");
                    jsonBuilder.Append(dt.Columns[j].ColumnName);
                    jsonBuilder.Append("\":\"");
                    // A column named RQ keeps only the text before the first space, so a date-time
                    // string loses its time part.
                    if (dt.Columns[j].ColumnName == "RQ")
                    {
                        jsonBuilder.Append(HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString().Split(' ')[0]));
                    }
                    else
                    {
                        jsonBuilder.Append(HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString()));
                    }
                    jsonBuilder.Append("\",");
                }
                jsonBuilder.Remove(jsonBuilder.Length - 1, 1);
                jsonBuilder.Append("},");
            }

            // With no rows, only "[" was written, so there is no comma to remove and rows becomes
            // [].
            if (dt.Rows.Count > 0)
            {
                jsonBuilder.Remove(jsonBuilder.Length - 1, 1);
            }
            if (dt.Rows.Count != 1 | multRow)
            {
                jsonBuilder.Append("],");
            }
            else
            {

                jsonBuilder.Append(",");
            }

            jsonBuilder.Append("\"title");
            jsonBuilder.Append("\":[");
            //此处为补充第一行为checkbox，方便浏览器端进行选择
            jsonBuilder.Append("{\"title\": \"\", \"field\":\"ck\",\"checkbox\":\"true\"},");
            for (int k = 0; k < dt.Columns.Count; k++)
            {
                jsonBuilder.Append("{");
                jsonBuilder.Append("\"field");
                jsonBuilder.Append("\":\"");
                jsonBuilder.Append(dt.Columns[k].ColumnName);
                jsonBuilder.Append("\",");
                jsonBuilder.Append("\"title");
                jsonBuilder.Append("\":\"");
                // Each title comes from getStrColumnName, so a column with no mapping gets an
                // empty title.
                jsonBuilder.Append(getStrColumnName(dt.Columns[k].ColumnName));
                jsonBuilder.Append("\"");
                jsonBuilder.Append("},");
            }
            // Together these three steps only drop the last comma of the title list: remove one
            // character, append "},", then remove those two characters again.
            jsonBuilder.Remove(jsonBuilder.Length - 1, 1);
            jsonBuilder.Append("},");
            jsonBuilder.Remove(jsonBuilder.Length - 2, 2);
            jsonBuilder.Append("]");
            jsonBuilder.Append("}");

            return jsonBuilder.ToString();
        }
        /// <summary>
        /// Returns field_name for the row whose field_text equals the column name. No match, or a
        /// quote in the name that breaks the filter, throws, and the catch turns that into an empty
        /// string.
        /// </summary>
        private string getStrColumnName(string strName)
        {
            try
            {
                string getStrName = dtFieldName.Select("field_text='" + strName + "'")[0]["field_name"].ToString();
                return getStrName;
            }
            catch(Exception)
            {
                return "";
            }
        }
    }
}
