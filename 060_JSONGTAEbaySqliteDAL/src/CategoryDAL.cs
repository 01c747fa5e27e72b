/*
 * Caches eBay categories per site in the shop's product database. Each read goes through Select,
 * which opens its own connection, fills a DataSet and maps every row to EbayCategoryType, using 0
 * for a null level and false for null flags. SaveCategory replaces whole sites inside one
 * transaction. It first deletes the rows of every distinct site found in the input, then inserts
 * each category, and commits only after all statements have succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.SqliteDAL
{
    /// <summary>
    /// 各站点的 eBay 类目的本地缓存（商品库 EbayCategory 表）
    /// </summary>
    public class CategoryDAL : ICategoryDAL
    {
        /// <summary>
        /// currentShop decides which product database every method connects to. It is not checked
        /// for null here.
        /// </summary>
        public CategoryDAL(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        public IList<EbayCategoryType> GetCategorys(int siteID)
        {
            // The site is bound as text, so an int such as 77 is compared as "77". This matches
            // SaveCategory, which writes CategorySiteID as a string.
            return Select("select * from EbayCategory where CategorySiteID=@SiteID;", new SQLiteParameter("@SiteID", DbType.String) { Value = siteID.ToString() });
        }

        public EbayCategoryType GetOneCategory(int siteID, string categoryID)
        {
            // Returns null when no row matches. If several rows match, it returns the first one
            // the query yields.
            return Select("select * from EbayCategory where CategorySiteID=@SiteID and CategoryID=@CategoryID;",
                new SQLiteParameter("@SiteID", DbType.String) { Value = siteID.ToString() },
                new SQLiteParameter("@CategoryID", DbType.String) { Value = categoryID }).FirstOrDefault();
        }

        /// <summary>
        /// 替换这些类目所在站点的全部类目
        /// </summary>
        public void SaveCategory(IList<EbayCategoryType> categorys)
        {
            using (SQLiteConnection conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    // All deletes run before any insert, so rows just inserted for a site are
                    // never removed by that site's delete. Sites that are absent from the list
                    // keep their rows. An empty list runs no statements and commits an empty
                    // transaction.
                    foreach (string site in categorys.Select(c => c.CategorySiteID).Distinct())
                    {
                        using (var command = new SQLiteCommand("delete from EbayCategory where CategorySiteID=@SiteID;", conn, transaction))
                        {
                            command.Parameters.Add(new SQLiteParameter("@SiteID", DbType.String) { Value = site });
                            command.ExecuteNonQuery();
                        }
                    }
                    // Each insert gets its own command on the same transaction. If one throws,
                    // Commit is never reached, and disposing the uncommitted transaction rolls
                    // back the deletes as well, so the old categories remain.
                    foreach (var c in categorys)
                    {
                        using (var command = new SQLiteCommand("insert into EbayCategory(CategorySiteID,CategoryID,CategoryName,CategoryCnName,CategoryLevel,CategoryParentID,CategoryParentName,LeafCategory,BestOfferEnabled,Expired,Virtual,AutoPayEnabled) " +
                            "values(@CategorySiteID,@CategoryID,@CategoryName,@CategoryCnName,@CategoryLevel,@CategoryParentID,@CategoryParentName,@LeafCategory,@BestOfferEnabled,@Expired,@Virtual,@AutoPayEnabled);", conn, transaction))
                        {
                            // AddParameter clears the command's parameters before adding the
                            // twelve values for this category.
                            Helper.AddParameter(command, new SQLiteParameter[] {
                                new SQLiteParameter("@CategorySiteID", DbType.String) { Value = c.CategorySiteID },
                                new SQLiteParameter("@CategoryID", DbType.String) { Value = c.CategoryID },
                                new SQLiteParameter("@CategoryName", DbType.String) { Value = c.CategoryName },
                                new SQLiteParameter("@CategoryCnName", DbType.String) { Value = c.CategoryCnName },
                                new SQLiteParameter("@CategoryLevel", DbType.Int32) { Value = c.CategoryLevel },
                                new SQLiteParameter("@CategoryParentID", DbType.String) { Value = c.CategoryParentID },
                                new SQLiteParameter("@CategoryParentName", DbType.String) { Value = c.CategoryParentName },
                                new SQLiteParameter("@LeafCategory", DbType.Boolean) { Value = c.LeafCategory },
                                new SQLiteParameter("@BestOfferEnabled", DbType.Boolean) { Value = c.BestOfferEnabled },
                                new SQLiteParameter("@Expired", DbType.Boolean) { Value = c.Expired },
                                new SQLiteParameter("@Virtual", DbType.Boolean) { Value = c.Virtual },
                                new SQLiteParameter("@AutoPayEnabled", DbType.Boolean) { Value = c.AutoPayEnabled } });
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Every call opens and closes its own connection. The rows are copied into the list before
        /// the connection is disposed, so the result stays valid after return.
        /// </summary>
        private List<EbayCategoryType> Select(string sql, params SQLiteParameter[] parameters)
        {
            var list = new List<EbayCategoryType>();
            using (SQLiteConnection conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                using (SQLiteCommand command = conn.CreateCommand())
                using (DataSet ds = Helper.GetDataSet(sql, command, parameters, CommandType.Text))
                {
                    // Only the first result table is read.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Convert.ToInt32 throws on a DBNull SeqID, so every row is expected to
                        // have one. Text columns become null through "as string". A null
                        // CategoryLevel becomes 0 and each null flag becomes false.
                        list.Add(new EbayCategoryType
                        {
                            SeqID = Convert.ToInt32(dr["SeqID"]),
                            CategorySiteID = dr["CategorySiteID"] as string,
                            CategoryID = dr["CategoryID"] as string,
                            CategoryName = dr["CategoryName"] as string,
                            CategoryCnName = dr["CategoryCnName"] as string,
                            CategoryLevel = dr["CategoryLevel"] == DBNull.Value ? 0 : Convert.ToInt32(dr["CategoryLevel"]),
                            CategoryParentID = dr["CategoryParentID"] as string,
                            CategoryParentName = dr["CategoryParentName"] as string,
                            LeafCategory = dr["LeafCategory"] != DBNull.Value && Convert.ToBoolean(dr["LeafCategory"]),
                            BestOfferEnabled = dr["BestOfferEnabled"] != DBNull.Value && Convert.ToBoolean(dr["BestOfferEnabled"]),
                            Expired = dr["Expired"] != DBNull.Value && Convert.ToBoolean(dr["Expired"]),
                            Virtual = dr["Virtual"] != DBNull.Value && Convert.ToBoolean(dr["Virtual"]),
                            AutoPayEnabled = dr["AutoPayEnabled"] != DBNull.Value && Convert.ToBoolean(dr["AutoPayEnabled"])
                        });
                    }
                }
            }
            return list;
        }
    }
}
