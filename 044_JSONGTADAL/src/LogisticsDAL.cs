/*
 * Reads every row of the LogisticsNumbers table from the logistics SQLite database and returns
 * them as LogisticsNumber objects through the ILogisticsDAL contract. Each call opens and closes
 * its own connection, so calls share no state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Entity;
using JSON.GTA.IDAL;
using JSON.GTA.Security;
using System.Data.SQLite;

namespace JSON.GTA.DAL
{
    public class LogisticsDAL : ILogisticsDAL
    {
        /// <summary>
        /// Query logistics number list including usable and unusable
        /// </summary>
        /// <returns></returns>
        public List<LogisticsNumber> QueryNumberList()
        {
            using (SQLiteConnection conn = new SQLiteConnection(JSON.GTA.Entity.DatabaseInfo.LogisticsDB.ConnectionString))
            {
                conn.Open();

                try
                {
                    List<LogisticsNumber> list = new List<LogisticsNumber>();

                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        // With no where clause, used and unused numbers both come back, and with
                        // no order by, rows arrive in whatever order SQLite returns.
                        cmd.CommandText = "select * from LogisticsNumbers";
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Columns are read by name, so renaming a table column breaks this
                                // line.
                                list.Add(new LogisticsNumber(reader.GetString("Number"), reader.GetByte("NumberType", 1), reader.GetBoolean("IsUsed", true), reader.GetString("AccountId"), reader.GetString("AccountName"), reader.GetString("AccountAddress"), reader.GetString("ReturnPostOffice")));
                            }

                        }
                    }
                    return list;
                }
                finally
                {
                    // Runs even when reading throws, so the connection is closed before the using
                    // block disposes it.
                    conn.Close();
                }
            }
        }
    }
}
