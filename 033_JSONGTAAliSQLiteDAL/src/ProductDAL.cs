/*
 * Stores and loads AliProduct records in a per-shop SQLite database. Each product has a main
 * ALI_PRODUCT row keyed by its local id, with property, custom property, SKU property and SKU
 * price child tables keyed the same way; reference and source rows are keyed by the online product
 * id instead. Writes first wait on the shop's DBLock, open a fresh connection, and do their work
 * in one transaction that is committed, or rolled back and rethrown; the lock is released in
 * finally. Reads skip the lock and go through getProductList, which loads base rows first and then
 * attaches child rows by walking result sets ordered by product key. CurrentShop must be set
 * before any call, because it supplies the connection string, the image helper and the lock.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Security;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// Implements IProductDAL on top of SQLite. Public write methods follow one pattern: wait on
    /// DBLock, open a connection, run a transaction, then Set the lock in finally. Public read
    /// methods open their own connection and do not take the lock.
    /// </summary>
    public class ProductDAL : IProductDAL
    {
        /// <summary>
        /// Per-shop AutoResetEvent, fetched from CommonDAL by shop name when CurrentShop is
        /// assigned. Every public write method calls WaitOne before it opens a connection and calls
        /// Set in its finally block, so only one waiter passes per Set. The field stays null until
        /// a non-null shop is assigned, so a write made before that fails on WaitOne.
        /// </summary>
        private System.Threading.AutoResetEvent DBLock;
        /// <summary>
        /// Backing field for CurrentShop. Set it only through the property so the image helper and
        /// lock are rebuilt with it.
        /// </summary>
        private ONLINE_SHOP _currentShop;
        /// <summary>
        /// Rebuilt for each shop assigned. It converts image paths between relative form (as
        /// stored) and absolute form (as loaded), and rewrites image references inside detail text.
        /// </summary>
        private ImageHelper _imageHelper;

        /// <summary>
        /// Joins the non-blank SKU codes of all SKU prices with ';'. For example, codes "A", "",
        /// "B" give "A;B". When HasSkuPriceList is false, SkuCode is left as it was.
        /// </summary>
        private void CalcSkuCode(AliProduct product)
        {
            if (product.HasSkuPriceList)
            {
                product.SkuCode = string.Join(";", product.SkuPriceList.Select(s => s.SkuCode).Where(i => !string.IsNullOrWhiteSpace(i)));
            }
        }

        /// <summary>
        /// 计算最大价格和最小价格
        /// </summary>
        private void CalcMaxAndMinPrice(AliProduct product)
        {
            // With SKU prices, the range comes from the SKU prices. For example, SKU prices 9.5,
            // 12 and 10 give MaxPrice 12 and MinPrice 9.5. Without SKU prices, both bounds
            // collapse to ProductPrice, so a 20.0 product stores 20.0 / 20.0.
            if (product.HasSkuPriceList)
            {
                product.MaxPrice = product.SkuPriceList.Max(p => p.SkuPrice);
                product.MinPrice = product.SkuPriceList.Min(p => p.SkuPrice);
            }
            else
            {
                product.MinPrice = product.MaxPrice = product.ProductPrice;
            }
        }

        /**
         * 
         * 1.LocalId与ProductId的不变量，一旦关联之后，将不能被修改（值相等），否则影响其他表的联动更新。
         * 2.有SkuPriceList的情况下，站内信息的产品价格与sku价格的最大值以及最小值相同。
         * 
         * */
        public bool Save(AliProduct product)
        {
            // The local id is the REPLACE key for ALI_PRODUCT and the key of every per-local-id
            // child table, so it must be positive. The check runs before the lock is taken, so
            // nothing needs releasing when it throws.
            if (product.ID <= 0)
            {
                throw new ArgumentOutOfRangeException("product.Id");
            }

            // A zero or negative online id is stored as null. Later steps test ProductId > 0, and
            // a null id fails that test. So such a product keeps its remark, trade name and source
            // in the main row, and no reference or source rows are written for it.
            if (product.ProductId <= 0)
            {
                product.ProductId = null;
            }
            // The derived columns (SKU_CODE, MAX_PRICE, MIN_PRICE, IpmSkuStock) are computed from
            // SkuPriceList before the row is built, so the stored row agrees with the SKU rows
            // saved in the same transaction. They mutate the passed product, so the caller sees
            // the updated values.
            CalcSkuCode(product);
            CalcMaxAndMinPrice(product);
            CalcIpmSkuStock(product);
            // Blocks until this shop's lock is signalled. The finally block below signals it again
            // whether the transaction commits or fails.
            DBLock.WaitOne();
            using (var connection = createSQLiteConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        #region 保存商品基本信息

                        // REPLACE removes any row that conflicts on a unique key and inserts a
                        // fresh one. Any ALI_PRODUCT column not named in this list therefore
                        // returns to its default on every save instead of keeping its previous
                        // value.
                        StringBuilder command = new StringBuilder();
                        command.Append("REPLACE into ALI_PRODUCT(");
                        command.Append(" PRO_LOCAL_ID, PRODUCT_ID, GroupIds, PRODUCT_PRICE, IpmSkuStock, TEMPLATE_ID, IMAGES, ImageURLs, PRODUCT_UNIT, PACKAGE_TYPE, LOT_NUM, PACKAGE_WIDTH, DETAIL, PACKAGE_HEIGHT, GROSS_WEIGHT, IS_PACK_SELL, BASE_UNIT, ADD_UNIT, ADD_WEIGHT, WS_VALID_NUM, BULK_ORDER, BULK_DISCOUNT, DELIVERY_TIME, CATEGORY_ID, SUBJECT, KEYWORD, MORE_KEYWORDS1, MORE_KEYWORDS2, IS_BULK, PACKAGE_LENGTH, SKU_CODE, ERROR_MESSAGE, LOCAL_STATE, ONLINE_STATE, WS_OFFLINE_DATE, GMT_CREATE, OFFLINE_REASON, IS_TAOBAO, UPDATE_DATE, MAX_PRICE, MIN_PRICE, SOURCE, REMARK, PROMISETEMPLATEID, NAME_OF_PART, SizeChartId,[ReduceStrategy],MediaId");
                        command.Append(") values (");
                        command.Append("@PRO_LOCAL_ID,@PRODUCT_ID,@GroupIds,@PRODUCT_PRICE,@IpmSkuStock,@TEMPLATE_ID,@IMAGES,@ImageURLs,@PRODUCT_UNIT,@PACKAGE_TYPE,@LOT_NUM,@PACKAGE_WIDTH,@DETAIL,@PACKAGE_HEIGHT,@GROSS_WEIGHT,@IS_PACK_SELL,@BASE_UNIT,@ADD_UNIT,@ADD_WEIGHT,@WS_VALID_NUM,@BULK_ORDER,@BULK_DISCOUNT,@DELIVERY_TIME,@CATEGORY_ID,@SUBJECT,@KEYWORD,@MORE_KEYWORDS1,@MORE_KEYWORDS2,@IS_BULK,@PACKAGE_LENGTH,@SKU_CODE,@ERROR_MESSAGE,@LOCAL_STATE,@ONLINE_STATE,@WS_OFFLINE_DATE,@GMT_CREATE,@OFFLINE_REASON,@IS_TAOBAO,@UPDATE_DATE,@MAX_PRICE,@MIN_PRICE,@SOURCE,@REMARK,@PROMISETEMPLATEID,@NAME_OF_PART,@SizeChartId,@ReduceStrategy,@MediaId ");
                        command.Append("); ");

                        // Parameter names must match the placeholders above. IMAGES is written as
                        // null on every save; images go to ImageURLs as relative paths joined by
                        // CR LF. DETAIL passes through ProccessDetailImage with false, the reverse
                        // of the true used when loading. REMARK, NAME_OF_PART and SOURCE are
                        // filled only for products without an online id. MediaId is joined with
                        // commas, or written as an empty string when null.
                        SQLiteParameter[] parameters = new SQLiteParameter[] {
                            new SQLiteParameter("@PRO_LOCAL_ID",DbType.Int64){ Value = product.ID},
                            new SQLiteParameter("@PRODUCT_ID",DbType.Int64){ Value = product.ProductId.ToSqlParamterValue() },
                            new SQLiteParameter("@GroupIds",DbType.String) {Value=this.getSqlParamterValueForGroupIds(product.GroupIds)},
                            new SQLiteParameter("@PRODUCT_PRICE",DbType.Double,8){Value = product.ProductPrice},
                            new SQLiteParameter("@IpmSkuStock",DbType.Int64) {Value=product.IpmSkuStock},
                            new SQLiteParameter("@TEMPLATE_ID",DbType.Int64){ Value = product.FreightTemplateId},
                            new SQLiteParameter("@IMAGES",DbType.String){ Value = DBNull.Value},//以后不再使用此字段
                            new SQLiteParameter("@ImageURLs",DbType.String){ Value = getSqlParamterValueForImages(product.Images)},
                            new SQLiteParameter("@PRODUCT_UNIT",DbType.Int64){ Value = product.UnitID},
                            new SQLiteParameter("@PACKAGE_TYPE",DbType.Boolean,1){ Value = product.PackageType },
                            new SQLiteParameter("@LOT_NUM",DbType.Int64){ Value = product.LotNum },
                            new SQLiteParameter("@PACKAGE_WIDTH",DbType.Int64){ Value = product.PackageWidth},
                            new SQLiteParameter("@DETAIL",DbType.String){ Value = _imageHelper.ProccessDetailImage(product.Detail,false).ToSqlParamterValue() },
                            new SQLiteParameter("@PACKAGE_HEIGHT",DbType.Int64){ Value = product.PackageHeight},
                            new SQLiteParameter("@GROSS_WEIGHT",DbType.Double,8){ Value = product.GrossWeight},
                            new SQLiteParameter("@IS_PACK_SELL",DbType.Boolean,1){ Value = product.IsPackSell},
                            new SQLiteParameter("@BASE_UNIT",DbType.Int64){ Value = product.BaseUnit},
                            new SQLiteParameter("@ADD_UNIT",DbType.Int64){ Value = product.AddUnit},
                            new SQLiteParameter("@ADD_WEIGHT",DbType.Double,8){ Value = product.AddWeight},
                            new SQLiteParameter("@WS_VALID_NUM",DbType.Int64){ Value = product.WsValidNum},
                            new SQLiteParameter("@BULK_ORDER",DbType.Int64){ Value = product.BulkOrder},
                            new SQLiteParameter("@BULK_DISCOUNT",DbType.Int64){ Value = product.BulkDiscount},
                            new SQLiteParameter("@DELIVERY_TIME",DbType.Int64){ Value = product.DeliveryTime},
                            new SQLiteParameter("@CATEGORY_ID",DbType.Int64){Value = product.CategoryId},
                            new SQLiteParameter("@SUBJECT",DbType.String,128){ Value = product.Subject.ToSqlParamterValue()},
                            new SQLiteParameter("@KEYWORD",DbType.String,50){ Value = product.Keyword.ToSqlParamterValue()},
                            new SQLiteParameter("@MORE_KEYWORDS1",DbType.String,50){ Value = product.ProductMoreKeywords1.ToSqlParamterValue()},
                            new SQLiteParameter("@MORE_KEYWORDS2",DbType.String,50){ Value = product.ProductMoreKeywords2.ToSqlParamterValue()},
                            new SQLiteParameter("@IS_BULK",DbType.Boolean,1){ Value = product.IsBulk },
                            new SQLiteParameter("@PACKAGE_LENGTH",DbType.Int64){ Value = product.PackageLength},
                            new SQLiteParameter("@SKU_CODE",DbType.String,20){ Value = product.SkuCode.ToSqlParamterValue()},
                            new SQLiteParameter("@ERROR_MESSAGE",DbType.String){ Value =product.ErrorMessage.ToSqlParamterValue()},
                            new SQLiteParameter("@LOCAL_STATE",DbType.Byte) {Value = (byte)product.LocalState},
                            new SQLiteParameter("@SOURCE",DbType.String,500) {Value = this.getSqlParamterValueForSource(product)},
                            new SQLiteParameter("@ONLINE_STATE",DbType.Byte) {Value =this.getSqlParamterValueForOnlineStatus(product.OnlineState)},
                            new SQLiteParameter("@WS_OFFLINE_DATE",DbType.DateTime) {Value = product.WsOfflineDate.ToSqlParamterValue()},
                            new SQLiteParameter("@GMT_CREATE",DbType.DateTime) {Value = product.GmtCreate.ToSqlParamterValue()},
                            new SQLiteParameter("@OFFLINE_REASON",DbType.String,50) {Value = product.OfflineReason},
                            new SQLiteParameter("@IS_TAOBAO",DbType.Boolean) {Value = product.IsTaobao},
                            new SQLiteParameter("@UPDATE_DATE",DbType.DateTime) {Value =  this.getSqlParamterValueForUpdateTime(product.UpdateTime)},
                            new SQLiteParameter("@MAX_PRICE",DbType.Double,8) {Value =product.MaxPrice},
                            new SQLiteParameter("@MIN_PRICE",DbType.Double,8) {Value = product.MinPrice},
                            new SQLiteParameter("@REMARK",DbType.String,1000) {Value = this.getSqlParamterValueForRemark(product.ProductId, product.ProductRefrence)},
                            new SQLiteParameter("@PROMISETEMPLATEID",DbType.Int64) {Value = product.PromiseTemplateID},
                            new SQLiteParameter("@NAME_OF_PART",DbType.String,500) {Value = this.getSqlParamterValueForTradeName(product.ProductId,product.ProductRefrence)},
                            new SQLiteParameter("@SizeChartId",DbType.Int64) {Value =product.SizeChartId},
                            new SQLiteParameter("@ReduceStrategy",DbType.Byte) {Value = (byte)product.ReduceStrategy  },
                            new SQLiteParameter("@MediaId",DbType.String,500) {Value = product.MediaId == null ? string.Empty : string.Join(",",product.MediaId)}
                        };

                        // The command is enlisted in the transaction, so a failure in any later
                        // child-table write also undoes this row.
                        using (var command1 = new SQLiteCommand(command.ToString(), connection, transaction))
                        {
                            command1.Parameters.AddRange(parameters);
                            command1.ExecuteNonQuery();
                        }

                        #endregion 保存商品基本信息

                        #region 保存sku价格列表

                        // Each helper deletes the existing child rows for this local id, then
                        // inserts the given list with the list index as its order column. A null
                        // list just clears the table for this product. SKU prices store the Ids of
                        // SKU properties, and loading drops a price whose Ids do not match a saved
                        // SKU property, so the two lists must be saved together.
                        saveProductPropertyList(transaction, product.ID, product.PropertyList);
                        saveProductCustomPropertyList(transaction, product.ID, product.CustomPropertyList);
                        saveProductSkuPropertyList(transaction, product.ID, product.SkuPropertyList);
                        saveProductSkuPriceList(transaction, product.ID, product.SkuPriceList);

                        #endregion 保存sku价格列表

                        // Reference and source rows are keyed by online id, so they are written
                        // only once the product has one. saveProductRefrence throws on a null
                        // ProductRefrence, which rolls back the whole save, main row included.
                        if (product.ProductId > 0)
                        {
                            saveProductRefrence(transaction, product.ProductId.Value, product.ProductRefrence);
                            saveProductSourceList(transaction, product.ProductId.Value, product.SourceList);
                        }

                        // The only normal return is true; every failure surfaces as the rethrown
                        // exception after rollback.
                        transaction.Commit();
                        return true;
                    }
                    catch
                    {
                        // Rolls back the main row and all child rows written so far, then rethrows
                        // the original exception to the caller.
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        // Releases the shop lock on both the success path and the failure path,
                        // then closes the connection before the using block disposes it.
                        this.DBLock.Set();
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 计算出Sku库存之和
        /// </summary>
        /// <param name="product"></param>
        private static void CalcIpmSkuStock(AliProduct product)
        {
            // Sums the stock of all SKU prices into IpmSkuStock. For example, SKU stocks 5, 0 and
            // 12 give 17. A null or empty list leaves the product's own IpmSkuStock unchanged.
            if (product.SkuPriceList != null && product.SkuPriceList.Count > 0)
            {
                product.IpmSkuStock = product.SkuPriceList.Sum(p => p.IpmSkuStock);
            }
        }

        /// <summary>
        /// Changes only the category and the four child lists, under the same lock-and-transaction
        /// pattern as Save. Unlike Save, it does not recompute SKU_CODE, MAX_PRICE, MIN_PRICE or
        /// IpmSkuStock, so those main-row columns keep the values from the last Save.
        /// </summary>
        public void UpdateCategoryAndProperty(AliProduct product)
        {
            DBLock.WaitOne();
            using (var connection = createSQLiteConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // If no row has this local id, the update affects nothing and raises no
                        // error; the child lists below are still written for that id.
                        var commandText = "update ali_product set CATEGORY_ID = @CATEGORY_ID where PRO_LOCAL_ID= @PRO_LOCAL_ID;";
                        SQLiteParameter[] parameters = new SQLiteParameter[] {
                       new SQLiteParameter("@PRO_LOCAL_ID",DbType.Int64){ Value = product.ID},
                       new SQLiteParameter("@CATEGORY_ID",DbType.Int64){ Value = product.CategoryId},
                   };

                        using (var cmd = new SQLiteCommand(commandText.ToString(), connection, transaction))
                        {
                            cmd.Parameters.AddRange(parameters);
                            cmd.ExecuteNonQuery();
                        }

                        // These are the same delete-then-insert helpers Save uses, run in the same
                        // order so SKU properties are written alongside the SKU prices that refer
                        // to them.
                        saveProductPropertyList(transaction, product.ID, product.PropertyList);
                        saveProductCustomPropertyList(transaction, product.ID, product.CustomPropertyList);
                        saveProductSkuPropertyList(transaction, product.ID, product.SkuPropertyList);
                        saveProductSkuPriceList(transaction, product.ID, product.SkuPriceList);

                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        this.DBLock.Set();
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when a row with this local id exists. ExecuteScalar yields null when the
        /// query returns no row. This method takes no lock.
        /// </summary>
        public bool Exist(int localId)
        {
            using (var connection = createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    // localId is an int, so the formatted text can only be a number; limit 1 stops
                    // the scan at the first match.
                    string commandText = string.Format("select PRO_LOCAL_ID from ali_product where PRO_LOCAL_ID={0} limit 1;", localId);
                    using (SQLiteCommand command = new SQLiteCommand(commandText, connection))
                    {
                        return command.ExecuteScalar() != null;
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Wraps the id in a one-element array, which makes getBasieProductList add "limit 1".
        /// FirstOrDefault gives null when no row matches. With the default isSummary=true, only
        /// summary fields and sources are loaded.
        /// </summary>
        public AliProduct GetProductByLocalId(int localId, bool isSummary = true)
        {
            return this.getProductList(isSummary, new int[] { localId }, null).FirstOrDefault();
        }

        /// <summary>
        /// localIds is null, so the online-id branch is used. If productID is 0 or negative, that
        /// branch is skipped and the query falls through to "all products, newest local id first".
        /// FirstOrDefault then returns the product with the highest local id instead of null.
        /// </summary>
        public AliProduct GetProductByOnlineID(long productID, bool isSummary = true)
        {
            return this.getProductList(isSummary, null, productID).FirstOrDefault();
        }

        /// <summary>
        /// Summary rows for every product in the table, ordered by local id descending;
        /// deleted-state rows are included because no LOCAL_STATE filter is applied.
        /// </summary>
        public List<AliProduct> GetSummaryProductList()
        {
            return this.getProductList(true, null, null);
        }

        /// <summary>
        /// Loads full detail for the given ids. Two or more ids come back ordered by local id
        /// descending, not in the order given. A null or empty array loads every product in detail
        /// mode.
        /// </summary>
        public AliProduct[] GetDetailProductList(int[] localIds)
        {
            return this.getProductList(false, localIds, null).ToArray();
        }

        /// <summary>
        /// Returns false without locking when the list is null or empty. With shiftDelete, rows are
        /// removed from the four local-id child tables and then from ALI_PRODUCT. Otherwise only
        /// LOCAL_STATE is set to Deleted, and reads still return those rows. Neither branch touches
        /// the reference or source rows keyed by online id.
        /// </summary>
        public bool DeleteProductList(AliProduct[] productList, bool shiftDelete)
        {
            if (productList == null || productList.Length == 0)
            {
                return false;
            }
            DBLock.WaitOne();
            using (var connection = createSQLiteConnection())
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // The local ids form a plain SQL IN list. For example, products with IDs 3
                        // and 7 give "3,7".
                        string productIdList = string.Join(",", productList.Select(p => p.ID));
                        if (shiftDelete)
                        {
                            // Five statements run in one command text, child tables first and the
                            // main table last, all inside the transaction.
                            StringBuilder commandText = new StringBuilder();
                            commandText.AppendFormat("delete from AliProductProperty where ProductLocalId in ({0});", productIdList);
                            commandText.AppendFormat("delete from AliProductCustomProperty where ProductLocalId in ({0});", productIdList);
                            commandText.AppendFormat("delete from ali_product_sku where PRO_LOCAL_ID in ({0});", productIdList);
                            commandText.AppendFormat("delete from ali_sku_property where PRO_LOCAL_ID in ({0});", productIdList);
                            commandText.AppendFormat("delete from ali_product where PRO_LOCAL_ID in ({0});", productIdList);

                            using (SQLiteCommand command = new SQLiteCommand(commandText.ToString(), connection, transaction))
                            {
                                command.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // The id list here is built the same way as productIdList above. The
                            // enum is written as its integer value.
                            string commandText = string.Format("update ali_product set LOCAL_STATE={0} where PRO_LOCAL_ID in ({1})", (int)LocalState.Deleted, string.Join(",", productList.Select(p => p.ID)));

                            using (SQLiteCommand command = new SQLiteCommand(commandText, connection, transaction))
                            {
                                command.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();

                        return true;
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        this.DBLock.Set();
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the online state, offline date and offline reason of every row carrying this
        /// online id. It returns false without locking when the product is null or has no positive
        /// online id. OnlineState must have a value, since reading Value of an empty nullable
        /// throws InvalidOperationException.
        /// </summary>
        public bool SetProductForOnlineOrOffline(AliProduct product)
        {
            if (product != null && product.ProductId > 0)
            {
                this.DBLock.WaitOne();
                using (var connection = this.createSQLiteConnection())
                {
                    connection.Open();
                    try
                    {
                        // Matches on PRODUCT_ID, not PRO_LOCAL_ID, so it depends on the online id
                        // stored by an earlier Save.
                        string commandText = "update ali_product set ONLINE_STATE=@ONLINE_STATE,WS_OFFLINE_DATE=@WS_OFFLINE_DATE,OFFLINE_REASON=@OFFLINE_REASON  where PRODUCT_ID=@PRODUCT_ID";
                        SQLiteParameter[] parameters = { new SQLiteParameter("@PRODUCT_ID", DbType.Int64) { Value = product.ProductId }
                                                       , new SQLiteParameter("@ONLINE_STATE", DbType.Int64) { Value = (int)product.OnlineState.Value }
                                                       ,new SQLiteParameter("@WS_OFFLINE_DATE",DbType.DateTime){ Value = product.WsOfflineDate.ToSqlParamterValue() }
                                                       ,new SQLiteParameter("@OFFLINE_REASON",DbType.String,50){ Value = product.OfflineReason.ToSqlParamterValue() }
                                                                                 };
                        // The command has no transaction, so this single update commits on its
                        // own. It returns true only when at least one row changed.
                        using (SQLiteCommand command = new SQLiteCommand(commandText, connection))
                        {
                            command.Parameters.AddRange(parameters);
                            return command.ExecuteNonQuery() > 0;
                        }
                    }
                    finally
                    {
                        DBLock.Set();
                        connection.Close();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets one online state on many products by online id in a single UPDATE. It throws
        /// ArgumentNullException before locking when the array is null or empty. Ids that match no
        /// row are ignored.
        /// </summary>
        public void SetProductForOnlineStatus(long[] productIds, ProductOnlineState onlineStatus)
        {
            if (productIds == null || productIds.Length == 0)
            {
                throw new ArgumentNullException("productIds");
            }
            DBLock.WaitOne();
            using (var connection = createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    // The state is written as its integer value, and the long ids form an IN list.
                    // For example, ids 101 and 102 give "in (101,102)".
                    string commandText = string.Format("update ali_product set online_state={0} where product_id in ({1})", (int)onlineStatus, string.Join(",", productIds));
                    using (SQLiteCommand command = new SQLiteCommand(commandText.ToString(), connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    DBLock.Set();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns each custom attribute name used by any of the given products once, in no
        /// particular order. It throws ArgumentNullException for a null or empty array and takes no
        /// lock.
        /// </summary>
        public List<string> GetCustomPropertyNameListByLocalIds(int[] localIds)
        {
            if (localIds == null || localIds.Length == 0)
            {
                throw new ArgumentNullException("localIds");
            }

            using (var connection = this.createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    // "distinct" collapses duplicates across products. For example, two products
                    // that both have "Color" contribute a single "Color".
                    string command = string.Format("select distinct AttrName from AliProductCustomProperty where ProductLocalId in ({0})", string.Join(",", localIds));
                    using (SQLiteCommand cmd = new SQLiteCommand(command.ToString(), connection))
                    {
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            List<string> list = new List<string>();
                            while (dataReader.Read())
                            {
                                list.Add(dataReader.GetString("AttrName"));
                            }
                            return list;
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Distinct CATEGORY_ID values for the given local ids; a NULL category is read back as 0.
        /// </summary>
        public List<long> GetUsedCategoryList(int[] localIds)
        {
            return this.getUsedCategoryList(localIds);
        }

        /// <summary>
        /// Passing null drops the WHERE clause, so the distinct categories of all products are
        /// returned.
        /// </summary>
        public List<long> GetUsedCategoryList()
        {
            return this.getUsedCategoryList(null);
        }

        /// <summary>
        /// 获取本地产品详情曾经使用过的详情列表
        /// </summary>
        /// <param name="localIds">本地产品ID列表</param>
        /// <returns></returns>
        public List<string> GetUsedDetailList(int[] localIds)
        {
            // Returns one detail text per matched product row, in the order SQLite returns them.
            // No lock is taken.
            using (var connection = this.createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    string commandText = string.Format("select detail from ali_product where pro_local_id in ({0})", string.Join(",", localIds));
                    using (SQLiteCommand command = new SQLiteCommand(commandText.ToString(), connection))
                    {
                        using (SQLiteDataReader dataReader = command.ExecuteReader())
                        {
                            List<string> list = new List<string>();
                            while (dataReader.Read())
                            {
                                // Applies the same ProccessDetailImage(..., true) conversion used
                                // when a product is loaded in detail mode, so callers get the
                                // detail text in its loaded form.
                                list.Add(_imageHelper.ProccessDetailImage(dataReader.GetString("detail"), true));
                            }
                            return list;
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns all source rows stored for an online id, mapped by getProductSource, or an empty
        /// array when there are none.
        /// </summary>
        public AliProductSource[] GetProdcutSourceByProductId(long productId)
        {
            using (var connection = this.createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    StringBuilder command = new StringBuilder();
                    command.Append("select * FROM ALI_PRODUCT_SOURCE");
                    command.AppendFormat(" where PRODUCTID={0};", productId);

                    using (SQLiteCommand cmd = new SQLiteCommand(command.ToString(), connection))
                    {
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            List<AliProductSource> list = new List<AliProductSource>();
                            while (dataReader.Read())
                            {
                                list.Add(getProductSource(dataReader));
                            }
                            return list.ToArray();
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        ///根据产品Id（阿里巴巴平台Id）获取该产品的备注对象
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public AliProductRefrence GetProductRefrenceByProductId(long productId)
        {
            // Maps the first row found for the online id, or returns null when there is none. The
            // read does not take the lock.
            using (var connection = this.createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    StringBuilder commandText = new StringBuilder();
                    commandText.Append("select * FROM ALI_PRODUCT_REFRENCE");
                    commandText.AppendFormat(" where PRODUCT_ID={0} limit 1;", productId);
                    using (SQLiteCommand command = new SQLiteCommand(commandText.ToString(), connection))
                    {
                        using (SQLiteDataReader dataReader = command.ExecuteReader())
                        {
                            // The loop body returns on the first row, so at most one row is ever
                            // mapped.
                            while (dataReader.Read())
                            {
                                return getProductRefrence(dataReader);
                            }
                        }
                    }
                    return null;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// 保存产品备注
        /// </summary>
        /// <param name="productId">产品ID</param>
        /// <param name="sources">产品来源</param>
        /// <param name="productRefrence">产品备注</param>
        public void SaveProductRefrence(long productId, AliProductSource[] sources, AliProductRefrence productRefrence)
        {
            // Writes the reference and then replaces the whole source list for an online id, in
            // one transaction. A null sources array still deletes the existing sources. A
            // productId of 0 throws from saveProductRefrence and rolls everything back.
            DBLock.WaitOne();
            using (var connection = this.createSQLiteConnection())
            {
                connection.Open();
                using (var trasaction = connection.BeginTransaction())
                {
                    try
                    {
                        this.saveProductRefrence(trasaction, productId, productRefrence);

                        // Runs after the reference write in the same transaction, so a failure
                        // here also undoes the reference.
                        this.saveProductSourceList(trasaction, productId, sources);

                        trasaction.Commit();
                    }
                    catch
                    {
                        trasaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        this.DBLock.Set();
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 保存产品备注
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="productRefrence"></param>
        public bool SaveProductRefrence(long productId, AliProductRefrence productRefrence)
        {
            // Writes only the reference row. It returns whether the REPLACE affected a row and
            // rethrows any failure after rollback.
            DBLock.WaitOne();
            using (var connection = this.createSQLiteConnection())
            {
                connection.Open();
                using (var trasaction = connection.BeginTransaction())
                {
                    try
                    {
                        var result = this.saveProductRefrence(trasaction, productId, productRefrence);
                        trasaction.Commit();
                        return result;
                    }
                    catch
                    {
                        trasaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        this.DBLock.Set();
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Selects the columns named by each field's DBName for one product and returns them in a
        /// DataTable with at most one row. No lock is taken.
        /// </summary>
        public DataTable GetDataForFiled(int id, Field[] fields)
        {
            using (var connection = createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    // Column names come straight from the fields' DBName values. For example,
                    // fields with DBNames SUBJECT and KEYWORD give "select SUBJECT,KEYWORD from
                    // ALI_PRODUCT where PRO_LOCAL_ID = 5 limit 1".
                    string sql = string.Format("select {1} from ALI_PRODUCT where PRO_LOCAL_ID = {0} limit 1", id, string.Join(",", fields.Select(f => f.DBName)));
                    using (var adapter = new SQLiteDataAdapter(sql, connection))
                    {
                        using (DataTable dt = new DataTable())
                        {
                            adapter.Fill(dt);
                            return dt;
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// 获得当前商店产品的最大本地ID，如果当前商店没有产品则返回0.
        /// </summary>
        /// <returns></returns>
        public int GetMaxProductLocalId()
        {
            // Opens a connection with CurrentShop.ProductConnectionString, not with the Default
            // database entry that createSQLiteConnection uses for every other method here.
            using (var connection = new SQLiteConnection(this.CurrentShop.ProductConnectionString))
            {
                connection.Open();
                try
                {
                    using (var command = new SQLiteCommand("select MAX(PRO_LOCAL_ID) from ALI_PRODUCT", connection))
                    {
                        object result = command.ExecuteScalar();
                        // MAX over an empty table yields NULL, which arrives as DBNull, so an
                        // empty shop returns 0. For example, local ids 4 and 9 return 9.
                        if (result != null && result != DBNull.Value)
                        {
                            return int.Parse(result.ToString());
                        }
                        return 0;
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Assigning a shop also builds a new ImageHelper for it and fetches that shop's lock.
        /// Assigning null clears the shop but keeps the previous helper and lock. After that,
        /// createSQLiteConnection fails because CurrentShop is null.
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get
            {
                return _currentShop;
            }
            set
            {
                _currentShop = value;
                // Nothing is rebuilt for null, so the helper and lock always belong to the most
                // recently assigned non-null shop.
                if (value != null)
                {
                    _imageHelper = new ImageHelper(_currentShop);
                    this.DBLock = CommonDAL.GetCurrentDBLock(value.SHOP_NAME);
                }
            }
        }

        /// <summary>
        /// 创建SQLiteConnection对象
        /// </summary>
        /// <returns></returns>
        private SQLiteConnection createSQLiteConnection()
        {
            // A new connection is created for each call from the shop's Default database entry.
            // Callers open it and close it within their own using block.
            return new SQLiteConnection(CurrentShop.Databases[DatabaseType.Default].ConnectionString);
        }

        #region 获得ALI.Entity.AliProduct

        /// <summary>
        /// 获取商品列表，这是真正具体执行获取商品列表的方法
        /// </summary>
        /// <param name="isSummary">如果为true则只获得摘要，如果为false则获得详细。</param>
        /// <param name="localIds">null则全部</param>
        /// <returns>返回的列表可能为空列表对象但不存在null</returns>
        private List<AliProduct> getProductList(bool isSummary, int[] localIds, long? productId)
        {
            // Everything runs on one connection. The order of the child loaders matters: SKU
            // prices resolve their property Ids against SkuPropertyList, so SKU properties load
            // first. Images load last because the detail image pass also rewrites the SKU
            // properties' custom images. Sources are loaded in both modes; references, properties
            // and SKU data only in detail mode.
            using (SQLiteConnection connection = createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    // Returns an empty list, never null, when no row matches, and skips every
                    // child query in that case.
                    List<AliProduct> products = this.getBasieProductList(connection, isSummary, localIds, productId);
                    if (products.Count > 0)
                    {
                        //获取来源
                        this.getProdcutSourceList(connection, products);

                        // References are copied over the REMARK and NAME_OF_PART values read from
                        // the main row, so for products with an online id the reference table's
                        // values win.
                        if (!isSummary)
                        {
                            //获取备注
                            this.getProductRefrenceList(connection, products);

                            //获取平台属性列表
                            this.getProductPropertyList(connection, products);

                            //获取自定义属性列表
                            this.getProductCustomPropertyList(connection, products);

                            //获取销售属性属性列表
                            this.getProdcutSkuProperiesList(connection, products);

                            //获取价格列表
                            this.getProdcutSkuPriceList(connection, products);
                        }
                        //获取图片文件路径
                        this.getProductListForImages(connection, products, isSummary);
                    }
                    return products;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// 获得基本的产品信息
        /// </summary>
        /// <param name="connecttion"></param>
        /// <param name="isSummary"></param>
        /// <param name="localIds"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        private List<AliProduct> getBasieProductList(SQLiteConnection connection, bool isSummary, int[] localIds, long? productId)
        {
            // The summary column list leaves out DETAIL, keywords, package data and the other
            // fields that are read only when isSummary is false. Reading one of those columns from
            // a summary result would look for a column the query did not select.
            StringBuilder command = new StringBuilder();
            if (isSummary)
            {
                command.Append("SELECT PRO_LOCAL_ID,subject,GroupIds,WS_OFFLINE_DATE,PRODUCT_ID,CATEGORY_ID,IMAGES,ImageURLs,SOURCE,IS_TAOBAO,GMT_CREATE,OFFLINE_REASON,LOCAL_STATE,ERROR_MESSAGE,ONLINE_STATE,UPDATE_DATE,PRODUCT_PRICE,MAX_PRICE,MIN_PRICE,IpmSkuStock,TEMPLATE_ID,IS_BULK,BULK_DISCOUNT,REMARK,SKU_CODE,DELIVERY_TIME,WS_VALID_NUM,GROSS_WEIGHT from ali_product");
            }
            else
            {
                command.Append("select PRO_LOCAL_ID,PRODUCT_ID,DETAIL,DELIVERY_TIME,CATEGORY_ID,SUBJECT,KEYWORD,MORE_KEYWORDS1,MORE_KEYWORDS2,GroupIds,PRODUCT_PRICE,IpmSkuStock,MAX_PRICE,MIN_PRICE,TEMPLATE_ID,IMAGES,ImageURLs,PRODUCT_UNIT,PACKAGE_TYPE,LOT_NUM,PACKAGE_LENGTH,PACKAGE_WIDTH,PACKAGE_HEIGHT,GROSS_WEIGHT,IS_PACK_SELL,BASE_UNIT,ADD_UNIT,ADD_WEIGHT,WS_VALID_NUM,BULK_ORDER,BULK_DISCOUNT,IS_BULK,CREATE_DATE,UPDATE_DATE,SKU_CODE,ERROR_MESSAGE,LOCAL_STATE,SOURCE,ONLINE_STATE,WS_OFFLINE_DATE,GMT_CREATE,OFFLINE_REASON,IS_TAOBAO,UPDATE_DATE,REMARK,PROMISETEMPLATEID,NAME_OF_PART,SizeChartId,ReduceStrategy,MediaId from ALI_PRODUCT");
            }
            // localIds takes priority over productId. One id gives "= id limit 1"; several ids
            // give an IN list ordered by local id descending. With no ids, a positive productId
            // gives "PRODUCT_ID = id limit 1"; otherwise every row is returned, newest local id
            // first. For example, localIds {5} with productId 900 filters on 5 only.
            if (localIds != null && localIds.Length > 0)
            {
                if (localIds.Length == 1)
                {
                    command.AppendFormat(" where PRO_LOCAL_ID={0} limit 1;", localIds.First());
                }
                else
                {
                    command.AppendFormat(" where PRO_LOCAL_ID in ({0}) order by PRO_LOCAL_ID desc;", string.Join(",", localIds));
                }
            }
            else if (productId > 0)
            {
                // This branch is reached only when productId is positive; a null productId fails
                // the lifted comparison and falls to the all-rows branch.
                command.AppendFormat(" where PRODUCT_ID={0} limit 1;", productId);
            }
            else
            {
                command.Append(" order by PRO_LOCAL_ID desc;");
            }
            List<AliProduct> products = new List<AliProduct>();
            using (SQLiteCommand cmd = new SQLiteCommand(command.ToString(), connection))
            {
                using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        AliProduct product = new AliProduct();
                        // The reader accessors take a column name plus a fallback used when the
                        // value is absent. Whether ProductId has a value decides the source,
                        // online-state and reference handling below.
                        product.ID = (int)dataReader.GetInt64("PRO_LOCAL_ID", 0);
                        product.Subject = dataReader.GetString("subject");
                        product.ProductId = dataReader.GetInt64("PRODUCT_ID");
                        product.GroupIds = this.getProductGroupIds(dataReader.GetString("GroupIds"));
                        product.Images = this.getProductImages(dataReader.GetString("ImageURLs"), dataReader.GetString("IMAGES"));
                        product.WsOfflineDate = dataReader.GetDateTime("WS_OFFLINE_DATE");
                        product.IsTaobao = dataReader.GetBoolean("IS_TAOBAO", false);
                        product.LocalState = (LocalState)dataReader.GetByte("LOCAL_STATE", (byte)0);
                        product.ErrorMessage = dataReader.GetString("ERROR_MESSAGE");

                        if (!product.ProductId.HasValue)
                        {
                            string sourceStr = dataReader.GetString("SOURCE");
                            if (!string.IsNullOrWhiteSpace(sourceStr))
                            {
                                Uri sourceUrl;
                                // Uri.TryCreate with UriKind.Absolute fails for relative or free
                                // text, so such values fall to the raw-text branch.
                                if (Uri.TryCreate(sourceStr, UriKind.Absolute, out sourceUrl))
                                {
                                    product.SourceList = new AliProductSource[] { new AliProductSource { Title = sourceUrl.Host, Uri = sourceUrl.AbsoluteUri } };
                                }
                                else
                                {
                                    product.SourceList = new AliProductSource[] { new AliProductSource { Title = sourceStr, Uri = sourceStr } };
                                }
                            }
                        }
                        product.GmtCreate = dataReader.GetDateTime("GMT_CREATE");
                        product.OfflineReason = dataReader.GetString("OFFLINE_REASON");
                        product.SkuCode = dataReader.GetString("SKU_CODE");

                        // ONLINE_STATE is applied only when an online id exists; otherwise
                        // OnlineState keeps whatever AliProduct's constructor gave it.
                        if (product.ProductId.HasValue)
                        {
                            product.OnlineState = (ProductOnlineState)dataReader.GetByte("ONLINE_STATE", (byte)0);
                        }

                        product.ProductPrice = dataReader.GetDouble("PRODUCT_PRICE", 0d);
                        product.IpmSkuStock = dataReader.GetInt64("IpmSkuStock", 0);

                        product.MaxPrice = dataReader.GetDouble("MAX_PRICE", 0d);
                        product.MinPrice = dataReader.GetDouble("MIN_PRICE", 0d);
                        product.UpdateTime = dataReader.GetDateTime("UPDATE_DATE", DateTime.MinValue);

                        product.IsBulk = dataReader.GetBoolean("IS_BULK", false);
                        product.BulkDiscount = (int)dataReader.GetInt64("BULK_DISCOUNT", 0);

                        product.FreightTemplateId = dataReader.GetInt64("TEMPLATE_ID", 0);
                        product.CategoryId = dataReader.GetInt64("CATEGORY_ID", 0);

                        product.WsValidNum = (int)dataReader.GetInt64("WS_VALID_NUM", 0);
                        product.GrossWeight = dataReader.GetDouble("GROSS_WEIGHT", 0d);

                        // The stored integer is clamped into byte range before assignment. For
                        // example, 300 gives 255, -4 gives 0, and 7 stays 7; byte.MinValue is 0.
                        long deliveryTime = dataReader.GetInt64("DELIVERY_TIME", 0);
                        if (deliveryTime > byte.MaxValue)
                        {
                            product.DeliveryTime = byte.MaxValue;
                        }
                        else if (deliveryTime < byte.MinValue)
                        {
                            product.DeliveryTime = byte.MinValue;
                        }
                        else
                        {
                            product.DeliveryTime = (byte)deliveryTime;
                        }

                        // Detail-only columns. A NULL PRODUCT_UNIT becomes -1, and a NULL
                        // ReduceStrategy becomes the enum value with number 2. BulkDiscount is
                        // read again here with the same value as above.
                        if (!isSummary)
                        {
                            product.UnitID = (int)dataReader.GetInt64("PRODUCT_UNIT", -1);
                            product.PromiseTemplateID = dataReader.GetInt64("PROMISETEMPLATEID", 0);
                            product.PackageType = dataReader.GetBoolean("PACKAGE_TYPE", false);
                            product.LotNum = (uint)dataReader.GetInt64("LOT_NUM", 0);
                            product.PackageLength = (int)dataReader.GetInt64("PACKAGE_LENGTH", 0);
                            product.PackageWidth = (int)dataReader.GetInt64("PACKAGE_WIDTH", 0);
                            product.PackageHeight = (int)dataReader.GetInt64("PACKAGE_HEIGHT", 0);
                            product.Detail = _imageHelper.ProccessDetailImage(dataReader.GetString("DETAIL"), true);
                            product.IsPackSell = dataReader.GetBoolean("IS_PACK_SELL", false);
                            product.AddWeight = dataReader.GetDouble("ADD_WEIGHT", 0d);
                            product.BulkDiscount = (int)dataReader.GetInt64("BULK_DISCOUNT", 0);
                            product.BaseUnit = (int)dataReader.GetInt64("BASE_UNIT", 0);
                            product.AddUnit = (int)dataReader.GetInt64("ADD_UNIT", 0);
                            product.BulkOrder = (int)dataReader.GetInt64("BULK_ORDER", 0);

                            // Remark and trade name are read from the main row. For products with
                            // an online id, Save writes these columns as null, and
                            // getProductRefrenceList later copies the reference-table values over
                            // them.
                            product.ProductRefrence.Remark = dataReader.GetString("REMARK");
                            product.ProductRefrence.TradeName = dataReader.GetString("NAME_OF_PART");

                            product.Keyword = dataReader.GetString("KEYWORD");
                            product.ProductMoreKeywords1 = dataReader.GetString("MORE_KEYWORDS1");
                            product.ProductMoreKeywords2 = dataReader.GetString("MORE_KEYWORDS2");

                            product.SizeChartId = dataReader.GetInt64("SizeChartId", 0);

                            // A NULL ReduceStrategy becomes 2 cast to AliReduceStrategy, matching
                            // the byte that Save writes from the enum.
                            product.ReduceStrategy = (AliReduceStrategy)dataReader.GetByte("ReduceStrategy", 2);

                            // Reverses the comma join done in Save. For example, "m1,m2" gives two
                            // ids, while a blank value leaves MediaId unset rather than setting an
                            // empty array.
                            string mediaId = dataReader.GetString("MediaId");
                            if (!string.IsNullOrWhiteSpace(mediaId))
                            {
                                product.MediaId = mediaId.Split(new char[] { ',' });
                            }
                        }
                        products.Add(product);
                    }
                }
            }
            return products;
        }

        /// <summary>
        /// 获取产品属性列表
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="product"></param>
        private void getProductPropertyList(SQLiteConnection connection, List<AliProduct> productList)
        {
            // For a single product, only its rows are read. For several products, the whole table
            // is read ordered by local id and serial number, and consecutive rows with the same
            // local id form one group. Each group becomes the read-only PropertyList of the
            // matching product. A product with no rows keeps its existing list.
            if (productList != null && productList.Count > 0)
            {
                StringBuilder command = new StringBuilder();
                command.Append("SELECT * from AliProductProperty");
                // The multi-product query has no WHERE clause, so rows belonging to products not
                // in the list are also read; they are discarded because no product matches.
                if (productList.Count == 1)
                {
                    command.AppendFormat(" WHERE ProductLocalId = {0} order by SerialNumber", productList[0].ID);
                }
                else
                {
                    command.Append(" order by ProductLocalId,SerialNumber");
                }
                using (SQLiteCommand cmd = new SQLiteCommand(command.ToString(), connection))
                {
                    using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                    {
                        // currentProduct and currentProductPropertyList hold the group being
                        // collected; a change of local id flushes the group to its product before
                        // a new one starts.
                        AliProduct currentProduct = null;
                        List<AliProductProperty> currentProductPropertyList = null;
                        while (dataReader.Read())
                        {
                            long localId = dataReader.GetInt64("ProductLocalId", 0);
                            if (localId > 0)
                            {
                                // Flushes only when the previous group had a matching product.
                                // Groups for products outside the list are collected into a list
                                // that is then dropped.
                                if (currentProduct == null || currentProduct.ID != localId)
                                {
                                    if (currentProduct != null)
                                    {
                                        currentProduct.PropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductProperty>(currentProductPropertyList);
                                    }
                                    currentProduct = productList.FirstOrDefault(p => p.ID == localId);
                                    currentProductPropertyList = new List<AliProductProperty>();
                                }
                                // Rows without a positive attribute name id are skipped. A
                                // positive value id makes an id-to-id property; otherwise the
                                // free-text AttrValue is used. For example, (10, 0, "cotton")
                                // gives a text property on attribute 10.
                                long attrNameId = dataReader.GetInt64("AttrNameId", 0);
                                if (attrNameId > 0)
                                {
                                    long attrValueId = dataReader.GetInt64("AttrValueId", 0);
                                    if (attrValueId > 0)
                                    {
                                        currentProductPropertyList.Add(new AliProductProperty(attrNameId, attrValueId));
                                    }
                                    else
                                    {
                                        currentProductPropertyList.Add(new AliProductProperty(attrNameId, dataReader.GetString("AttrValue")));
                                    }
                                }
                            }
                        }
                        // The last group is never followed by a change of id, so it is flushed
                        // here after the loop.
                        if (currentProduct != null)
                        {
                            currentProduct.PropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductProperty>(currentProductPropertyList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取产品自定义属性列表
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="product"></param>
        private void getProductCustomPropertyList(SQLiteConnection connection, List<AliProduct> productList)
        {
            // Uses the same grouping scheme as getProductPropertyList: one product filters by id,
            // several read the whole table ordered by local id and serial number, and each run of
            // equal ids becomes one product's read-only CustomPropertyList.
            if (productList != null && productList.Count > 0)
            {
                StringBuilder command = new StringBuilder();
                command.Append("SELECT * from AliProductCustomProperty");
                if (productList.Count == 1)
                {
                    command.AppendFormat(" WHERE ProductLocalId = {0} order by SerialNumber", productList[0].ID);
                }
                else
                {
                    command.Append(" order by ProductLocalId,SerialNumber");
                }
                using (SQLiteCommand cmd = new SQLiteCommand(command.ToString(), connection))
                {
                    using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                    {
                        AliProduct currentProduct = null;
                        List<AliProductCustomProperty> currentProductCustomPropertyList = null;
                        while (dataReader.Read())
                        {
                            long localId = dataReader.GetInt64("ProductLocalId", 0);
                            if (localId > 0)
                            {
                                if (currentProduct == null || currentProduct.ID != localId)
                                {
                                    if (currentProduct != null)
                                    {
                                        currentProduct.CustomPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(currentProductCustomPropertyList);
                                    }
                                    currentProduct = productList.FirstOrDefault(p => p.ID == localId);
                                    currentProductCustomPropertyList = new List<AliProductCustomProperty>();
                                }
                                // Every row of a group is kept as a name/value pair with no
                                // filtering; the serial-number ordering preserves the order Save
                                // wrote.
                                currentProductCustomPropertyList.Add(new AliProductCustomProperty { Name = dataReader.GetString("AttrName"), Value = dataReader.GetString("AttrValue") });
                            }
                        }
                        if (currentProduct != null)
                        {
                            currentProduct.CustomPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(currentProductCustomPropertyList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取产品来源列表
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="productList"></param>
        private void getProdcutSourceList(SQLiteConnection connection, List<AliProduct> productList)
        {
            // A single product without an online id has no keyed source rows, so the query is
            // skipped. Its SourceList built from the SOURCE column stays in place.
            if (productList == null || productList.Count == 0 || (productList.Count == 1 && !productList[0].ProductId.HasValue))
            {
                return;
            }
            StringBuilder command = new StringBuilder();
            command.Append("select ID,TITLE,URI,REMARK,PRODUCTID FROM ALI_PRODUCT_SOURCE");

            // One product filters by its online id; several products read the whole table ordered
            // by online id and group consecutive rows.
            if (productList.Count == 1)
            {
                command.AppendFormat(" where PRODUCTID={0}", productList[0].ProductId);
            }
            else
            {
                command.Append(" order by ProductId");
            }
            using (SQLiteCommand cmd = new SQLiteCommand(command.ToString(), connection))
            {
                using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                {
                    AliProduct currentProduct = null;
                    List<AliProductSource> currentSourceList = null;
                    while (dataReader.Read())
                    {
                        long productId = dataReader.GetInt64("PRODUCTID", 0);
                        if (productId > 0)
                        {
                            // Groups are keyed by online id. Products without one never match, so
                            // their SourceList taken from the SOURCE column is not overwritten.
                            if (currentProduct == null || currentProduct.ProductId != productId)
                            {
                                if (currentProduct != null)
                                {
                                    currentProduct.SourceList = currentSourceList.ToArray();
                                }
                                // A product with an online id but no source rows keeps SourceList
                                // as set from the main row; base loading sets it only when there
                                // is no online id.
                                currentProduct = productList.FirstOrDefault(p => p.ProductId.HasValue && p.ProductId.Value == productId);
                                currentSourceList = new List<AliProductSource>();
                            }
                            currentSourceList.Add(getProductSource(dataReader));
                        }
                    }
                    if (currentProduct != null)
                    {
                        currentProduct.SourceList = currentSourceList.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Maps one ALI_PRODUCT_SOURCE row. Guid.Empty is passed as the fallback for the ID column.
        /// </summary>
        private static AliProductSource getProductSource(SQLiteDataReader dataReader)
        {
            return new AliProductSource
                                {
                                    Id = dataReader.GetGuid("ID", Guid.Empty),
                                    Title = dataReader.GetString("TITLE"),
                                    Uri = dataReader.GetString("URI"),
                                    Remark = dataReader.GetString("REMARK")
                                };
        }

        /// <summary>
        /// 获取产品备注列表
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="productList"></param>
        private void getProductRefrenceList(SQLiteConnection connection, List<AliProduct> productList)
        {
            // Reference rows are one per online id, so no grouping is needed. Each row is matched
            // to its product by online id and copied into the product's existing ProductRefrence.
            // A single product without an online id skips the query.
            if (productList == null || productList.Count == 0 || (productList.Count == 1 && !productList[0].ProductId.HasValue))
            {
                return;
            }
            StringBuilder commandText = new StringBuilder();
            commandText.Append("select * FROM ALI_PRODUCT_REFRENCE");

            // For several products, the whole reference table is read; rows whose online id
            // matches no listed product are ignored.
            if (productList.Count == 1)
            {
                commandText.AppendFormat(" where PRODUCT_ID={0} limit 1;", productList[0].ProductId);
            }
            else
            {
                commandText.Append(" order by PRODUCT_ID;");
            }
            using (SQLiteCommand command = new SQLiteCommand(commandText.ToString(), connection))
            {
                using (SQLiteDataReader dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        long productId = dataReader.GetInt64("PRODUCT_ID", 0);
                        if (productId > 0)
                        {
                            AliProduct product = productList.FirstOrDefault(p => p.ProductId.HasValue && p.ProductId.Value == productId);
                            if (product != null)
                            {
                                // Copy writes into the existing ProductRefrence object, replacing
                                // the remark and trade name read from the main row.
                                product.ProductRefrence.Copy(getProductRefrence(dataReader));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps one ALI_PRODUCT_REFRENCE row, the same mapping used by
        /// GetProductRefrenceByProductId and the batch loader; column TRADE_NAME feeds TradeName
        /// and TRADENAMECN feeds TradeNameCN.
        /// </summary>
        private AliProductRefrence getProductRefrence(SQLiteDataReader dataReader)
        {
            return new AliProductRefrence
            {
                TradeName = dataReader.GetString("TRADE_NAME"),
                TradeNameCN = dataReader.GetString("TRADENAMECN"),
                CostPrice = dataReader.GetDecimal("COSTPRICE"),
                DeclarePrice = dataReader.GetDouble("DECLARE_PRICE"),
                DeclareWeight = dataReader.GetDouble("DECLARE_WEIGHT"),
                Remark = dataReader.GetString("REMARK"),
                UpdateTime = dataReader.GetDateTime("UPDATETIME")
            };
        }

        /// <summary>
        /// 获取销售属性属性列表
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="product"></param>
        private void getProdcutSkuProperiesList(SQLiteConnection connection, List<AliProduct> productList)
        {
            // SKU properties are grouped by local id and ordered by ORDER_NUM, the list index
            // written by Save. Each property keeps its SKU_PROPERTY_ID Guid, which the SKU price
            // loader then matches against SKU_PROPERTIES.
            if (productList == null || productList.Count == 0)
            {
                return;
            }
            StringBuilder command = new StringBuilder();
            command.Append("select * from ALI_SKU_PROPERTY");
            if (productList.Count == 1)
            {
                command.AppendFormat(" where PRO_LOCAL_ID={0} order by ORDER_NUM", productList[0].ID);
            }
            else
            {
                command.Append(" order by PRO_LOCAL_ID, ORDER_NUM");
            }
            using (SQLiteCommand cmd = new SQLiteCommand(command.ToString(), connection))
            {
                using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                {
                    AliProduct currentProduct = null;
                    List<AliProductSkuProperty> currentProductSkuPropertyList = null;
                    while (dataReader.Read())
                    {
                        long localId = dataReader.GetInt64("PRO_LOCAL_ID", 0);
                        if (localId > 0)
                        {
                            if (currentProduct == null || currentProduct.ID != localId)
                            {
                                if (currentProduct != null && currentProductSkuPropertyList != null)
                                {
                                    currentProduct.SkuPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty>(currentProductSkuPropertyList);
                                }
                                currentProduct = productList.FirstOrDefault(p => p.ID == localId);
                                currentProductSkuPropertyList = new List<AliProductSkuProperty>();
                            }
                            // The Guid Id is what ties this property to SKU price rows, so it must
                            // round-trip unchanged through Save and load.
                            var mid = dataReader.GetGuid("SKU_PROPERTY_ID", Guid.Empty);
                            var attrId = dataReader.GetInt64("ATTR_ID", 0);
                            var attrValueId = dataReader.GetInt64("PROPERTY_VALUE_ID", 0);
                            AliProductSkuProperty property = new AliProductSkuProperty(mid, attrId, attrValueId);
                            property.CustomAttrValue = dataReader.GetString("DEFINITION_NAME");

                            // SkuImageURL holds a relative path and is turned into an absolute
                            // one. Only when it is blank is the raw SKU_IMAGE value used; Save
                            // writes SKU_IMAGE as null on every save.
                            string skuImageURL = dataReader.GetString("SkuImageURL");
                            if (string.IsNullOrWhiteSpace(skuImageURL))
                            {
                                property.CustomImage = AliProductImage.Create(dataReader.GetString("SKU_IMAGE"));
                            }
                            else
                            {
                                property.CustomImage = AliProductImage.Create(_imageHelper.GetAbsolutePath(skuImageURL));
                            }
                            currentProductSkuPropertyList.Add(property);
                        }
                    }
                    if (currentProduct != null && currentProductSkuPropertyList != null)
                    {
                        currentProduct.SkuPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty>(currentProductSkuPropertyList);
                    }
                }
            }
        }

        /// <summary>
        /// 获取SKU价格列表
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="product"></param>
        private void getProdcutSkuPriceList(SQLiteConnection connection, List<AliProduct> productList)
        {
            // Must run after getProdcutSkuProperiesList, since each price row's SKU_PROPERTIES is
            // resolved against currentProduct.SkuPropertyList. Rows are grouped by local id in
            // ORDER_NUM order, and each group becomes the product's read-only SkuPriceList.
            if (productList == null || productList.Count == 0)
            {
                return;
            }
            StringBuilder command = new StringBuilder();
            command.Append("select * from ALI_PRODUCT_SKU");
            if (productList.Count == 1)
            {
                command.AppendFormat(" where PRO_LOCAL_ID={0} order by ORDER_NUM", productList[0].ID);
            }
            else
            {
                command.Append(" order by PRO_LOCAL_ID, ORDER_NUM");
            }
            using (SQLiteCommand cmd = new SQLiteCommand(command.ToString(), connection))
            {
                using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                {
                    AliProduct currentProduct = null;
                    List<AliProductSkuPrice> currentSkuPriceList = null;
                    while (dataReader.Read())
                    {
                        long localId = dataReader.GetInt64("PRO_LOCAL_ID", 0);
                        if (localId > 0)
                        {
                            if (currentProduct == null || currentProduct.ID != localId)
                            {
                                if (currentSkuPriceList != null && currentProduct != null)
                                {
                                    currentProduct.SkuPriceList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuPrice>(currentSkuPriceList);
                                }
                                currentProduct = productList.FirstOrDefault(p => p.ID == localId);
                                currentSkuPriceList = new List<AliProductSkuPrice>();
                            }
                            // Rows of products outside the list are skipped here, so their
                            // property Ids are never looked up.
                            if (currentProduct != null)
                            {
                                // SKU_PROPERTIES is a comma list of property Guids. For example,
                                // "g1,g2" with both found gives a price with two properties, while
                                // "g1,xyz" keeps only g1.
                                string properties = dataReader.GetString("SKU_PROPERTIES");
                                if (!string.IsNullOrWhiteSpace(properties))
                                {
                                    string[] propertyIdArray = properties.Split(new char[] { ',' });
                                    List<AliProductSkuProperty> skuPropertieList = new List<AliProductSkuProperty>();
                                    foreach (string propertyIdText in propertyIdArray)
                                    {
                                        Guid propertyId;
                                        if (Guid.TryParse(propertyIdText, out propertyId))
                                        {
                                            // An Id that parses but matches no loaded property is
                                            // silently dropped, as is text that is not a Guid.
                                            AliProductSkuProperty skuProperty = currentProduct.SkuPropertyList.FirstOrDefault(p => p.Id == propertyId);
                                            if (skuProperty != null)
                                            {
                                                skuPropertieList.Add(skuProperty);
                                            }
                                        }
                                    }
                                    // A price row with no resolved property is skipped entirely,
                                    // so its price, code and stock are not loaded.
                                    if (skuPropertieList.Count > 0)
                                    {
                                        AliProductSkuPrice skuPrice = new AliProductSkuPrice(skuPropertieList);
                                        skuPrice.SkuPrice = dataReader.GetDouble("SKU_PRICE", 0d);
                                        skuPrice.SkuCode = dataReader.GetString("SKU_CODE");
                                        skuPrice.IpmSkuStock = dataReader.GetInt64("IpmSkuStock", 0);
                                        currentSkuPriceList.Add(skuPrice);
                                    }
                                }
                            }
                        }
                    }
                    if (currentSkuPriceList != null && currentProduct != null)
                    {
                        currentProduct.SkuPriceList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuPrice>(currentSkuPriceList);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when both columns are blank.
        /// </summary>
        private AliProductImage[] getProductImages(string imageURLs, string oldImages)
        {
            string[] imageArray;
            // ImageURLs takes precedence. The IMAGES column is consulted only when ImageURLs is
            // blank, and its entries are split on ';' and used as-is.
            if (string.IsNullOrWhiteSpace(imageURLs))
            {
                if (!string.IsNullOrWhiteSpace(oldImages))
                {
                    imageArray = oldImages.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Reverses getSqlParamterValueForImages. For example, "a.jpg\r\nb.jpg" becomes two
                // paths resolved to absolute form by the image helper.
                imageArray = imageURLs.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < imageArray.Length; i++)
                {
                    imageArray[i] = _imageHelper.GetAbsolutePath(imageArray[i]);
                }
            }
            return AliProductImage.Create(imageArray);
        }

        /// <summary>
        /// 获取产品图片列表
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="product"></param>
        private void getProductListForImages(SQLiteConnection connection, List<AliProduct> productList, bool isSummary)
        {
            // Entries whose ImageUri parses as an integer are treated as Ali_Image ids and
            // resolved through getImageById. In summary mode, only the first id that resolves is
            // kept, as a one-image array. In detail mode, the whole list is rebuilt and the SKU
            // custom images are resolved too.
            int imageId;
            // For example, Images ["12", "x.jpg"] where id 12 resolves becomes just [image 12]. If
            // no numeric entry resolves, Images is left unchanged.
            if (isSummary)
            {
                //Summary
                foreach (AliProduct product in productList)
                {
                    if (product.Images != null && product.Images.Length > 0)
                    {
                        foreach (AliProductImage image in product.Images)
                        {
                            if (int.TryParse(image.ImageUri, out imageId))
                            {
                                var @new = AliProductImage.Create(getImageById(connection, imageId));
                                if (@new != null)
                                {
                                    product.Images = new AliProductImage[] { @new };
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //Detail
                foreach (AliProduct product in productList)
                {
                    // Detail rebuild: blank entries are dropped, numeric ids that do not resolve
                    // are dropped, and non-numeric entries are kept as they are. A list with no
                    // surviving entries becomes an empty array, not null.
                    if (product.Images != null && product.Images.Length > 0)
                    {
                        List<AliProductImage> images = new List<AliProductImage>();
                        foreach (AliProductImage image in product.Images)
                        {
                            if (!string.IsNullOrWhiteSpace(image.ImageUri))
                            {
                                if (int.TryParse(image.ImageUri, out imageId))
                                {
                                    var imgUrl = AliProductImage.Create(getImageById(connection, imageId));
                                    if (imgUrl != null)
                                    {
                                        images.Add(imgUrl);
                                    }
                                }
                                else
                                {
                                    images.Add(image);
                                }
                            }
                        }
                        product.Images = images.ToArray();
                    }
                    // Numeric SKU custom images are replaced by the result of
                    // AliProductImage.Create on the lookup, even when the lookup found nothing.
                    if (product.SkuPropertyList != null)
                    {
                        foreach (AliProductSkuProperty skuProperty in product.SkuPropertyList)
                        {
                            if (skuProperty.CustomImage != null)
                            {
                                if (int.TryParse(skuProperty.CustomImage.ImageUri, out imageId))
                                {
                                    skuProperty.CustomImage = AliProductImage.Create(getImageById(connection, imageId));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a non-positive id or when no Ali_Image row matches.
        /// </summary>
        private string getImageById(SQLiteConnection connection, int imgId)
        {
            if (imgId > 0)
            {
                using (SQLiteCommand cmd = new SQLiteCommand(string.Format("select * from Ali_Image where image_id={0} limit 1", imgId), connection))
                {
                    using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                    {
                        if (dataReader.Read())
                        {
                            string url = dataReader.GetString("URL");
                            Uri realUrl;
                            // URL wins if it is an absolute URI and is either not a file URI or
                            // points to a file that exists. For example, a file URI whose file no
                            // longer exists falls through to LOCAL_FILE_NAME.
                            if (Uri.TryCreate(url, UriKind.Absolute, out realUrl))
                            {
                                if (!realUrl.IsFile || System.IO.File.Exists(realUrl.LocalPath))
                                {
                                    return realUrl.AbsoluteUri;
                                }
                            }

                            // LOCAL_FILE_NAME is resolved through the image helper. When it is
                            // blank too, null is returned.
                            string fileName = dataReader.GetString("LOCAL_FILE_NAME");
                            if (!string.IsNullOrWhiteSpace(fileName))
                            {
                                return _imageHelper.GetAbsolutePath(fileName);
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the comma list of group ids and skips entries that are not longs. For example,
        /// "12,abc,7" gives 12 and 7. Null is returned for null or empty text or when no entry
        /// parses.
        /// </summary>
        private JSON.GTA.ComponentModel.SortReadOnlyCollection<long> getProductGroupIds(string val)
        {
            if (!string.IsNullOrEmpty(val))
            {
                string[] valArray = val.Split(new char[] { ',' });
                List<long> idList = new List<long>();
                long id;
                foreach (string item in valArray)
                {
                    if (long.TryParse(item, out id))
                    {
                        idList.Add(id);
                    }
                }
                if (idList.Count > 0)
                {
                    return new SortReadOnlyCollection<long>(idList);
                }
            }
            return null;
        }

        /// <summary>
        /// Backs both GetUsedCategoryList overloads; opens its own connection and takes no lock.
        /// </summary>
        private List<long> getUsedCategoryList(int[] localIds)
        {
            List<long> list = new List<long>();
            using (var connection = this.createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    string commandText = "select distinct category_id from ali_product";
                    // Only null drops the WHERE clause; the given ids form a plain IN list.
                    if (localIds != null)
                    {
                        commandText += string.Format(" where pro_local_id in ({0})", string.Join(",", localIds));
                    }
                    using (SQLiteCommand command = new SQLiteCommand(commandText.ToString(), connection))
                    {
                        using (SQLiteDataReader dataReader = command.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                list.Add(dataReader.GetInt64("category_id", 0));
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
            return list;
        }

        #endregion 获得ALI.Entity.AliProduct

        /// <summary>
        /// 保存SKU价格列表
        /// </summary>
        /// <param name="transaction">数据库会话</param>
        /// <param name="localId">本地ID，用于关联阿里巴巴表</param>
        /// <param name="skuPriceList">SKU价格列表，如果为null则无法执行插入操作。</param>
        private void saveProductSkuPriceList(SQLiteTransaction transaction, int localId, ReadOnlyCollection<AliProductSkuPrice> skuPriceList)
        {
            // Deletes every SKU price row of the product, then reuses the same command for the
            // inserts. Parameters are added only after the delete has run, so the delete executes
            // without them. With a null list, the product simply ends up with no SKU prices.
            using (SQLiteCommand command = new SQLiteCommand(string.Format("delete from ALI_PRODUCT_SKU where PRO_LOCAL_ID = {0};", localId), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
                // PRO_LOCAL_ID is fixed once; only the per-row parameters change inside the loop.
                if (skuPriceList != null)
                {
                    command.CommandText = "insert into ALI_PRODUCT_SKU (PRO_LOCAL_ID, SKU_PRICE, SKU_CODE, SKU_PROPERTIES,IpmSkuStock, ORDER_NUM) values (@PRO_LOCAL_ID, @SKU_PRICE, @SKU_CODE, @SKU_PROPERTIES, @IpmSkuStock, @ORDER_NUM)";
                    command.Parameters.Add(new SQLiteParameter("@PRO_LOCAL_ID", DbType.Int64) { Value = localId });
                    command.Parameters.Add(new SQLiteParameter("@SKU_PRICE", DbType.Double));
                    command.Parameters.Add(new SQLiteParameter("@SKU_CODE", DbType.String, 20));
                    command.Parameters.Add(new SQLiteParameter("@SKU_PROPERTIES", DbType.String, 500));
                    command.Parameters.Add(new SQLiteParameter("@IpmSkuStock", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@ORDER_NUM", DbType.Int64));

                    // ORDER_NUM is the list index, and loading orders by it. For example, prices
                    // saved as [p0, p1, p2] come back in that order.
                    for (int i = 0; i < skuPriceList.Count; i++)
                    {
                        command.Parameters["@SKU_PRICE"].Value = skuPriceList[i].SkuPrice;
                        command.Parameters["@SKU_CODE"].Value = skuPriceList[i].SkuCode.ToSqlParamterValue();
                        // Stores the Guid Ids of the price's SKU properties joined by commas; they
                        // must match the SKU_PROPERTY_ID values written by
                        // saveProductSkuPropertyList for loading to resolve them.
                        command.Parameters["@SKU_PROPERTIES"].Value = string.Join(",", skuPriceList[i].SkuPropertyList.Select(pro => pro.Id.ToString()));
                        command.Parameters["@IpmSkuStock"].Value = skuPriceList[i].IpmSkuStock;
                        command.Parameters["@ORDER_NUM"].Value = i;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 保存SKU属性列表
        /// </summary>
        /// <param name="transaction">数据库会话</param>
        /// <param name="localId">本地ID，用于关联阿里巴巴表</param>
        /// <param name="skuPropertyList">SKU属性列表，如果为null则无法执行插入操作。</param>
        private void saveProductSkuPropertyList(SQLiteTransaction transaction, int localId, ReadOnlyCollection<AliProductSkuProperty> skuPropertyList)
        {
            // Same delete-then-insert scheme as the SKU price list. The property's Guid Id is
            // stored as SKU_PROPERTY_ID so price rows can refer to it.
            using (SQLiteCommand command = new SQLiteCommand(string.Format("delete from ALI_SKU_PROPERTY where PRO_LOCAL_ID = {0};", localId), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
                if (skuPropertyList != null)
                {
                    command.CommandText = "insert into ALI_SKU_PROPERTY (PRO_LOCAL_ID, SKU_PROPERTY_ID, ATTR_ID, PROPERTY_VALUE_ID, DEFINITION_NAME, SKU_IMAGE, SkuImageURL, ORDER_NUM) values (@PRO_LOCAL_ID,@SKU_PROPERTY_ID,@ATTR_ID,@PROPERTY_VALUE_ID,@DEFINITION_NAME,@SKU_IMAGE,@SkuImageURL,@ORDER_NUM)";
                    command.Parameters.Add(new SQLiteParameter("@PRO_LOCAL_ID", DbType.Int64) { Value = localId });
                    command.Parameters.Add(new SQLiteParameter("@SKU_PROPERTY_ID", DbType.Guid));
                    command.Parameters.Add(new SQLiteParameter("@ATTR_ID", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@PROPERTY_VALUE_ID", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@DEFINITION_NAME", DbType.String, 20));
                    command.Parameters.Add(new SQLiteParameter("@SKU_IMAGE", DbType.String, 300));
                    command.Parameters.Add(new SQLiteParameter("@SkuImageURL", DbType.String, 1000));
                    command.Parameters.Add(new SQLiteParameter("@ORDER_NUM", DbType.Int64));

                    for (int i = 0; i < skuPropertyList.Count; i++)
                    {
                        command.Parameters["@SKU_PROPERTY_ID"].Value = skuPropertyList[i].Id;
                        command.Parameters["@ATTR_ID"].Value = skuPropertyList[i].AttrId;
                        command.Parameters["@PROPERTY_VALUE_ID"].Value = skuPropertyList[i].AttrValueId;
                        command.Parameters["@DEFINITION_NAME"].Value = skuPropertyList[i].CustomAttrValue.ToSqlParamterValue();
                        // SKU_IMAGE is written as null for every row; the image goes into
                        // SkuImageURL instead.
                        command.Parameters["@SKU_IMAGE"].Value = DBNull.Value;
                        // A property without a custom image stores null; otherwise the absolute
                        // ImageUri is turned into a relative path, which loading converts back
                        // with GetAbsolutePath.
                        if (skuPropertyList[i].CustomImage == null)
                        {
                            command.Parameters["@SkuImageURL"].Value = DBNull.Value;
                        }
                        else
                            command.Parameters["@SkuImageURL"].Value = _imageHelper.GetRelativePath(skuPropertyList[i].CustomImage.ImageUri);
                        command.Parameters["@ORDER_NUM"].Value = i;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the product's platform properties and reinserts the list, with SerialNumber set
        /// to the list index so loading keeps the order.
        /// </summary>
        private void saveProductPropertyList(SQLiteTransaction transaction, int localId, ReadOnlyCollection<AliProductProperty> propertyList)
        {
            using (SQLiteCommand command = new SQLiteCommand(string.Format("delete from AliProductProperty where ProductLocalId = {0};", localId), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
                if (propertyList != null)
                {
                    command.CommandText = "insert into AliProductProperty (ProductLocalId,SerialNumber,AttrNameId,AttrValueId,AttrValue) values (@ProductLocalId,@SerialNumber,@AttrNameId,@AttrValueId,@AttrValue)";
                    command.Parameters.Add(new SQLiteParameter("@ProductLocalId", DbType.Int64) { Value = localId });
                    command.Parameters.Add(new SQLiteParameter("@SerialNumber", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@AttrNameId", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@AttrValueId", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@AttrValue", DbType.String, 100));
                    for (int i = 0; i < propertyList.Count; i++)
                    {
                        command.Parameters["@SerialNumber"].Value = i;
                        command.Parameters["@AttrNameId"].Value = propertyList[i].AttrId;
                        // The value id and the free-text value are both stored. On load, a
                        // positive AttrValueId is preferred and AttrValue is used only when it is
                        // not positive.
                        command.Parameters["@AttrValueId"].Value = propertyList[i].AttrValueId.ToSqlParamterValue();
                        command.Parameters["@AttrValue"].Value = propertyList[i].AttrValue.ToSqlParamterValue();
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Same delete-then-insert scheme for custom name/value pairs; SerialNumber is the list
        /// index, and Name and Value are bound as-is.
        /// </summary>
        private void saveProductCustomPropertyList(SQLiteTransaction transaction, int localId, ReadOnlyCollection<AliProductCustomProperty> customPropertyList)
        {
            using (SQLiteCommand command = new SQLiteCommand(string.Format("delete from AliProductCustomProperty where ProductLocalId = {0};", localId), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
                if (customPropertyList != null)
                {
                    command.CommandText = "insert into AliProductCustomProperty (ProductLocalId,SerialNumber,AttrName,AttrValue) values (@ProductLocalId,@SerialNumber,@AttrName,@AttrValue)";
                    command.Parameters.Add(new SQLiteParameter("@ProductLocalId", DbType.Int64) { Value = localId });
                    command.Parameters.Add(new SQLiteParameter("@SerialNumber", DbType.Int64));
                    command.Parameters.Add(new SQLiteParameter("@AttrName", DbType.String, 100));
                    command.Parameters.Add(new SQLiteParameter("@AttrValue", DbType.String, 100));
                    for (int i = 0; i < customPropertyList.Count; i++)
                    {
                        command.Parameters["@SerialNumber"].Value = i;
                        command.Parameters["@AttrName"].Value = customPropertyList[i].Name;
                        command.Parameters["@AttrValue"].Value = customPropertyList[i].Value;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 保存产品来源列表
        /// </summary>
        /// <param name="transaction">数据库会话</param>
        /// <param name="productId">产品ID</param>
        /// <param name="productSourceList">产品来源列表，如果为null则无法执行插入操作。</param>
        private void saveProductSourceList(SQLiteTransaction transaction, long productId, AliProductSource[] productSourceList)
        {
            // Replaces all source rows of an online id. The delete always runs, so a null list
            // leaves the product with no keyed sources. Each source's Id is stored as-is, and the
            // product id parameter is fixed once.
            using (SQLiteCommand command = new SQLiteCommand(string.Format("delete from ALI_PRODUCT_SOURCE where ProductId={0}", productId), transaction.Connection, transaction))
            {
                command.ExecuteNonQuery();
                if (productSourceList != null)
                {
                    command.CommandText = "insert into ALI_PRODUCT_SOURCE(ID,TITLE,URI,REMARK,PRODUCTID) values (@ID,@TITLE,@URI,@REMARK,@PRODUCTID);";
                    command.Parameters.Add(new SQLiteParameter("@ID", DbType.Guid));
                    command.Parameters.Add(new SQLiteParameter("@TITLE", DbType.String, 500));
                    command.Parameters.Add(new SQLiteParameter("@URI", DbType.String, 1000));
                    command.Parameters.Add(new SQLiteParameter("@REMARK", DbType.String, 2000));
                    command.Parameters.Add(new SQLiteParameter("@PRODUCTID", DbType.Int64) { Value = productId });
                    // Title, URI and remark pass through ToSqlParamterValue, while the Guid Id and
                    // the product id are bound directly.
                    for (int i = 0; i < productSourceList.Length; i++)
                    {
                        command.Parameters["@ID"].Value = productSourceList[i].Id;
                        command.Parameters["@TITLE"].Value = productSourceList[i].Title.ToSqlParamterValue();
                        command.Parameters["@URI"].Value = productSourceList[i].Uri.ToSqlParamterValue();
                        command.Parameters["@REMARK"].Value = productSourceList[i].Remark.ToSqlParamterValue();
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 保存产品备注
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="productId"></param>
        /// <param name="productRemark"></param>
        private bool saveProductRefrence(SQLiteTransaction transaction, long productId, AliProductRefrence productRefrence)
        {
            // Only 0 is rejected here; a negative online id is not checked. A null reference
            // throws, which aborts the caller's transaction.
            if (productId == 0)
            {
                throw new ArgumentOutOfRangeException("productId");
            }
            if (productRefrence == null)
            {
                throw new ArgumentNullException("productRefrence");
            }
            StringBuilder commandText = new StringBuilder();
            // REPLACE writes the full row again on each call, and UPDATETIME is always set to the
            // current time rather than taken from the reference.
            commandText.Append("replace into ALI_PRODUCT_REFRENCE(");
            commandText.Append("PRODUCT_ID,TRADE_NAME,REMARK,UPDATETIME,COSTPRICE,DECLARE_PRICE,TRADENAMECN,DECLARE_WEIGHT)");
            commandText.Append(" values (");
            commandText.Append("@PRODUCT_ID,@TRADE_NAME,@REMARK,@UPDATETIME,@COSTPRICE,@DECLARE_PRICE,@TRADENAMECN,@DECLARE_WEIGHT)");

            SQLiteParameter[] parameters = { new SQLiteParameter("@PRODUCT_ID", DbType.Int64, 8) { Value = productId }
                                                               ,new SQLiteParameter("@TRADE_NAME", DbType.String, 500) { Value = productRefrence.TradeName.ToSqlParamterValue() }
                                                               ,new SQLiteParameter("@REMARK", DbType.String, 5000) { Value = productRefrence.Remark.ToSqlParamterValue() }
                                                               ,new SQLiteParameter("@UPDATETIME", DbType.Date) { Value = DateTime.Now }
                                                               ,new SQLiteParameter("@COSTPRICE",DbType.Decimal,8){ Value = productRefrence.CostPrice.ToSqlParamterValue() }
                                                               ,new SQLiteParameter("@DECLARE_PRICE",DbType.Decimal,8){ Value = productRefrence.DeclarePrice.ToSqlParamterValue() }
                                                               ,new SQLiteParameter("@TRADENAMECN",DbType.String,100){ Value = productRefrence.TradeNameCN.ToSqlParamterValue() }
                                                               ,new SQLiteParameter("@DECLARE_WEIGHT",DbType.Decimal,8){ Value = productRefrence.DeclareWeight.ToSqlParamterValue() }
                                                             };
            using (SQLiteCommand command = new SQLiteCommand(commandText.ToString(), transaction.Connection, transaction))
            {
                command.Parameters.AddRange(parameters);
                return command.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// For a product with an online id, the main row stores null because the trade name lives
        /// in ALI_PRODUCT_REFRENCE. A null or non-positive id keeps it in the main row; a null id
        /// fails the lifted comparison.
        /// </summary>
        private object getSqlParamterValueForTradeName(long? productId, AliProductRefrence productRefrence)
        {
            if (productId > 0)
            {
                return DBNull.Value;
            }
            else
            {
                return productRefrence.TradeName.ToSqlParamterValue();
            }
        }

        /// <summary>
        /// Same rule as the trade name: the remark goes to the main row only when there is no
        /// positive online id.
        /// </summary>
        private object getSqlParamterValueForRemark(long? productId, AliProductRefrence productRefrence)
        {
            if (productId > 0)
            {
                return DBNull.Value;
            }
            else
            {
                return productRefrence.Remark.ToSqlParamterValue();
            }
        }

        /// <summary>
        /// DateTime.MinValue marks an unset time, and the current time is stored in its place; any
        /// other value is stored unchanged.
        /// </summary>
        private DateTime getSqlParamterValueForUpdateTime(DateTime updateTime)
        {
            if (updateTime == DateTime.MinValue)
            {
                return DateTime.Now;
            }
            return updateTime;
        }

        /// <summary>
        /// A null state is stored as NULL; otherwise the enum is stored as its byte value, which is
        /// how the loader casts it back.
        /// </summary>
        private object getSqlParamterValueForOnlineStatus(ProductOnlineState? onlineStatus)
        {
            if (onlineStatus.HasValue)
            {
                return (byte)onlineStatus.Value;
            }
            return DBNull.Value;
        }

        /// <summary>
        /// A product with an online id keeps its sources in ALI_PRODUCT_SOURCE and stores null
        /// here. Otherwise only the first source's Uri is kept. Its title and remark are not
        /// stored, and loading rebuilds the title from the URI host or from the raw text.
        /// </summary>
        private object getSqlParamterValueForSource(AliProduct product)
        {
            if (product.ProductId > 0)
            {
                return DBNull.Value;
            }
            if (product.SourceList != null && product.SourceList.Length > 0)
            {
                return product.SourceList[0].Uri;
            }
            // Falls back to Source when there is no source list; "as string" yields null when
            // Source is not a string.
            return (product.Source as string).ToSqlParamterValue();
        }

        /// <summary>
        /// Stores the group ids comma-joined, for example [12, 7] as "12,7", which
        /// getProductGroupIds splits back; a null or empty collection stores NULL.
        /// </summary>
        private object getSqlParamterValueForGroupIds(JSON.GTA.ComponentModel.SortReadOnlyCollection<long> groupIds)
        {
            if (groupIds != null && groupIds.Count > 0)
            {
                return string.Join(",", groupIds);
            }
            else
            {
                return DBNull.Value;
            }
        }

        /// <summary>
        /// Skips null entries and joins the relative paths with CR LF, the separator
        /// getProductImages splits on. For example, [a, null, b] gives "rel(a)\r\nrel(b)". NULL is
        /// stored when the array is null, empty, or holds only nulls.
        /// </summary>
        private object getSqlParamterValueForImages(AliProductImage[] imageUris)
        {
            if (imageUris != null && imageUris.Length > 0)
            {
                StringBuilder command = new StringBuilder();
                bool isFirst = true;
                string command_split = "\r\n";
                foreach (AliProductImage item in imageUris)
                {
                    if (item != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                        }
                        else
                        {
                            command.Append(command_split);
                        }
                        command.Append(_imageHelper.GetRelativePath(item.ImageUri));
                    }
                }
                if (!isFirst)
                {
                    return command.ToString();
                }
            }
            return DBNull.Value;
        }

        /// <summary>
        /// Loads properties and custom properties into the passed product in place, and also its
        /// SKU properties and SKU prices unless the field is "productCategoryAttributes". It opens
        /// its own connection and takes no lock.
        /// </summary>
        public void GetProductSkuPrice(AliProduct product, Field field)
        {
            using (var connection = this.createSQLiteConnection())
            {
                connection.Open();
                try
                {
                    var proList = new List<AliProduct> { product };
                    this.getProductPropertyList(connection, proList);
                    this.getProductCustomPropertyList(connection, proList);
                    // SKU properties are loaded before SKU prices because the price loader
                    // resolves its property Ids against the freshly loaded SkuPropertyList.
                    if (field.SmtName != "productCategoryAttributes")
                    {
                        this.getProdcutSkuProperiesList(connection, proList);
                        this.getProdcutSkuPriceList(connection, proList);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }
}
