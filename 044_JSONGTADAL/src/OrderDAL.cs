/*
 * Counts orders in a shop's own database, either all of them or only those dated before a given
 * day. Each call opens a connection from ShopDB.ConnectionString, runs one count query and closes
 * the connection.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using JSON.GTA.DAL.IDAL;
using JSON.GTA.Entity;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.DAL
{
    public static class OrderDAL
    {
        public static int QueryQtd(ShopDB shopDB, DateTime? beforeDate)
        {
            // ShopDB sets DBFileSize to '0 KB' for files under 1024 bytes and leaves it null when
            // the size could not be read. Such files are treated as holding no orders and are
            // never opened.
            if (shopDB.DBFileSize == null || shopDB.DBFileSize == "0 KB")
                return 0;
            using (var conn = new SQLiteConnection(shopDB.ConnectionString))
            {

                conn.Open();
                try
                {
                    string selectSql;
                    if (beforeDate != null)
                    {
                        // The cutoff keeps only the date part, written as a quoted yyyy-MM-dd
                        // literal and compared with <.
                        selectSql = string.Format("select count(*) from ALI_ORDER_INFO where ORDER_DATE_BEGIN < '{0}'", beforeDate.Value.ToString("yyyy-MM-dd"));
                    }
                    else
                        selectSql = "select count(*) from ALI_ORDER_INFO";
                    using (var cmd = new SQLiteCommand(selectSql, conn))
                    {
                        // count(*) always returns one row, so ExecuteScalar yields the number.
                        return Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        public static int QueryWishQtd(ShopDB shopDB, DateTime? beforeDate)
        {
            // Unlike QueryQtd, this opens the database without checking DBFileSize first.
            using (var conn = new SQLiteConnection(shopDB.ConnectionString))
            {
                conn.Open();
                try
                {
                    string selectSql;
                    if (beforeDate != null)
                    {
                        selectSql = string.Format("select count(*) from WishOrderInfo where OrderTime < '{0}'", beforeDate.Value.ToString("yyyy-MM-dd"));
                    }
                    else
                        selectSql = "select count(*) from WishOrderInfo";
                    using (var cmd = new SQLiteCommand(selectSql, conn))
                    {
                        return Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

    }
}
