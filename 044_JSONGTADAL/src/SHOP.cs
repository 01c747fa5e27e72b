/*
 * Reads and writes shop records in the SQLite database behind Connections.MainDB, running every
 * statement through SqliteHelper. It works across four tables: ONLINE_SHOP holds the shop itself,
 * USER_SHOP links a local user to a shop and carries that user's tokens and Expired flag,
 * SHOP_SETTINGS holds a settings string, and SHOP_DBS lists per-shop database files. Read paths
 * turn DataRows into ONLINE_SHOP or USER_SHOP entities through the GetEntity helpers or column
 * extension calls. Most write paths first load a whole table with GetOnlinShopList or
 * GetUserShopList, search it in memory with LINQ, and then insert or update single rows. The class
 * keeps no state between calls, so every method reads the database fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using JSON.GTA.Entity;
using JSON.GTA.IDAL;
using JSON.GTA.Security;
using JSON.GTA.Utilities;
using JSON.GTA.Exceptions;
using JSON.GTA.API.Contract;
namespace JSON.GTA.DAL
{
    public partial class Shop : IShop
    {
        /// <summary>
        /// 获取用户上所有授权的店铺
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public IList<ONLINE_SHOP> Get(LOCAL_USER user)
        {
            // Loads every shop linked to the user in one joined query, together with the user's
            // tokens for each shop and its settings string; shop database entries are attached
            // afterwards from a second query.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT S.[SHOP_ID],S.[SHOP_NAME],S.[SHOP_IDENTITY],S.[SHOP_TYPE],S.[SHOP_URL],S.[DefaultFromAddress],S.[IsDisplay],S.[Sort],US.[SHOP_ACCESSTOKEN],US.[SHOP_REFRESHTOKEN],SS.[VALUE] AS [SHOP_SETTING]");
            strSql.AppendLine("FROM LOCAL_USER U ");
            strSql.AppendLine("LEFT JOIN [USER_SHOP] US ON U.[USER_ID]= US.[USER_ID] ");
            // The link table is joined first, so a USER_SHOP row pointing at a shop ID with no
            // ONLINE_SHOP row yields NULL shop columns; the IS NOT NULL filter below drops those
            // rows.
            strSql.AppendLine("LEFT JOIN [ONLINE_SHOP] S ON US.[SHOP_ID]= S.[SHOP_ID]");
            // A shop with no SHOP_SETTINGS row still appears, and its SHOP_SETTING column is NULL.
            strSql.AppendLine("LEFT JOIN [SHOP_SETTINGS] SS ON S.[SHOP_ID]= SS.[SHOP_ID]");
            // The user ID is formatted straight into the text; for USER_ID 3 the clause reads
            // WHERE U.[USER_ID] = 3 AND S.[SHOP_ID] IS NOT NULL;
            strSql.AppendFormat("WHERE U.[USER_ID] = {0} AND S.[SHOP_ID] IS NOT NULL;", user.USER_ID);

            using (DataTable tblShops = SqliteHelper.ExecuteDataTable(Connections.MainDB, CommandType.Text, strSql.ToString()))
            {
                // With no matching rows the method falls through to the empty array at the end, so
                // callers get an empty list rather than null.
                if (tblShops.Rows.Count > 0)
                {
                    // The whole SHOP_DBS table is read once here and filtered in memory for each
                    // shop below, instead of running one query per shop.
                    using (DataTable tblDbs = SqliteHelper.ExecuteDataTable(Connections.MainDB, CommandType.Text, "SELECT [SHOP_ID],[DB_TYPE],[DB_PATH], [DB_PASSWORD] FROM [SHOP_DBS]"))
                    {
                        var shops = new ONLINE_SHOP[tblShops.Rows.Count];
                        for (int i = 0; i < shops.Length; i++)
                        {
                            shops[i] = new ONLINE_SHOP();
                            shops[i].SHOP_ID = tblShops.Rows[i].ToInt64("SHOP_ID", 0);
                            shops[i].SHOP_NAME = tblShops.Rows[i].GetString("SHOP_NAME");
                            shops[i].SHOP_IDENTITY = tblShops.Rows[i].GetString("SHOP_IDENTITY");
                            long tlvalue;
                            // TryParse guards against NULL or non-numeric values, which leave
                            // ShopType at its default; the byte cast keeps only the low 8 bits, so
                            // a stored 258 would become 2.
                            if (Int64.TryParse(tblShops.Rows[i].GetString("SHOP_TYPE"), out tlvalue))
                                shops[i].ShopType = (ShopType)(byte)tlvalue;
                            if (Int64.TryParse(tblShops.Rows[i].GetString("DefaultFromAddress"), out tlvalue))
                                shops[i].DefaultFromAddress = tlvalue;
                            // The same fallback pairs, true for IsDisplay and 999999 for Sort,
                            // appear in GetEntityOnlineShop, so both readers of these columns
                            // treat missing values alike.
                            shops[i].IsDisplay = tblShops.Rows[i].ToBoolean("IsDisplay", true);
                            shops[i].Sort = tblShops.Rows[i].ToInt32("Sort", 999999);
                            shops[i].SHOP_AccessToken = tblShops.Rows[i].GetString("SHOP_ACCESSTOKEN");
                            shops[i].SHOP_RefreshToken = tblShops.Rows[i].GetString("SHOP_REFRESHTOKEN");
                            shops[i].SettingString = tblShops.Rows[i].GetString("SHOP_SETTING");

                            // DataTable.Select filters the preloaded rows by this shop's ID, for
                            // example "[SHOP_ID] = 12", and returns only that shop's database
                            // rows.
                            GetDatabases(shops[i], tblDbs.Select("[SHOP_ID] = " + shops[i].SHOP_ID));
                        }
                        return shops;
                    }
                }
            }
            // Reached when the joined query returns no rows.
            return new ONLINE_SHOP[0];
        }

        public void GetSetting(ONLINE_SHOP shop)
        {
            // ExecuteScalar yields null when no settings row exists, and the as-cast turns null or
            // any non-string value into null, so SettingString becomes null in both cases.
            shop.SettingString = SqliteHelper.ExecuteScalar(
                Connections.MainDB, 
                CommandType.Text, 
                "SELECT [VALUE] FROM [SHOP_SETTINGS] WHERE [SHOP_ID] = " + shop.SHOP_ID) as string;
        }
        public void GetDatabases(ONLINE_SHOP shop)
        {
            // Queries only this shop's rows and hands them to the shared row-based overload, the
            // same overload that Get(LOCAL_USER) feeds from its preloaded table.
            string strSql = "SELECT [DB_TYPE],[DB_PATH],[DB_PASSWORD] FROM [SHOP_DBS] WHERE [SHOP_ID] = " + shop.SHOP_ID;
            using (DataTable tblDbs = SqliteHelper.ExecuteDataTable(Connections.MainDB, CommandType.Text, strSql))
            {
                GetDatabases(shop, tblDbs.Rows);
            }
        }
        private static void GetDatabases(ONLINE_SHOP shop, System.Collections.IEnumerable rows)
        {
            // Clearing first means the dictionary reflects only the rows passed in, and stale
            // entries from an earlier load are dropped.
            shop.Databases.Clear();
            DatabaseType type;
            DatabaseInfo info;
            foreach (DataRow row in rows)
            {
                // TryGetDatabaseInfo decides whether a row is usable; rows for which it returns
                // false are skipped. A later row with the same type overwrites an earlier one
                // through the indexer.
                if (TryGetDatabaseInfo(row, out type, out info))
                {
                    shop.Databases[type] = info;
                }
            }
        }

        /// <summary>
        /// 设置店铺是否过期
        /// </summary>
        /// <param name="expiredShops"></param>
        /// <returns></returns>
        public bool SetShopsExpired(LOCAL_USER user, IList<ONLINE_SHOP> expiredShops)
        {
            // Marks the user's links to the given shops as expired by loading all of the user's
            // USER_SHOP rows, selecting those whose shop ID is in expiredShops, and issuing one
            // batched UPDATE for them.
            List<USER_SHOP> list = new List<USER_SHOP>();
            string strSql = string.Format("select * from USER_SHOP where USER_ID={0}", user.USER_ID);
            DataTable dt = SqliteHelper.ExecuteDataSet(Connections.MainDB, CommandType.Text, strSql).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(GetEntityUserShop(dr));
            }
            // Only the IDs of the expired shops matter; they are copied into an array so Contains
            // can test membership in the filter below.
            long[] removeShopIds = new long[expiredShops.Count];
            for (int i = 0; i < expiredShops.Count; i++)
            {
                removeShopIds[i] = expiredShops[i].SHOP_ID;
            }
            IEnumerable<USER_SHOP> updateList = list.Where(x => x.USER_ID == user.USER_ID && removeShopIds.Contains(x.SHOP_ID));//更新列表
            if (updateList != null)
            {
                StringBuilder strSqlu = new StringBuilder();
                // Each matched link appends one statement. For user 3 with expired shops 5 and 7,
                // the batch is the text with shop_id=5 followed by the text with shop_id=7, and
                // both run in a single ExecuteNonQuery call.
                string updateSqltText = "update USER_SHOP set Expired=1 where  shop_id={0} and user_id={1};";
                foreach (USER_SHOP e in updateList)
                {
                    e.Expired = true;
                    strSqlu.AppendFormat(updateSqltText, e.SHOP_ID, e.USER_ID);
                }
                // Returns true when the batch reports at least one affected row.
                return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSqlu.ToString()) > 0;
            }
            return true;
        }

        /// <summary>
        /// 设置默认发货地
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool SetDefaultAddress(ONLINE_SHOP shop)
        {
            // Looks up the stored shop in memory, then writes the address with a separate UPDATE
            // keyed on SHOP_ID.
            var list = GetOnlinShopList();
            ONLINE_SHOP item = list.FirstOrDefault(s => s.SHOP_ID == shop.SHOP_ID);
            item.DefaultFromAddress = shop.DefaultFromAddress;
            // A null DefaultFromAddress is stored as 0, so for shop 12 with no address the
            // statement sets DefaultFromAddress=0 where shop_id=12.
            string strSqlu = string.Format("update ONLINE_SHOP set DefaultFromAddress={0} where  shop_id={1}", shop.DefaultFromAddress.HasValue ? shop.DefaultFromAddress : 0, shop.SHOP_ID);
            return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSqlu) > 0;
        }

        #region 保存店铺信息
        /// <summary>
        /// 新增店铺
        /// </summary>
        /// <param name="onlineShop"></param>
        /// <returns></returns>
        private bool AddOnlinShop(ONLINE_SHOP onlineShop)
        {
            // Inserts one ONLINE_SHOP row from the entity using named parameters; it returns true
            // when the insert affects a row. Callers check for an existing shop first.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into ONLINE_SHOP(");
            strSql.Append("SHOP_ID,SHOP_NAME,SHOP_TYPE,SHOP_IDENTITY,SHOP_URL,DefaultFromAddress,IsDisplay,Sort");
            strSql.Append(") values (");
            strSql.Append("@SHOP_ID,@SHOP_NAME,@SHOP_TYPE,@SHOP_IDENTITY,@SHOP_URL,@DefaultFromAddress,@IsDisplay,@Sort");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@SHOP_ID", DbType.Int32,8){ Value = onlineShop.SHOP_ID},
					new SQLiteParameter("@SHOP_NAME", DbType.String,100){ Value = onlineShop.SHOP_NAME},
					new SQLiteParameter("@SHOP_TYPE", DbType.Byte,1){ Value = onlineShop.SHOP_TYPE},
					new SQLiteParameter("@SHOP_IDENTITY", DbType.String,50){ Value = onlineShop.SHOP_IDENTITY},
					new SQLiteParameter("@SHOP_URL", DbType.String,200){ Value = onlineShop.SHOP_URL},
					new SQLiteParameter("@DefaultFromAddress", DbType.Int64){ Value = onlineShop.DefaultFromAddress},
                    new SQLiteParameter("@IsDisplay",DbType.Boolean){Value=onlineShop.IsDisplay},
                    new SQLiteParameter("@Sort",DbType.Int64){Value=onlineShop.Sort}};

            return (SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0);
        }

        /// <summary>
        /// 更新店铺
        /// </summary>
        /// <param name="onlineShop"></param>
        /// <returns></returns>
        private bool UpdateOnlinShop(ONLINE_SHOP onlineShop)
        {
            // Overwrites every editable ONLINE_SHOP column of the row with this SHOP_ID. SHOP_ID
            // is assigned to its own value, so only the other columns change; it returns false
            // when no row has that ID.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update ONLINE_SHOP set ");
            strSql.Append(" SHOP_ID = @SHOP_ID , ");
            strSql.Append(" SHOP_NAME = @SHOP_NAME , ");
            strSql.Append(" SHOP_TYPE = @SHOP_TYPE , ");
            strSql.Append(" SHOP_IDENTITY = @SHOP_IDENTITY , ");
            strSql.Append(" SHOP_URL = @SHOP_URL , ");
            strSql.Append(" IsDisplay = @IsDisplay , ");
            strSql.Append(" Sort = @Sort, ");
            strSql.Append(" DefaultFromAddress = @DefaultFromAddress  ");
            strSql.Append(" where SHOP_ID=@SHOP_ID  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@SHOP_ID", DbType.Int32,8){ Value = onlineShop.SHOP_ID},
					new SQLiteParameter("@SHOP_NAME", DbType.String,100){ Value = onlineShop.SHOP_NAME},
					new SQLiteParameter("@SHOP_TYPE", DbType.Byte,1){ Value = onlineShop.SHOP_TYPE},
					new SQLiteParameter("@SHOP_IDENTITY", DbType.String,50){ Value = onlineShop.SHOP_IDENTITY},
					new SQLiteParameter("@SHOP_URL", DbType.String,200){ Value = onlineShop.SHOP_URL},
					new SQLiteParameter("@DefaultFromAddress", DbType.Int32,8){ Value = onlineShop.DefaultFromAddress},
                    new SQLiteParameter("@IsDisplay",DbType.Boolean){Value=onlineShop.IsDisplay},
					new SQLiteParameter("@Sort", DbType.Int64){Value=onlineShop.Sort}};

            return (SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0);
        }
        /// <summary>
        /// 新增用户店铺关系
        /// </summary>
        /// <param name="userShop"></param>
        /// <returns></returns>
        private bool AddUserShop(USER_SHOP userShop)
        {
            // Inserts a user-to-shop link that carries the user's tokens and Expired flag for that
            // shop.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into USER_SHOP(");
            strSql.Append("SHOP_ID,USER_ID,SHOP_RefreshToken,SHOP_AccessToken,Expired");
            strSql.Append(") values (");
            strSql.Append("@SHOP_ID,@USER_ID,@SHOP_RefreshToken,@SHOP_AccessToken,@Expired");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@SHOP_ID", DbType.Int32,8){ Value = userShop.SHOP_ID},
					new SQLiteParameter("@USER_ID", DbType.Int32,8){ Value = userShop.USER_ID},
					new SQLiteParameter("@SHOP_RefreshToken", DbType.String,200){ Value = userShop.SHOP_RefreshToken},
					new SQLiteParameter("@SHOP_AccessToken", DbType.String,200){ Value = userShop.SHOP_AccessToken},
					new SQLiteParameter("@Expired", DbType.Boolean,1){ Value = userShop.Expired}};

            return (SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0);
        }
        /// <summary>
        /// 更新用户店铺关系
        /// </summary>
        /// <param name="userShop"></param>
        /// <returns></returns>
        private bool UpdateUserShop(USER_SHOP userShop)
        {
            // Rewrites the tokens and Expired flag of the link identified by both SHOP_ID and
            // USER_ID; the two key columns are set to the values already used in the WHERE clause.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update USER_SHOP set ");
            strSql.Append(" SHOP_ID = @SHOP_ID , ");
            strSql.Append(" USER_ID = @USER_ID , ");
            strSql.Append(" SHOP_RefreshToken = @SHOP_RefreshToken , ");
            strSql.Append(" SHOP_AccessToken = @SHOP_AccessToken , ");
            strSql.Append(" Expired = @Expired  ");
            strSql.Append(" where SHOP_ID=@SHOP_ID and USER_ID=@USER_ID  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@SHOP_ID", DbType.Int32,8){ Value = userShop.SHOP_ID},
					new SQLiteParameter("@USER_ID", DbType.Int32,8){ Value = userShop.USER_ID},
					new SQLiteParameter("@SHOP_RefreshToken", DbType.String,200){ Value = userShop.SHOP_RefreshToken},
					new SQLiteParameter("@SHOP_AccessToken", DbType.String,200){ Value = userShop.SHOP_AccessToken},
					new SQLiteParameter("@Expired", DbType.Boolean,1){ Value = userShop.Expired}};

            return (SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0);
        }
        /// <summary>
        /// 新增店铺数据库枚举表
        /// </summary>
        /// <param name="shopDbs"></param>
        /// <returns></returns>
        private bool AddDBS(SHOP_DBS shopDbs)
        {
            // Inserts one SHOP_DBS row describing a database file and password for a shop.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into SHOP_DBS(");
            strSql.Append("SHOP_ID,DB_TYPE,DB_PATH,DB_PASSWORD");
            strSql.Append(") values (");
            strSql.Append("@SHOP_ID,@DB_TYPE,@DB_PATH,@DB_PASSWORD");
            strSql.Append(") ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@SHOP_ID", DbType.Int32,8){ Value = shopDbs.SHOP_ID},
					new SQLiteParameter("@DB_TYPE", DbType.Int32,8){ Value = shopDbs.DB_TYPE},
					new SQLiteParameter("@DB_PATH", DbType.String,1000){ Value = shopDbs.DB_PATH},
					new SQLiteParameter("@DB_PASSWORD", DbType.String,100){ Value = shopDbs.DB_PASSWORD}
            };

            return (SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0);
        }
        /// <summary>
        /// 更新店铺数据库枚举表
        /// </summary>
        /// <param name="shopDbs"></param>
        /// <returns></returns>
        private bool UpdateDBS(SHOP_DBS shopDbs)
        {
            // Updates the path and password of the SHOP_DBS row identified by the pair SHOP_ID and
            // DB_TYPE.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update SHOP_DBS set ");
            strSql.Append(" SHOP_ID = @SHOP_ID , ");
            strSql.Append(" DB_TYPE = @DB_TYPE , ");
            strSql.Append(" DB_PATH = @DB_PATH , ");
            strSql.Append(" DB_PASSWORD = @DB_PASSWORD  ");
            strSql.Append(" where SHOP_ID=@SHOP_ID and DB_TYPE=@DB_TYPE  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@SHOP_ID", DbType.Int32,8){ Value = shopDbs.SHOP_ID},
					new SQLiteParameter("@DB_TYPE", DbType.Int32,8){ Value = shopDbs.DB_TYPE},
					new SQLiteParameter("@DB_PATH",  DbType.String){ Value = shopDbs.DB_PATH},
					new SQLiteParameter("@DB_PASSWORD", DbType.String,1000){ Value = shopDbs.DB_PASSWORD}};

            return (SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0);
        }

        /// <summary>
        /// 获取关联店铺表
        /// </summary>
        /// <returns></returns>
        private List<ONLINE_SHOP> GetOnlinShopList()
        {
            // Reads the entire ONLINE_SHOP table and returns it as entities; callers search the
            // list in memory by SHOP_ID.
            List<ONLINE_SHOP> list = new List<ONLINE_SHOP>();
            string strSql = string.Format("select * from ONLINE_SHOP");
            DataTable dt = SqliteHelper.ExecuteDataSet(Connections.MainDB, CommandType.Text, strSql).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(GetEntityOnlineShop(dr));
            }
            return list;
        }

        /// <summary>
        /// 获取关联店铺关系表
        /// </summary>
        /// <returns></returns>
        private List<USER_SHOP> GetUserShopList()
        {
            // Reads USER_SHOP rows for every user, not only one, so callers must filter by both
            // USER_ID and SHOP_ID.
            List<USER_SHOP> list = new List<USER_SHOP>();
            string strSql = string.Format("select * from USER_SHOP");
            DataTable dt = SqliteHelper.ExecuteDataSet(Connections.MainDB, CommandType.Text, strSql).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(GetEntityUserShop(dr));
            }
            return list;
        }

        /// <summary>
        /// 批量增加关联店铺
        /// </summary>
        /// <param name="user"></param>
        /// <param name="addShops"></param>
        /// <returns></returns>
        public bool AddShops(LOCAL_USER user, IList<ONLINE_SHOP> addShops)
        {
            // For each incoming shop, inserts the ONLINE_SHOP row if it is new and then links it
            // to the user unless a link already exists. Both lookups use snapshots taken once
            // before the loop.
            var dbsDAL = new DBS();
            List<USER_SHOP> userShops = GetUserShopList();//关联店铺关系列表
            var onlineList = GetOnlinShopList();
            foreach (ONLINE_SHOP shop in addShops)
            {
                // An existing shop is not updated here; only the link to it may be added.
                ONLINE_SHOP existshop = onlineList.FirstOrDefault(s => s.SHOP_ID == shop.SHOP_ID);
                if (existshop == null)
                {
                    // The link is only attempted when the shop insert reports success.
                    if (AddOnlinShop(shop))
                    {
                        USER_SHOP userShop = userShops.FirstOrDefault(s => s.SHOP_ID == shop.SHOP_ID && s.USER_ID == user.USER_ID);
                        if (userShop == null)
                        {
                            // The new link takes its tokens and Expired flag from the incoming
                            // shop object.
                            AddUserShop(new USER_SHOP()
                            {
                                SHOP_ID = shop.SHOP_ID,
                                USER_ID = user.USER_ID,
                                SHOP_AccessToken = shop.SHOP_AccessToken,
                                SHOP_RefreshToken = shop.SHOP_RefreshToken,
                                Expired = shop.Expired
                            });
                        }
                    }
                }
                else
                {
                    // The shop row already exists, so only a missing link for this user is
                    // created.
                    USER_SHOP userShop = userShops.FirstOrDefault(s => s.SHOP_ID == existshop.SHOP_ID && s.USER_ID == user.USER_ID);
                    if (userShop == null)
                    {
                        AddUserShop(new USER_SHOP()
                        {
                            SHOP_ID = existshop.SHOP_ID,
                            USER_ID = user.USER_ID,
                            SHOP_AccessToken = shop.SHOP_AccessToken,
                            SHOP_RefreshToken = shop.SHOP_RefreshToken,
                            Expired = shop.Expired
                        });
                    }
                }
            }
            // True is returned once the loop ends; the results of the individual inserts are not
            // reported.
            return true;
        }

        /// <summary>
        /// 保存店铺与用户的关系
        /// </summary>
        /// <param name="user"></param>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool Add(LOCAL_USER user, ONLINE_SHOP shop)
        {
            // Any exception raised inside, including one from the database helper, is caught and
            // reported as false.
            try
            {
                List<ONLINE_SHOP> onlineList = GetOnlinShopList();//在线店铺列表
                ONLINE_SHOP existshop = onlineList.FirstOrDefault(s => s.SHOP_ID == shop.SHOP_ID);
                // When the shop is not yet stored, the method inserts it and returns that insert's
                // result right away.
                if (existshop == null)
                {
                    existshop = shop;
                    return AddOnlinShop(shop);
                }
                List<USER_SHOP> userShops = new List<USER_SHOP>();//关联店铺关系列表
                // This list is created empty just above, so FirstOrDefault returns null and the
                // link insert below runs whenever the shop already exists.
                USER_SHOP userShop = userShops.FirstOrDefault(s => s.SHOP_ID == existshop.SHOP_ID && s.USER_ID == user.USER_ID);
                if (userShop == null)
                {
                    AddUserShop(new USER_SHOP()
                    {
                        SHOP_ID = existshop.SHOP_ID,
                        USER_ID = user.USER_ID,
                        Expired = shop.Expired,
                        SHOP_RefreshToken = shop.SHOP_RefreshToken,
                        SHOP_AccessToken = shop.SHOP_AccessToken
                    });
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 更新店铺相关登陆信息
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool UpdateLoginInfo(ONLINE_SHOP shop)
        {
            // Both whole tables are loaded even though only one shop and one link are used.
            List<ONLINE_SHOP> onlineList = GetOnlinShopList();//在线店铺列表
            List<USER_SHOP> userShops = GetUserShopList();//关联店铺关系列表
            if (!string.IsNullOrEmpty(shop.SHOP_IDENTITY))
            {
                ONLINE_SHOP newModel = onlineList.FirstOrDefault(s => s.SHOP_ID == shop.SHOP_ID);//更新在线店铺对象
                newModel.SHOP_IDENTITY = shop.SHOP_IDENTITY;
            }
            {
                // The link is looked up for the account in AppContext.LocalAccount rather than for
                // a user passed in, and only its two tokens are replaced before it is written
                // back.
                USER_SHOP userShop = userShops.FirstOrDefault(s => s.USER_ID == AppContext.LocalAccount.LocalId && s.SHOP_ID == shop.SHOP_ID);//更新关联店铺关系对象
                if (userShop != null)
                {
                    userShop.SHOP_AccessToken = shop.SHOP_AccessToken;
                    userShop.SHOP_RefreshToken = shop.SHOP_RefreshToken;
                    return UpdateUserShop(userShop);//更新关联店铺关系对象
                }
                // False when the current account has no link to this shop.
                return false;
            }

        }

        /// <summary>
        /// 更新店铺
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool UpdateShop(ONLINE_SHOP shop)
        {
            List<ONLINE_SHOP> onlineList = GetOnlinShopList();//在线店铺列表
            // Changes only URL, Expired, identity and name on the stored entity and then writes
            // the full row, so IsDisplay, Sort, DefaultFromAddress and type keep their stored
            // values.
            ONLINE_SHOP newModel = onlineList.FirstOrDefault(s => s.SHOP_ID == shop.SHOP_ID);//更新在线店铺对象
            if (newModel != null)
            {
                newModel.SHOP_URL = shop.SHOP_URL;
                newModel.Expired = shop.Expired;
                newModel.SHOP_IDENTITY = shop.SHOP_IDENTITY;
                newModel.SHOP_NAME = shop.SHOP_NAME;
                return UpdateOnlinShop(newModel);
            }
            // False when no stored shop has the given ID.
            return false;
        }

        /// <summary>
        /// 获取店铺信息
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public ONLINE_SHOP Get(long userID, long shopId)
        {
            // Combines the stored shop row with the given user's link to it, so the result carries
            // that user's tokens and expiry.
            List<USER_SHOP> userShops = GetUserShopList();//用户店铺列表
            USER_SHOP userShop = userShops.FirstOrDefault(u => u.USER_ID == userID && u.SHOP_ID == shopId);
            if (userShop != null)
            {
                List<ONLINE_SHOP> onlineList = GetOnlinShopList();
                ONLINE_SHOP shop = onlineList.FirstOrDefault(s => s.SHOP_ID == shopId);
                shop.SHOP_AccessToken = userShop.SHOP_AccessToken;
                shop.SHOP_RefreshToken = userShop.SHOP_RefreshToken;
                // A NULL Expired column (the nullable left without a value) counts as not expired.
                shop.Expired = userShop.Expired.HasValue ? userShop.Expired.Value : false;
                return shop;
            }
            // Null means the user has no link to the shop.
            return null;
        }

        /// <summary>
        /// 改变店铺显示名
        /// </summary>
        /// <param name="online_shop"></param>
        /// <param name="displayName"></param>
        /// <returns></returns>
        public bool ChangeDisplayName(ONLINE_SHOP online_shop, string displayName)
        {
            // Changes only the name column, leaving the rest of the row as it is; it returns true
            // when a row with that SHOP_ID was updated.
            string strSql = "update ONLINE_SHOP SET SHOP_NAME=@SHOP_NAME WHERE SHOP_ID=@SHOP_ID";
            SQLiteParameter sp = new SQLiteParameter("SHOP_NAME", displayName);
            SQLiteParameter spid = new SQLiteParameter("SHOP_ID", online_shop.SHOP_ID);
            return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql, spid, sp) > 0;
        }

        /// <summary>
        /// 判断店铺显示名已存在
        /// </summary>
        /// <param name="online_shop"></param>
        /// <param name="displayName"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public bool ExistShopDisplayName(ONLINE_SHOP online_shop, string displayName, long userID)
        {
            // Counts the user's linked shops whose name matches ignoring case, so "Main" and
            // "MAIN" match; SQLite's NOCASE folds only ASCII letters.
            string sql = "select count(1) from online_shop,user_shop where online_shop.[SHOP_ID] = user_shop.[SHOP_ID] and online_shop.[SHOP_NAME] COLLATE NOCASE =@SHOP_NAME AND USER_SHOP.[USER_ID] =@USER_ID";
            var paramList = new List<SQLiteParameter>();
            // When a shop is given, it is excluded from the count, so keeping a shop's current
            // name is not reported as a clash with itself.
            if (online_shop != null)
            {
                sql += " AND online_shop.[SHOP_ID]<>@SHOP_ID";
                paramList.Add(new SQLiteParameter("@SHOP_ID", online_shop.SHOP_ID));
            }
            paramList.Add(new SQLiteParameter("@SHOP_NAME", displayName));
            paramList.Add(new SQLiteParameter("@USER_ID", userID));
            object obj = SqliteHelper.ExecuteScalar(Connections.MainDB, CommandType.Text, sql, paramList.ToArray());
            // Convert.ToInt32 turns the scalar count into an int; any count above zero means the
            // name is taken.
            return Convert.ToInt32(obj) > 0;
        }

        /// <summary>
        /// 将DataRow转换成在线店铺对象
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private ONLINE_SHOP GetEntityOnlineShop(DataRow dr)
        {
            // Maps a full ONLINE_SHOP row (select *) to an entity. A DBNull value turns into ""
            // through ToString, which is what the empty-string checks below test for.
            if (dr == null)
                return null;
            ONLINE_SHOP onlineShop = new ONLINE_SHOP();
            onlineShop.SHOP_ID = Convert.ToInt64(dr["SHOP_ID"].ToString());
            onlineShop.SHOP_NAME = dr["SHOP_NAME"].ToString();
            if (dr["SHOP_TYPE"].ToString() != "")
            {
                // Parses the column as int and then narrows it to byte before the enum cast, the
                // same narrowing used by Get(LOCAL_USER).
                onlineShop.ShopType = (ShopType)(byte)Convert.ToInt32(dr["SHOP_TYPE"].ToString());
            }
            onlineShop.SHOP_IDENTITY = dr["SHOP_IDENTITY"].ToString();
            onlineShop.SHOP_URL = dr["SHOP_URL"].ToString();
            onlineShop.IsDisplay = dr.ToBoolean("IsDisplay", true);
            onlineShop.Sort = dr.ToInt32("Sort", 999999);
            // A NULL address leaves DefaultFromAddress without a value instead of storing 0.
            if (dr["DefaultFromAddress"].ToString() != "")
            {
                onlineShop.DefaultFromAddress = Convert.ToInt64(dr["DefaultFromAddress"].ToString());
            }
            return onlineShop;
        }

        /// <summary>
        /// 将DataRow转换成用户店铺表
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private USER_SHOP GetEntityUserShop(DataRow dr)
        {
            // Maps a USER_SHOP row to an entity; NULL ID columns leave the IDs at their default.
            if (dr == null)
                return null;
            USER_SHOP userShop = new USER_SHOP();
            if (dr["SHOP_ID"].ToString() != "")
            {
                userShop.SHOP_ID = Convert.ToInt64(dr["SHOP_ID"].ToString());
            }
            if (dr["USER_ID"].ToString() != "")
            {
                userShop.USER_ID = Convert.ToInt64(dr["USER_ID"].ToString());
            }
            userShop.SHOP_RefreshToken = dr["SHOP_RefreshToken"].ToString();
            userShop.SHOP_AccessToken = dr["SHOP_AccessToken"].ToString();
            if (dr["Expired"].ToString() != "")
            {
                // Accepts both integer and text forms: "1", "true" or "True" yield true, any other
                // non-empty value such as "0" yields false, and NULL leaves Expired without a
                // value.
                if (dr["Expired"].ToString() == "1" || dr["Expired"].ToString().ToLower() == "true")
                {
                    userShop.Expired = true;
                }
                else
                {
                    userShop.Expired = false;
                }
            }
            return userShop;
        }

        /// <summary>
        /// Uses REPLACE INTO, so SQLite deletes any row that conflicts on a unique or primary key
        /// and then inserts this one; otherwise it simply inserts a new row.
        /// </summary>
        public bool SaveDatabase(long shopId, DatabaseType type, DatabaseInfo info)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("replace into SHOP_DBS(");
            strSql.Append("SHOP_ID,DB_TYPE,DB_PATH,DB_PASSWORD");
            strSql.Append(") values (");
            strSql.Append("@SHOP_ID,@DB_TYPE,@DB_PATH,@DB_PASSWORD");
            strSql.Append(") ");
            // The enum is cast to uint and stored as the integer DB_TYPE, the same column
            // UpdateDBS matches on.
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@SHOP_ID", DbType.Int64){ Value = shopId},
					new SQLiteParameter("@DB_TYPE", DbType.Int64){ Value =(uint)type},
					new SQLiteParameter("@DB_PATH", DbType.String,1000){ Value = info.FilePath},
					new SQLiteParameter("@DB_PASSWORD", DbType.String,1000){ Value = info.Password}
                                     };

            return (SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql.ToString(), parameters) > 0);
        }

        public bool SetDisplayAndSort(long shopId, bool isDisplay, int sort)
        {
            // Booleans are written as 1 or 0; shopId 12, isDisplay false and sort 3 give "update
            // ONLINE_SHOP set [IsDisplay]= 0, Sort= 3 where shop_id=12".
            string strSqlu = string.Format("update ONLINE_SHOP set [IsDisplay]= {1}, Sort= {2} where shop_id={0}", shopId, isDisplay ? 1 : 0, sort);
            return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSqlu) > 0;
        }
        #endregion
    }
}
