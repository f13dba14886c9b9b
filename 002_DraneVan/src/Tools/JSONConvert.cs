/*
 * Builds JSON text for DataTables by joining fragments, and parses a JSON array of flat objects
 * back into a table. The shared JavaScriptSerializer only quotes and escapes single strings.
 * DataTableToJsonList is the core writer. ToJson wraps its output as a named property, and
 * DataTableToDataGridJson wraps it with a row count and a column title list. Every cell goes out
 * as a JSON string and every parsed column comes back typed as string, so numbers and dates lose
 * their types in both directions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web.Script.Serialization;

namespace DraneVan.Tools
{
    /// <summary>
    /// DataTable与JSON之间的转换
    /// </summary>
    public class JSONConvert
    {
        private static readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

        /// <summary>
        /// "name":[{row},...]，调用方在外面加大括号
        /// </summary>
        public static string ToJson(DataTable dt, string name)
        {
            // The result is a property, not a document: name "t" with one row gives
            // "t":[{"a":"1"}], which only parses once the caller puts braces around it.
            return serializer.Serialize(name) + ":[" + DataTableToJsonList(dt) + "]";
        }

        /// <summary>
        /// 各行对象以逗号连接，调用方加方括号
        /// </summary>
        public static string DataTableToJsonList(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A comma goes before every row but the first, so an empty table yields an empty
                // string and the callers' brackets turn it into [].
                if (i > 0) sb.Append(",");
                sb.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (j > 0) sb.Append(",");
                    sb.Append(serializer.Serialize(dt.Columns[j].ColumnName)).Append(":");
                    // Each cell goes through ToString, so a DBNull cell is written as "" and a
                    // number as its current-culture text.
                    sb.Append(serializer.Serialize(dt.Rows[i][j].ToString()));
                }
                sb.Append("}");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 表格（datagrid）JSON：{"total":n,"rows":[...],"title":[{"field":..,"title":..}]}
        /// </summary>
        public static string DataTableToDataGridJson(DataTable dt, bool multRow)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{\"total\":").Append(dt.Rows.Count).Append(",\"rows\":");
            // This is a non-short-circuit OR of two bools. Exactly one row with multRow false
            // leaves rows as a bare object, as in {"total":1,"rows":{...}}, while 0 or 2 or more
            // rows always get brackets.
            bool asArray = dt.Rows.Count != 1 | multRow;
            sb.Append(asArray ? "[" : "").Append(DataTableToJsonList(dt)).Append(asArray ? "]" : "");
            sb.Append(",\"title\":[");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                if (j > 0) sb.Append(",");
                string name = serializer.Serialize(dt.Columns[j].ColumnName);
                sb.Append("{\"field\":").Append(name).Append(",\"title\":").Append(name).Append("}");
            }
            sb.Append("]}");
            return sb.ToString();
        }

        /// <summary>
        /// JSON数组（每项为扁平对象）转为字符串列的DataTable
        /// </summary>
        public static DataTable JsonToDatatable(string json)
        {
            DataTable dt = new DataTable();
            if (string.IsNullOrWhiteSpace(json))
            {
                return dt;
            }
            // A top-level value that is not an array, or an item that is not an object, makes a
            // cast throw instead of returning a partial table.
            foreach (object item in (object[])serializer.DeserializeObject(json))
            {
                Dictionary<string, object> row = (Dictionary<string, object>)item;
                foreach (string key in row.Keys)
                {
                    // Columns are the union of keys in first-seen order, and a row that lacks a
                    // key keeps that cell DBNull.
                    if (!dt.Columns.Contains(key)) dt.Columns.Add(key, typeof(string));
                }
                DataRow dr = dt.NewRow();
                foreach (KeyValuePair<string, object> kv in row)
                {
                    // A JSON null becomes an empty string, and numbers are written in invariant
                    // culture.
                    dr[kv.Key] = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }
}
