/*
 * Static wrappers over System.Data.SQLite that each run one SQL command and return the affected
 * rows, a DataSet, a DataTable or a scalar. The connection-string overloads open a new connection
 * for each call and close it before returning, so calls share no connection state. The transaction
 * overloads run on the transaction's existing connection and leave opening, committing and closing
 * to the caller. Every variant builds its command through CreateCommand, which binds the
 * parameters and turns null values into DBNull.
 */
using System;
using System.Data;
using System.Data.SQLite;

using JSON.GTA.Exceptions;


namespace JSON.GTA.DAL
{
    /// <summary>
    /// Declared abstract and holding only static members, so it is used through the type name and
    /// never instantiated.
    /// </summary>
    public abstract class SqliteHelper
    {
        /// <summary>
        /// 执行查询，并返回影响的行数
        /// </summary>
        /// <param name="connectionString">Connection Sqlite数据库连接</param>
        /// <param name="cmdType">SQLiteCommand command类型</param>
        /// <param name="cmdText">存储过程名称或者Sql命令语句</param>
        /// <param name="commandParameters">Sqlite参数列表</param>
        /// <returns>返回影响的行数</returns>
        public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // The using block disposes the connection even if Open throws; the try/finally below
            // closes it whether the command succeeds or fails, and exceptions reach the caller
            // unchanged.
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = CreateCommand(conn, null, cmdType, cmdText, commandParameters))
                    {
                        // The count of changed rows is returned as is; callers in User compare it
                        // with zero to report success.
                        int val = cmd.ExecuteNonQuery();
                        return val;
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// 执行查询，并返回影响的行数
        /// </summary>
        /// <param name="transaction">事务管理</param>
        /// <param name="cmdType">SQLiteCommand command类型</param>
        /// <param name="cmdText">存储过程名称或者Sql命令语句</param>
        /// <param name="commandParameters">Sqlite参数列表</param>
        /// <returns>返回影响的行数</returns>
        public static int ExecuteNonQuery(SQLiteTransaction transaction, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // Uses transaction.Connection, so that connection must still be open; nothing is
            // opened or closed here, and a null transaction throws before any command is built.
            using (SQLiteCommand cmd = CreateCommand(transaction.Connection, transaction, cmdType, cmdText, commandParameters))
            {
                int val = cmd.ExecuteNonQuery();
                return val;
            }
        }

        /// <summary>
        ///  执行查询，并返回结果集
        /// </summary>
        /// <param name="connectionString">Connection Sqlite数据库连接</param>
        /// <param name="cmdType">SQLiteCommand command类型</param>
        /// <param name="cmdText">存储过程名称或者Sql命令语句</param>
        /// <param name="commandParameters">Sqlite参数列表</param>
        /// <returns>返回DataSet</returns>
        public static DataSet ExecuteDataSet(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = CreateCommand(conn, null, cmdType, cmdText, commandParameters))
                    {
                        DataSet ds = new DataSet();
                        // The adapter fills the DataSet with one table for each result set the
                        // command text produces.
                        new SQLiteDataAdapter { SelectCommand = cmd }.Fill(ds);
                        // Clearing detaches the caller's parameter objects from this command once
                        // the fill is done.
                        cmd.Parameters.Clear();
                        return ds;
                    }
                }
                finally { conn.Close(); }
            }
        }

        /// <summary>
        /// 执行查询，并返回结果集
        /// </summary>
        /// <param name="connectionString">Connection Sqlite数据库连接</param>
        /// <param name="cmdType">SQLiteCommand command类型</param>
        /// <param name="cmdText">存储过程名称或者Sql命令语句</param>
        /// <param name="commandParameters">Sqlite参数列表</param>
        /// <returns>返回DataTable</returns>
        public static DataTable ExecuteDataTable(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = CreateCommand(conn, null, cmdType, cmdText, commandParameters))
                    {
                        DataTable dt = new DataTable();
                        // Filling a DataTable loads only the first result set of the command text.
                        new SQLiteDataAdapter { SelectCommand = cmd }.Fill(dt);
                        return dt;
                    }
                }
                finally {  conn.Close(); }
            }
        }

        /// <summary>
        /// 执行查询，返回结果集的第一行第一列     
        /// </summary>
        /// <param name="connectionString">Connection Sqlite数据库连接</param>
        /// <param name="cmdType">SQLiteCommand command类型</param>
        /// <param name="cmdText">存储过程名称或者Sql命令语句</param>
        /// <param name="commandParameters">Sqlite参数列表</param>
        /// <returns>返回第一行第一列的值</returns>
        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = CreateCommand(conn, null, cmdType, cmdText, commandParameters))
                    {
                        // Returns the first column of the first row: null when the query yields no
                        // rows, and DBNull.Value when that cell is NULL. GetShopSettings and
                        // GetLastLoginShop test for these cases.
                        object val = cmd.ExecuteScalar();
                        return val;
                    }
                }
                finally { conn.Close(); }
            }
        }

        /// <summary>
        /// 执行查询，返回结果集的第一行第一列     
        /// </summary>
        /// <param name="transaction">事务管理</param>
        /// <param name="cmdType">SQLiteCommand command类型</param>
        /// <param name="cmdText">存储过程名称或者Sql命令语句</param>
        /// <param name="commandParameters">Sqlite参数列表</param>
        /// <returns>返回第一行第一列的值</returns>
        public static object ExecuteScalar(SQLiteTransaction transaction, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // Same as the connection-string overload, but runs inside the caller's transaction and
            // clears the parameters afterwards so they are detached from this command.
            using (SQLiteCommand cmd = CreateCommand(transaction.Connection, transaction, cmdType, cmdText, commandParameters))
            {
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
        }


        /// <summary>
        /// 创建SQLiteCommand对象
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="trans">事务管理</param>
        /// <param name="cmdType">command类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数集</param>
        /// <returns>返回SQLiteCommand</returns>
        public static SQLiteCommand CreateCommand(SQLiteConnection conn, SQLiteTransaction trans, CommandType cmdType, string cmdText, params SQLiteParameter[] cmdParms)
        {
            // The command is only created on the given connection and is not opened here, so conn
            // must already be open before the command runs.
            SQLiteCommand cmd = conn.CreateCommand();
            cmd.CommandText = cmdText;
            // Attaching the transaction makes the command take part in a transaction that is
            // pending on the same connection.
            if (trans != null) cmd.Transaction = trans;

            cmd.CommandType = cmdType;
            // The params array is null only when a caller passes null explicitly; when no
            // parameters are given it arrives empty and the loop does nothing.
            if (cmdParms != null)
            {
                foreach (SQLiteParameter parm in cmdParms)
                {
                    // Changes the caller's parameter object: a null Value becomes DBNull.Value, so
                    // the column is written as SQL NULL. For example, a LOCAL_USER with a null
                    // USER_PASSWORD is stored with a NULL password.
                    if (parm.Value == null) parm.Value = DBNull.Value;
                    cmd.Parameters.Add(parm);
                }
            }

            return cmd;
        }
    }
}
