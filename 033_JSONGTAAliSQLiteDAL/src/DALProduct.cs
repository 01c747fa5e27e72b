/*
 * Stores and loads AliProduct records in the current shop's SQLite product database. Each product
 * is one ALI_PRODUCT row plus child rows in ALI_PRODUCT_PROPERTY, ALI_PRODUCT_SKU and
 * ALI_SKU_PROPERTY, all keyed by PRO_LOCAL_ID. Locking writers wait on the per-shop AutoResetEvent
 * from CommonDAL.GetCurrentDBLock and work in one transaction on a fresh connection. Child rows
 * are never edited in place: they are deleted and rewritten through InsertProperty, InsertSKU and
 * InsertSKUProperty. Readers build entities with GetEntity or GetSummaryEntity, attach child rows,
 * then swap each SKU's GUID-only property placeholders for full SKU property objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Collections.ObjectModel;
using JSON.GTA.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.IDAL;

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// Keeps no state besides CurrentShop and opens a new connection for every call, so instances
    /// bound to the same shop share data only through the database and the per-shop lock.
    /// </summary>
    public class DALProduct : IProductDAL
    {
        #region 插入产品

        /// <summary>
        /// Inserts a new product and all its child rows in one transaction, then writes the
        /// assigned local id back into product.ID. Returns true after commit and false when the
        /// insert yields no id. Any database error is rethrown after rollback. PRO_LOCAL_ID is not
        /// in the column list, so the caller's ID is ignored on input and the database assigns one.
        /// </summary>
        public bool AddProduct(AliProduct product)
        {
            // Every writer for this shop name shares this event. WaitOne blocks until the holder
            // calls Set, and an AutoResetEvent lets exactly one waiter through per Set, so these
            // writers run one at a time. The event is not reentrant: a thread that already holds
            // it and calls another locking method of this class blocks on itself.
            System.Threading.AutoResetEvent signal = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            signal.WaitOne();
            // A fresh connection per call, always to the first entry of CurrentShop.DBS. The
            // finally block closes it and the using disposes it.
            using (SQLiteConnection connection = new SQLiteConnection(CurrentShop.DBS[0].DBConnString))
            {
                connection.Open();
                // Every statement below goes through this same connection, and a SQLite
                // transaction covers the whole connection, so the product row and its children
                // commit or roll back together.
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        StringBuilder strSql = new StringBuilder();
                        strSql.Append("insert into ALI_PRODUCT(");
                        // The column list and the @-placeholder list must stay in the same order,
                        // and each placeholder needs an entry in the parameter array below. Adding
                        // a column means changing the list, the placeholders, a new
                        // SQLiteParameter and its value assignment.
                        strSql.Append("PRODUCT_ID,GROUP_ID,PRODUCT_PRICE,TEMPLATE_ID,IS_IMAGE_DY,IMAGES,IS_IMAGE_WATERMARK,PRODUCT_UNIT,PACKAGE_TYPE,LOT_NUM,PACKAGE_WIDTH,DETAIL,PACKAGE_HEIGHT,GROSS_WEIGHT,IS_PACK_SELL,BASE_UNIT,ADD_UNIT,ADD_WEIGHT,WS_VALID_NUM,BULK_ORDER,BULK_DISCOUNT,DELIVERY_TIME,CATEGORY_ID,SUBJECT,KEYWORD,MORE_KEYWORDS1,MORE_KEYWORDS2,SUMMARY,IS_BULK,PACKAGE_LENGTH,SKU_CODE,ERROR_MESSAGE,LOCAL_STATE,SOURCE,ONLINE_STATE,WS_OFFLINE_DATE,GMT_CREATE,OFFLINE_REASON,IS_TAOBAO,UPDATE_DATE,MAX_PRICE,MIN_PRICE,OLD_IMAGE_DY,REMARK,PROMISETEMPLATEID,NAME_OF_PART");
                        strSql.Append(") values (");
                        strSql.Append(
                         "@PRODUCT_ID,@GROUP_ID,@PRODUCT_PRICE,@TEMPLATE_ID,@IS_IMAGE_DY,@IMAGES,@IS_IMAGE_WATERMARK,@PRODUCT_UNIT,@PACKAGE_TYPE,@LOT_NUM,@PACKAGE_WIDTH,@DETAIL,@PACKAGE_HEIGHT,@GROSS_WEIGHT,@IS_PACK_SELL,@BASE_UNIT,@ADD_UNIT,@ADD_WEIGHT,@WS_VALID_NUM,@BULK_ORDER,@BULK_DISCOUNT,@DELIVERY_TIME,@CATEGORY_ID,@SUBJECT,@KEYWORD,@MORE_KEYWORDS1,@MORE_KEYWORDS2,@SUMMARY,@IS_BULK,@PACKAGE_LENGTH,@SKU_CODE,@ERROR_MESSAGE,@LOCAL_STATE,@SOURCE,@ONLINE_STATE,@WS_OFFLINE_DATE,@GMT_CREATE,@OFFLINE_REASON,@IS_TAOBAO,@UPDATE_DATE,@MAX_PRICE,@MIN_PRICE,@OLD_IMAGE_DY,@REMARK,@PROMISETEMPLATEID,@NAME_OF_PART");
                        strSql.Append("); ");
                        // Appended as a second statement so that one scalar call both inserts and
                        // returns the new rowid. The FROM clause makes the query return one row
                        // per table row, each holding the same connection-wide
                        // last_insert_rowid(). The insert has just added a row, so at least one
                        // row exists, and the scalar read takes the first.
                        strSql.Append("select last_insert_rowid() from ALI_PRODUCT");
                        // Values are assigned by array position further down, so each parameter's
                        // position here decides which assignment feeds it. For example, index 22
                        // is @CATEGORY_ID and index 45 is @NAME_OF_PART. Reordering this array
                        // without reordering the assignments shifts values into the wrong columns
                        // without any error.
                        SQLiteParameter[] parameters = {
					new SQLiteParameter("@PRODUCT_ID", DbType.Int32,8),
					new SQLiteParameter("@GROUP_ID", DbType.Int32,8),
					new SQLiteParameter("@PRODUCT_PRICE", DbType.Double,8),
					new SQLiteParameter("@TEMPLATE_ID", DbType.Int32,8),
					new SQLiteParameter("@IS_IMAGE_DY", DbType.Boolean,1),
					new SQLiteParameter("@IMAGES", DbType.String),
					new SQLiteParameter("@IS_IMAGE_WATERMARK",DbType.Boolean,1),
					new SQLiteParameter("@PRODUCT_UNIT",  DbType.Int32,8),
					new SQLiteParameter("@PACKAGE_TYPE",  DbType.Boolean,1),
					new SQLiteParameter("@LOT_NUM",  DbType.Int32,8),
					new SQLiteParameter("@PACKAGE_WIDTH",  DbType.Int32,4),
					new SQLiteParameter("@DETAIL",  DbType.String),
					new SQLiteParameter("@PACKAGE_HEIGHT",  DbType.Int32,4),
					new SQLiteParameter("@GROSS_WEIGHT",  DbType.Double,8),
					new SQLiteParameter("@IS_PACK_SELL",  DbType.Boolean,1),
					new SQLiteParameter("@BASE_UNIT",  DbType.Int32,4),
					new SQLiteParameter("@ADD_UNIT",  DbType.Int32,4),
					new SQLiteParameter("@ADD_WEIGHT",  DbType.Double,8),
					new SQLiteParameter("@WS_VALID_NUM",  DbType.Int32,4),
					new SQLiteParameter("@BULK_ORDER",  DbType.Int32,4),
					new SQLiteParameter("@BULK_DISCOUNT",  DbType.Int32,4),
					new SQLiteParameter("@DELIVERY_TIME",  DbType.Int32,8),
					new SQLiteParameter("@CATEGORY_ID", DbType.Int32,8),
					new SQLiteParameter("@SUBJECT",  DbType.String,128),
					new SQLiteParameter("@KEYWORD",  DbType.String,50),
					new SQLiteParameter("@MORE_KEYWORDS1",  DbType.String,50),
					new SQLiteParameter("@MORE_KEYWORDS2",  DbType.String,50),
					new SQLiteParameter("@SUMMARY",  DbType.String,128),
					new SQLiteParameter("@IS_BULK",  DbType.Boolean,1),
					new SQLiteParameter("@PACKAGE_LENGTH",  DbType.Int32,8),
					new SQLiteParameter("@SKU_CODE",  DbType.String,20),
					new SQLiteParameter("@ERROR_MESSAGE",  DbType.String),
					new SQLiteParameter("@LOCAL_STATE", DbType.Byte),
					new SQLiteParameter("@SOURCE",DbType.String,500),
					new SQLiteParameter("@ONLINE_STATE",DbType.Byte),
					new SQLiteParameter("@WS_OFFLINE_DATE",DbType.DateTime),
					new SQLiteParameter("@GMT_CREATE",DbType.DateTime),
					new SQLiteParameter("@OFFLINE_REASON",DbType.String,50),
					new SQLiteParameter("@IS_TAOBAO",DbType.Boolean),
                    new SQLiteParameter("@UPDATE_DATE",DbType.DateTime),
					new SQLiteParameter("@MAX_PRICE",DbType.Double,8),
		            new SQLiteParameter("@MIN_PRICE",DbType.Double,8),
                    new SQLiteParameter("@OLD_IMAGE_DY",DbType.Boolean,1),
                    new SQLiteParameter("@REMARK",DbType.String,1000),
                    new SQLiteParameter("@PROMISETEMPLATEID",DbType.Int32,8),
                    new SQLiteParameter("@NAME_OF_PART") {Size=500}};

                        parameters[0].Value = product.ProductId;
                        parameters[1].Value = product.GroupId;
                        parameters[2].Value = product.ProductPrice;
                        parameters[3].Value = product.FreightTemplateId;
                        parameters[4].Value = product.IsImageDynamic;
                        // IMAGES holds the image ids joined with ';', and a null entry adds an
                        // empty segment, so ids 12, null, 30 become "12;;30". ConvertimgStrToArray
                        // skips empty segments when reading, so that value loads back as images 12
                        // and 30. A null or empty array leaves this parameter unassigned.
                        if (product.Images != null && product.Images.Length > 0)
                        {
                            parameters[5].Value = string.Join(";", product.Images.Select(s =>
                            {
                                if (s != null)
                                {
                                    return s.ID.ToString();
                                }
                                return string.Empty;
                            }));
                        }
                        parameters[6].Value = product.IsImageWatermark;
                        parameters[7].Value = product.ProductUnitID;
                        parameters[8].Value = product.PackageType;
                        parameters[9].Value = product.LotNum;
                        parameters[10].Value = product.PackageWidth;
                        parameters[11].Value = product.Detail;
                        parameters[12].Value = product.PackageHeight;
                        parameters[13].Value = product.GrossWeight;
                        parameters[14].Value = product.IsPackSell;
                        parameters[15].Value = product.BaseUnit;
                        parameters[16].Value = product.AddUnit;
                        parameters[17].Value = product.AddWeight;
                        parameters[18].Value = product.WsValidNum;
                        parameters[19].Value = product.BulkOrder;
                        parameters[20].Value = product.BulkDiscount;
                        parameters[21].Value = product.DeliveryTime;
                        // CATEGORY_ID is assigned only when a category is set. On reading,
                        // GetEntity treats an empty value as no category and an id of 0 as a null
                        // category.
                        if (product.Category != null)
                        {
                            parameters[22].Value = product.Category.ID;
                        }
                        parameters[23].Value = product.Subject;
                        parameters[24].Value = product.Keyword;
                        parameters[25].Value = product.ProductMoreKeywords1;
                        parameters[26].Value = product.ProductMoreKeywords2;
                        parameters[27].Value = product.Summary;
                        parameters[28].Value = product.IsBulk;
                        parameters[29].Value = product.PackageLength;
                        parameters[30].Value = product.SkuCode;
                        parameters[31].Value = product.ErrorMessage;
                        parameters[32].Value = product.LocalState;
                        parameters[33].Value = product.Source;
                        // When the nullable OnlineState is null, the parameter stays unassigned.
                        // GetEntity maps an empty stored value back to a null OnlineState.
                        if (product.OnlineState != null)
                        {
                            parameters[34].Value = product.OnlineState;
                        }
                        parameters[35].Value = product.WsOfflineDate;
                        parameters[36].Value = product.GmtCreate;
                        parameters[37].Value = product.OfflineReason;
                        parameters[38].Value = product.IsTaobao;
                        // DateTime.MinValue is the default of an unset DateTime, so a product
                        // whose UpdateTime was never set gets the local current time. UPDATE_DATE
                        // drives the newest-first order of GetProducts and GetAllProducts.
                        if (product.UpdateTime == DateTime.MinValue)
                        {
                            parameters[39].Value = DateTime.Now;
                        }
                        else
                        {
                            parameters[39].Value = product.UpdateTime;
                        }
                        parameters[40].Value = product.MaxPrice;
                        parameters[41].Value = product.MinPrice;
                        parameters[42].Value = product.OldImageDynamic;
                        parameters[43].Value = product.Remark;
                        parameters[44].Value = product.PromiseTemplateID;
                        parameters[45].Value = product.NameOfPart;
                        // Runs on the connection that holds the open transaction. The result is
                        // the new row's id, or null if nothing came back.
                        object obj1 = SqliteHelper.ExecuteScalar(connection, CommandType.Text, strSql.ToString(), parameters);
                        if (obj1 != null)
                        {
                            // Child rows are written only for a positive id, and the id goes into
                            // product.ID first so the caller sees it. Regular properties go in
                            // before custom ones, and SKUs before SKU properties. Each group
                            // numbers ORDER_NUM from 0, which is the order the readers sort by.
                            if (Convert.ToInt32(obj1) > 0)
                            {
                                int productLocalId = Convert.ToInt32(obj1);
                                product.ID = productLocalId;
                                InsertProperty(product.ProductProperties, productLocalId, false, connection);
                                InsertProperty(product.CustomProperties, productLocalId, true, connection);


                                InsertSKU(product.ProductSKUs, productLocalId, connection);
                                InsertSKUProperty(product.SkuProperties, productLocalId, connection);
                            }

                        }
                        else
                        {
                            // Returning here skips Commit. The finally block still closes the
                            // connection and releases the lock, and the uncommitted insert is
                            // discarded when the connection closes.
                            return false;
                        }

                        transaction.Commit();
                        return true;

                    }
                    catch
                    {
                        // Rolls back the product row and any children already written, then
                        // rethrows the original exception. The finally block below still releases
                        // the lock.
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        // Runs on every exit from the try block, including the early false return,
                        // so all those paths release the shop lock.
                        connection.Close();
                        signal.Set();
                    }

                }
            }
        }


        /// <summary>
        /// Writes one ALI_PRODUCT_SKU row per non-null SKU. SKU_PROPERTIES stores only the GUIDs of
        /// the SKU's properties. The full property data lives in ALI_SKU_PROPERTY, written by
        /// InsertSKUProperty, and readers join the two through those GUIDs.
        /// </summary>
        private void InsertSKU(ObservableCollection<AliProduct.ProductSku> skus, int productLocalId, SQLiteConnection connection)
        {
            string strInsertSkuSql = "insert INTO ALI_PRODUCT_SKU (PRO_LOCAL_ID ,SKU_PRICE,SKU_STOCK,SKU_CODE,SKU_PROPERTIES,ORDER_NUM) VALUES (@PRO_LOCAL_ID,@SKU_PRICE,@SKU_STOCK,@SKU_CODE,@SKU_PROPERTIES,@ORDER_NUM);";
            int index = 0;
            // skus must not be null: a foreach over null throws NullReferenceException, which in
            // AddProduct and Update rolls the whole product back.
            foreach (var sku in skus)
            {
                if (sku != null)
                {
                    SQLiteParameter[] parameters = {
                        new SQLiteParameter("@PRO_LOCAL_ID") { Value = productLocalId },
                        new SQLiteParameter("@SKU_PRICE") { Value = sku.SkuPrice },
                        new SQLiteParameter("@SKU_STOCK") { Value = sku.SkuStock == true ? 1 : 0 },
                        new SQLiteParameter("@SKU_CODE") { Value = sku.SkuCode ?? string.Empty },
                        new SQLiteParameter("@SKU_PROPERTIES") { Value = GetSkuAttributePropertyIds(sku.SkuProperties) },
                        new SQLiteParameter("@ORDER_NUM") { Value = index }
                    };
                    SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strInsertSkuSql, parameters);
                    // index advances only for rows actually written, so SKUs [a, null, b] get
                    // ORDER_NUM 0 and 1 with no gap.
                    index++;
                }
            }
        }

        /// <summary>
        /// Writes the product's pool of SKU property values, one row per non-null entry, each
        /// carrying its GUID as text so SKU rows can refer to it. SKU_IMAGE holds only the image id
        /// as text, or an empty string. GetProductSKUPropertyList later looks the image up again by
        /// that id.
        /// </summary>
        private void InsertSKUProperty(IList<AliProduct.ProductSku.SkuProperty> list, int productLacalId, SQLiteConnection connection)
        {
            string strInsertSkuProSql = "INSERT INTO ALI_SKU_PROPERTY (SKU_PROPERTY_ID ,PRO_LOCAL_ID,PROPERTY_VALUE_ID,DEFINITION_NAME ,SKU_IMAGE ,ATTR_ID,ORDER_NUM) VALUES (@SKU_PROPERTY_ID,@PRO_LOCAL_ID,@PROPERTY_VALUE_ID,@DEFINITION_NAME,@SKU_IMAGE,@ATTR_ID,@ORDER_NUM);";
            int index = 0;
            foreach (var property in list)
            {
                if (property != null)
                {
                    // ORDER_NUM is the position among non-null entries. GetByLocalId and
                    // GetByOnlineID use it to restore the pool order.
                    SQLiteParameter[] parameters = {
                        new SQLiteParameter("@SKU_PROPERTY_ID") { Value = property.SkuPropertyId.ToString() },
                        new SQLiteParameter("@PRO_LOCAL_ID") { Value = productLacalId },
                        new SQLiteParameter("@PROPERTY_VALUE_ID") { Value = property.PropertyValueId },
                        new SQLiteParameter("@DEFINITION_NAME") { Value = property.PropertyValueDefinitionName ?? string.Empty },
                        new SQLiteParameter("@SKU_IMAGE") { Value = property.SkuImage != null ? property.SkuImage.ID.ToString() : string.Empty },
                        new SQLiteParameter("@ATTR_ID") { Value = property.SkuAttributeId },
                        new SQLiteParameter("@ORDER_NUM") { Value = index }
                    };
                    SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strInsertSkuProSql, parameters);
                    index++;
                }
            }
        }

        /// <summary>
        /// Builds the SKU_PROPERTIES value: the SkuPropertyId GUIDs joined with commas, so two
        /// properties give "g1,g2". A null or empty list gives an empty string, which GetProductSKU
        /// reads back as a SKU with no properties. A null entry adds an empty segment between the
        /// commas.
        /// </summary>
        private string GetSkuAttributePropertyIds(ObservableCollection<AliProduct.ProductSku.SkuProperty> listSkuPro)
        {
            if (listSkuPro == null || listSkuPro.Count == 0)
            {
                return string.Empty;
            }
            return string.Join(",", listSkuPro.Select(p =>
            {
                if (p == null)
                {
                    return string.Empty;
                }
                return p.SkuPropertyId.ToString();
            }));
        }

        #endregion

        /// <summary>
        /// Writes one ALI_PRODUCT_PROPERTY row per non-null property, with IS_CUSTOM fixed by the
        /// statement chosen: 0 for the regular one, 1 for the custom one. Custom rows keep only the
        /// name and ATTR_VALUE_START. Regular rows also keep the name id, value id, range end and
        /// unit. Readers split the two sets by IS_CUSTOM, so the wrong flag moves a property into
        /// the other list. obj must not be null.
        /// </summary>
        private void InsertProperty(ObservableCollection<AliProduct.ProductProperty> obj, int productLocalId, bool isCustom, SQLiteConnection connection)
        {
            //插入产品属性
            string insertProSql = "insert INTO ALI_PRODUCT_PROPERTY (PRO_LOCAL_ID ,ATTR_NAME_ID ,ATTR_NAME ,ATTR_VALUE_ID ,ATTR_VALUE_START ,ATTR_VALUE_END ,ATTR_VALUE_UNIT,IS_CUSTOM,ORDER_NUM) VALUES (@PRO_LOCAL_ID,@ATTR_NAME_ID,@ATTR_NAME,@ATTR_VALUE_ID,@ATTR_VALUE_START,@ATTR_VALUE_END,@ATTR_VALUE_UNIT,0,@ORDER_NUM);";

            //插入自定义的属性
            string insertCustormProSql = "insert INTO ALI_PRODUCT_PROPERTY (PRO_LOCAL_ID,ATTR_NAME ,ATTR_VALUE_START,IS_CUSTOM,ORDER_NUM) VALUES (@PRO_LOCAL_ID,@ATTR_NAME,@ATTR_VALUE_START,1,@ORDER_NUM);";


            // Both branches share one counter, but isCustom is fixed for the whole call, so each
            // list is numbered 0, 1, 2… on its own. Null entries do not use up a number.
            int index = 0;
            foreach (var property in obj)
            {
                if (property != null)
                {
                    // Custom rows leave ATTR_NAME_ID, ATTR_VALUE_ID, ATTR_VALUE_END and
                    // ATTR_VALUE_UNIT out of the insert. GetProductPropertyList reads those
                    // columns back as empty strings or leaves them unset.
                    if (isCustom)
                    {
                        SQLiteParameter[] parameters = {
                            new SQLiteParameter("@PRO_LOCAL_ID") { Value = productLocalId },
                            new SQLiteParameter("@ATTR_NAME") { Value = property.AttrName ?? string.Empty },
                            new SQLiteParameter("@ATTR_VALUE_START") { Value = property.AttrValueStart ?? string.Empty },
                            new SQLiteParameter("@ORDER_NUM") { Value = index }
                        };
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, insertCustormProSql, parameters);
                    }
                    else
                    {
                        // Null text values and a null AttrValueId are stored as empty strings.
                        // GetProductPropertyList does not parse an empty ATTR_VALUE_ID, so such an
                        // id reads back unset.
                        SQLiteParameter[] parameters = {
                            new SQLiteParameter("@PRO_LOCAL_ID") { Value = productLocalId },
                            new SQLiteParameter("@ATTR_NAME_ID") { Value = property.AttrNameId },
                            new SQLiteParameter("@ATTR_NAME") { Value = property.AttrName ?? string.Empty },
                            new SQLiteParameter("@ATTR_VALUE_ID") { Value = property.AttrValueId == null ? (object)string.Empty : property.AttrValueId },
                            new SQLiteParameter("@ATTR_VALUE_START") { Value = property.AttrValueStart ?? string.Empty },
                            new SQLiteParameter("@ATTR_VALUE_END") { Value = property.AttrValueEnd ?? string.Empty },
                            new SQLiteParameter("@ATTR_VALUE_UNIT") { Value = property.AttrValueUnit ?? string.Empty },
                            new SQLiteParameter("@ORDER_NUM") { Value = index }
                        };
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, insertProSql, parameters);
                    }

                    index++;
                }

            }
        }


        #region IProductDAL 成员

        /// <summary>
        /// The column list GetEntity reads: every column GetEntity indexes must appear here.
        /// Callers append " where …" or " order by …", and the trailing space keeps those clauses
        /// apart.
        /// </summary>
        private readonly string SelectProductSQL = "select PRO_LOCAL_ID,PRODUCT_ID,DETAIL,DELIVERY_TIME,CATEGORY_ID,SUBJECT,KEYWORD,MORE_KEYWORDS1,MORE_KEYWORDS2,SUMMARY,GROUP_ID,PRODUCT_PRICE,MAX_PRICE,MIN_PRICE,TEMPLATE_ID,IS_IMAGE_DY,IMAGES,IS_IMAGE_WATERMARK,PRODUCT_UNIT,PACKAGE_TYPE,LOT_NUM,PACKAGE_LENGTH,PACKAGE_WIDTH,PACKAGE_HEIGHT,GROSS_WEIGHT,IS_PACK_SELL,BASE_UNIT,ADD_UNIT,ADD_WEIGHT,WS_VALID_NUM,BULK_ORDER,BULK_DISCOUNT,IS_BULK,CREATE_DATE,UPDATE_DATE,SKU_CODE,ERROR_MESSAGE,LOCAL_STATE,SOURCE,ONLINE_STATE,WS_OFFLINE_DATE,GMT_CREATE,OFFLINE_REASON,IS_TAOBAO,UPDATE_DATE,OLD_IMAGE_DY,REMARK,PROMISETEMPLATEID,NAME_OF_PART from ALI_PRODUCT ";
        /// <summary>
        /// A narrower column list matched to GetSummaryEntity, which reads only these columns; it
        /// is used when isSummary is true. It has no trailing space, so appended clauses must start
        /// with a space, as " where PRO_LOCAL_ID=…" does.
        /// </summary>
        private readonly string SelectSummaryProductSQL = "SELECT PRO_LOCAL_ID,subject,GROUP_ID,WS_OFFLINE_DATE,PRODUCT_ID,IMAGES,SOURCE,IS_TAOBAO,GMT_CREATE,OFFLINE_REASON,LOCAL_STATE,ERROR_MESSAGE,ONLINE_STATE,UPDATE_DATE,PRODUCT_PRICE,MAX_PRICE,MIN_PRICE,TEMPLATE_ID,IS_BULK,BULK_DISCOUNT,REMARK,SKU_CODE from ali_product";

        /// <summary>
        /// Must be set before any method runs. SHOP_NAME selects the lock, DBS[0].DBConnString the
        /// product database, and CommonDBConnStr the database holding ALI_PRODUCT_CATEGORY. The
        /// lazy loaders in GetEntity and GetSummaryEntity read this property when they fire, not
        /// when they are attached.
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get;
            set;
        }



        /// <summary>
        /// 更新产品
        /// </summary>
        public bool Update(AliProduct product)
        {
            // Rewrites a stored product in one locked transaction: first the ALI_PRODUCT row with
            // PRO_LOCAL_ID equal to product.ID, then all its child rows. Afterwards, outside the
            // lock, the images are registered with the image bank. Returns true or throws.
            System.Threading.AutoResetEvent signal = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            signal.WaitOne();
            using (SQLiteConnection connection = new SQLiteConnection(CurrentShop.DBS[0].DBConnString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        StringBuilder strSql = new StringBuilder();
                        // REPLACE inserts the row, and if it clashes with an existing row on a
                        // primary or unique key, SQLite deletes that row first. The new row is
                        // built only from this column list, so any column left out takes its
                        // default rather than keeping its old value.
                        strSql.Append("REPLACE into ALI_PRODUCT(");
                        strSql.Append("PRO_LOCAL_ID,PRODUCT_ID,GROUP_ID,PRODUCT_PRICE,TEMPLATE_ID,IS_IMAGE_DY,IMAGES,IS_IMAGE_WATERMARK,PRODUCT_UNIT,PACKAGE_TYPE,LOT_NUM,PACKAGE_WIDTH,DETAIL,PACKAGE_HEIGHT,GROSS_WEIGHT,IS_PACK_SELL,BASE_UNIT,ADD_UNIT,ADD_WEIGHT,WS_VALID_NUM,BULK_ORDER,BULK_DISCOUNT,DELIVERY_TIME,CATEGORY_ID,SUBJECT,KEYWORD,MORE_KEYWORDS1,MORE_KEYWORDS2,SUMMARY,IS_BULK,PACKAGE_LENGTH,SKU_CODE,ERROR_MESSAGE,LOCAL_STATE,ONLINE_STATE,WS_OFFLINE_DATE,GMT_CREATE,OFFLINE_REASON,IS_TAOBAO,UPDATE_DATE,MAX_PRICE,MIN_PRICE,OLD_IMAGE_DY,SOURCE,REMARK,PROMISETEMPLATEID,NAME_OF_PART");
                        strSql.Append(") values (");
                        strSql.Append(
                            " @PRO_LOCAL_ID,@PRODUCT_ID,@GROUP_ID,@PRODUCT_PRICE,@TEMPLATE_ID,@IS_IMAGE_DY,@IMAGES,@IS_IMAGE_WATERMARK,@PRODUCT_UNIT,@PACKAGE_TYPE,@LOT_NUM,@PACKAGE_WIDTH,@DETAIL,@PACKAGE_HEIGHT,@GROSS_WEIGHT,@IS_PACK_SELL,@BASE_UNIT,@ADD_UNIT,@ADD_WEIGHT,@WS_VALID_NUM,@BULK_ORDER,@BULK_DISCOUNT,@DELIVERY_TIME,@CATEGORY_ID,@SUBJECT,@KEYWORD,@MORE_KEYWORDS1,@MORE_KEYWORDS2,@SUMMARY,@IS_BULK,@PACKAGE_LENGTH,@SKU_CODE,@ERROR_MESSAGE,@LOCAL_STATE,@ONLINE_STATE,@WS_OFFLINE_DATE,@GMT_CREATE,@OFFLINE_REASON,@IS_TAOBAO,@UPDATE_DATE,@MAX_PRICE,@MIN_PRICE,@OLD_IMAGE_DY,@SOURCE,@REMARK,@PROMISETEMPLATEID,@NAME_OF_PART");
                        strSql.Append("); ");
                        // Holds the same parameters as AddProduct, shifted by one because
                        // @PRO_LOCAL_ID sits at index 0. @SOURCE has moved to index 43, so value
                        // assignments cannot be copied between the two methods.
                        SQLiteParameter[] parameters = {
					new SQLiteParameter("@PRO_LOCAL_ID",DbType.Int32,8),
					new SQLiteParameter("@PRODUCT_ID", DbType.Int32,8),
					new SQLiteParameter("@GROUP_ID", DbType.Int32,8),
					new SQLiteParameter("@PRODUCT_PRICE", DbType.Double,8),
					new SQLiteParameter("@TEMPLATE_ID", DbType.Int32,8),
					new SQLiteParameter("@IS_IMAGE_DY", DbType.Boolean,1),
					new SQLiteParameter("@IMAGES", DbType.String),
					new SQLiteParameter("@IS_IMAGE_WATERMARK",DbType.Boolean,1),
					new SQLiteParameter("@PRODUCT_UNIT",  DbType.Int32,8),
					new SQLiteParameter("@PACKAGE_TYPE",  DbType.Boolean,1),
					new SQLiteParameter("@LOT_NUM",  DbType.Int32,8),
					new SQLiteParameter("@PACKAGE_WIDTH",  DbType.Int32,4),
					new SQLiteParameter("@DETAIL",  DbType.String),
					new SQLiteParameter("@PACKAGE_HEIGHT",  DbType.Int32,4),
					new SQLiteParameter("@GROSS_WEIGHT",  DbType.Double,8),
					new SQLiteParameter("@IS_PACK_SELL",  DbType.Boolean,1),
					new SQLiteParameter("@BASE_UNIT",  DbType.Int32,4),
					new SQLiteParameter("@ADD_UNIT",  DbType.Int32,4),
					new SQLiteParameter("@ADD_WEIGHT",  DbType.Double,8),
					new SQLiteParameter("@WS_VALID_NUM",  DbType.Int32,4),
					new SQLiteParameter("@BULK_ORDER",  DbType.Int32,4),
					new SQLiteParameter("@BULK_DISCOUNT",  DbType.Int32,4),
					new SQLiteParameter("@DELIVERY_TIME",  DbType.Int32,8),
					new SQLiteParameter("@CATEGORY_ID",  DbType.Int32,8),
					new SQLiteParameter("@SUBJECT", DbType.String,128),
					new SQLiteParameter("@KEYWORD", DbType.String,50),
					new SQLiteParameter("@MORE_KEYWORDS1",  DbType.String,50),
					new SQLiteParameter("@MORE_KEYWORDS2", DbType.String,50),
					new SQLiteParameter("@SUMMARY",  DbType.String,128),
					new SQLiteParameter("@IS_BULK",  DbType.Boolean,1),
					new SQLiteParameter("@PACKAGE_LENGTH",  DbType.Int32,8),
					new SQLiteParameter("@SKU_CODE",  DbType.String,20),
					new SQLiteParameter("@ERROR_MESSAGE",  DbType.String),
					new SQLiteParameter("@LOCAL_STATE", DbType.Byte),
					new SQLiteParameter("@ONLINE_STATE",DbType.Byte),
					new SQLiteParameter("@WS_OFFLINE_DATE",DbType.DateTime),
					new SQLiteParameter("@GMT_CREATE",DbType.DateTime),
					new SQLiteParameter("@OFFLINE_REASON",DbType.String,50),
					new SQLiteParameter("@IS_TAOBAO",DbType.Boolean),
                    new SQLiteParameter("@UPDATE_DATE",DbType.DateTime),
					new SQLiteParameter("@MAX_PRICE",DbType.Double,8),
		            new SQLiteParameter("@MIN_PRICE",DbType.Double,8),
                    new SQLiteParameter("@OLD_IMAGE_DY",DbType.Boolean,1),
                    new SQLiteParameter("@SOURCE",DbType.String,500),
                    new SQLiteParameter("@REMARK",DbType.String,1000),
                    new SQLiteParameter("@PROMISETEMPLATEID",DbType.Int32,8),
                    new SQLiteParameter("@NAME_OF_PART") {Size=500}};
                        // The row replaced is the one whose PRO_LOCAL_ID equals product.ID, as
                        // AddProduct or one of the readers set it.
                        parameters[0].Value = product.ID;
                        parameters[1].Value = product.ProductId;
                        parameters[2].Value = product.GroupId;
                        parameters[3].Value = product.ProductPrice;
                        parameters[4].Value = product.FreightTemplateId;
                        parameters[5].Value = product.IsImageDynamic;
                        if (product.Images != null && product.Images.Length > 0)
                        {
                            parameters[6].Value = string.Join<string>(";", product.Images.Select(s =>
                            {
                                if (s != null)
                                {
                                    return s.ID.ToString();
                                }
                                return string.Empty;
                            }));
                        }
                        parameters[7].Value = product.IsImageWatermark;
                        parameters[8].Value = product.ProductUnitID;
                        parameters[9].Value = product.PackageType;
                        parameters[10].Value = product.LotNum;
                        parameters[11].Value = product.PackageWidth;
                        parameters[12].Value = product.Detail;
                        parameters[13].Value = product.PackageHeight;
                        parameters[14].Value = product.GrossWeight;
                        parameters[15].Value = product.IsPackSell;
                        parameters[16].Value = product.BaseUnit;
                        parameters[17].Value = product.AddUnit;
                        parameters[18].Value = product.AddWeight;
                        parameters[19].Value = product.WsValidNum;
                        parameters[20].Value = product.BulkOrder;
                        parameters[21].Value = product.BulkDiscount;
                        parameters[22].Value = product.DeliveryTime;
                        if (product.Category != null)
                        {
                            parameters[23].Value = product.Category.ID;
                        }
                        parameters[24].Value = product.Subject;
                        parameters[25].Value = product.Keyword;
                        parameters[26].Value = product.ProductMoreKeywords1;
                        parameters[27].Value = product.ProductMoreKeywords2;
                        parameters[28].Value = product.Summary;
                        parameters[29].Value = product.IsBulk;
                        parameters[30].Value = product.PackageLength;
                        parameters[31].Value = product.SkuCode;
                        parameters[32].Value = product.ErrorMessage;
                        parameters[33].Value = product.LocalState;
                        if (product.OnlineState != null)
                        {
                            parameters[34].Value = product.OnlineState;
                        }
                        parameters[35].Value = product.WsOfflineDate;
                        parameters[36].Value = product.GmtCreate;
                        parameters[37].Value = product.OfflineReason;
                        parameters[38].Value = product.IsTaobao;
                        if (product.UpdateTime == DateTime.MinValue)
                        {
                            parameters[39].Value = DateTime.Now;
                        }
                        else
                        {
                            parameters[39].Value = product.UpdateTime;
                        }
                        parameters[40].Value = product.MaxPrice;
                        parameters[41].Value = product.MinPrice;
                        parameters[42].Value = product.OldImageDynamic;
                        parameters[43].Value = product.Source;
                        parameters[44].Value = product.Remark;
                        parameters[45].Value = product.PromiseTemplateID;
                        parameters[46].Value = product.NameOfPart;
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql.ToString(), parameters);

                        // Old child rows are removed before the new ones are written, so the child
                        // tables end up holding exactly the entity's current lists. The id is an
                        // int formatted into the text, so only digits reach the SQL.
                        string proSql = "delete from ali_product_property where pro_local_id={0};";
                        string skuSql = "delete from ali_product_sku where pro_local_id={0};";
                        string skuProSql = "delete from ali_sku_property where pro_local_id={0};";
                        StringBuilder delSB = new StringBuilder();
                        delSB.AppendFormat(proSql, product.ID);
                        delSB.AppendFormat(skuSql, product.ID);
                        delSB.AppendFormat(skuProSql, product.ID);
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, delSB.ToString());
                        // Uses the same order and numbering as AddProduct. Everything shares the
                        // transaction, so a failure here also undoes the REPLACE and the deletes.
                        InsertProperty(product.ProductProperties, product.ID, false, connection);
                        InsertProperty(product.CustomProperties, product.ID, true, connection);
                        InsertSKU(product.ProductSKUs, product.ID, connection);
                        InsertSKUProperty(product.SkuProperties, product.ID, connection);
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        connection.Close();

                    }
                }
            }
            // Releases the lock after the connection is disposed and before the image-bank calls
            // below, which therefore run without holding it.
            signal.Set();

            // Each product image and each SKU image goes to DALImageBank.EnsureImage after the
            // product data has committed. An exception here therefore reaches the caller even
            // though the product changes are already saved. The catch only rethrows.
            try
            {
                DALImageBank dalImagebank = new DALImageBank();
                dalImagebank.CurrentShop = this.CurrentShop;
                if (product.Images != null)
                {
                    foreach (AliImage image in product.Images)
                    {
                        dalImagebank.EnsureImage(image);

                    }
                }
                if (product.SkuProperties != null)
                {
                    foreach (AliProduct.ProductSku.SkuProperty property in product.SkuProperties)
                    {
                        if (property.SkuImage != null)
                        {
                            dalImagebank.EnsureImage(property.SkuImage);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            return true;
        }
        /// <summary>
        /// 查询产品是否存在
        /// </summary>
        public bool ExistByLocalId(int localId)
        {
            // Counts rows with the given local id. Every exception is swallowed and reported as
            // false, so a database failure looks the same as a missing product.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select count(1) from ALI_PRODUCT");
                strSql.Append(" where ");
                strSql.Append(" PRO_LOCAL_ID = @PRO_LOCAL_ID  ");
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@PRO_LOCAL_ID", DbType.Int32,4)			};
                parameters[0].Value = localId;

                object obj1 = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
                if (obj1 != null)
                {
                    return Convert.ToInt32(obj1) > 0;
                }
                return false;
            }
            catch
            {

                return false;
            }
        }

        /// <summary>
        /// Unlike ExistByLocalId, this looks up by PRODUCT_ID and lets exceptions through. The
        /// unboxing cast below relies on count(1) arriving as a 64-bit integer, which is how the
        /// SQLite provider returns it.
        /// </summary>
        public bool Exist(long productId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ALI_PRODUCT");
            strSql.Append(" where ");
            strSql.Append(" PRODUCT_ID = @PRODUCT_ID  ");
            SQLiteParameter[] parameters = {
					new SQLiteParameter("@PRODUCT_ID", DbType.Int32,4)			};
            parameters[0].Value = productId;

            object obj1 = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
            if (obj1 != null)
            {
                return (long)obj1 > 0;
            }
            return false;
        }

        /// <summary>
        /// Loads one page of full products, newest UPDATE_DATE first, with their properties, SKUs
        /// and SKU properties. total receives the row count of the whole ALI_PRODUCT table,
        /// whatever LOCAL_STATE a row has. An empty table returns null rather than an empty list. A
        /// pageSize of zero or less throws before any query runs.
        /// </summary>
        public IList<AliProduct> GetProducts(int pageIndex, int pageSize, out int total)
        {

            IList<AliProduct> list = new List<AliProduct>();
            if (pageSize <= 0)
                throw new Exception("页码错误");
            // pageIndex counts from 1: page 3 with pageSize 20 becomes "Limit 20 Offset 40". A
            // pageIndex of 0 or less gives a negative offset, which SQLite treats as 0.
            string strSqlProductSummary = string.Format("{0} order by UPDATE_DATE desc  Limit {1} Offset {2}", SelectProductSQL, pageSize, (pageIndex - 1) * pageSize);

            string getProductCount = "select count(1) from ALI_PRODUCT";

            #region 查询产品属性和SKU信息

            string skuSql = "SELECT PROPERTY_ID, PRO_LOCAL_ID,ATTR_NAME_ID,ATTR_NAME,ATTR_VALUE_ID,ATTR_VALUE_START,ATTR_VALUE_END,ATTR_VALUE_UNIT,IS_CUSTOM,ORDER_NUM from ALI_PRODUCT_PROPERTY WHERE PRO_LOCAL_ID IN ({0})";
            string skuSql_sku = "SELECT SKU_LOCAL_ID,PRO_LOCAL_ID,SKU_PRICE,SKU_STOCK,SKU_CODE,SKU_PROPERTIES,ORDER_NUM from ALI_PRODUCT_SKU where pro_local_id in ({0})";
            #endregion
            object dbTotal = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, getProductCount);
            if (dbTotal != null)
            {
                total = Convert.ToInt32(dbTotal);
            }
            else
            {
                total = 0;
            }
            if (total <= 0)
            {
                return null;
            }

            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSqlProductSummary);
            string productIds = "";
            if (ds != null)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (dr != null)
                    {
                        AliProduct product = this.GetEntity(dr, false);
                        // Collects the page's local ids as "5,8,11" for the IN lists below.
                        // Properties and SKUs for the whole page then come back in two queries,
                        // not two per product.
                        productIds += product.ID + ",";
                        list.Add(product);
                    }
                }
            }
            productIds = productIds.TrimEnd(',');

            #region 查询属性和sku
            //查询产品属性
            DataSet dsProperty = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(skuSql, productIds));
            if (dsProperty != null)
            {
                DataTable dtProperty = dsProperty.Tables[0];
                foreach (AliProduct item in list)
                {
                    // DataTable.Select picks this product's rows out of the batch and sorts them
                    // by ORDER_NUM, keeping regular (IS_CUSTOM=0) and custom (IS_CUSTOM=1)
                    // properties in separate lists. GetProductPropertyList returns null when a
                    // product has none.
                    item.ProductProperties = GetProductPropertyList(dtProperty.Select("PRO_LOCAL_ID=" + item.ID + "and IS_CUSTOM=0", "ORDER_NUM"), item, false, false);
                    item.CustomProperties = GetProductPropertyList(dtProperty.Select("PRO_LOCAL_ID=" + item.ID + "and IS_CUSTOM=1", "ORDER_NUM"), item, true, false);
                }
            }
            //查询产品SKU
            DataSet dsSKU = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(skuSql_sku, productIds));
            // SKU property rows are fetched with this query once per product on the page. It has
            // no ORDER BY, so the pool keeps whatever order the database returns.
            string strskuSql = "select * from ali_sku_property where pro_local_id={0}";
            if (dsSKU != null)
            {
                DataTable dtSKU = dsSKU.Tables[0];
                foreach (AliProduct item in list)
                {
                    // Appends this product's SKUs to item.ProductSKUs in ORDER_NUM order. Their
                    // SkuProperties hold GUID-only placeholders until the loop below replaces
                    // them.
                    GetProductSKU(dtSKU.Select("PRO_LOCAL_ID=" + item.ID, "ORDER_NUM"), item);

                    //查询SKU属性表
                    DataSet ds1 = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(strskuSql, item.ID));
                    ObservableCollection<AliProduct.ProductSku.SkuProperty> skuPropertyList = GetProductSKUPropertyList(ds1, item, false);
                    item.SkuProperties = skuPropertyList;

                    // Swaps each SKU's placeholders for the matching full objects from the
                    // product's pool. The deferred Where reads itemSku.SkuProperties while the
                    // foreach runs, so the assignment must stay after the loop. The result follows
                    // pool order: with pool [g1, g2, g3] and SKU_PROPERTIES "g3,g1", the SKU gets
                    // [g1, g3]. GUIDs missing from the pool drop out.
                    foreach (var itemSku in item.ProductSKUs)
                    {
                        ObservableCollection<AliProduct.ProductSku.SkuProperty> lstSkuPro = new ObservableCollection<AliProduct.ProductSku.SkuProperty>();
                        var lstItemSku = skuPropertyList;
                        var lstSkuPropertoes = lstItemSku.Where(p => itemSku.SkuProperties.FirstOrDefault(s => s.SkuPropertyId == p.SkuPropertyId) != null);
                        foreach (var skuPropertie in lstSkuPropertoes)
                        {
                            lstSkuPro.Add(skuPropertie);
                        }
                        itemSku.SkuProperties = lstSkuPro;
                    }
                }
            }
            #endregion
            return list;
        }

        /// <summary>
        /// 根据DataRow，获取Product对象
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public AliProduct GetEntity(DataRow dr, bool shouldVerify)
        {

            // Maps one full ALI_PRODUCT row to an AliProduct, or returns null for a null row.
            // Columns are read by name, so the row must carry every column of SelectProductSQL. A
            // NULL column reads as an empty string, and the empty-string checks below leave such
            // properties at the entity's defaults.
            if (dr != null)
            {
                {
                    // shouldVerify goes to the entity constructor. The single-product readers pass
                    // the same flag to GetProductPropertyList and GetProductSKUPropertyList for
                    // the child objects.
                    AliProduct product = new AliProduct(shouldVerify);
                    if (dr["PRO_LOCAL_ID"].ToString() != "")
                    {
                        product.ID = int.Parse(dr["PRO_LOCAL_ID"].ToString());
                    }
                    if (dr["PRODUCT_ID"].ToString() != "")
                    {
                        product.ProductId = int.Parse(dr["PRODUCT_ID"].ToString());
                    }
                    if (dr["GROUP_ID"].ToString() != "")
                    {
                        product.GroupId = int.Parse(dr["GROUP_ID"].ToString());

                        // Attached for lazy loading and does nothing now. When the entity raises
                        // RequireProductGroup, a fresh ProductGroup DAL bound to the same shop
                        // loads the group for e.SearchKey and returns it in e.Data. The
                        // freight-template and unit handlers below follow the same pattern.
                        product.RequireProductGroup += delegate(object o, RequireDataDetailEventArgs<AliProductGroup, long> e)
                        {
                            ProductGroup dal = new ProductGroup();
                            dal.CurrentShop = CurrentShop;
                            AliProductGroup group = dal.GetGroup(e.SearchKey);
                            e.Data = group;

                        };
                    }
                    if (dr["TEMPLATE_ID"].ToString() != "")
                    {
                        product.FreightTemplateId = int.Parse(dr["TEMPLATE_ID"].ToString());
                        product.RequireFreightTemplate += delegate(object o, RequireDataDetailEventArgs<AliFreightTemplate, long> e)
                        {
                            DALFreightTemplate dal = new DALFreightTemplate();
                            dal.CurrentShop = CurrentShop;
                            AliFreightTemplate template = dal.GetByID(e.SearchKey);
                            e.Data = template;

                        };
                    }
                    // Images are loaded now, not lazily: ConvertimgStrToArray does one image-bank
                    // lookup per stored id.
                    product.Images = ConvertimgStrToArray(dr["IMAGES"].ToString());
                    if (dr["IS_IMAGE_WATERMARK"].ToString() != "")
                    {
                        // Boolean columns count as true when they hold "1" or "true" in any letter
                        // case. Any other non-empty value, such as "0" or "False", gives false.
                        // The same test recurs for every flag below.
                        if (dr["IS_IMAGE_WATERMARK"].ToString() == "1" || dr["IS_IMAGE_WATERMARK"].ToString().ToLower() == "true")
                        {
                            product.IsImageWatermark = true;
                        }
                        else
                        {
                            product.IsImageWatermark = false;
                        }
                    }
                    if (dr["PRODUCT_UNIT"].ToString() != "")
                    {
                        product.ProductUnitID = int.Parse(dr["PRODUCT_UNIT"].ToString());
                        product.RequireAliUnit += delegate(object o, RequireDataDetailEventArgs<AliUnit, long> e)
                        {
                            AliAPI.Unit dal = new AliAPI.Unit();
                            dal.CurrentShop = CurrentShop;
                            AliUnit unit = dal.GetByID(e.SearchKey);
                            e.Data = unit;
                        };
                    }
                    if (dr["PROMISETEMPLATEID"].ToString() != "")
                    {
                        product.PromiseTemplateID = int.Parse(dr["PROMISETEMPLATEID"].ToString());
                        // Unlike the other handlers, this one loads by product.PromiseTemplateID,
                        // read at the moment the event fires, instead of by e.SearchKey.
                        product.RequireAliPromiseTemplate += delegate(object o, RequireDataDetailEventArgs<AliPromiseTemplate, long> e)
                        {
                            DALPromiseTemplate dal = new DALPromiseTemplate();
                            dal.CurrentShop = CurrentShop;
                            AliPromiseTemplate unit = dal.GetByID(product.PromiseTemplateID);
                            e.Data = unit;
                        };
                    }
                    if (dr["PACKAGE_TYPE"].ToString() != "")
                    {
                        if (dr["PACKAGE_TYPE"].ToString() == "1" || dr["PACKAGE_TYPE"].ToString().ToLower() == "true")
                        {
                            product.PackageType = true;
                        }
                        else
                        {
                            product.PackageType = false;
                        }
                    }
                    if (dr["LOT_NUM"].ToString() != "")
                    {
                        // LOT_NUM, and DELIVERY_TIME further down, are parsed as unsigned
                        // integers, so a negative stored value throws OverflowException.
                        product.LotNum = uint.Parse(dr["LOT_NUM"].ToString());
                    }
                    if (dr["PACKAGE_LENGTH"].ToString() != "")
                    {
                        product.PackageLength = int.Parse(dr["PACKAGE_LENGTH"].ToString());
                    }

                    product.Detail = dr["DETAIL"].ToString();
                    if (dr["PACKAGE_WIDTH"].ToString() != "")
                    {
                        product.PackageWidth = int.Parse(dr["PACKAGE_WIDTH"].ToString());
                    }
                    if (dr["PACKAGE_HEIGHT"].ToString() != "")
                    {
                        product.PackageHeight = int.Parse(dr["PACKAGE_HEIGHT"].ToString());
                    }
                    if (dr["IS_PACK_SELL"].ToString() != "")
                    {
                        if (dr["IS_PACK_SELL"].ToString() == "1" || dr["IS_PACK_SELL"].ToString().ToLower() == "true")
                        {
                            product.IsPackSell = true;
                        }
                        else
                        {
                            product.IsPackSell = false;
                        }
                    }

                    if (dr["OLD_IMAGE_DY"].ToString() != "")
                    {
                        if (dr["OLD_IMAGE_DY"].ToString() == "1" || dr["OLD_IMAGE_DY"].ToString().ToLower() == "true")
                        {
                            product.OldImageDynamic = true;
                        }
                        else
                        {
                            product.OldImageDynamic = false;
                        }
                    }
                    if (dr["PRODUCT_PRICE"].ToString() != "")
                    {
                        product.ProductPrice = double.Parse(dr["PRODUCT_PRICE"].ToString());
                    }
                    if (dr["MAX_PRICE"].ToString() != "")
                    {
                        product.MaxPrice = double.Parse(dr["MAX_PRICE"].ToString());
                    }
                    if (dr["MIN_PRICE"].ToString() != "")
                    {
                        product.MinPrice = double.Parse(dr["MIN_PRICE"].ToString());
                    }
                    if (dr["NAME_OF_PART"].ToString() != "")
                    {
                        product.NameOfPart = dr["NAME_OF_PART"].ToString();
                    }
                    if (dr["GROSS_WEIGHT"].ToString() != "")
                    {
                        product.GrossWeight = double.Parse(dr["GROSS_WEIGHT"].ToString());
                    }

                    if (dr["ADD_WEIGHT"].ToString() != "")
                    {
                        product.AddWeight = double.Parse(dr["ADD_WEIGHT"].ToString());
                    }
                    if (dr["BULK_DISCOUNT"].ToString() != "")
                    {
                        product.BulkDiscount = int.Parse(dr["BULK_DISCOUNT"].ToString());
                    }
                    if (dr["BASE_UNIT"].ToString() != "")
                    {
                        product.BaseUnit = int.Parse(dr["BASE_UNIT"].ToString());
                    }
                    if (dr["ADD_UNIT"].ToString() != "")
                    {
                        product.AddUnit = int.Parse(dr["ADD_UNIT"].ToString());
                    }
                    if (dr["WS_VALID_NUM"].ToString() != "")
                    {
                        product.WsValidNum = int.Parse(dr["WS_VALID_NUM"].ToString());
                    }

                    if (dr["BULK_ORDER"].ToString() != "")
                    {
                        product.BulkOrder = int.Parse(dr["BULK_ORDER"].ToString());
                    }
                    if (dr["BULK_DISCOUNT"].ToString() != "")
                    {
                        product.BulkDiscount = int.Parse(dr["BULK_DISCOUNT"].ToString());
                    }
                    if (dr["DELIVERY_TIME"].ToString() != "")
                    {
                        product.DeliveryTime = uint.Parse(dr["DELIVERY_TIME"].ToString());
                    }

                    if (dr["IS_BULK"].ToString() != "")
                    {
                        if (dr["IS_BULK"].ToString() == "1" || dr["IS_BULK"].ToString().ToLower() == "true")
                        {
                            product.IsBulk = true;
                        }
                        else
                        {
                            product.IsBulk = false;
                        }
                    }
                    if (dr["UPDATE_DATE"].ToString() != "")
                    {
                        // Date columns are cast rather than parsed. The provider must return them
                        // as DateTime, or the cast throws InvalidCastException.
                        product.UpdateTime = (DateTime)dr["UPDATE_DATE"];
                    }
                    // ToString never returns null, so SKU_CODE, ERROR_MESSAGE and REMARK are
                    // always assigned, with a NULL column becoming an empty string.
                    if (dr["SKU_CODE"].ToString() != null)
                    {
                        product.SkuCode = dr["SKU_CODE"].ToString();
                    }
                    if (dr["ERROR_MESSAGE"].ToString() != null)
                    {
                        product.ErrorMessage = dr["ERROR_MESSAGE"].ToString();
                    }
                    if (dr["REMARK"].ToString() != null)
                    {
                        product.Remark = dr["REMARK"].ToString();
                    }
                    // A NULL LOCAL_STATE reads as LocalState.NORMAL; otherwise the stored number
                    // is cast to the enum. A value outside the byte range throws OverflowException
                    // from byte.Parse.
                    if (dr["LOCAL_STATE"].ToString() != "")
                    {
                        product.LocalState = (LocalState)byte.Parse(dr["LOCAL_STATE"].ToString());
                    }
                    else
                    {
                        product.LocalState = LocalState.NORMAL;
                    }

                    // An empty ONLINE_STATE gives a null OnlineState, which AddProduct and Update
                    // write back as an unassigned parameter.
                    if (dr["ONLINE_STATE"].ToString() != "")
                    {
                        product.OnlineState = (ProductOnlineState)byte.Parse(dr["ONLINE_STATE"].ToString());
                    }
                    else
                    {
                        product.OnlineState = null;
                    }
                    // The category is resolved now, with one DALProductCategory lookup per row. An
                    // id of 0 means no category. An id the category table does not know becomes a
                    // leaf category with that id, named RSDAL.UnknowCategory under key "zh", so
                    // the id survives a later save.
                    if (dr["CATEGORY_ID"].ToString() != "")
                    {
                        DALProductCategory dal = new DALProductCategory();
                        dal.CurrentShop = CurrentShop;

                        int categoryID = int.Parse(dr["CATEGORY_ID"].ToString());
                        if (categoryID == 0)
                        {
                            product.Category = null;
                        }
                        else
                        {
                            product.Category = dal.GetCategory(categoryID);
                            if (product.Category == null)
                            {
                                product.Category = new AliProductCategory()
                                {
                                    ID = categoryID,
                                    Names = new Dictionary<string, string>() { 
                                            {"zh",SQLiteDAL.RSDAL.UnknowCategory.ToString()}
                                        },
                                    Isleaf = true
                                };
                            }


                        }
                    }
                    // Text columns are copied as they are, with NULL becoming an empty string.
                    product.Subject = dr["SUBJECT"].ToString();
                    product.Keyword = dr["KEYWORD"].ToString();
                    product.ProductMoreKeywords1 = dr["MORE_KEYWORDS1"].ToString();
                    product.ProductMoreKeywords2 = dr["MORE_KEYWORDS2"].ToString();
                    product.Summary = dr["SUMMARY"].ToString();
                    product.Source = dr["SOURCE"].ToString();



                    if (dr["WS_OFFLINE_DATE"].ToString() != "")
                    {
                        product.WsOfflineDate = (DateTime)dr["WS_OFFLINE_DATE"];
                    }
                    if (dr["GMT_CREATE"].ToString() != "")
                    {
                        product.GmtCreate = (DateTime)dr["GMT_CREATE"];
                    }

                    if (dr["OFFLINE_REASON"].ToString() != "")
                    {
                        product.OfflineReason = dr["OFFLINE_REASON"].ToString();
                    }

                    if (dr["IS_TAOBAO"].ToString() != "")
                    {
                        if (dr["IS_TAOBAO"].ToString() == "1" || dr["IS_TAOBAO"].ToString().ToLower() == "true")
                        {
                            product.IsTaobao = true;
                        }
                        else
                        {
                            product.IsTaobao = false;
                        }
                    }

                    return product;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a row from SelectSummaryProductSQL to a light, non-verifying AliProduct: no
        /// category, properties or SKUs, and only the group and freight-template lazy loaders.
        /// Unlike GetEntity, an empty LOCAL_STATE keeps the entity's default instead of being set
        /// to NORMAL. Returns null for a null row.
        /// </summary>
        public AliProduct GetSummaryEntity(DataRow dr)
        {
            if (dr != null)
            {
                AliProduct product = new AliProduct(false);
                if (dr["PRO_LOCAL_ID"].ToString() != "")
                {
                    product.ID = int.Parse(dr["PRO_LOCAL_ID"].ToString());
                }
                product.Subject = dr["subject"].ToString();
                if (dr["PRODUCT_ID"].ToString() != "")
                {
                    product.ProductId = int.Parse(dr["PRODUCT_ID"].ToString());
                }
                if (dr["GROUP_ID"].ToString() != "")
                {
                    product.GroupId = int.Parse(dr["GROUP_ID"].ToString());

                    product.RequireProductGroup += delegate(object o, RequireDataDetailEventArgs<AliProductGroup, long> e)
                    {
                        ProductGroup dal = new ProductGroup();
                        dal.CurrentShop = CurrentShop;
                        AliProductGroup group = dal.GetGroup(e.SearchKey);
                        e.Data = group;

                    };
                }
                product.Images = ConvertimgStrToArray(dr["IMAGES"].ToString());
                if (dr["WS_OFFLINE_DATE"].ToString() != "")
                {
                    product.WsOfflineDate = (DateTime)dr["WS_OFFLINE_DATE"];
                }

                if (dr["IS_TAOBAO"].ToString() != "")
                {
                    if (dr["IS_TAOBAO"].ToString() == "1" || dr["IS_TAOBAO"].ToString().ToLower() == "true")
                    {
                        product.IsTaobao = true;
                    }
                    else
                    {
                        product.IsTaobao = false;
                    }
                }
                if (dr["LOCAL_STATE"].ToString() != "")
                {
                    product.LocalState = (LocalState)byte.Parse(dr["LOCAL_STATE"].ToString());
                }
                product.ErrorMessage = dr["ERROR_MESSAGE"].ToString();
                product.Source = dr["SOURCE"].ToString();
                if (dr["GMT_CREATE"].ToString() != "")
                {
                    product.GmtCreate = (DateTime)dr["GMT_CREATE"];
                }
                if (dr["OFFLINE_REASON"].ToString() != "")
                {
                    product.OfflineReason = dr["OFFLINE_REASON"].ToString();
                }
                // Here SKU_CODE and REMARK are set only when non-empty, whereas GetEntity always
                // assigns them.
                if (dr["SKU_CODE"].ToString() != "")
                {
                    product.SkuCode = dr["SKU_CODE"].ToString();
                }
                if (dr["REMARK"].ToString() != "")
                {
                    product.Remark = dr["REMARK"].ToString();
                }


                if (dr["ONLINE_STATE"].ToString() != "")
                {
                    product.OnlineState = (ProductOnlineState)byte.Parse(dr["ONLINE_STATE"].ToString());
                }
                else
                {
                    product.OnlineState = null;
                }
                if (dr["PRODUCT_PRICE"].ToString() != "")
                {
                    product.ProductPrice = double.Parse(dr["PRODUCT_PRICE"].ToString());
                }
                if (dr["MAX_PRICE"].ToString() != "")
                {
                    product.MaxPrice = double.Parse(dr["MAX_PRICE"].ToString());
                }
                if (dr["MIN_PRICE"].ToString() != "")
                {
                    product.MinPrice = double.Parse(dr["MIN_PRICE"].ToString());
                }
                if (dr["UPDATE_DATE"].ToString() != "")
                {
                    product.UpdateTime = (DateTime)dr["UPDATE_DATE"];
                }

                if (dr["IS_BULK"].ToString() != "")
                {

                    if (dr["IS_BULK"].ToString() == "1" || dr["IS_BULK"].ToString().ToLower() == "true")
                    {
                        product.IsBulk = true;
                    }
                    else
                    {
                        product.IsBulk = false;
                    }
                }
                if (dr["BULK_DISCOUNT"].ToString() != "")
                {
                    product.BulkDiscount = int.Parse(dr["BULK_DISCOUNT"].ToString());
                }
                if (dr["TEMPLATE_ID"].ToString() != "")
                {
                    product.FreightTemplateId = int.Parse(dr["TEMPLATE_ID"].ToString());
                    product.RequireFreightTemplate += delegate(object o, RequireDataDetailEventArgs<AliFreightTemplate, long> e)
                    {
                        DALFreightTemplate dal = new DALFreightTemplate();
                        dal.CurrentShop = CurrentShop;
                        AliFreightTemplate template = dal.GetByID(e.SearchKey);
                        e.Data = template;

                    };
                }
                return product;
            }
            return null;
        }

        /// <summary>
        /// Splits a ';'-separated string into a collection and keeps empty segments, so "a;b;"
        /// gives "a", "b" and "". Null or empty input gives null, not an empty collection.
        /// </summary>
        private ObservableCollection<string> ConvertStrToObser(string strObj)
        {
            if (string.IsNullOrEmpty(strObj))
            {
                return null;
            }
            ObservableCollection<string> lstObser = new ObservableCollection<string>();
            string[] array = strObj.Split(';');
            for (int i = 0; i < array.Length; i++)
            {
                lstObser.Add(array[i]);
            }
            return lstObser;
        }

        /// <summary>
        /// Turns a stored IMAGES value back into image objects. A trailing ';' is trimmed and empty
        /// segments are skipped, so "12;;30;" looks up 12 and 30, and ids the image bank does not
        /// return are dropped. Null or empty input returns null, while a non-empty string whose ids
        /// all miss returns an empty array. A non-numeric segment throws FormatException.
        /// </summary>
        private AliImage[] ConvertimgStrToArray(string imgObj)
        {
            DALImageBank dalImagebank = new DALImageBank();
            dalImagebank.CurrentShop = CurrentShop;
            List<AliImage> list = new List<AliImage>();
            if (!string.IsNullOrEmpty(imgObj))
            {
                imgObj = imgObj.TrimEnd(';');
                string[] array = imgObj.Split(';');
                for (int i = 0; i < array.Length; i++)
                {
                    if (!string.IsNullOrEmpty(array[i]))
                    {
                        // Each id costs one image-bank lookup through the DALImageBank bound to
                        // the current shop.
                        AliImage image = dalImagebank.GetImageByID(Convert.ToInt32(array[i]));
                        if (image != null)
                        {
                            list.Add(image);
                        }
                    }
                }
                return list.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Builds property objects owned by product from the given rows, in the order the rows are
        /// passed. An empty array returns null, so a product without such rows ends up with a null
        /// ProductProperties or CustomProperties.
        /// </summary>
        public ObservableCollection<AliProduct.ProductProperty> GetProductPropertyList(DataRow[] drs, AliProduct product, bool isCustom, bool shouldVerify)
        {
            ObservableCollection<AliProduct.ProductProperty> lstProperty = new ObservableCollection<AliProduct.ProductProperty>();
            if (drs.Length > 0)
            {
                foreach (DataRow dr in drs)
                {
                    AliProduct.ProductProperty property = new AliProduct.ProductProperty(product, isCustom, shouldVerify);
                    // ToString never returns null, so PROPERTY_ID is parsed for every row and each
                    // row must carry an integer id.
                    if (dr["PROPERTY_ID"].ToString() != null)
                    {
                        property.ID = int.Parse(dr["PROPERTY_ID"].ToString());
                    }
                    // Empty ATTR_NAME_ID and ATTR_VALUE_ID stay unset. This is how custom
                    // properties, and the empty value ids InsertProperty writes, read back.
                    if (dr["ATTR_NAME_ID"].ToString() != "")
                    {
                        property.AttrNameId = int.Parse(dr["ATTR_NAME_ID"].ToString());
                    }

                    property.AttrName = dr["ATTR_NAME"].ToString();
                    if (dr["ATTR_VALUE_ID"].ToString() != "")
                    {
                        property.AttrValueId = int.Parse(dr["ATTR_VALUE_ID"].ToString());
                    }

                    property.AttrValueStart = dr["ATTR_VALUE_START"].ToString();
                    property.AttrValueEnd = dr["ATTR_VALUE_END"].ToString();
                    property.AttrValueUnit = dr["ATTR_VALUE_UNIT"].ToString();
                    lstProperty.Add(property);
                }

                return lstProperty;
            }
            return null;
        }

        /// <summary>
        /// Appends one SKU per row to product.ProductSKUs and returns that same collection. It
        /// never clears the collection first, so calling it twice for one product duplicates its
        /// SKUs. An empty array adds nothing.
        /// </summary>
        public ObservableCollection<AliProduct.ProductSku> GetProductSKU(DataRow[] drs, AliProduct product)
        {
            if (drs.Length > 0)
            {
                foreach (DataRow dr in drs)
                {
                    AliProduct.ProductSku sku = new AliProduct.ProductSku(product);
                    if (dr["SKU_LOCAL_ID"].ToString() != "")
                    {
                        sku.Id = int.Parse(dr["SKU_LOCAL_ID"].ToString());
                    }
                    if (dr["SKU_STOCK"].ToString() != "")
                    {
                        if (dr["SKU_STOCK"].ToString() == "1" || dr["SKU_STOCK"].ToString().ToLower() == "true")
                        {
                            sku.SkuStock = true;
                        }
                        else
                        {
                            sku.SkuStock = false;
                        }
                    }

                    sku.SkuCode = dr["SKU_CODE"].ToString();
                    if (dr["SKU_PRICE"] != null && dr["SKU_PRICE"].ToString() != "")
                    {
                        sku.SkuPrice = double.Parse(dr["SKU_PRICE"].ToString());
                    }
                    // SKU_PROPERTIES is split on ',' and each segment parsed as a Guid, giving
                    // placeholder SkuProperty objects that carry only the id; "g1,g2" gives two.
                    // Guid.Parse throws on a segment that is not a GUID. Callers then replace
                    // these placeholders with the full objects from ALI_SKU_PROPERTY.
                    if (dr["SKU_PROPERTIES"] != null && dr["SKU_PROPERTIES"].ToString() != "")
                    {
                        string skuSkuAttribute = dr["SKU_PROPERTIES"].ToString();
                        string[] strSkuAttribute = skuSkuAttribute.Split(',');
                        foreach (string skuAttribute in strSkuAttribute)
                        {

                            sku.SkuProperties.Add(new AliProduct.ProductSku.SkuProperty(product, 0, 0)
                            {
                                SkuPropertyId = Guid.Parse(skuAttribute)
                            });
                        }
                    }


                    product.ProductSKUs.Add(sku);
                }
            }
            return product.ProductSKUs;

        }

        /// <summary>
        /// Turns ALI_SKU_PROPERTY rows into the product's pool of SKU property values, in row
        /// order. A null DataSet gives an empty collection rather than null.
        /// </summary>
        private ObservableCollection<AliProduct.ProductSku.SkuProperty> GetProductSKUPropertyList(DataSet ds, AliProduct product, bool shouldVerify)
        {
            ObservableCollection<AliProduct.ProductSku.SkuProperty> lstSKUProperty = new ObservableCollection<AliProduct.ProductSku.SkuProperty>();
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];

                foreach (DataRow row in dt.Rows)
                {
                    long propertyValueId = 0;
                    long attr_id = 0;//分组id
                    if (row["PROPERTY_VALUE_ID"].ToString() != "")
                    {
                        propertyValueId = long.Parse(row["PROPERTY_VALUE_ID"].ToString());
                    }
                    if (row["ATTR_ID"].ToString() != "")
                    {
                        // ATTR_ID is parsed as int and then widened to long, so a value beyond the
                        // int range throws OverflowException, although PROPERTY_VALUE_ID accepts
                        // the full long range.
                        attr_id = int.Parse(row["ATTR_ID"].ToString());
                    }

                    AliProduct.ProductSku.SkuProperty pro = new AliProduct.ProductSku.SkuProperty(product, attr_id, propertyValueId, shouldVerify);
                    if (row["SKU_PROPERTY_ID"].ToString() != "")
                    {
                        // SKU_PROPERTY_ID holds the GUID text written by InsertSKUProperty. It is
                        // the key that ties a pool entry to the SKUs whose SKU_PROPERTIES list it.
                        pro.SkuPropertyId = Guid.Parse(row["SKU_PROPERTY_ID"].ToString());
                    }
                    pro.PropertyValueDefinitionName = row["DEFINITION_NAME"].ToString();


                    // A new DALImageBank is created for each row that has an image. The SKU image
                    // is loaded now, unlike the lazy group and template lookups.
                    if (row["SKU_IMAGE"] != null && row["SKU_IMAGE"].ToString() != "")
                    {
                        DALImageBank dalImagebank = new DALImageBank();
                        dalImagebank.CurrentShop = CurrentShop;
                        AliImage image = dalImagebank.GetImageByID(int.Parse(row["SKU_IMAGE"].ToString()));
                        pro.SkuImage = image;
                    }

                    lstSKUProperty.Add(pro);
                }
            }
            return lstSKUProperty;
        }

        /// <summary>
        /// 通过本地ID，查询产品明细
        /// </summary>
        public AliProduct GetByLocalId(int localId, bool shouldVerify, bool isSummary = true)
        {
            //查询产品属性
            string productPropertySql = "SELECT PROPERTY_ID, PRO_LOCAL_ID,ATTR_NAME_ID,ATTR_NAME,ATTR_VALUE_ID,ATTR_VALUE_START,ATTR_VALUE_END,ATTR_VALUE_UNIT,IS_CUSTOM from ALI_PRODUCT_PROPERTY WHERE PRO_LOCAL_ID = {0} order by ORDER_NUM";
            //查询产品SKU
            string productSkuSql = "SELECT SKU_LOCAL_ID,PRO_LOCAL_ID,SKU_PRICE,SKU_STOCK,SKU_CODE,SKU_PROPERTIES from ALI_PRODUCT_SKU where pro_local_id = {0}  order by ORDER_NUM";

            string skuSkuAttributeSql = "select * from ali_sku_property where pro_local_id={0} order by ORDER_NUM";

            // Loads one product by local id. With isSummary, the default, it returns the summary
            // entity at once and reads no child table. Otherwise it loads the full row, the
            // properties, the SKUs and the SKU property pool. Returns null when no row matches.
            // The child queries format localId, an int, into their text.
            AliProduct product = null;
            StringBuilder strSql = new StringBuilder();
            if (isSummary)
            {
                strSql.Append(SelectSummaryProductSQL);
            }
            else
            {
                strSql.Append(SelectProductSQL);
            }
            strSql.Append(" where PRO_LOCAL_ID=@PRO_LOCAL_ID");
            SQLiteParameter[] parameter ={
			                               new SQLiteParameter("@PRO_LOCAL_ID",DbType.Int32,4)
			                              };
            parameter[0].Value = localId;

            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameter);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The summary path returns here, so ProductProperties, SKUs and SkuProperties
                    // stay as the entity constructor left them.
                    if (isSummary)
                    {
                        product = GetSummaryEntity(dt.Rows[0]);
                        return product;
                    }
                    product = GetEntity(dt.Rows[0], shouldVerify);

                }
                else
                {
                    return null;
                }
            }

            //查询产品属性
            DataSet dsProperty = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(productPropertySql, localId));
            if (dsProperty != null)
            {
                DataTable dt = dsProperty.Tables[0];
                product.ProductProperties = GetProductPropertyList(dt.Select("IS_CUSTOM=0"), product, false, shouldVerify);
                product.CustomProperties = GetProductPropertyList(dt.Select("IS_CUSTOM=1"), product, true, shouldVerify);
            }
            //查询产品SKU
            DataSet ds2 = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(productSkuSql, localId));
            if (ds2 != null)
            {
                DataTable dt = ds2.Tables[0];
                // "(1=1)" selects every row of the SKU result, which the query has already sorted
                // by ORDER_NUM.
                GetProductSKU(dt.Select("(1=1)"), product);
            }
            //查询SKU属性表
            DataSet ds1 = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(skuSkuAttributeSql, localId));
            ObservableCollection<AliProduct.ProductSku.SkuProperty> skuPropertyList = GetProductSKUPropertyList(ds1, product, shouldVerify);
            product.SkuProperties = skuPropertyList;
            // Replaces each SKU's placeholder in place with the pool entry that has the same GUID,
            // so the SKU keeps its own SKU_PROPERTIES order. A GUID with no pool entry leaves null
            // in that slot. The SKUs then share objects with the pool, so editing a pool entry
            // shows in every SKU that uses it.
            foreach (AliProduct.ProductSku itemSku in product.ProductSKUs)
            {
                for (int i = 0; i < itemSku.SkuProperties.Count; i++)
                {
                    var skuPro = product.SkuProperties.FirstOrDefault(p => p.SkuPropertyId == itemSku.SkuProperties[i].SkuPropertyId);
                    itemSku.SkuProperties[i] = skuPro;
                }
            }
            return product;
        }
        /// <summary>
        /// 通过链接ID查询产品明细
        /// </summary>
        public AliProduct GetByOnlineID(long productID, bool shouldVerify, bool isSummary = true)
        {
            //查询产品属性
            string productPropertySql = "SELECT PROPERTY_ID, PRO_LOCAL_ID,ATTR_NAME_ID,ATTR_NAME,ATTR_VALUE_ID,ATTR_VALUE_START,ATTR_VALUE_END,ATTR_VALUE_UNIT,IS_CUSTOM from ALI_PRODUCT_PROPERTY WHERE PRO_LOCAL_ID = {0} order by ORDER_NUM";
            //查询产品SKU
            string productSkuSql = "SELECT SKU_LOCAL_ID,PRO_LOCAL_ID,SKU_PRICE,SKU_STOCK,SKU_CODE,SKU_PROPERTIES from ALI_PRODUCT_SKU where pro_local_id = {0}  order by ORDER_NUM";

            // Works like GetByLocalId but finds the row by PRODUCT_ID. Only the first matching row
            // is used, and the child queries then run on that row's local id.
            string skuSkuAttributeSql = "select * from ali_sku_property where pro_local_id={0} order by ORDER_NUM";

            AliProduct product = new AliProduct();
            StringBuilder strSql = new StringBuilder();
            if (isSummary)
            {
                strSql.Append(SelectSummaryProductSQL);
            }
            else
            {
                strSql.Append(SelectProductSQL);
            }
            strSql.Append(" where PRODUCT_ID=@PRODUCT_ID");
            SQLiteParameter[] parameter ={
			                               new SQLiteParameter("@PRODUCT_ID",DbType.Int32,4)
			                              };
            parameter[0].Value = productID;

            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameter);
            if (ds != null)
            {
                DataTable dt = ds.Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (isSummary)
                    {
                        product = GetSummaryEntity(dt.Rows[0]);
                        return product;
                    }
                    product = GetEntity(dt.Rows[0], shouldVerify);

                }
                else
                {
                    return null;
                }
            }

            //查询产品属性
            DataSet dsProperty = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(productPropertySql, product.ID));
            if (dsProperty != null)
            {
                DataTable dt = dsProperty.Tables[0];
                product.ProductProperties = GetProductPropertyList(dt.Select("IS_CUSTOM=0"), product, false, shouldVerify);
                product.CustomProperties = GetProductPropertyList(dt.Select("IS_CUSTOM=1"), product, true, shouldVerify);
            }
            //查询产品SKU
            DataSet ds2 = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(productSkuSql, product.ID));
            if (ds2 != null)
            {
                DataTable dt = ds2.Tables[0];
                GetProductSKU(dt.Select("(1=1)"), product);
            }
            //查询SKU属性表
            DataSet ds1 = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(skuSkuAttributeSql, product.ID));
            ObservableCollection<AliProduct.ProductSku.SkuProperty> skuPropertyList = GetProductSKUPropertyList(ds1, product, shouldVerify);
            product.SkuProperties = skuPropertyList;
            foreach (AliProduct.ProductSku itemSku in product.ProductSKUs)
            {
                for (int i = 0; i < itemSku.SkuProperties.Count; i++)
                {
                    var skuPro = product.SkuProperties.FirstOrDefault(p => p.SkuPropertyId == itemSku.SkuProperties[i].SkuPropertyId);
                    itemSku.SkuProperties[i] = skuPro;
                }
            }
            return product;
        }


        /// <summary>
        /// Returns one page of full products in a group, newest PRO_LOCAL_ID first, loaded the same
        /// way as GetProducts. A null group gives total 0 and null. total comes from an unfiltered
        /// count over all of ALI_PRODUCT, and an empty table returns null before the page query.
        /// </summary>
        public IList<AliProduct> GetProductsByGroup(AliProductGroup group, int pageIndex, int pageSize, out int total)
        {
            if (group == null)
            {
                total = 0;
                return null;
            }
            IList<AliProduct> lstProductSummary = new List<AliProduct>();
            if (pageSize <= 0)
                throw new Exception("页码错误");
            // group.ID is formatted straight into the WHERE clause. Paging uses the same
            // arithmetic as GetProducts, so page 2 of size 10 is Offset 10.
            string strSqlProductSummary = string.Format("{0} WHERE GROUP_ID={3} order by PRO_LOCAL_ID desc  Limit {1} Offset {2}", SelectProductSQL, pageSize, (pageIndex - 1) * pageSize, group.ID);

            string getProductCount = "select count(1) from ALI_PRODUCT";

            #region 查询产品属性和SKU信息

            string skuSql = "SELECT PROPERTY_ID, PRO_LOCAL_ID,ATTR_NAME_ID,ATTR_NAME,ATTR_VALUE_ID,ATTR_VALUE_START,ATTR_VALUE_END,ATTR_VALUE_UNIT,IS_CUSTOM,ORDER_NUM from ALI_PRODUCT_PROPERTY WHERE PRO_LOCAL_ID IN ({0})";
            string skuSql_sku = "SELECT SKU_LOCAL_ID,PRO_LOCAL_ID,SKU_PRICE,SKU_STOCK,SKU_CODE,SKU_PROPERTIES,ORDER_NUM from ALI_PRODUCT_SKU where pro_local_id in ({0})";
            #endregion

            object dbTotal = SqliteHelper.ExecuteScalar(CurrentShop.DBS[0].DBConnString, CommandType.Text, getProductCount);
            if (dbTotal != null)
            {
                total = Convert.ToInt32(dbTotal);
            }
            else
            {
                total = 0;
            }
            if (total <= 0)
            {
                return null;
            }

            DataSet dsProduct = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSqlProductSummary);

            string productIds = "";
            if (dsProduct != null)
            {
                foreach (DataRow dr in dsProduct.Tables[0].Rows)
                {
                    if (dr != null)
                    {
                        AliProduct product = this.GetEntity(dr, false);
                        productIds += product.ID + ",";
                        lstProductSummary.Add(product);
                    }
                }
            }
            productIds = productIds.TrimEnd(',');

            #region 查询属性和sku
            //查询产品属性
            DataSet dsProperty = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(skuSql, productIds));
            if (dsProperty != null)
            {
                DataTable dtProperty = dsProperty.Tables[0];
                foreach (AliProduct item in lstProductSummary)
                {
                    item.ProductProperties = GetProductPropertyList(dtProperty.Select("PRO_LOCAL_ID=" + item.ID + "and IS_CUSTOM=0", "ORDER_NUM"), item, false, false);
                    item.CustomProperties = GetProductPropertyList(dtProperty.Select("PRO_LOCAL_ID=" + item.ID + "and IS_CUSTOM=1", "ORDER_NUM"), item, true, false);
                }
            }
            //查询产品SKU
            DataSet dsSKU = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(skuSql_sku, productIds));
            string strskuSql = "select * from ali_sku_property where pro_local_id={0}";
            if (dsSKU != null)
            {
                DataTable dtSKU = dsSKU.Tables[0];
                foreach (AliProduct item in lstProductSummary)
                {
                    GetProductSKU(dtSKU.Select("PRO_LOCAL_ID=" + item.ID, "ORDER_NUM"), item);

                    //查询SKU属性表
                    DataSet ds1 = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(strskuSql, item.ID));
                    ObservableCollection<AliProduct.ProductSku.SkuProperty> skuPropertyList = GetProductSKUPropertyList(ds1, item, false);
                    item.SkuProperties = skuPropertyList;

                    foreach (var itemSku in item.ProductSKUs)
                    {
                        ObservableCollection<AliProduct.ProductSku.SkuProperty> lstSkuPro = new ObservableCollection<AliProduct.ProductSku.SkuProperty>();
                        var lstItemSku = skuPropertyList;
                        var lstSkuPropertoes = lstItemSku.Where(p => itemSku.SkuProperties.FirstOrDefault(s => s.SkuPropertyId == p.SkuPropertyId) != null);
                        foreach (var skuPropertie in lstSkuPropertoes)
                        {
                            lstSkuPro.Add(skuPropertie);
                        }
                        itemSku.SkuProperties = lstSkuPro;
                    }
                }
            }
            #endregion
            return lstProductSummary;
        }

        /// <summary>
        /// 修改产品分类
        /// </summary>
        public bool UpdateProductCategory(List<AliProduct> products)
        {
            // An empty list returns false at once. A null list gets past this check, fails in the
            // foreach, and ends as false through the catch below. Unlike Update, this method takes
            // no shop lock.
            if (products != null && products.Count == 0)
            {
                return false;
            }
            using (SQLiteConnection connection = new SQLiteConnection(CurrentShop.DBS[0].DBConnString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        StringBuilder strSql = new StringBuilder();
                        foreach (AliProduct product in products)
                        {
                            // Products without a category are skipped entirely, leaving their row
                            // and children untouched. For the others, child rows are deleted and
                            // rewritten at once. The CATEGORY_ID updates are collected in strSql
                            // and run together after the loop.
                            if (product.Category != null)
                            {
                                strSql.AppendFormat("update ali_product set CATEGORY_ID={0} where PRO_LOCAL_ID={1};", product.Category.ID, product.ID);
                                string proSql = "delete from ali_product_property where pro_local_id={0};";
                                string skuSql = "delete from ali_product_sku where pro_local_id={0};";
                                string skuProSql = "delete from ali_sku_property where pro_local_id={0};";
                                StringBuilder delSB = new StringBuilder();
                                delSB.AppendFormat(proSql, product.ID);
                                delSB.AppendFormat(skuSql, product.ID);
                                delSB.AppendFormat(skuProSql, product.ID);
                                SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, delSB.ToString());
                                InsertProperty(product.ProductProperties, product.ID, false, connection);
                                InsertProperty(product.CustomProperties, product.ID, true, connection);
                                InsertSKU(product.ProductSKUs, product.ID, connection);
                                InsertSKUProperty(product.SkuProperties, product.ID, connection);
                            }
                        }
                        // All category updates run as one batch through the transaction. A failure
                        // anywhere, in the batch or in the child rewrites, rolls everything back.
                        SqliteHelper.ExecuteNonQuery(transaction, CommandType.Text, strSql.ToString());
                        transaction.Commit();
                        return true;
                    }
                    catch
                    {
                        transaction.Rollback();
                        // Errors are not rethrown; the caller only sees false.
                        return false;
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
            }

        }

        /// <summary>
        /// An iterator: no query runs until the result is enumerated, and every new enumeration
        /// reruns everything. In summary mode, products are yielded row by row from the loaded
        /// DataSet with no child data. Otherwise all full products are collected first, their
        /// properties and SKUs loaded in batches, and only then yielded. Order is UPDATE_DATE,
        /// newest first.
        /// </summary>
        public IEnumerable<AliProduct> GetAllProducts(bool shouldVerify, bool isSummary = true)
        {


            AliProduct product = null;

            string strSql = string.Format("{0} order by UPDATE_DATE desc "
                , isSummary ? this.SelectSummaryProductSQL : this.SelectProductSQL);

            #region 查询产品属性和SKU信息

            string selectPropertySql = @"SELECT PROPERTY_ID, PRO_LOCAL_ID,ATTR_NAME_ID,ATTR_NAME,ATTR_VALUE_ID,ATTR_VALUE_START,ATTR_VALUE_END,ATTR_VALUE_UNIT,IS_CUSTOM,ORDER_NUM from ALI_PRODUCT_PROPERTY WHERE PRO_LOCAL_ID IN ({0})";
            string selectSkuSql = @"SELECT SKU_LOCAL_ID,PRO_LOCAL_ID,SKU_PRICE,SKU_STOCK,SKU_CODE,SKU_PROPERTIES,ORDER_NUM from ALI_PRODUCT_SKU where pro_local_id in ({0})";
            #endregion

            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql);
            List<AliProduct> list = new List<AliProduct>();
            if (ds != null)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (dr != null)
                    {
                        product = null;
                        if (!isSummary)
                        {
                            product = this.GetEntity(dr, shouldVerify);
                        }
                        else
                        {
                            product = this.GetSummaryEntity(dr);
                        }
                        if (isSummary)
                        {
                            yield return product;
                        }
                        else
                        {
                            list.Add(product);
                        }
                    }
                }
            }

            #region 查询属性和sku
            // Child loading mirrors GetProducts: the ids of all products go into one IN list, and
            // shouldVerify is passed on to the child objects.
            if (!isSummary)
            {
                //查询产品属性
                DataSet dsProperty = SqliteHelper.ExecuteDataSet(this.CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(selectPropertySql, string.Join(",", list.Select(c => c.ID.ToString()).ToArray())));
                if (dsProperty != null)
                {
                    DataTable dtProperty = dsProperty.Tables[0];
                    foreach (AliProduct item in list)
                    {
                        item.ProductProperties = this.GetProductPropertyList(dtProperty.Select("PRO_LOCAL_ID=" + item.ID + "and IS_CUSTOM=0", "ORDER_NUM"), item, false, shouldVerify);
                        item.CustomProperties = this.GetProductPropertyList(dtProperty.Select("PRO_LOCAL_ID=" + item.ID + "and IS_CUSTOM=1", "ORDER_NUM"), item, true, shouldVerify);
                    }
                }
                //查询产品SKU
                DataSet dsSku = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(selectSkuSql, string.Join(",", list.Select(c => c.ID.ToString()).ToArray())));
                string strskuSql = "select * from ali_sku_property where pro_local_id={0}";
                if (dsSku != null)
                {
                    DataTable dtSku = dsSku.Tables[0];
                    foreach (AliProduct item in list)
                    {
                        this.GetProductSKU(dtSku.Select("PRO_LOCAL_ID=" + item.ID, "ORDER_NUM"), item);

                        //查询SKU属性表
                        DataSet ds1 = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(strskuSql, item.ID));
                        ObservableCollection<AliProduct.ProductSku.SkuProperty> skuPropertyList = GetProductSKUPropertyList(ds1, item, shouldVerify);
                        item.SkuProperties = skuPropertyList;

                        foreach (var itemSku in item.ProductSKUs)
                        {
                            ObservableCollection<AliProduct.ProductSku.SkuProperty> lstSkuPro = new ObservableCollection<AliProduct.ProductSku.SkuProperty>();
                            var lstItemSku = skuPropertyList;
                            var lstSkuPropertoes = lstItemSku.Where(p => itemSku.SkuProperties.FirstOrDefault(s => s.SkuPropertyId == p.SkuPropertyId) != null);
                            foreach (var skuPropertie in lstSkuPropertoes)
                            {
                                lstSkuPro.Add(skuPropertie);
                            }
                            itemSku.SkuProperties = lstSkuPro;
                        }
                    }
                }
                // Full products are yielded only after every child collection has been attached.
                foreach (var item in list)
                {
                    yield return item;
                }
            }
            #endregion
        }

        /// <summary>
        /// With shiftDelete true, removes the product row and all its child rows in one
        /// transaction. With false, only sets LOCAL_STATE to LocalState.HAS_DELETED and keeps every
        /// child row. Neither path touches images. Both paths hold the shop lock, released in the
        /// outer finally, and rethrow errors.
        /// </summary>
        public bool Del(AliProduct product, bool shiftDelete)
        {
            System.Threading.AutoResetEvent signal = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            signal.WaitOne();
            try
            {
                StringBuilder strSql = new StringBuilder();
                if (shiftDelete)
                {
                    using (SQLiteConnection connection = new SQLiteConnection(CurrentShop.DBS[0].DBConnString))
                    {
                        connection.Open();
                        using (SQLiteTransaction transaction = connection.BeginTransaction())
                        {
                            try
                            {

                                strSql.Append(" delete from ali_product ");
                                strSql.Append(" where ");
                                strSql.Append(" PRO_LOCAL_ID = @PRO_LOCAL_ID  ");
                                SQLiteParameter[] parameters = {
					                                             new SQLiteParameter("@PRO_LOCAL_ID",DbType.Int32,4)			
                                };
                                parameters[0].Value = product.ID;
                                string proSql = "delete from ali_product_property where pro_local_id={0};";
                                string skuSql = "delete from ali_product_sku where pro_local_id={0};";
                                string skuProSql = "delete from ali_sku_property where pro_local_id={0};";
                                StringBuilder delSB = new StringBuilder();
                                delSB.AppendFormat(proSql, product.ID);
                                delSB.AppendFormat(skuSql, product.ID);
                                delSB.AppendFormat(skuProSql, product.ID);
                                // Child rows are deleted before the product row, all on the
                                // transaction's connection, so a failure leaves nothing half
                                // removed.
                                SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, delSB.ToString());
                                SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql.ToString(), parameters);
                                transaction.Commit();
                                return true;
                            }
                            catch
                            {
                                transaction.Rollback();
                                throw;
                            }
                            finally
                            {
                                connection.Close();
                            }

                        }
                    }
                }
                else
                {
                    // Soft delete changes only LOCAL_STATE, through its own connection and without
                    // a transaction. The readers in this class do not filter on LOCAL_STATE, so
                    // marked products still appear in GetProducts and GetAllProducts.
                    strSql.Append(" update ali_product set ");
                    strSql.Append(" LOCAL_STATE=@LOCAL_STATE ");
                    strSql.Append("where");
                    strSql.Append(" PRO_LOCAL_ID = @PRO_LOCAL_ID  ");
                    SQLiteParameter[] parameters = {
					                             new SQLiteParameter("@LOCAL_STATE", DbType.Int32,4),
                                                    new SQLiteParameter("@PRO_LOCAL_ID",DbType.Int32,4)
					};
                    parameters[0].Value = LocalState.HAS_DELETED;
                    parameters[1].Value = product.ID;

                    try
                    {
                        SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
                        return true;
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                signal.Set();
            }
        }

        /// <summary>
        /// 根据本地id获取产品详情
        /// </summary>
        public IEnumerable<AliProduct> GetProductsDetail(int[] ids, bool shouldVerify)
        {
            // Yields the full product (isSummary false) for each id in turn, lazily, with one set
            // of queries per id. An id with no row yields null, and a repeated id loads the
            // product again.
            foreach (var itemID in ids)
            {
                yield return this.GetByLocalId(itemID, shouldVerify, false);
            }

        }

        /// <summary>
        /// Array form of Del. Soft delete writes the literal 3 into LOCAL_STATE for all given ids
        /// in a single statement on its own connection. Hard delete removes rows from all four
        /// tables in one transaction, then deletes their images through DeleProductsImg. Both run
        /// under the shop lock.
        /// </summary>
        public bool Del(AliProduct[] aliProducts, bool shiftDelete)
        {
            System.Threading.AutoResetEvent signal = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            signal.WaitOne();
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Joins the local ids with commas for the IN lists, so products 4 and 9 give
                // "4,9". Every element must be non-null.
                string strids = string.Join(",", aliProducts.Select(s =>
                {
                    return s.ID;
                }));

                if (!shiftDelete)
                {
                    strSql.Append(" update ali_product set ");
                    strSql.AppendFormat(" LOCAL_STATE={0} where PRO_LOCAL_ID in ({1})", 3, strids);
                    try
                    {
                        SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString());
                        return true;
                    }
                    catch
                    {
                        throw;
                    }
                }
                else
                {
                    using (SQLiteConnection connection = new SQLiteConnection(CurrentShop.DBS[0].DBConnString))
                    {
                        connection.Open();
                        using (SQLiteTransaction transaction = connection.BeginTransaction())
                        {
                            try
                            {
                                // One multi-statement batch inside the transaction: the product
                                // rows first, then the three child tables, all for the same id
                                // list.
                                strSql.AppendFormat(" delete from ali_product where PRO_LOCAL_ID in ({0}); ", strids);
                                string proSql = "delete from ali_product_property where PRO_LOCAL_ID in ({0});";
                                string skuSql = "delete from ali_product_sku where PRO_LOCAL_ID in ({0});";
                                string skuProSql = "delete from ali_sku_property where PRO_LOCAL_ID in ({0});";

                                strSql.AppendFormat(proSql, strids);
                                strSql.AppendFormat(skuSql, strids);
                                strSql.AppendFormat(skuProSql, strids);
                                SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql.ToString());
                                
                                transaction.Commit();
                            }
                            catch
                            {
                                transaction.Rollback();
                                throw;
                            }
                            finally
                            {
                                connection.Close();
                            }

                        }
                    }
                    //删除图片
                    if (shiftDelete == true)
                    {
                        // Runs after the commit, still under the lock. It uses the images held by
                        // the passed objects, not rows reloaded from the database. It takes no
                        // lock itself, which is why it can be called here.
                        DeleProductsImg(aliProducts);
                    }
                    return true;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                signal.Set();
            }
        }

        /// <summary>
        /// Deletes the image rows referenced by one stored product, reloading the product in full
        /// to collect their ids. It takes the shop lock itself, so it must not be called from a
        /// method that already holds it.
        /// </summary>
        private bool DeleProductImg(int localID)
        {
            System.Threading.AutoResetEvent signal = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            signal.WaitOne();
            try
            {

                List<int> listImageId = new List<int>();
                // The id must belong to a stored product, since GetByLocalId returns null
                // otherwise.
                AliProduct product = this.GetByLocalId(localID, false, false);
                if (product.Images != null)
                {
                    var tempImages = product.Images.Select(s => s.ID);
                    foreach (var itemImage in tempImages)
                    {
                        if (!listImageId.Contains(itemImage))
                        {
                            listImageId.Add(itemImage);
                        }
                    }
                }
                foreach (var itemPro in product.SkuProperties)
                {
                    if (itemPro.SkuImage != null)
                    {
                        if (!listImageId.Contains(itemPro.SkuImage.ID))
                        {
                            listImageId.Add(itemPro.SkuImage.ID);
                        }
                    }
                }
                if (listImageId.Count > 0)
                {
                    // Only ali_image rows whose image_state is 0 are removed; rows in any other
                    // state stay. Ids are distinct, so product images 5 and 7 plus a SKU image 7
                    // give "image_id in (5,7)".
                    string strSQL = string.Format("delete from ali_image where image_state={0} and image_id in ({1})", 0, string.Join(",", listImageId.Select(s => s)));
                    try
                    {
                        SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSQL);
                        return true;
                    }
                    catch
                    {
                        throw;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                signal.Set();
            }

        }

        /// <summary>
        /// Does the same image clean-up as DeleProductImg, but for products already in memory and
        /// without taking the lock. Every product's SkuProperties must be non-null, and every
        /// Images entry must be non-null for its id to be read. Returns true whether or not any ids
        /// were found, and rethrows errors.
        /// </summary>
        private bool DeleProductsImg(AliProduct[] products)
        {

            // Ids are deduplicated across all products: images [5, 7] on one product, [7] on
            // another and a SKU image 9 give 5, 7, 9.
            List<int> listImageId = new List<int>();
            foreach (var productItem in products)
            {
                if (productItem.Images != null)
                {
                    var tempImages = productItem.Images.Select(s => s.ID);
                    foreach (var itemImage in tempImages)
                    {
                        if (!listImageId.Contains(itemImage))
                        {
                            listImageId.Add(itemImage);
                        }
                    }
                }
                foreach (var itemPro in productItem.SkuProperties)
                {
                    if (itemPro.SkuImage != null)
                    {
                        if (!listImageId.Contains(itemPro.SkuImage.ID))
                        {
                            listImageId.Add(itemPro.SkuImage.ID);
                        }
                    }
                }
            }

            if (listImageId.Count > 0)
            {
                string strSQL = string.Format("delete from ali_image where image_state={0} and image_id in ({1})", 0, string.Join(",", listImageId.Select(s => s)));
                try
                {
                    SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSQL);
                    return true;
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                return true;
            }

        }


        /// <summary>
        /// Sets ONLINE_STATE to ProductOnlineState.expire on every row with the product's
        /// PRODUCT_ID and stores its offline date and reason. It is a single statement with no lock
        /// and no transaction, and returns true even when no row matched.
        /// </summary>
        public bool OfflineAeProduct(AliProduct aliProduct)
        {
            string strSql = "update  ali_product set  ONLINE_STATE=@ONLINE_STATE,WS_OFFLINE_DATE=@WS_OFFLINE_DATE,OFFLINE_REASON=@OFFLINE_REASON  where   PRODUCT_ID=@PRODUCT_ID";
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@PRODUCT_ID",DbType.Int32,4),
					new SQLiteParameter("@ONLINE_STATE",DbType.Byte),
                    new SQLiteParameter("@WS_OFFLINE_DATE",DbType.DateTime),
                    new SQLiteParameter("@OFFLINE_REASON",DbType.String,50)
					};
            parameters[0].Value = aliProduct.ProductId;
            parameters[1].Value = ProductOnlineState.expire;
            parameters[2].Value = aliProduct.WsOfflineDate;
            parameters[3].Value = aliProduct.OfflineReason;
            try
            {
                SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
                return true;
            }
            catch
            {

                throw;
            }

        }

        /// <summary>
        /// Counterpart that sets ProductOnlineState.normal. It still writes the entity's current
        /// WsOfflineDate and OfflineReason, so the caller decides what those hold.
        /// </summary>
        public bool OnlineAeProduct(AliProduct aliProduct)
        {
            string strSql = "update  ali_product set  ONLINE_STATE=@ONLINE_STATE,WS_OFFLINE_DATE=@WS_OFFLINE_DATE,OFFLINE_REASON=@OFFLINE_REASON  where PRODUCT_ID=@PRODUCT_ID";
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@PRODUCT_ID",DbType.Int32,4),
					new SQLiteParameter("@ONLINE_STATE",DbType.Byte),
                    new SQLiteParameter("@WS_OFFLINE_DATE",DbType.DateTime),
                    new SQLiteParameter("@OFFLINE_REASON",DbType.String,50)
					};
            parameters[0].Value = aliProduct.ProductId;
            parameters[1].Value = ProductOnlineState.normal;
            parameters[2].Value = aliProduct.WsOfflineDate;
            parameters[3].Value = aliProduct.OfflineReason;
            try
            {
                SqliteHelper.ExecuteNonQuery(CurrentShop.DBS[0].DBConnString, CommandType.Text, strSql.ToString(), parameters);
                return true;
            }
            catch
            {

                throw;
            }
        }



        /// <summary>
        /// Sets ProductOnlineState.normal on every row whose PRODUCT_ID is in productIds, in one
        /// statement inside a transaction. It does not take the shop lock.
        /// </summary>
        public void OnlineAeProducts(long[] productIds)
        {
            string strSql = "update ali_product set  ONLINE_STATE={0} where PRODUCT_ID in ({1})";
            using (SQLiteConnection connection = new SQLiteConnection(CurrentShop.DBS[0].DBConnString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        string strproductIds = string.Join(",", productIds.Select(s => s));

                        // The enum is cast to byte so that its number, not its name, is formatted
                        // into the SQL. The ids are joined as "101,102".
                        strSql = string.Format(strSql, (byte)ProductOnlineState.normal, strproductIds);
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql);
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 获取所有产品的自定义属性信息（无去除重复项）
        /// </summary>
        public IList<AliProduct.ProductProperty> GetAllCustomPropertiesList(IEnumerable<int> productIds)
        {
            // Loads the custom properties (IS_CUSTOM=1) of all given products as one flat list,
            // keeping duplicates and setting no owner product. Only ID, AttrName and
            // AttrValueStart are filled, and every row must carry an integer PROPERTY_ID.
            IList<AliProduct.ProductProperty> list = new List<AliProduct.ProductProperty>();
            string selectPropertySql = @"SELECT PROPERTY_ID, PRO_LOCAL_ID,ATTR_NAME_ID,ATTR_NAME,ATTR_VALUE_ID,ATTR_VALUE_START,ATTR_VALUE_END,ATTR_VALUE_UNIT,IS_CUSTOM,ORDER_NUM from ALI_PRODUCT_PROPERTY WHERE PRO_LOCAL_ID IN ({0}) and IS_CUSTOM=1";

            string strids = string.Join(",", productIds.Select(s =>
            {
                return s;
            }));

            selectPropertySql = string.Format(selectPropertySql, strids);
            try
            {
                DataSet set = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, selectPropertySql);
                DataTable table = set.Tables[0];
                foreach (DataRow dr in table.Rows)
                {
                    AliProduct.ProductProperty property = new AliProduct.ProductProperty(null, true);
                    if (dr["PROPERTY_ID"].ToString() != null)
                    {
                        property.ID = int.Parse(dr["PROPERTY_ID"].ToString());
                    }
                    property.AttrName = dr["ATTR_NAME"].ToString();
                    property.AttrValueStart = dr["ATTR_VALUE_START"].ToString();
                    list.Add(property);
                }
                return list;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取产品的所有类目信息
        /// </summary>
        public IList<AliProductCategory> GetAllCategory(IEnumerable<int> productIds)
        {
            // Returns the distinct categories used by the given products. Category ids come from
            // the product database; names and leaf flags come from ALI_PRODUCT_CATEGORY in the
            // common database. Categories missing from the common table are simply absent from the
            // result.
            string strids = string.Join(",", productIds.Select(s =>
            {
                return s;
            }));
            IList<AliProductCategory> list = new List<AliProductCategory>();
            List<string> categoryids = new List<string>();
            // An empty id sequence joins to "" and returns null here. The same happens further
            // down when no product has a non-blank CATEGORY_ID.
            if (string.IsNullOrEmpty(strids))
            {
                return null;
            }

            string queryCatIDSql = @"SELECT CATEGORY_ID from ALI_PRODUCT WHERE PRO_LOCAL_ID IN ({0})";
            queryCatIDSql = string.Format(queryCatIDSql, strids);
            DataSet categoryds = new DataSet();
            categoryds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, queryCatIDSql);
            DataTable catDt = categoryds.Tables[0];
            if (catDt.Rows.Count > 0)
            {

                foreach (DataRow item in catDt.Rows)
                {
                    string cid = item["CATEGORY_ID"].ToString();
                    // Ids are deduplicated as text, so "12" twice yields one entry. An id of 0 is
                    // kept and only matches if the category table has such a row.
                    if (!string.IsNullOrWhiteSpace(cid)
                        && !categoryids.Contains(cid))
                    {
                        categoryids.Add(item["CATEGORY_ID"].ToString());
                    }
                }
            }
            if (categoryids.Count == 0)
                return null;
            string strCategoryIDs = string.Join(",", categoryids.Select(s => s));
            string queryCIDSql = string.Format(" select category_id,name,CATEGORY_ISLEAF from {0} where category_id in ({1})","ALI_PRODUCT_CATEGORY", strCategoryIDs);
            try
            {
                // Each category's names are stored as one string, which
                // MultiLanguage.ConvertStringToDic turns into the Names dictionary.
                DataSet cidds = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, queryCIDSql);
                DataTable cidt = cidds.Tables[0];
                foreach (DataRow dr in cidt.Rows)
                {
                    AliProductCategory category = new AliProductCategory();
                    if (dr["CATEGORY_ID"] != null && dr["CATEGORY_ID"].ToString() != "")
                    {
                        category.ID = int.Parse(dr["CATEGORY_ID"].ToString());
                    }
                    if (dr["CATEGORY_ISLEAF"].ToString() != "")
                    {
                        if (dr["CATEGORY_ISLEAF"].ToString() == "1" || dr["CATEGORY_ISLEAF"].ToString().ToLower() == "true")
                        {
                            category.Isleaf = true;
                        }
                        else
                        {
                            category.Isleaf = false;
                        }
                    }
                    if (dr["NAME"] != null && dr["NAME"].ToString() != "")
                    {
                        category.Names = MultiLanguage.ConvertStringToDic(dr["NAME"].ToString());
                    }
                    list.Add(category);
                }
                return list;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取产品的主描述
        /// </summary>
        public IEnumerable<string> GetAllProductDetail(IEnumerable<int> productIds)
        {

            // An iterator yielding the DETAIL of each matching product; nothing runs until
            // enumeration. Rows come back in database order, not in productIds order, and a
            // repeated id yields its detail once because the ids only feed an IN list. A NULL
            // DETAIL yields an empty string.
            List<string> listDetail = new List<string>();

            string ids = string.Join<int>(",", productIds.Select(s => s));
            string SQLAllDetail = string.Format("SELECT DETAIL from ALI_PRODUCT WHERE PRO_LOCAL_ID IN ({0})", ids);
            DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, SQLAllDetail);
            DataTable dt = ds.Tables[0];
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    yield return dr["DETAIL"].ToString();
                }

            }


        }


        /// <summary>
        /// 获取产品的指定属性Grid做OwnerDrawing
        /// </summary>
        public IEnumerable<AliProduct> GetSpecifyAttr(IEnumerable<int> productIds)
        {

            // Builds bare AliProduct objects for the given ids, with category ids, properties,
            // SKUs and SKU properties. Each category id is then replaced by the full category from
            // the common database. An empty id sequence returns null at once.
            string propertySql = "SELECT PROPERTY_ID, PRO_LOCAL_ID,ATTR_NAME_ID,ATTR_NAME,ATTR_VALUE_ID,ATTR_VALUE_START,ATTR_VALUE_END,ATTR_VALUE_UNIT,IS_CUSTOM,ORDER_NUM from ALI_PRODUCT_PROPERTY WHERE PRO_LOCAL_ID IN ({0})";
            string skuSql_sku = "SELECT SKU_LOCAL_ID,PRO_LOCAL_ID,SKU_PRICE,SKU_STOCK,SKU_CODE,SKU_PROPERTIES,ORDER_NUM from ALI_PRODUCT_SKU where pro_local_id in ({0})";
            string selectIds = string.Join(",", productIds.Select(s => s.ToString()));
            if (string.IsNullOrEmpty(selectIds))
            {
                return null;
            }

            List<AliProduct> productlist = new List<AliProduct>();

            // This query also decides which products go into productlist: ids with no ALI_PRODUCT
            // row are left out.
            string selectCategoryId = "SELECT CATEGORY_ID,PRO_LOCAL_ID from ALI_PRODUCT WHERE PRO_LOCAL_ID IN ({0})";  //查询对应的CategoryID
            string queryCatIDSql = string.Format(selectCategoryId, selectIds);
            DataSet dsProperty = new DataSet();
            dsProperty = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, queryCatIDSql);
            DataTable catDt = dsProperty.Tables[0];
            if (catDt.Rows.Count > 0)
            {
                foreach (DataRow item in catDt.Rows)
                {
                    AliProduct ap = new AliProduct();
                    // ToString never returns null, so both columns are converted for every row and
                    // must hold integers.
                    if (item["PRO_LOCAL_ID"].ToString() != null)
                    {
                        ap.ID = Convert.ToInt32(item["PRO_LOCAL_ID"].ToString());
                    }
                    if (item["CATEGORY_ID"].ToString() != null)
                    {
                        ap.Category = new AliProductCategory()
                        {
                            ID = Convert.ToInt32(item["CATEGORY_ID"].ToString())
                        };
                    }
                    productlist.Add(ap);
                }
            }
            //查询产品属性
            DataSet dsProperty1 = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(propertySql, selectIds));
            if (dsProperty1 != null)
            {
                DataTable dtProperty = dsProperty1.Tables[0];
                foreach (AliProduct item in productlist)
                {
                    item.ProductProperties = GetProductPropertyList(dtProperty.Select("PRO_LOCAL_ID=" + item.ID + "and IS_CUSTOM=0", "ORDER_NUM"), item, false, false);
                    item.CustomProperties = GetProductPropertyList(dtProperty.Select("PRO_LOCAL_ID=" + item.ID + "and IS_CUSTOM=1", "ORDER_NUM"), item, true, false);
                }
            }

            //查询产品SKU
            DataSet dsSKU = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(skuSql_sku, selectIds));
            string strskuSql = "select * from ali_sku_property where pro_local_id={0}";
            if (dsSKU != null)
            {
                DataTable dtSKU = dsSKU.Tables[0];
                foreach (AliProduct item in productlist)
                {
                    GetProductSKU(dtSKU.Select("PRO_LOCAL_ID=" + item.ID, "ORDER_NUM"), item);

                    //查询SKU属性表
                    DataSet ds1 = SqliteHelper.ExecuteDataSet(CurrentShop.DBS[0].DBConnString, CommandType.Text, string.Format(strskuSql, item.ID));
                    ObservableCollection<AliProduct.ProductSku.SkuProperty> skuPropertyList = GetProductSKUPropertyList(ds1, item, false);
                    item.SkuProperties = skuPropertyList;

                    foreach (var itemSku in item.ProductSKUs)
                    {
                        ObservableCollection<AliProduct.ProductSku.SkuProperty> lstSkuPro = new ObservableCollection<AliProduct.ProductSku.SkuProperty>();
                        foreach (var itemProperty in itemSku.SkuProperties)
                        {
                            // Here each SKU keeps its own SKU_PROPERTIES order, and GUIDs missing
                            // from the pool are dropped. GetProducts uses pool order instead, and
                            // GetByLocalId leaves nulls where GUIDs are missing.
                            var skuPro = skuPropertyList.FirstOrDefault(s => s.SkuPropertyId == itemProperty.SkuPropertyId);
                            if (skuPro != null)
                            {
                                lstSkuPro.Add(skuPro);
                            }
                        }
                        itemSku.SkuProperties = lstSkuPro;
                    }
                }
            }

            //查询产品类目
            string categoryIds = string.Join(",", productlist.Select(s => s.Category == null ? 0L : s.Category.ID));
            // Products whose Category is null contribute 0 to the IN list.
            string queryCategorySql = string.Format("select category_id,name,CATEGORY_ISLEAF from ALI_PRODUCT_CATEGORY where category_id in ({0})", categoryIds);
            List<AliProductCategory> categoryList = new List<AliProductCategory>();
            try
            {
                DataSet categoryDs = SqliteHelper.ExecuteDataSet(CurrentShop.CommonDBConnStr, CommandType.Text, queryCategorySql);
                DataTable categoryDt = categoryDs.Tables[0];
                foreach (DataRow dr in categoryDt.Rows)
                {
                    AliProductCategory category = new AliProductCategory();
                    if (dr["CATEGORY_ID"] != null && dr["CATEGORY_ID"].ToString() != "")
                    {
                        category.ID = int.Parse(dr["CATEGORY_ID"].ToString());
                    }
                    if (dr["CATEGORY_ISLEAF"].ToString() != "")
                    {
                        if (dr["CATEGORY_ISLEAF"].ToString() == "1" || dr["CATEGORY_ISLEAF"].ToString().ToLower() == "true")
                        {
                            category.Isleaf = true;
                        }
                        else
                        {
                            category.Isleaf = false;
                        }
                    }
                    if (dr["NAME"] != null && dr["NAME"].ToString() != "")
                    {
                        category.Names = MultiLanguage.ConvertStringToDic(dr["NAME"].ToString());
                    }
                    categoryList.Add(category);
                }
            }
            catch
            {
                throw new Exception();
            }

            // Each product's category becomes the loaded object with the same id, or null when the
            // common table has no such row.
            foreach (AliProduct item in productlist)
            {
                item.Category = categoryList.FirstOrDefault(s => s.ID == item.Category.ID);
            }
            return null;
        }

        /// <summary>
        /// Updates the listed summary columns of the rows matching the product's PRODUCT_ID, under
        /// the shop lock and in a transaction, and rethrows after rollback. UPDATE_DATE is not
        /// written, so the change does not move the product in the UPDATE_DATE order of GetProducts
        /// and GetAllProducts.
        /// </summary>
        public void UpdateSummary(AliProduct product)
        {
            System.Threading.AutoResetEvent signal = CommonDAL.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            signal.WaitOne();
            using (SQLiteConnection connection = new SQLiteConnection(CurrentShop.DBS[0].DBConnString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        StringBuilder strSql = new StringBuilder();
                        strSql.Append("Update ALI_PRODUCT set GROUP_ID=@GROUP_ID,SUBJECT=@SUBJECT,ONLINE_STATE=@ONLINE_STATE,GMT_CREATE=@GMT_CREATE,MAX_PRICE=@MAX_PRICE,MIN_PRICE=@MIN_PRICE,WS_OFFLINE_DATE=@WS_OFFLINE_DATE,LOCAL_STATE=@LOCAL_STATE ");
                        strSql.Append(" where PRODUCT_ID=@PRODUCT_ID");
                        SQLiteParameter[] parameters = {
					new SQLiteParameter("@PRODUCT_ID", DbType.Int32,8),
					new SQLiteParameter("@GROUP_ID", DbType.Int32,8),
					new SQLiteParameter("@SUBJECT", DbType.String,500),
					new SQLiteParameter("@ONLINE_STATE",DbType.Byte),
					new SQLiteParameter("@GMT_CREATE",DbType.DateTime),
		            new SQLiteParameter("@MAX_PRICE",DbType.Double,8),
                    new SQLiteParameter("@MIN_PRICE",DbType.Double,8),
                    new SQLiteParameter("@WS_OFFLINE_DATE",DbType.DateTime),
                    new SQLiteParameter("@LOCAL_STATE",DbType.Byte)
                    };
                        parameters[0].Value = product.ProductId;
                        parameters[1].Value = product.GroupId;
                        parameters[2].Value = product.Subject;
                        // A null OnlineState leaves the parameter unassigned, as in AddProduct and
                        // Update.
                        if (product.OnlineState != null)
                        {
                            parameters[3].Value = product.OnlineState;
                        }
                        parameters[4].Value = product.GmtCreate;
                        parameters[5].Value = product.MaxPrice;
                        parameters[6].Value = product.MinPrice;
                        parameters[7].Value = product.WsOfflineDate;
                        parameters[8].Value = product.LocalState;
                        SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, strSql.ToString(), parameters);
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        connection.Close();
                        signal.Set();
                    }

                }
            }
        }

        #endregion

    }
}
