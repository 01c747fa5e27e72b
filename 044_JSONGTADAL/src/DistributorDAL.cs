/*
 * Keeps one Distributor row per LocalId in the user database, holding a refresh token, an access
 * token and a user name. DeleteToken and GetToken address a row by LocalId. ModifyDistributor
 * checks inside one transaction whether the row exists and then updates or inserts it. Every
 * method reports database errors through StaticConfiguration.DatabaseShowMessage and rethrows
 * them.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL
{
    public class DistributorDAL : IDistributorDAL
    {
        /// <summary>
        /// Returns true only when a row with that LocalId was actually deleted.
        /// </summary>
        public bool DeleteToken(int loaclId)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(Connections.MainDB))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand("Delete from Distributor where LocalId=" + loaclId, conn))
                    {
                        return command.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                StaticConfiguration.DatabaseShowMessage(ex.Message, Connections.MainDB); throw;
            }
        }

        /// <summary>
        /// When no row matches, the result is a new Distributor with its fields unset rather than
        /// null. Callers must inspect its fields to tell a miss from a hit.
        /// </summary>
        public Distributor GetToken(int localId)
        {
            try
            {
                using (DataTable dt = SqliteHelper.ExecuteDataTable(Connections.MainDB, CommandType.Text, string.Format("select LocalId,refresh_token,access_token,user_name from Distributor where LocalId={0}", localId)))
                {
                    Distributor token = new Distributor();
                    if (dt.Rows.Count > 0)
                    {
                        // Only the first row is read. The lookups of Refresh_token and
                        // Access_token still find the lower-case columns of the SELECT, because
                        // DataRow column names fall back to case-insensitive matching.
                        token.LocalId = dt.Rows[0]["LocalId"].ToInt32(0);
                        token.Refresh_token = dt.Rows[0]["Refresh_token"].ToString();
                        token.Access_token = dt.Rows[0]["Access_token"].ToString();
                        token.DRPUserName = dt.Rows[0]["user_name"].ToString();
                    }
                    return token;
                }
            }
            catch (Exception ex)
            {
                StaticConfiguration.DatabaseShowMessage(ex.Message, Connections.MainDB); throw;
            }
        }
        public bool ModifyDistributor(Distributor entity)
        {
            // Stays false unless the update or insert changes a row and reaches the commit.
            bool result = false;
            using (SQLiteConnection conn = new SQLiteConnection(Connections.MainDB))
            {
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand("select localId from Distributor where localId=@localId", conn, tran))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@localId", entity.LocalId));
                            // The existence check reuses this command, so its @localId parameter
                            // stays bound and the later update or insert also targets
                            // entity.LocalId.
                            int localId = cmd.ExecuteScalar().ToInt32(0);

                            // These parameters are added after the lookup has run, so only the
                            // following update or insert uses them.
                            cmd.Parameters.Add(new SQLiteParameter("@rtoken", entity.Refresh_token));
                            cmd.Parameters.Add(new SQLiteParameter("@atoken", entity.Access_token));
                            cmd.Parameters.Add(new SQLiteParameter("@user_name", entity.DRPUserName));
                            // A lookup result above zero picks the update. Otherwise the insert
                            // runs, so a stored LocalId 7 is updated and a missing one is inserted
                            // as 7.
                            if (localId > 0)//update
                            {
                                cmd.CommandText = "update Distributor set Refresh_token=@rtoken,Access_token=@atoken,user_name=@user_name where localId=@localId";
                            }
                            else
                            {
                                cmd.CommandText = "insert into Distributor(LocalId,refresh_token,access_token,user_name) values(@localId,@rtoken,@atoken,@user_name)";
                            }

                            result = cmd.ExecuteNonQuery() > 0;
                            // The lookup and the write share one transaction, and a failure in
                            // either rolls both back through the catch.
                            tran.Commit();
                        }
                    }
                    catch (Exception ex)
                    {
                        tran.Rollback();
                        StaticConfiguration.DatabaseShowMessage(ex.Message, conn.ConnectionString); throw;
                    }
                    finally
                    {
                        conn.Close();                    
                    }
                }
            }
            return result;
        }
    }
}
