/*
 * Stores one serialized settings record per shop in the SHOP_SETTINGS table of the main database
 * and reads it back. EnsureSettings serializes the setting, then counts the shop's existing rows
 * to choose between update and insert. Only when the write reports an affected row does it copy
 * both the serialized text and the setting object onto the shop. GetShopSettings reads the stored
 * text and caches it on the shop in the same way.
 */
using System;
using System.Data;
using System.Data.SQLite;
using JSON.GTA.Entity;
using JSON.GTA.IDAL;

namespace JSON.GTA.DAL
{
    public class ShopSettingDAL : IShopSettingDAL
    {
        #region IShopSettingDAL 成员

        /// <summary>
        /// Returns false, and leaves the shop's SettingString and Setting untouched, when the
        /// statement reports zero affected rows.
        /// </summary>
        public bool EnsureSettings(ONLINE_SHOP shop, IShopSetting setting)
        {
            var rowCount = 0;
            var jsonSetting = setting.Serialization();

            // The update branch keeps the existing row for the shop; the insert branch runs only
            // when the count query found no row.
            if (ExistSetting(shop))
            {
                var strSql = @"update SHOP_SETTINGS set Value=@Value where SHOP_ID=@SHOP_ID";
                var value = new SQLiteParameter("@Value", DbType.String) { Value = jsonSetting };
                var shopId = new SQLiteParameter("@SHOP_ID", DbType.Int64) { Value = shop.SHOP_ID };
                //执行
                rowCount = SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql, new[] { value, shopId });
            }
            else
            {
                var strSql = @"insert into SHOP_SETTINGS(Value,SHOP_ID) values(@Value,@SHOP_ID)";
                var value = new SQLiteParameter("@Value", DbType.String) { Value = jsonSetting };
                var shopId = new SQLiteParameter("@SHOP_ID", DbType.Int64) { Value = shop.SHOP_ID };
                //执行
                rowCount = SqliteHelper.ExecuteNonQuery(Connections.MainDB, CommandType.Text, strSql, new[] { value, shopId });
            }

            // The shop object is changed only after a successful write, so its cached text always
            // matches what was sent to the database.
            if (rowCount > 0)
            {
                shop.SettingString = jsonSetting;
                shop.Setting = setting;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查店铺是否已经有settings
        /// </summary>
        /// <param name="shop">店铺</param>
        /// <returns>已经存在返回true，不存在返回false</returns>
        private bool ExistSetting(ONLINE_SHOP shop)
        {
            // Count(0) counts the matching rows, so any count above zero reads as existing; the
            // count comes back as a 64-bit value and Convert.ToInt32 narrows it.
            var strSql = @"select Count(0) from SHOP_SETTINGS where SHOP_ID=@SHOP_ID";
            var shopId = new SQLiteParameter("@SHOP_ID", DbType.Int64) { Value = shop.SHOP_ID };
            var result = SqliteHelper.ExecuteScalar(Connections.MainDB, CommandType.Text, strSql, new[] { shopId });
            return System.Convert.ToInt32(result) > 0;
        }

        #endregion


        #region IShopSettingDAL 成员


        public string GetShopSettings(ONLINE_SHOP shop)
        {
            var strSql = @"select Value from SHOP_SETTINGS where SHOP_ID=@SHOP_ID";
            var shopId = new SQLiteParameter("@SHOP_ID", DbType.Int64) { Value = shop.SHOP_ID };
            //执行
            var result = SqliteHelper.ExecuteScalar(Connections.MainDB, CommandType.Text, strSql, new[] { shopId });
            // ExecuteScalar gives null when the shop has no row, so an empty string is returned
            // and SettingString is left as it was.
            if (result != null)
            {
                shop.SettingString = result.ToString();
                return shop.SettingString;
            }
            return string.Empty;
        }

        #endregion
    }
}
