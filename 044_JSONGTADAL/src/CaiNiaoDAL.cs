/*
 * Reads and writes the CaiNiaoAccount table in the CaiNiao SQLite database, using the connection
 * string held by DatabaseInfo. GetCaiNiaoAccount returns only accounts whose expiry lies more than
 * eight hours ahead. SaveCaiNiaoAccount writes a whole array inside one transaction. Both report a
 * database error through StaticConfiguration.DatabaseShowMessage and then rethrow it, so callers
 * still get the exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Entity.CaiNiao;
using System.Data.SQLite;
using System.Data;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL
{
    public class CaiNiaoDAL : ICaiNiaoDAL
    {
        /// <summary>
        /// Returns an empty array when the table has no rows or no row passes the expiry filter,
        /// never null.
        /// </summary>
        public CaiNiaoAccount[] GetCaiNiaoAccount()
        {
            try
            {
                using (DataSet ds = SqliteHelper.ExecuteDataSet(DatabaseInfo.CaiNiaoDB.ConnectionString, CommandType.Text, "select * from CaiNiaoAccount"))
                {
                    List<CaiNiaoAccount> Accounts = new List<CaiNiaoAccount>();
                    DataTable dt = ds.Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            CaiNiaoAccount account = new CaiNiaoAccount();
                            account.AccessToken = dr.GetString("AccessToken");
                            account.ApiId = dr.GetString("ApiId");
                            account.CnAccount = dr.GetString("CnAccount");
                            account.ExpireDate = dr.GetValue<DateTime>("ExpireDate");
                            account.GrantBy = dr.GetString("GrantBy");
                            // Keeps an account only if it expires later than eight hours from the
                            // current local time. At 10:00, an account expiring at 17:00 is
                            // dropped and one expiring at 19:00 is kept.
                            if (account.ExpireDate > DateTime.Now.AddHours(8))
                            {
                                Accounts.Add(account);
                            }
                        }
                    }
                    return Accounts.ToArray();
                }
            }
            catch (Exception ex)
            {
                StaticConfiguration.DatabaseShowMessage(ex.Message, DatabaseInfo.CaiNiaoDB.ConnectionString);
                throw;
            }
        }

        /// <summary>
        /// Writes every account in one transaction, so either all rows are stored or, after a
        /// failing statement, none are. An empty array commits nothing and still returns true.
        /// </summary>
        public bool SaveCaiNiaoAccount(CaiNiaoAccount[] accounts)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DatabaseInfo.CaiNiaoDB.ConnectionString))
            {
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    try
                    {
                        // REPLACE inserts a new row, or deletes an old row that collides on a
                        // unique key of the table and inserts this one. Saving the same account
                        // twice therefore does not fail on that key.
                        string sql = "replace into CaiNiaoAccount(GrantBy,CnAccount,ApiId,ExpireDate,AccessToken) values(@GrantBy,@CnAccount,@ApiId,@ExpireDate,@AccessToken)";
                        foreach (CaiNiaoAccount account in accounts)
                        {
                            // Each per-account command is bound to the transaction, so every
                            // ExecuteNonQuery shares the same commit or rollback.
                            using (SQLiteCommand command = new SQLiteCommand(sql, tran.Connection, tran))
                            {
                                command.Parameters.AddWithValue("@GrantBy", account.GrantBy);
                                command.Parameters.AddWithValue("@CnAccount", account.CnAccount);
                                command.Parameters.AddWithValue("@ApiId", account.ApiId);
                                command.Parameters.AddWithValue("@ExpireDate", account.ExpireDate);
                                command.Parameters.AddWithValue("@AccessToken", account.AccessToken);
                                command.CommandType = CommandType.Text;
                                command.ExecuteNonQuery();
                            }
                        }

                        tran.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        tran.Rollback();
                        StaticConfiguration.DatabaseShowMessage(ex.Message, conn.ConnectionString);
                        throw ex;
                    }
                }
            }
        }
    }
}
