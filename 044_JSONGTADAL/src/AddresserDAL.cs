/*
 * Reads and writes sender address records in the ADDRESSER table of the main SQLite database,
 * whose connection string is Connections.MainDB. GetAddresserList opens its own connection and
 * maps each row to an Addresser by column position. The write methods go through SqliteHelper.
 * EnsureAddresser sends records whose ID is 0 to Add, which writes the new rowid back into the
 * object, so after either path the object carries a database ID. Reads and ensures show the error
 * text through StaticConfiguration.DatabaseShowMessage and then rethrow, while Delete turns any
 * failure into a false result.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;

namespace JSON.GTA.DAL
{
    public class AddresserDAL : IAddresserDAL
    {
        /// <summary>
        /// Builds a fresh collection on each call from every row of ADDRESSER, in whatever order
        /// SQLite returns them. An empty table gives an empty collection, not null.
        /// </summary>
        public ObservableCollection<Addresser> GetAddresserList()
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connections.MainDB))
            {
                conn.Open();
                try
                {
                    // The reader indexes below depend on this column order: NAME is 1, IS_DEFAULT
                    // is 6, ID is 7 and COMPANY is 14. Reordering or inserting a column in this
                    // select list shifts every mapping.
                    using (SQLiteCommand cmd = SqliteHelper.CreateCommand(conn, null, CommandType.Text, "select ADDRESS,NAME,ZIP,TEL,MOBILE,FAX,IS_DEFAULT,ID,COUNTRY,PROVINCE,CITY,STREET,EMAIL,TRADEMANAGEID,COMPANY from ADDRESSER"))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            ObservableCollection<Addresser> addresserList = new ObservableCollection<Addresser>();
                            while (reader.Read())
                            {
                                Addresser addresser = new Addresser();
                                // Each column is checked against DBNull first, so a NULL in the
                                // database leaves that Addresser property at its default instead
                                // of making Convert throw.
                                if (reader[1] != DBNull.Value)
                                {
                                    addresser.Name = Convert.ToString(reader[1]);
                                }
                                if (reader[2] != DBNull.Value)
                                {
                                    addresser.Zip = Convert.ToString(reader[2]);

                                }
                                if (reader[3] != DBNull.Value)
                                {
                                    addresser.Tel = Convert.ToString(reader[3]);
                                }
                                if (reader[4] != DBNull.Value)
                                {
                                    addresser.Mobile = Convert.ToString(reader[4]);
                                }
                                if (reader[5] != DBNull.Value)
                                {
                                    addresser.Fax = Convert.ToString(reader[5]);
                                }
                                if (reader[6] != DBNull.Value)
                                {
                                    // IS_DEFAULT is stored as a number. Convert.ToBoolean maps 0
                                    // to false and any other value to true.
                                    addresser.IsDefault = Convert.ToBoolean(reader[6]);
                                }
                                if (reader[7] != DBNull.Value)
                                {
                                    // SQLite hands back integers as 64-bit values. Convert.ToInt32
                                    // throws an OverflowException if a stored ID is outside the
                                    // Int32 range.
                                    addresser.ID = Convert.ToInt32(reader[7]);
                                }
                                if (reader[8] != DBNull.Value)
                                {
                                    addresser.Country = Convert.ToString(reader[8]);
                                }
                                if (reader[9] != DBNull.Value)
                                {
                                    addresser.Province = Convert.ToString(reader[9]);
                                }
                                if (reader[9] != DBNull.Value)
                                {
                                    addresser.Province = Convert.ToString(reader[9]);
                                }
                                if (reader[10] != DBNull.Value)
                                {
                                    addresser.City = Convert.ToString(reader[10]);
                                }
                                if (reader[11] != DBNull.Value)
                                {
                                    addresser.Street = Convert.ToString(reader[11]);
                                }
                                if (reader[12] != DBNull.Value)
                                {
                                    addresser.Email = Convert.ToString(reader[12]);
                                }
                                if (reader[13] != DBNull.Value)
                                {
                                    addresser.TrademanageId = Convert.ToString(reader[13]);
                                }
                                if (reader[14] != DBNull.Value)
                                {
                                    addresser.Company = Convert.ToString(reader[14]);
                                }

                                addresserList.Add(addresser);
                            }
                            // Returning here disposes the reader and the command first, and then
                            // the finally block closes the connection.
                            return addresserList;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message passes the connection string along with the error text. The bare
                    // throw keeps the original stack trace for the caller.
                    StaticConfiguration.DatabaseShowMessage(ex.Message, conn.ConnectionString);
                    throw;
                }
                finally
                {
                    // Runs on success and on failure alike. The using block around the connection
                    // also disposes it afterwards.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a new row and copies the generated rowid into addresser.ID. Returns false
        /// without changing the ID if no value comes back.
        /// </summary>
        public bool Add(Addresser addresser)
        {

            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("insert into ADDRESSER(");
                sb.Append("NAME,ZIP,TEL,MOBILE,FAX,COUNTRY,PROVINCE,CITY,STREET,EMAIL,TRADEMANAGEID,COMPANY");
                sb.Append(") values (");
                sb.Append("@NAME,@ZIP,@TEL,@MOBILE,@FAX,@COUNTRY,@PROVINCE,@CITY,@STREET,@EMAIL,@TRADEMANAGEID,@COMPANY");
                // The insert and the rowid query run as one batch. last_insert_rowid() is selected
                // once per table row, and every one of those rows holds the same value, the rowid
                // just inserted. ExecuteScalar keeps the first of them.
                sb.Append("); select last_insert_rowid() from ADDRESSER");
                SQLiteParameter[] parameters ={
					  new SQLiteParameter("@NAME",DbType.String,100){Value=addresser.Name},
					 new SQLiteParameter("@ZIP",DbType.String,100){Value=addresser.Zip},
					    new SQLiteParameter("@TEL",DbType.String,50){Value=addresser.Tel},
					 new SQLiteParameter("@MOBILE",DbType.String,50){Value=addresser.Mobile},
					 new SQLiteParameter("@FAX",DbType.String,50){Value=addresser.Fax},
                        new SQLiteParameter("@COUNTRY",DbType.String,100){Value=addresser.Country},
                        new SQLiteParameter("@PROVINCE",DbType.String,100){Value=addresser.Province},
                        new SQLiteParameter("@CITY",DbType.String,100){Value=addresser.City},
                        new SQLiteParameter("@STREET",DbType.String,100){Value=addresser.Street},
                        new SQLiteParameter("@EMAIL",DbType.String,100){Value=addresser.Email},
                        new SQLiteParameter("@TRADEMANAGEID",DbType.String,100){Value=addresser.TrademanageId},
                        new SQLiteParameter("@COMPANY",DbType.String,100){Value=addresser.Company}
                 };
                // ExecuteScalar yields the first column of the first row of the batch result,
                // which here is the new rowid.
                object obj = SqliteHelper.ExecuteScalar(Connections.MainDB, CommandType.Text, sb.ToString(), parameters);
                if (obj == null)
                {
                    return false;
                }
                // Writing the key back lets the caller use the same object for later
                // EnsureAddresser or Delete calls, which go by ID.
                addresser.ID = Convert.ToInt32(obj);
                return true;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Stores a record whatever its state. An ID of 0 means it was never saved, so it goes
        /// through Add. Any other ID is written with REPLACE under that ID.
        /// </summary>
        public bool EnsureAddresser(Addresser addresser)
        {

            try
            {
                if (addresser.ID == 0)
                {
                    return Add(addresser);
                }
                StringBuilder sb = new StringBuilder();
                // REPLACE deletes a row that conflicts on a key and then inserts the new one. It
                // does not edit the old row in place, so a column missing from this list,
                // IS_DEFAULT among them, is not carried over from the old row.
                sb.Append("REPLACE into ADDRESSER(");
                sb.Append("ID,ADDRESS,NAME,ZIP,TEL,MOBILE,FAX,COUNTRY,PROVINCE,CITY,STREET,EMAIL,TRADEMANAGEID,COMPANY");
                sb.Append(") values (");
                sb.Append("@ID,@ADDRESS,@NAME,@ZIP,@TEL,@MOBILE,@FAX,@COUNTRY,@PROVINCE,@CITY,@STREET,@EMAIL,@TRADEMANAGEID,@COMPANY");
                sb.Append(") ");
                SQLiteParameter[] parameters ={

					 new SQLiteParameter("@ID",DbType.Int32,8){Value=addresser.ID},
 	                 new SQLiteParameter("@ADDRESS",DbType.String,500){Value=addresser.Address},
					  new SQLiteParameter("@NAME",DbType.String,100){Value=addresser.Name},
					 new SQLiteParameter("@ZIP",DbType.String,100){Value=addresser.Zip},
					    new SQLiteParameter("@TEL",DbType.String,50){Value=addresser.Tel},
					 new SQLiteParameter("@MOBILE",DbType.String,50){Value=addresser.Mobile},
					 new SQLiteParameter("@FAX",DbType.String,50){Value=addresser.Fax},
                         new SQLiteParameter("@COUNTRY",DbType.String,100){Value=addresser.Country},
                        new SQLiteParameter("@PROVINCE",DbType.String,100){Value=addresser.Province},
                        new SQLiteParameter("@CITY",DbType.String,100){Value=addresser.City},
                        new SQLiteParameter("@STREET",DbType.String,100){Value=addresser.Street},
                        new SQLiteParameter("@EMAIL",DbType.String,100){Value=addresser.Email},
                        new SQLiteParameter("@TRADEMANAGEID",DbType.String,100){Value=addresser.TrademanageId},
                        new SQLiteParameter("@COMPANY",DbType.String,100){Value=addresser.Company}
                 };
                // Success means at least one row was affected.
                return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, sb.ToString(), parameters) > 0;
            }
            catch (Exception ex)
            {
                // Here the connection string is passed straight from Connections.MainDB, because
                // no connection object exists in this method.
                StaticConfiguration.DatabaseShowMessage(ex.Message, Connections.MainDB);
                throw;
            }
        }

        public bool Delete(int id)
        {
            try
            {
                // Deleting an ID that no row has affects nothing. The method still returns true,
                // because the affected count is not looked at; only an exception gives false.
                string strSql = "delete from ADDRESSER where id=@ID";
                SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql, new SQLiteParameter[] { new SQLiteParameter("@ID", DbType.Int32) { Value = id } });
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
