/*
 * Reads and updates the Countries table of the user database, reached through Connections.MainDB.
 * GetCountryCodes turns each row into a CountryCode. UpdateCountryCode rewrites all editable
 * columns of one country found by its SmtCode. Errors are shown through
 * StaticConfiguration.DatabaseShowMessage and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL
{
    public class CountryCodeDAL : ICountryCodeDAL
    {
        /// <summary>
        /// Created together with the type, so CreateInstance finds it already set and returns this
        /// same object on every call.
        /// </summary>
        private static CountryCodeDAL _instance = new CountryCodeDAL();

        public static CountryCodeDAL CreateInstance()
        {
            lock (_instance)
            {
                if (_instance == null)
                {
                    _instance = new CountryCodeDAL();
                }

                return _instance;
            }
        }

        public IList<CountryCode> GetCountryCodes()
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connections.MainDB))
            {
                conn.Open();
                try
                {
                    // The column order of this SELECT list fixes the ordinals read below, so
                    // reordering it would shift every CountryCode argument.
                    using (SQLiteCommand command = SqliteHelper.CreateCommand(conn, null, CommandType.Text, "select [SmtCode],[EnName],[CnName],[EmsCode],[EmsNormalPartition],[EmsRegisteredPartition] from [Countries]"))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            var countries = new List<CountryCode>();
                            while (reader.Read())
                            {
                                // The two partition columns are read as 64-bit integers and
                                // narrowed to int, and each becomes null when its column is NULL.
                                countries.Add(new CountryCode(reader.GetString(0), reader.GetString(1), reader.GetString(2),
                                    reader.GetString(3), reader.IsDBNull(4) ? (int?)null : (int)reader.GetInt64(4), reader.IsDBNull(5) ? (int?)null : (int)reader.GetInt64(5)));
                            }

                            return countries;
                        }
                    }
                }
                catch (Exception err)
                {
                    StaticConfiguration.DatabaseShowMessage(err.Message, conn.ConnectionString);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns true when a row with the given SmtCode was updated and false when none exists.
        /// An unknown code is not inserted.
        /// </summary>
        public bool UpdateCountryCode(CountryCode country)
        {
            try
            {
                string sql = "UPDATE Countries SET EnName=@EnName,CnName=@CnName,EmsCode=@EmsCode,EmsNormalPartition=@EmsNormalPartition,EmsRegisteredPartition=@EmsRegisteredPartition WHERE SmtCode=@SmtCode;";
                var param = new[]
                {
                    new SQLiteParameter("@EnName", DbType.String, 100) { Value=country.EnName },
                    new SQLiteParameter("@CnName", DbType.String, 100) { Value=country.CnName },
                    new SQLiteParameter("@EmsCode", DbType.String, 5) { Value=country.EmsCode },
                    new SQLiteParameter("@EmsNormalPartition", DbType.Int32) { Value=country.EmsNormalPartition },
                    new SQLiteParameter("@EmsRegisteredPartition", DbType.Int32) { Value=country.EmsRegisteredPartition },
                    new SQLiteParameter("@SmtCode", DbType.String, 5) { Value=country.Code }
                };

                // The parameter sizes of 100 and 5 are passed with each value, and SmtCode is the
                // only column used to find the row.
                return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, sql, param) > 0;
            }
            catch (Exception err)
            {
                StaticConfiguration.DatabaseShowMessage(err.Message, Connections.MainDB);
                throw err;
            }
        }
    }
}
