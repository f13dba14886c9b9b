/*
 * Static helpers that run MySQL commands against the connection string named DBConnectionString.
 * Each call creates its own connection, attaches parameters through PrepareCommand, and closes the
 * connection afterwards. ExecuteNonQuery returns the affected-row count, or -1 on any error. The
 * two query helpers let exceptions propagate and return a filled DataSet or DataTable.
 */
using System;
using System.Data;
using System.Configuration;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Collections;

namespace DraneVan.Tools
{
    public class MySQLHelper
    {
        /// <summary>
        /// Read once, when the class is first used. A missing entry throws at that point, and every
        /// helper then fails.
        /// </summary>
        public static readonly string connectionString = ConfigurationManager.ConnectionStrings["DBConnectionString"].ToString();

        private static Hashtable parmCache = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Opens the connection only if it is not already open. Null values of input parameters
        /// become DBNull.Value, so the provider sends SQL NULL.
        /// </summary>
        private static void PrepareCommand(MySqlCommand cmd, MySqlConnection conn, MySqlTransaction trans, CommandType cmdType, string cmdText, MySqlParameter[] cmdParms)
        {
            if (conn.State != ConnectionState.Open)
                conn.Open();
            cmd.Connection = conn;
            cmd.CommandText = cmdText;
            if (trans != null)
                cmd.Transaction = trans;
            cmd.CommandType = cmdType;

            if (cmdParms != null)
            {
                foreach (MySqlParameter parameter in cmdParms)
                {
                    if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input) &&
                        (parameter.Value == null))
                    {
                        parameter.Value = DBNull.Value;
                    }
                    cmd.Parameters.Add(parameter);
                }
            }
        }
        /// <summary>
        /// Any error, including a failed connection, returns -1 instead of throwing, so callers
        /// testing for &gt; 0 treat a failure like zero rows affected.
        /// </summary>
        public static int ExecuteNonQuery(string cmdText,CommandType cmdType=CommandType.Text, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                try
                {
                    PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                    int val = cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                    return val;
                }
                catch  { 
                    return -1;
                }
            }
        }
        public static DataSet ExecuteDataSet(string cmdText,CommandType cmdType=CommandType.Text, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            MySqlConnection conn = new MySqlConnection(connectionString);
            try
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                MySqlDataAdapter da = new MySqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                da.Fill(ds);
                cmd.Parameters.Clear();
                conn.Close();
                return ds;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// finally closes the connection even if Fill throws. Plain throw keeps the original stack
        /// trace, whereas the throw e in ExecuteDataSet resets it.
        /// </summary>
        public static DataTable ExecuteDataTable(string cmdText, CommandType cmdType = CommandType.Text, params MySqlParameter[] commandParameters)
        {
            MySqlCommand cmd = new MySqlCommand();
            MySqlConnection conn = new MySqlConnection(connectionString);
            try
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                MySqlDataAdapter da = new MySqlDataAdapter();
                da.SelectCommand = cmd;
                DataTable ds = new DataTable();
                da.Fill(ds);
                cmd.Parameters.Clear();
                conn.Close();
                return ds;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
