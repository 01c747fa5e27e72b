/*
 * Stores and loads Wish shop records in SQLite. The first group of methods (InsertShop,
 * UpdateShop, GetShop()) opens a connection through Helper.CreateConnection for the shop held in
 * CurrentShop. The second group (GetShop by member, InsertOrUpdateShop, DeleteShop) opens a
 * connection from DatabaseInfo.WSShopDB instead, which the existing summary describes as the
 * shared WishShop database. Both read paths turn each DataRow into a WishShop through getShop, so
 * the column-to-property rules live in one place. No connection is kept between calls: each method
 * opens and disposes its own.
 */
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.IDAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace JSON.GTA.Wish.SqliteDAL
{
    /// <summary>
    /// Holds no state other than the OnlineShop passed to the constructor, so an instance can be
    /// reused for many calls against that shop's database.
    /// </summary>
    public class ShopDAL : IShopDAL
    {
        public ShopDAL(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// Picks the database for the Helper-based methods only; the WSShopDB methods ignore it.
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Inserts a shop, writes the new row id back into shop.ShopSeqID, and returns true when
        /// that id is positive. The caller's object is changed in place.
        /// </summary>
        public bool InsertShop(WishShop shop)
        {
            using (var con = Helper.CreateConnection(this.CurrentShop))
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateCommand())
                    {
                        StringBuilder str = new StringBuilder();
                        str.Append("Insert into WishShop(");
                        str.Append("ShopName,ShopToken,UpdateTime,IsEnable");
                        str.Append(") values(");
                        str.Append("@ShopName,@ShopToken,@UpdateTime,@IsEnable");
                        str.Append(");");
                        // Runs in the same command as the insert. last_insert_rowid() is per
                        // connection, so every returned row holds the id just inserted.
                        // ExecuteScalar takes the first of them, e.g. 7 after inserting the
                        // seventh shop.
                        str.Append("select last_insert_rowid() from WishShop;");
                        SQLiteParameter[] param = new SQLiteParameter[]{                           
                            new SQLiteParameter("@ShopName",DbType.String,100){Value = shop.ShopName},
                            new SQLiteParameter("@ShopToken",DbType.String,100){Value =shop.ShopToken},
                            new SQLiteParameter("@UpdateTime",DbType.DateTime){Value = shop.UpdateTime},
                            new SQLiteParameter("@IsEnable",DbType.Boolean){Value = shop.IsEnable}};
                        Helper.AddParameter(cmd, param);
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = str.ToString();
                        // Convert.ToInt32 turns the long rowid that SQLite returns into the int
                        // key used by WishShop.
                        shop.ShopSeqID=Convert.ToInt32(cmd.ExecuteScalar());
                        if (shop.ShopSeqID > 0)
                        { 
                            return true;
                        }
                        else
                        {
                            return false;
                        }                       
                    }                                        
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Closing here as well as through using means the connection is released
                    // whether the command succeeds or throws.
                    con.Close();
                }

            }
        }

        /// <summary>
        /// Writes the whole row keyed by ShopSeqID and returns true when SQLite reports at least
        /// one changed row.
        /// </summary>
        public bool UpdateShop(WishShop shop)
        {
            using (var con = Helper.CreateConnection(this.CurrentShop))
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateCommand())
                    {
                        StringBuilder str = new StringBuilder();
                        // SQLite REPLACE deletes any row that conflicts on the key and then
                        // inserts. An unknown ShopSeqID therefore adds a new row, and any table
                        // columns not listed here take their defaults on the replaced row.
                        str.Append("replace into WishShop(");
                        str.Append("ShopSeqID,ShopName,ShopToken,UpdateTime,OrderLastTime,IsEnable");
                        str.Append(") values(");
                        str.Append("@ShopSeqID,@ShopName,@ShopToken,@UpdateTime,@OrderLastTime,@IsEnable");
                        str.Append(");");
                        SQLiteParameter[] param = new SQLiteParameter[]{   
                          new SQLiteParameter("@ShopSeqID",DbType.Int32){Value = shop.ShopSeqID},
                            new SQLiteParameter("@ShopName",DbType.String,100){Value = shop.ShopName},
                            new SQLiteParameter("@ShopToken",DbType.String,100){Value =shop.ShopToken},
                            new SQLiteParameter("@UpdateTime",DbType.DateTime){Value = shop.UpdateTime},
                            new SQLiteParameter("@OrderLastTime",DbType.DateTime){Value = shop.OrderLastTime},
                            new SQLiteParameter("@IsEnable",DbType.Boolean){Value = shop.IsEnable}};
                        Helper.AddParameter(cmd, param);
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = str.ToString();
                        int result = cmd.ExecuteNonQuery();
                        if (result > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Returns every row of WishShop in the current shop's database as an array, or an empty
        /// array when the table is empty.
        /// </summary>
        public WishShop[] GetShop()
        {
            using (var con = Helper.CreateConnection(this.CurrentShop))
            {
                con.Open();
                try
                {
                    using (var cmd = con.CreateCommand())
                    {

                        StringBuilder str = new StringBuilder();
                        str.Append("select * from WishShop;");
                        using (var ds = Helper.GetDataSet(str.ToString(), cmd, null, CommandType.Text))
                        using (var dt = ds.Tables[0])
                        {
                            IList<WishShop> list = new List<WishShop>();
                            foreach (DataRow dr in dt.Rows)
                            {
                                WishShop shop = this.getShop(dr);
                                // getShop signals an unusable row with null, and such rows are
                                // left out rather than added as gaps.
                                if (shop != null)
                                {
                                    list.Add(shop);
                                }
                            }
                            return list.ToArray();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Maps one WishShop row to a model. ShopToken is set first because the model is created
        /// with it.
        /// </summary>
        private WishShop getShop(DataRow dr)
        {
            if (dr["ShopToken"].ToString() != null)
            {
                string shopToken = dr["ShopToken"].ToString();
                WishShop model = new WishShop { ShopToken = shopToken };
                if (dr["ShopSeqID"].ToString() != null)
                { model.ShopSeqID = Convert.ToInt32(dr["ShopSeqID"]); }
                if (dr["ShopName"].ToString() != null)
                { model.ShopName = dr["ShopName"].ToString(); }
                if (dr["UpdateTime"].ToString() != null)
                { model.UpdateTime = Convert.ToDateTime(dr["UpdateTime"]); }
                // A NULL OrderLastTime or IsEnable is skipped, so the model keeps whatever default
                // WishShop gives those properties.
                if (dr["OrderLastTime"] != DBNull.Value && dr["OrderLastTime"].ToString() != null)
                { model.OrderLastTime = Convert.ToDateTime(dr["OrderLastTime"]); }
                if (dr["IsEnable"] != DBNull.Value && dr["IsEnable"].ToString() != null)
                { model.IsEnable = Convert.ToBoolean(dr["IsEnable"]); }
                return model;
            }
            return null;
        }

        /// <summary>
        /// Takes no action and always returns true. Actual row removal is in DeleteShop(int).
        /// </summary>
        public bool DelShop(WishShop shop)
        {
            return true;
        }

        /// <summary>
        /// 登录账号的Wish账号（共用的 WishShop 库）
        /// </summary>
        public WishShop[] GetShop(int loginMemberId)
        {
            // Uses the shared WSShopDB connection string, not CurrentShop, so the results do not
            // depend on which shop this instance was built for.
            using (var con = new SQLiteConnection(DatabaseInfo.WSShopDB.ConnectionString))
            {
                con.Open();
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "select * from WishShop where LoginMemberId = @LoginMemberId;";
                    // The member id goes in as a parameter. Helper.GetDataSet receives the same
                    // cmd with its parameters already attached, so the filter applies.
                    cmd.Parameters.AddWithValue("@LoginMemberId", loginMemberId);
                    using (var ds = Helper.GetDataSet(cmd.CommandText, cmd, null, CommandType.Text))
                    {
                        List<WishShop> list = new List<WishShop>();
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            WishShop shop = this.getShop(dr);
                            // getShop does not read LoginMemberId or Currency. They are filled
                            // here, with the member id copied from the argument because every
                            // returned row matched it.
                            shop.LoginMemberId = loginMemberId;
                            // A NULL Currency becomes a null string rather than the DBNull text.
                            shop.Currency = dr["Currency"] == DBNull.Value ? null : dr["Currency"].ToString();
                            list.Add(shop);
                        }
                        return list.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// 按 ShopSeqID 新增或覆盖
        /// </summary>
        public bool InsertOrUpdateShop(WishShop shop)
        {
            // Unlike UpdateShop, this write also stores LoginMemberId and Currency, so a replaced
            // row keeps the member link and currency.
            using (var con = new SQLiteConnection(DatabaseInfo.WSShopDB.ConnectionString))
            {
                con.Open();
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "insert or replace into WishShop(ShopSeqID,ShopName,ShopToken,UpdateTime,OrderLastTime,IsEnable,LoginMemberId,Currency) values(@ShopSeqID,@ShopName,@ShopToken,@UpdateTime,@OrderLastTime,@IsEnable,@LoginMemberId,@Currency);";
                    cmd.Parameters.AddWithValue("@ShopSeqID", shop.ShopSeqID);
                    cmd.Parameters.AddWithValue("@ShopName", shop.ShopName);
                    cmd.Parameters.AddWithValue("@ShopToken", shop.ShopToken);
                    cmd.Parameters.AddWithValue("@UpdateTime", shop.UpdateTime);
                    // A null OrderLastTime is boxed to null and swapped for DBNull.Value, so the
                    // column is stored as SQL NULL. getShop then skips it on read.
                    cmd.Parameters.AddWithValue("@OrderLastTime", (object)shop.OrderLastTime ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@IsEnable", shop.IsEnable);
                    cmd.Parameters.AddWithValue("@LoginMemberId", shop.LoginMemberId);
                    // Same null handling as OrderLastTime. A shop without a currency reads back
                    // with Currency null in GetShop(int).
                    cmd.Parameters.AddWithValue("@Currency", (object)shop.Currency ?? DBNull.Value);
                    // INSERT OR REPLACE reports a changed row both when it adds a row and when it
                    // overwrites one, so true does not say which of the two happened.
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
        }

        /// <summary>
        /// Deletes by key in the shared database. It returns false when no row had that ShopSeqID,
        /// for example an id that was already deleted.
        /// </summary>
        public bool DeleteShop(int shopSeqID)
        {
            using (var con = new SQLiteConnection(DatabaseInfo.WSShopDB.ConnectionString))
            {
                con.Open();
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "delete from WishShop where ShopSeqID = @ShopSeqID;";
                    cmd.Parameters.AddWithValue("@ShopSeqID", shopSeqID);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
        }
    }
}
