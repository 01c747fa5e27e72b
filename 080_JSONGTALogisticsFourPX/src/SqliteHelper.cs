/*
 * Wraps System.Data.SQLite calls in static helpers that each create a command, attach connection,
 * optional transaction, command type, text and parameters through PrepareCommand, execute it and
 * then clear the parameter collection. Overloads taking a connection string open their own
 * connection, while those taking a connection or transaction run on the caller's and leave it
 * open. ExecuteReader hands back a reader tied to its connection, ExecuteDataSet fills an
 * in-memory DataSet, and a process-wide table stores parameter arrays by key and returns copies of
 * them.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections;

namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// SqliteHelper 数据访问SQLite helper类.
    /// </summary>
    public abstract class SqliteHelper
    {
        public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            // The using block disposes the connection even when execution throws; on success it is
            // also closed explicitly.
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                int val = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.Dispose();
                conn.Close();
                return val;
            }
        }
        public static int ExecuteNonQuery(SQLiteConnection connection, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {

            SQLiteCommand cmd = new SQLiteCommand();

            PrepareCommand(cmd, connection, null, cmdType, cmdText, commandParameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }
        /// <summary>
        /// Runs on the transaction's connection and enlists the command in it; committing or
        /// rolling back is left to the caller.
        /// </summary>
        public static int ExecuteNonQuery(SQLiteTransaction trans, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {

            SQLiteCommand cmd = new SQLiteCommand();
            PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, commandParameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }
        public static SQLiteDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            SQLiteConnection conn = new SQLiteConnection(connectionString);
            try
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                // CloseConnection ties the connection's lifetime to the returned reader, so the
                // caller must close or dispose the reader to release it; on failure the connection
                // is closed here before rethrowing.
                SQLiteDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();

                return rdr;
            }
            catch
            {
                conn.Close();
                throw;
            }
        }
        public static DataSet ExecuteDataSet(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            SQLiteConnection conn = new SQLiteConnection(connectionString);
            try
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                DataSet ds = new DataSet();
                SQLiteDataAdapter sda = new SQLiteDataAdapter();
                sda.SelectCommand = cmd;
                // Fill loads each result set as its own table, so a single SELECT lands in
                // Tables[0], which is the table SQLiteDAL reads.
                sda.Fill(ds);
                cmd.Parameters.Clear();
                return ds;
            }
            catch
            {
                conn.Close();
                throw;
            }
        }
        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
        }
        public static object ExecuteScalar(SQLiteConnection connection, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            PrepareCommand(cmd, connection, null, cmdType, cmdText, commandParameters);
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }
        /// <summary>
        /// Synchronized wrapper around a Hashtable that maps cache keys to parameter arrays, so
        /// concurrent writes are serialized; it lives for the whole process.
        /// </summary>
        private static Hashtable parmCache = Hashtable.Synchronized(new Hashtable());
        public static void CacheParameters(string cacheKey, params SQLiteParameter[] commandParameters)
        {
            // A later call with the same key replaces the stored entry; the array passed in is
            // what gets stored.
            parmCache[cacheKey] = commandParameters;
        }
        public static SQLiteParameter[] GetCachedParameters(string cacheKey)
        {
            // Unknown keys give null. Each cached parameter is cloned so callers can set values on
            // the copies without changing the stored ones; a cached array of three parameters
            // yields three new parameter objects.
            SQLiteParameter[] cachedParms = (SQLiteParameter[])parmCache[cacheKey];

            if (cachedParms == null)
                return null;

            SQLiteParameter[] clonedParms = new SQLiteParameter[cachedParms.Length];
            for (int i = 0, j = cachedParms.Length; i < j; i++)
                clonedParms[i] = (SQLiteParameter)((ICloneable)cachedParms[i]).Clone();

            return clonedParms;
        }
        /// <summary>
        /// 构造一个Command选项
        /// </summary>
        /// <param name="cmd">sqlcommand命令</param>
        /// <param name="conn">sql连接</param>
        /// <param name="trans">sqltransaction事务(如果有的话)</param>
        /// <param name="cmdType">命令类型(存储过程,命令行等)</param>
        /// <param name="cmdText">执行命令行语句</param>
        /// <param name="cmdParms">执行命令语句所需要的参数</param>
        private static void PrepareCommand(SQLiteCommand cmd, SQLiteConnection conn, SQLiteTransaction trans, CommandType cmdType, string cmdText, SQLiteParameter[] cmdParms)
        {

            // Opens the connection only when it is not already open, so a caller's open connection
            // is reused as it is; a null trans leaves the command outside any transaction, and a
            // null cmdParms adds no parameters.
            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();
            cmd.Connection = conn;
            cmd.CommandText = cmdText;
            if (trans != null)
                cmd.Transaction = trans;
            cmd.CommandType = cmdType;
            if (cmdParms != null)
            {
                foreach (SQLiteParameter parm in cmdParms)
                    cmd.Parameters.Add(parm);
            }
        }
    }
}
