/*
 * Returns a JSON grid of menu price rows for a posted par value that names a table and an optional
 * column filter. Page_Load routes both actions it checks to getData. getData builds a select with
 * fixed Chinese column aliases, accepts the table and filter column only if they match the
 * isIdentifier pattern, and binds each filter value as a parameter. DataTableToJson then shapes
 * the result, using the aliases as the column titles.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using MySql.Data;
using System.Data;
using DraneVan.Tools;
using System.Web;
using System.Web.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace DraneVan.Pages.Z_System
{
    public class buy : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["action"] == "getDataGrid")
            {
                Response.Write(getData(Request.Form["par"]));
                Response.End();
            }
            // activeOrderNo is answered with the same grid data as getDataGrid.
            if (Request["action"] == "activeOrderNo")
            {
                Response.Write(getData(Request.Form["par"]));
                Response.End();
            }
        }
        private string getData(string strPar)
        {
            
            // par has the form table@column~v1,v2. For example, "system_menu@Menu_ID~a,'b'"
            // filters with Menu_ID in(@p0,@p1), bound to a and b once spaces and quotes are
            // trimmed. A null par throws here, before the try block.
            string[] para = strPar.Split('@');
            string sql = "select Menu_ID as 功能编号,Menu_Name as 功能名称,MDJG as 买断价格,CSJG as 单次价格,BNJG as 包时价格 from ";
            DataTable dt;
            string reString;
            List<MySqlParameter> parms = new List<MySqlParameter>();
            try
            {
                string strTable = para[0];
                string[] strWhere = para[1].Split('~');
                // A table name that fails the pattern is replaced by an empty string, leaving
                // nothing after "from".
                if (!isIdentifier(strTable))
                {
                    strTable = "";
                }
                // An empty column or value part adds only the table. If the column fails the
                // pattern, neither branch runs, so not even the table name is appended.
                if (strWhere[0] == "" || strWhere[1] == "")
                {
                    sql += strTable;
                }
                else if (isIdentifier(strWhere[0]))
                {
                    sql = sql + strTable + " where ";
                    sql = sql + strWhere[0] + " in(";
                    string[] values = strWhere[1].Split(',');
                    string[] names = new string[values.Length];
                    for (int k = 0; k < values.Length; k++)
                    {
                        names[k] = "@p" + k;
                        parms.Add(new MySqlParameter(names[k], values[k].Trim().Trim('\'', '"')));
                    }
                    sql = sql + string.Join(",", names) + ")";
                }
                
            }
            catch (Exception)
            { 
                
            }

            // Runs even when parsing threw, for example when par lacks "@" or "~", and then uses
            // whatever SQL had been built by that point. ExecuteDataTable rethrows any query
            // error.
            dt = MySQLHelper.ExecuteDataTable(sql, CommandType.Text, parms.ToArray());
            reString = DataTableToJson(dt, true);
            return reString;
        }
        /// <summary>
        /// Accepts letters, digits, underscore and dot, so a dotted name such as db.table passes,
        /// while null and empty strings fail.
        /// </summary>
        private static bool isIdentifier(string name)
        {
            return name != null && Regex.IsMatch(name, @"^[A-Za-z0-9_\.]+$");
        }
        //将DataTable转换为Json格式
        public string DataTableToJson(DataTable dt, Boolean multRow)
        {
            // Builds {"total":n,"rows":...,"title":[...]}, with the same rule for when rows is an
            // array. Cell values are written as raw text between quotes, and each title repeats
            // the column name and is marked sortable.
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
                    if (dt.Columns[j].ColumnName == "RQ")
                    {
                        jsonBuilder.Append(dt.Rows[i][j].ToString().Split(' ')[0]);
                    }
                    else
                    {
                        jsonBuilder.Append(dt.Rows[i][j].ToString());
                    }
                    jsonBuilder.Append("\",");
                }
                jsonBuilder.Remove(jsonBuilder.Length - 1, 1);
                jsonBuilder.Append("},");
            }

            if (dt.Rows.Count>0)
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
            for (int k = 0; k < dt.Columns.Count; k++)
            {
                jsonBuilder.Append("{");
                jsonBuilder.Append("\"field");
                jsonBuilder.Append("\":\"");
                jsonBuilder.Append(dt.Columns[k].ColumnName);
                jsonBuilder.Append("\",");
                jsonBuilder.Append("\"title");
                jsonBuilder.Append("\":\"");
                jsonBuilder.Append(dt.Columns[k].ColumnName + "\"");
                jsonBuilder.Append(",\"sortable\":\"true\"");
                jsonBuilder.Append("},");
            }
            // The net effect of these three steps is to drop the last comma of the title list.
            jsonBuilder.Remove(jsonBuilder.Length - 1, 1);
            jsonBuilder.Append("},");
            jsonBuilder.Remove(jsonBuilder.Length - 2, 2);
            jsonBuilder.Append("]");
            jsonBuilder.Append("}");

            return jsonBuilder.ToString();
        }


    }
}
