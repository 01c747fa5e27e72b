/*
 * Data access for local user accounts in the main database. The LOCAL_USER table holds each user's
 * credentials, last selected shop and last login time, while USER_SHOP links users to shops.
 * Lookups read rows through data readers or SqliteHelper and map the columns by position into
 * LOCAL_USER objects, parsing the login time from text. Writes go through SqliteHelper with bound
 * parameters, except Delete and ClearPasswrodAndAuthorize, which build command text holding
 * several statements. Add calls Get(userName) first so that a second row is never inserted for a
 * name already present.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Text;

using JSON.GTA.Entity;
using JSON.GTA.IDAL;
using System.Linq;


namespace JSON.GTA.DAL
{
    /// <summary>
    /// The class holds no fields and each method opens its own connection, so calls are independent
    /// and never share a transaction.
    /// </summary>
    public class User : IUser
    {
        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public LOCAL_USER Add(LOCAL_USER user)
        {
            // When a row with this name already exists, the stored user is returned as is; the
            // passed object's fields, including its password, are neither written nor changed.
            LOCAL_USER dbUser = Get(user.USER_NAME);
            if (dbUser == null)
            {
                // The trailing select returns the rowid assigned by the insert; selecting it from
                // LOCAL_USER yields the same value once per row, and ExecuteScalar keeps only the
                // first.
                string strSql = @"insert into LOCAL_USER(USER_NAME,USER_PASSWORD,LAST_SHOP_ID,LAST_LOGIN_TIME) values(@USER_NAME,@USER_PASSWORD,@LAST_SHOP_ID,@LAST_LOGIN_TIME);select last_insert_rowid() from LOCAL_USER";
                SQLiteParameter sqlitePara_UserName = new SQLiteParameter("USER_NAME", DbType.String) { Value = user.USER_NAME};
                SQLiteParameter sqlitePara_Password = new SQLiteParameter("USER_PASSWORD", DbType.String) { Value = user.USER_PASSWORD};
                SQLiteParameter sqlitePara_LastShopId = new SQLiteParameter("LAST_SHOP_ID", DbType.String) { Value = user.LAST_SHOP_ID};
                SQLiteParameter sqlitePara_LastLoginTime = new SQLiteParameter("LAST_LOGIN_TIME", DbType.String) { Value = user.LAST_LOGIN_TIME };

                // The insert and the select run in a single call on one connection, which
                // last_insert_rowid needs because it is tracked per connection.
                object result = SqliteHelper.ExecuteScalar(Connections.MainDB, CommandType.Text, strSql, sqlitePara_UserName, sqlitePara_Password, sqlitePara_LastShopId, sqlitePara_LastLoginTime);
                // The new id is written back onto the caller's object, which is then returned as
                // the stored user.
                user.USER_ID = Convert.ToInt64(result);
                return user;
            }

            return dbUser;
        }
        /// <summary>
        /// 删除指定用户下的店铺
        /// </summary>
        /// <param name="user">用户</param>
        /// <returns>true成功，false失败</returns>		
        public bool Remove(LOCAL_USER user, ONLINE_SHOP shop)
        {
            // Only the link row between this user and this shop is deleted; the user and shop rows
            // remain.
            string strSql = @"delete from USER_SHOP where USER_ID=@USER_ID and SHOP_ID=@SHOP_ID";
            SQLiteParameter userid = new SQLiteParameter("@USER_ID", DbType.Int64) { Value = user.USER_ID };
            SQLiteParameter shopid = new SQLiteParameter("@SHOP_ID", DbType.Int64) { Value = shop.SHOP_ID };
            // False when the user had no link to that shop.
            return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql, userid, shopid) > 0;
        }
        /// <summary>
        /// 删除指定用户下的所有店铺
        /// </summary>
        /// <param name="user">用户</param>
        /// <returns>true成功，false失败</returns>	
        public bool RemoveShops(LOCAL_USER user)
        {
            // True only if the user had at least one linked shop; a user with zero links gives
            // false even though nothing failed.
            string strSql = @"delete from USER_SHOP where USER_ID=@USER_ID";
            SQLiteParameter userid = new SQLiteParameter("@USER_ID", DbType.Int64) { Value = user.USER_ID };
            return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql, userid) > 0;
        }

        /// <summary>
        /// 通过用户密码获取用户
        /// </summary>
        /// <param name="userName">用户登录名</param>
        /// <param name="passWord">用户密码</param>
        /// <returns>用户</returns>
        public LOCAL_USER Get(string userName, string passWord)
        {
            // Name and password must both match the stored text exactly, so a wrong password and
            // an unknown name both yield null.
            string strSql = "select USER_ID,USER_NAME,USER_PASSWORD,LAST_SHOP_ID,LAST_LOGIN_TIME FROM LOCAL_USER where USER_NAME=@USER_NAME and USER_PASSWORD=@USER_PASSWORD";
            SQLiteParameter username = new SQLiteParameter("@USER_NAME", DbType.String) { Value = userName };
            SQLiteParameter password = new SQLiteParameter("@USER_PASSWORD", DbType.String) { Value = passWord };
            using (SQLiteConnection conn = new SQLiteConnection(Connections.MainDB))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = SqliteHelper.CreateCommand(conn, null, CommandType.Text, strSql, username, password))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // The loop returns on its first row, so it acts as an if: the first
                            // matching row wins, and no row gives null.
                            while (reader.Read())
                            {
                                LOCAL_USER user = new LOCAL_USER();
                                user.USER_ID = reader.GetInt64(0);
                                user.USER_NAME = reader.GetString(1);
                                user.USER_PASSWORD = reader.GetString(2);
                                // LAST_SHOP_ID and LAST_LOGIN_TIME may be NULL; the object then
                                // keeps its default values for those fields.
                                if (!reader.IsDBNull(3))
                                {
                                    user.LAST_SHOP_ID = reader.GetInt64(3);
                                }
                                if (!reader.IsDBNull(4))
                                {
                                    DateTime lastLoginTime = DateTime.MinValue;
                                    // The time is stored as text; when parsing fails, TryParse
                                    // sets lastLoginTime to DateTime.MinValue, and that value is
                                    // assigned.
                                    DateTime.TryParse(reader.GetString(4), out lastLoginTime);
                                    user.LAST_LOGIN_TIME = lastLoginTime;
                                }
                                return user;
                            }//end while
                            return null;
                        }//end using
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 通过用户名获取用户
        /// </summary>
        /// <param name="userName">用户登录名</param>
        /// <returns>用户</returns>
        public LOCAL_USER Get(string userName)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connections.MainDB))
            {
                conn.Open();
                try
                {
                    string strSql = "select USER_ID,USER_NAME,USER_PASSWORD,LAST_SHOP_ID,LAST_LOGIN_TIME FROM LOCAL_USER where USER_NAME=@USER_NAME";
                    using (SQLiteCommand cmd = new SQLiteCommand(strSql, conn))
                    {
                        // The value is added without a DbType, so the provider infers the type
                        // from the string.
                        cmd.Parameters.AddWithValue("USER_NAME", userName);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                LOCAL_USER user = new LOCAL_USER();
                                user.USER_ID = reader.GetInt64(0);
                                user.USER_NAME = reader.GetString(1);
                                // This lookup accepts a NULL password, which
                                // ClearPasswrodAndAuthorize produces, so users whose password was
                                // cleared can still be found by name.
                                if (!reader.IsDBNull(2))
                                {
                                    user.USER_PASSWORD = reader.GetString(2);
                                }
                                if (!reader.IsDBNull(3))
                                {
                                    user.LAST_SHOP_ID = reader.GetInt64(3);
                                }

                                if (!reader.IsDBNull(4))
                                {
                                    DateTime lastLoginTime = DateTime.MinValue;
                                    DateTime.TryParse(reader.GetString(4), out lastLoginTime);
                                    user.LAST_LOGIN_TIME = lastLoginTime;
                                }
                                return user;
                            }
                            return null;
                        }//end using
                    }
                }
                finally { conn.Close(); }
            }
        }

        /// <summary>
        /// 删除指定用户下的店铺
        /// </summary>
        /// <param name="user">指定的用户</param>
        /// <param name="removeShops">要移除的店铺集合</param>
        /// <returns>true成功，false失败</returns>		
        public bool Remove(LOCAL_USER user, IList<ONLINE_SHOP> removeShops)
        {
            // Each shop is removed with its own command and connection, and the per-shop results
            // are not combined, so the method returns true once the loop finishes, whether or not
            // any links existed.
            foreach (ONLINE_SHOP shop in removeShops)
            {
                Remove(user, shop);
            }
            return true;
        }


        /// <summary>
        /// 设置用户最后登陆的店铺
        /// </summary>
        /// <param name="userId">用户编号</param>
        /// <param name="shopId">店铺编号</param>
        /// <returns></returns>
        public bool SetLastLoginShop(long userId, long shopId)
        {
            // Returns false when no LOCAL_USER row has the given id.
            string strSql = "update LOCAL_USER set LAST_SHOP_ID=@LAST_SHOP_ID where USER_ID=@USER_ID";
            SQLiteParameter user_id = new SQLiteParameter("@USER_ID", DbType.Int64) { Value = userId };
            SQLiteParameter last_shop_id = new SQLiteParameter("@LAST_SHOP_ID", DbType.Int64) { Value = shopId };
            return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql, user_id, last_shop_id) > 0;
        }

        /// <summary>
        /// 获取用户最后登陆的店铺
        /// </summary>
        /// <param name="userId">用户编号</param>
        /// <returns>如果用户不存在则返回long.MinValue</returns>
        public long GetLastLoginShop(long userId)
        {
            string strSql = "select LAST_SHOP_ID from LOCAL_USER where USER_ID=@USER_ID";
            SQLiteParameter user_id = new SQLiteParameter("@USER_ID", DbType.Int64) { Value = userId };
            object result = SqliteHelper.ExecuteScalar(Connections.MainDB, CommandType.Text, strSql, user_id);
            // Covers both a missing user (null) and a NULL LAST_SHOP_ID, whose DBNull converts to
            // an empty string. For example, a user who never chose a shop gets long.MinValue, not
            // zero.
            if (result == null || string.IsNullOrEmpty(result.ToString()))
            {
                return long.MinValue;
            }
            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 获取用户
        /// </summary>
        /// <returns>返回用户列表</returns>
        public IList<LOCAL_USER> GetUsers()
        {
            // Casting the time column to varchar makes it arrive as text however it was stored, so
            // the loop below can parse every row the same way.
            using (DataTable dt = SqliteHelper.ExecuteDataTable(Connections.MainDB, CommandType.Text, "select USER_ID,USER_NAME,USER_PASSWORD,LAST_SHOP_ID,cast(LAST_LOGIN_TIME as varchar) LAST_LOGIN_TIME FROM LOCAL_USER"))
            {
                List<LOCAL_USER> users = new List<LOCAL_USER>();
                foreach (DataRow dr in dt.Rows)
                {
                    LOCAL_USER user = new LOCAL_USER();
                    // This direct cast needs USER_ID to come back as a boxed long, which an
                    // integer column provides.
                    user.USER_ID = (long)dr[0];
                    user.USER_NAME = dr[1].ToString();
                    user.USER_PASSWORD = dr[2].ToString();
                    user.LAST_SHOP_ID = ConvertExt.ToInt64(dr[3]);
                    // A NULL cell arrives as DBNull.Value rather than null, so this check passes;
                    // its ToString is empty, TryParse fails, and the time falls back to
                    // default(DateTime).
                    if (dr[4] != null)
                    {
                        DateTime lastLoginTime;
                        if (DateTime.TryParse(dr[4].ToString(), out lastLoginTime))
                        {
                            user.LAST_LOGIN_TIME = lastLoginTime;
                        }
                        else
                        {
                            user.LAST_LOGIN_TIME = default(DateTime);
                        }
                    }
                    users.Add(user);
                }
                // Users are ordered with the newest login first; users whose time could not be
                // parsed hold DateTime.MinValue and sort last.
                return users.OrderByDescending(u => u.LAST_LOGIN_TIME).ToList();
            }
        }


        /// <summary>
        /// 更新 密码登录，修改密码时使用
        /// </summary>
        /// <param name="user">用户</param>
        /// <returns></returns>
        public bool Update(LOCAL_USER user)
        {
            // Rows are matched by USER_NAME, not USER_ID, and both the password and the login time
            // are overwritten with the object's current values.
            string strSql = "update LOCAL_USER set USER_PASSWORD=@USER_PASSWORD,LAST_LOGIN_TIME=@LAST_LOGIN_TIME where USER_NAME=@USER_NAME";
            SQLiteParameter sqlitePara_UserName = new SQLiteParameter("USER_NAME", DbType.String) { Value = user.USER_NAME };
            SQLiteParameter sqlitePara_Password = new SQLiteParameter("USER_PASSWORD", DbType.String) { Value = user.USER_PASSWORD };
            // The DateTime is bound as a string parameter, in line with the Get methods, which
            // parse this column back from text.
            SQLiteParameter sqlitePara_LastLoginTime = new SQLiteParameter("LAST_LOGIN_TIME", DbType.String) { Value = user.LAST_LOGIN_TIME };

            return SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql, sqlitePara_UserName, sqlitePara_Password, sqlitePara_LastLoginTime) > 0;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool Delete(long userId)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connections.MainDB))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        StringBuilder sb = new StringBuilder();
                        // Links in USER_SHOP are deleted before the user row; userId is a long, so
                        // the formatted text holds only its digits and sign.
                        sb.AppendLine(string.Format("delete from USER_SHOP where USER_ID = {0};", userId));
                        sb.AppendLine(string.Format("delete from LOCAL_USER where USER_ID = {0};", userId));
                        cmd.CommandText = sb.ToString();
                        // Both statements run in one call, and any affected row counts as success;
                        // a user with no links still gives true when its LOCAL_USER row existed.
                        return cmd.ExecuteNonQuery() > 0;
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// 清空本地保存的用户密码和淘宝授权码
        /// </summary>
        public void ClearPasswrodAndAuthorize()
        {
            StringBuilder sb = new StringBuilder();

            // Clears the stored password of every local user at once, since the update has no
            // filter.
            sb.AppendLine("update [LOCAL_USER] set [USER_PASSWORD] = null;");

            // Only links to shops whose ONLINE_SHOP row has SHOP_TYPE 1 lose their refresh and
            // access tokens; links to other shop types keep theirs.
            sb.AppendLine("update [USER_SHOP] set [SHOP_RefreshToken] = null, [SHOP_AccessToken] = null where [SHOP_ID] in (select [SHOP_ID] from [ONLINE_SHOP] where [SHOP_TYPE] = 1);");

            // This call takes its connection string from DatabaseInfo.UserDB rather than the
            // Connections.MainDB used elsewhere in the class, and the affected-row count is
            // discarded.
            SqliteHelper.ExecuteNonQuery(DatabaseInfo.UserDB.ConnectionString, CommandType.Text, sb.ToString());
        }
    }
}
