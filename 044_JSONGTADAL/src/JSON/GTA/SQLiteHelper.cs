using System;
using System.Data;
using System.Data.SQLite;

namespace JSON.GTA
{
    /// <summary>
    /// The SQLiteHelper class is intended to encapsulate high performance, 
    /// scalable best practices for common uses of System.Data.SQLite.
    /// </summary>
    public static partial class SqliteHelper
    {
        /// <summary>
        /// Execute a SQLiteCommand (that returns no resultset) against the database specified in the connection string 
        /// using the provided parameters.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  int result = ExecuteNonQuery(connString, CommandType.Text, "delete from Orders where ProdId=@prodid", new SQLiteParameter("@prodid", 24));
        /// </remarks>
        /// <param name="connectionString">a valid connection string for a SQLiteConnection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="cmdText">the stored procedure name or T-SQL command</param>
        /// <param name="commandParameters">an array of SQLiteParamters used to execute the command</param>
        /// <returns>an int representing the number of rows affected by the command</returns>
        public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // Opens and closes its own connection, so each call runs in SQLite's autocommit mode
            // and cannot join a caller's transaction.
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                try
                {
                    // The command is built without a transaction; any parameter whose Value is
                    // null is rewritten to DBNull before binding.
                    using (SQLiteCommand cmd = CreateCommand(conn, null, cmdType, cmdText, commandParameters))
                    {
                        return cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Execute a SQLiteCommand (that returns no resultset) within the given transaction 
        /// using the provided parameters.
        /// </summary>
        /// <param name="transaction">an existing transaction</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="cmdText">the stored procedure name or T-SQL command</param>
        /// <returns>an int representing the number of rows affected by the command</returns>
        public static int ExecuteNonQuery(SQLiteTransaction transaction,
            CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // Runs on the transaction's own connection, so the caller owns commit, rollback and
            // disposal; nothing is committed here.
            using (SQLiteCommand cmd = CreateCommand(transaction.Connection, transaction, cmdType, cmdText, commandParameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Execute a SQLiteCommand (that returns no resultset) against an existing database connection 
        /// using the provided parameters.</summary>
        /// <param name="conn">an existing database connection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="cmdText">the stored procedure name or T-SQL command</param>
        /// <returns>an int representing the number of rows affected by the command</returns>
        public static int ExecuteNonQuery(SQLiteConnection conn, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {

            // The caller must have opened conn already, and it is left open after the call.
            using (SQLiteCommand cmd = CreateCommand(conn, null, cmdType, cmdText, commandParameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same as ExecuteDataSet on an existing connection, but it opens and closes its own
        /// connection. A command text with several statements fills one table per result set.
        /// </summary>
        public static DataSet ExecuteDataSet(string connectionString, CommandType cmdType,
            string cmdText, params SQLiteParameter[] commandParameters)
        {
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = CreateCommand(conn, null, cmdType, cmdText, commandParameters))
                    {
                        var ds = new DataSet();
                        new SQLiteDataAdapter()
                        {
                            SelectCommand = cmd,
                        }.Fill(ds);
                        // Clearing lets the SQLiteParameter objects be reused in another command
                        // once this one is disposed.
                        cmd.Parameters.Clear();
                        return ds;
                    }

                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Execute a SQLiteCommand that returns the results of the command as a DataSet using the supplied CommandType 
        /// and parameters.
        /// </summary>
        /// <param name="connection">an existing database connection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <param name="SQLiteParameter">an array of SQLiteParameter used to execute the command</param>
        /// <returns>the results of the command in a DataSet object</returns>
        public static DataSet ExecuteDataSet(SQLiteConnection connection, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // The connection must already be open and stays open. The parameters stay attached to
            // the disposed command.
            using (SQLiteCommand cmd = CreateCommand(connection, null, cmdType, cmdText, commandParameters))
            {
                var ds = new DataSet();
                new SQLiteDataAdapter()
                {
                    SelectCommand = cmd
                }.Fill(ds);

                return ds;
            }
        }

        /// <summary>
        /// Execute a SQLiteCommand that returns the results of the command as a DataTable using the supplied CommandType 
        /// and parameters.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        /// DataTable docm = ExecuteDataTable(connStr, CommandType.Text, "select * from Account where AccountId=@AccountId", new SQLiteParameter("@AccountId", AccountId));
        /// </remarks>
        /// <param name="connectionString">a valid connection string for a SQLiteConnection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <param name="SQLiteParameter">an array of SQLiteParameter used to execute the command</param>
        /// <returns>the results of the command in a DataTable object</returns>
        public static DataTable ExecuteDataTable(string connectionString, CommandType cmdType,
            string cmdText, params SQLiteParameter[] commandParameters)
        {
            // Only the first result set is loaded into the DataTable, even when cmdText holds
            // several statements.
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = CreateCommand(conn, null, cmdType, cmdText, commandParameters))
                    {
                        DataTable dt = new DataTable();

                        new SQLiteDataAdapter()
                        {
                            SelectCommand = cmd
                        }.Fill(dt);

                        return dt;
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// Execute a SQLiteCommand that returns the results of the command as a DataTable using the supplied CommandType 
        /// and parameters.
        /// </summary>
        /// <param name="connection">an existing database connection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <param name="SQLiteParameter">an array of SQLiteParameters used to execute the command</param>
        /// <returns>the results of the command in a DataTable object</returns>
        public static DataTable ExecuteDataTable(SQLiteConnection connection, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // The connection must already be open and stays open; only the first result set is
            // loaded.
            using (SQLiteCommand cmd = CreateCommand(connection, null, cmdType, cmdText, commandParameters))
            {
                DataTable ds = new DataTable();

                new SQLiteDataAdapter()
                {
                    SelectCommand = cmd
                }.Fill(ds);

                return ds;
            }
        }

        /// <summary>
        /// Execute a SQLiteCommand that returns the first column of the first record against the database specified in the connection string 
        /// using the provided parameters.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  Object obj = ExecuteScalar(connString, CommandType.Text, "select count(*) from Orders where ProdId=@prodid", new SQLiteParameter("@prodid", 24));
        /// </remarks>
        /// <param name="connectionString">a valid connection string for a SQLiteConnection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <param name="SQLiteParameter">an array of SQLiteParameters used to execute the command</param>
        /// <returns>An object that should be converted to the expected type using Convert.To{Type}</returns>
        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // Returns null when the query yields no row, and DBNull when the first column of the
            // first row is SQL NULL, so callers must handle both.
            using (var conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = SqliteHelper.CreateCommand(conn, null, cmdType, cmdText, commandParameters))
                    {
                        return cmd.ExecuteScalar();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Execute a SQLiteCommand that returns the first column of the first record against an existing database connection 
        /// using the provided parameters.
        /// </summary>
        /// <param name="conn">an existing database connection</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <param name="SQLiteParameter">an array of SQLiteParameters used to execute the command</param>
        /// <returns>An object that should be converted to the expected type using Convert.To{Type}</returns>
        public static object ExecuteScalar(SQLiteConnection connection, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            // The connection must already be open and stays open after the call.
            using (SQLiteCommand cmd = SqliteHelper.CreateCommand(connection, null, cmdType, cmdText, commandParameters))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The command is enlisted in the transaction; nothing is committed here.
        /// </summary>
        public static object ExecuteScalar(SQLiteTransaction transaction, CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters)
        {
            using (SQLiteCommand cmd = SqliteHelper.CreateCommand(transaction.Connection, transaction, cmdType, cmdText, commandParameters))
            {
                var result = cmd.ExecuteScalar();
                // Detaches the parameters so the same SQLiteParameter instances can be passed to a
                // later command in this transaction.
                cmd.Parameters.Clear();
                return result;
            }
        }

        #region private utility methods & constructors

        /// <summary>
        /// Creates and prepares a SQLiteCommand object for use based upon the provided parameters
        /// </summary>
        /// <param name="connection">a valid SQLiteConnection object</param>
        /// <param name="commandType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="commandText">the stored procedure name or T-SQL command</param>
        /// <param name="SQLiteParams">an array of SQLiteParameter used to execute the command</param>
        /// <returns>A valid SQLiteCommand object prepared to execute a command</returns>
        public static SQLiteCommand CreateCommand(SQLiteConnection conn,
            SQLiteTransaction trans, CommandType cmdType, string cmdText, params SQLiteParameter[] cmdParms)
        {
            // The caller disposes the returned command. The connection is not opened here, so it
            // must already be open before the command runs.
            var cmd = conn.CreateCommand();
            cmd.CommandText = cmdText;
            if (trans != null)
                cmd.Transaction = trans;
            cmd.CommandType = cmdType;

            // A null array, or an empty params list, adds no parameters.
            if (cmdParms != null)
            {
                foreach (SQLiteParameter parm in cmdParms)
                {
                    // Mutates the caller's parameter object, because a null Value would otherwise
                    // not bind as SQL NULL.
                    if (parm.Value == null)
                        parm.Value = DBNull.Value;
                    cmd.Parameters.Add(parm);
                }
            }

            return cmd;
        }
        #endregion
    }
}
