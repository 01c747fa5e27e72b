/*
 * Stores and loads Wish products and their variants in a SQLite database whose connection string
 * comes from Helper.CreateProductConnection for the shop given to the constructor. Each public
 * method opens its own connection, and most writing methods wrap their work in one transaction
 * that commits only if every statement succeeds; otherwise it rolls back and rethrows.
 * SaveProductDeclare is the exception: it rolls back without rethrowing. Static helpers take the
 * open SQLiteTransaction, so several products and each product's variant rows can be written as
 * one unit. Variant rows point to their product through ProductSeqID, which holds the product
 * row's SeqID; reads load both tables into a DataSet and match variants in memory. Customs
 * declaration values are kept in extra variant columns, which are read and written by SKU.
 */
using JSON.GTA.DALFactory;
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
    /// Data access for one shop's product store. CurrentShop is passed to
    /// Helper.CreateProductConnection on every call, so all methods of an instance build their
    /// connections from the same shop.
    /// </summary>
    public class ProductDAL : IProductDAL
    {
        public ProductDAL(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        /// <summary>
        /// The setter is private, so the shop chosen at construction holds for the life of the
        /// instance.
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        #region 保存产品

        /// <summary>
        /// Inserts one new product and all of its variants in a single transaction and returns true
        /// on success. On failure it rolls back and rethrows, so it either returns true or throws.
        /// When it finishes, product.ProductSeqID holds the id SQLite assigned to the new row.
        /// </summary>
        public bool SaveProduct(WishProduct product){
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // Variant inserts run inside SaveProductData on this same transaction, so
                        // a failing variant also undoes the product insert.
                        SaveProductData(product, transaction);
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Rolling back before the exception leaves the method keeps partial rows
                        // (a product without some of its variants) out of the database.
                        transaction.Rollback();
                        throw ex;
                    }
                    finally {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a product row without a SeqID so SQLite assigns one, reads that id back into
        /// product.ProductSeqID, and then inserts each variant under it. The caller owns the
        /// transaction and must commit it. product.Variants must not be null; an empty array writes
        /// only the product row.
        /// </summary>
        static void SaveProductData(WishProduct product, SQLiteTransaction transaction) {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.Append("insert into WishProduct(");
                sbSql.Append("ProductID,ShopSeqID,ShopName,Name,Description,ParentSku,NumSold,NumSaves,Tags,Brand,LandingPageUrl,UPC,IsUpdateMainImage,MainImage,IsUpdateExtraImage,ExtraImage,ProductLocaStatus,IsEnable,IsUpdateImage,LocaUpdateTime,PrdocutErrorMessage,ReviewStatus");
                sbSql.Append(") values(");
                sbSql.Append("@ProductID,@ShopSeqID,@ShopName,@Name,@Description,@ParentSku,@NumSold,@NumSaves,@Tags,@Brand,@LandingPageUrl,@UPC,@IsUpdateMainImage,@MainImage,@IsUpdateExtraImage,@ExtraImage,@ProductLocaStatus,@IsEnable,@IsUpdateImage,@LocaUpdateTime,@PrdocutErrorMessage,@ReviewStatus");
                sbSql.Append(");");

                // last_insert_rowid() returns the rowid of the most recent insert on this
                // connection. Every row this select returns carries that same value, so the first
                // row is enough.
                sbSql.Append("select last_insert_rowid() from WishProduct;");
                // A null Shop is stored as ShopSeqID 0 with an empty ShopName, which GetOneProduct
                // reads back as a null Shop. ExtraImage URIs are joined with '|': two images
                // "a.jpg" and "b.jpg" become "a.jpg|b.jpg", and GetOneProduct splits them back on
                // the same character. MainImage is stored as null when the product has no image.
                SQLiteParameter[] pars = new SQLiteParameter[] 
                { 
                    new SQLiteParameter("@ProductID", DbType.String,50){Value=product.ProductID},
                    new SQLiteParameter("@ShopSeqID", DbType.Int32){Value=product.Shop==null?0:product.Shop.ShopSeqID},
                    new SQLiteParameter("@ShopName", DbType.String,100){Value=product.Shop==null?string.Empty:product.Shop.ShopName},
                    new SQLiteParameter("@Name", DbType.String,400){Value=product.Name},
                    new SQLiteParameter("@Description", DbType.String,4000){Value=product.Description},
                    new SQLiteParameter("@ParentSku", DbType.String,300){Value=product.ParentSku},
                    new SQLiteParameter("@NumSold", DbType.Int32){Value=product.NumSold},
                    new SQLiteParameter("@NumSaves", DbType.Int32){Value=product.NumSaves},
                    new SQLiteParameter("@Tags", DbType.String,2000){Value=product.Tags},
                    new SQLiteParameter("@Brand", DbType.String,200){Value=product.Brand},
                    new SQLiteParameter("@LandingPageUrl", DbType.String,500){Value=product.LandingPageUrl},
                    new SQLiteParameter("@UPC", DbType.String,100){Value=product.UPC},
                    new SQLiteParameter("@IsUpdateMainImage", DbType.Boolean){Value=product.IsUpdateMainImage},
                    new SQLiteParameter("@MainImage", DbType.String,300){Value=product.MainImage?.ImageUri},
                    new SQLiteParameter("@IsUpdateExtraImage", DbType.Boolean){Value=product.IsUpdateExtraImage},
                    new SQLiteParameter("@ExtraImage", DbType.String,5000){Value=product.ExtraImage == null ? null : string.Join("|", product.ExtraImage.Select(i => i.ImageUri))},
                    new SQLiteParameter("@ProductLocaStatus", DbType.String,20){Value=product.ProductLocaStatus},
                    new SQLiteParameter("@IsEnable", DbType.Boolean){Value=product.IsEnable},
                    new SQLiteParameter("@IsUpdateImage", DbType.Boolean){Value=product.IsUpdateImage},
                    new SQLiteParameter("@LocaUpdateTime", DbType.DateTime){Value=product.LocaUpdateTime},
                    new SQLiteParameter("@PrdocutErrorMessage", DbType.String,1000){Value=product.ProductErrorMessage},
                    new SQLiteParameter("@ReviewStatus", DbType.String,20){Value=product.ReviewStatus},
                };

                // The command is bound to both the transaction's connection and the transaction,
                // so its insert belongs to the caller's unit of work.
                using (SQLiteCommand cmd = new SQLiteCommand(sbSql.ToString(), transaction.Connection, transaction))
                {
                    cmd.CommandType = CommandType.Text;
                    Helper.AddParameter(cmd, pars);
                    // ExecuteScalar runs both statements and returns the first column of the first
                    // row of the select, which is the new rowid. It must be stored before the loop
                    // because every variant row references it. For example, if the insert gets
                    // rowid 42, each variant is saved with ProductSeqID 42.
                    product.ProductSeqID = Convert.ToInt64(cmd.ExecuteScalar());
                    foreach (var variants in product.Variants)
                    {
                        SaveProductVariants(variants, product.ProductSeqID, transaction);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion

        #region 保存产品变种

        /// <summary>
        /// Inserts one variant row under productSeqID and lets SQLite assign its SeqID. The
        /// trailing last_insert_rowid select does run, but ExecuteNonQuery discards its result, so
        /// variants.SeqID on the object keeps whatever value it had before.
        /// </summary>
        static void SaveProductVariants(WishProductVariants variants, long productSeqID, SQLiteTransaction transaction)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.Append("insert into WishProductVariants(");
                sbSql.Append("ProductSeqID,VariantsID,SKU,Color,Size,Inventory,Price,ShippingCost,Msrp,Enabled,ShippingMaxTime,ShippingMinTime,IsUpdateImage,IsUpdateVariants,MainImage,VariantsErrorMessage");
                sbSql.Append(") values(");
                sbSql.Append("@ProductSeqID,@VariantsID,@SKU,@Color,@Size,@Inventory,@Price,@ShippingCost,@Msrp,@Enabled,@ShippingMaxTime,@ShippingMinTime,@IsUpdateImage,@IsUpdateVariants,@MainImage,@VariantsErrorMessage");
                sbSql.Append(");");
                sbSql.Append("select last_insert_rowid() from WishProductVariants;");
                // MainImage is stored as null when the variant has no image. The owning product
                // comes from the productSeqID argument, not from the variant object.
                SQLiteParameter[] pars = new SQLiteParameter[] 
                { 
                    new SQLiteParameter("@ProductSeqID", DbType.Int64){Value=productSeqID},
                    new SQLiteParameter("@VariantsID", DbType.String,100){Value=variants.VariantsID},
                    new SQLiteParameter("@SKU", DbType.String,100){Value=variants.SKU},
                    new SQLiteParameter("@Color", DbType.String,100){Value=variants.Color},
                    new SQLiteParameter("@Size", DbType.String,100){Value=variants.Size},
                    new SQLiteParameter("@Inventory", DbType.Int32){Value=variants.Inventory},
                    new SQLiteParameter("@Price", DbType.Double){Value=variants.Price},
                    new SQLiteParameter("@ShippingCost", DbType.Double){Value=variants.ShippingCost},
                    new SQLiteParameter("@Msrp", DbType.Double){Value=variants.Msrp},
                    new SQLiteParameter("@Enabled", DbType.Boolean){Value=variants.Enabled},
                    new SQLiteParameter("@ShippingMaxTime", DbType.Int32){Value=variants.ShippingMaxTime},
                    new SQLiteParameter("@ShippingMinTime", DbType.Int32){Value=variants.ShippingMinTime},
                    new SQLiteParameter("@IsUpdateImage", DbType.Boolean){Value=variants.IsUpdateImage},
                    new SQLiteParameter("@IsUpdateVariants", DbType.Boolean){Value=variants.IsUpdateVariants},
                    new SQLiteParameter("@MainImage", DbType.String,400){Value=variants.MainImage?.ImageUri},
                    new SQLiteParameter("@VariantsErrorMessage", DbType.String,1000){Value=variants.VariantsErrorMessage},
                };
                using (SQLiteCommand cmd = new SQLiteCommand(sbSql.ToString(), transaction.Connection, transaction))
                {
                    cmd.CommandType = CommandType.Text;
                    Helper.AddParameter(cmd, pars);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
        #region 获取所有产品

        /// <summary>
        /// Returns the products of the given shops, each with its variants attached. With isAll
        /// true, products stored without a shop (ShopSeqID 0) are included as well. For shops with
        /// ids 3 and 7, isAll true filters on in(3,7,0) and isAll false on in(3,7). wishShops must
        /// not be null, because Select is called on it in every branch.
        /// </summary>
        public WishProduct[] GetAllProduct(WishShop[] wishShops,bool isAll = true)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
                {
                    conn.Open();
                    using(SQLiteCommand cmd = conn.CreateCommand()){
                        StringBuilder sbSql = new StringBuilder();
                        if (isAll)
                        {
                            // With an empty shop array the joined string is empty, and this test
                            // decides whether any shop ids go into the IN list.
                            string shopSeqIDStr = string.Join(",", wishShops.Select(s => s.ShopSeqID));
                            if (!string.IsNullOrWhiteSpace(shopSeqIDStr))
                            {
                                sbSql.AppendFormat("select * from WishProduct where ShopSeqID in({0},0);", string.Join(",", wishShops.Select(s => s.ShopSeqID)));
                            }
                            else {
                                // No shops were supplied, so only products without a shop are
                                // selected.
                                sbSql.AppendFormat("select * from WishProduct where ShopSeqID in(0);");
                            }
                        }
                        else
                        {
                            sbSql.AppendFormat("select * from WishProduct where ShopSeqID in({0});", string.Join(",", wishShops.Select(s => s.ShopSeqID)));
                        }
                        // Every variant row is loaded, whatever its shop; GetProductVariants later
                        // keeps only the rows belonging to each product.
                        sbSql.Append("select * from WishProductVariants;");
                        // The two statements give two result tables in order: Tables[0] holds
                        // products and Tables[1] holds variants. Reordering the SQL would swap
                        // them.
                        using (DataSet ds = Helper.GetDataSet(sbSql.ToString(), cmd, null, CommandType.Text))
                        {
                            using (DataTable productTable = ds.Tables[0])
                            {
                                using (DataTable variantsTable = ds.Tables[1])
                                {
                                    var producs = new List<WishProduct>();
                                    foreach (DataRow dr in productTable.Rows)
                                    {
                                        // All products share the one variants table and the
                                        // caller's shop list, which is used to find each product's
                                        // Shop by id.
                                        producs.Add(GetOneProduct(dr, variantsTable, wishShops));
                                    }
                                    return producs.ToArray();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 通过序列号查询产品
        /// <summary>
        /// Reloads a product from the database by the ProductSeqID of the given object. It returns
        /// a new WishProduct, or null if no row has that SeqID. The input product is not modified.
        /// Its Shop is the only shop offered when the stored row is matched to a shop.
        /// </summary>
        public WishProduct GetOneProduct(WishProduct product)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        StringBuilder sbSql = new StringBuilder();
                        // Both queries are keyed on the same ProductSeqID, so the variants table
                        // holds only this product's variants.
                        sbSql.AppendFormat("select * from WishProduct where SeqID={0};", product.ProductSeqID);
                        sbSql.AppendFormat("select * from WishProductVariants where ProductSeqID={0};", product.ProductSeqID);
                        using (DataSet ds = Helper.GetDataSet(sbSql.ToString(), cmd, null, CommandType.Text))
                        {
                            using (DataTable productTable = ds.Tables[0])
                            {
                                using (DataTable variantsTable = ds.Tables[1])
                                {
                                    // SeqID selects at most one row, so returning inside the loop
                                    // acts as "first row or null".
                                    foreach (DataRow dr in productTable.Rows)
                                    {
                                        // The shop list holds only the input product's Shop, so a
                                        // stored ShopSeqID that differs from it resolves to a null
                                        // Shop.
                                        return GetOneProduct(dr, variantsTable, new WishShop[] { product.Shop });
                                    }
                                    return null;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Builds a WishProduct from one product row. It resolves the Shop from the supplied list
        /// and attaches the variant rows with a matching ProductSeqID. Every column named here must
        /// exist in the row, or the DataRow indexer throws.
        /// </summary>
        static WishProduct GetOneProduct(DataRow dr, DataTable variantsTable, WishShop[] shops)
        {
            WishProduct product = new WishProduct();

            // A positive ShopSeqID is looked up in shops. For example, a row with ShopSeqID 5 and
            // shops with ids 3 and 5 gets shop 5. A row with 0, written when the product had no
            // shop, leaves Shop null.
            if (Convert.ToInt32(dr["ShopSeqID"]) > 0)
            {
                // If no shop in the list has that id, FirstOrDefault gives null, so the product is
                // returned without a Shop.
                product.Shop = shops.FirstOrDefault(s => s.ShopSeqID == Convert.ToInt32(dr["ShopSeqID"]));
            }
            else { 
                product.Shop=null;
            }
            #region 产品信息

            if (dr["SeqID"].ToString() != null)
            {
                product.ProductSeqID = Convert.ToInt64(dr["SeqID"]);
            }

            // Text columns are copied with ToString, so a NULL column becomes an empty string, not
            // null.
            if (dr["ProductID"].ToString() != null)
            {
                product.ProductID = dr["ProductID"].ToString();
            }

            if (dr["Name"].ToString() != null)
            {
                product.Name = dr["Name"].ToString();
            }

            if (dr["Description"].ToString() != null)
            {
                product.Description = dr["Description"].ToString();
            }

            if (dr["ParentSku"].ToString() != null)
            {
                product.ParentSku = dr["ParentSku"].ToString();
            }

            // Counts are read with Convert.ToInt32, which accepts the integer types SQLite
            // returns.
            if (dr["NumSold"].ToString() != null)
            {
                product.NumSold = Convert.ToInt32(dr["NumSold"]);
            }

            if (dr["NumSaves"].ToString() != null)
            {
                product.NumSaves = Convert.ToInt32(dr["NumSaves"]);
            }

           
            if (dr["Tags"].ToString() != null)
            {
                product.Tags = dr["Tags"].ToString();
            }

            if (dr["Brand"].ToString() != null)
            {
                product.Brand = dr["Brand"].ToString();
            }


            if (dr["LandingPageUrl"].ToString() != null)
            {
                product.LandingPageUrl = dr["LandingPageUrl"].ToString();
            }

            if (dr["UPC"].ToString() != null)
            {
                product.UPC = dr["UPC"].ToString();
            }

            #region 产品本地属性

            // Boolean columns are converted only when they hold a value; a NULL leaves the default
            // set by WishProduct's constructor.
            if (dr["IsUpdateMainImage"] != DBNull.Value)
            {
                product.IsUpdateMainImage = Convert.ToBoolean(dr["IsUpdateMainImage"]);
            }

            // MainImage is rebuilt only from non-blank text, so an empty or NULL column leaves the
            // property unset rather than creating an image with an empty URI.
            if (!string.IsNullOrWhiteSpace(dr["MainImage"].ToString()) && dr["MainImage"] != DBNull.Value)
            {
                product.MainImage = WishProductImage.Create(dr["MainImage"].ToString());
            }

            if (dr["IsUpdateExtraImage"] != DBNull.Value)
            {
                product.IsUpdateExtraImage = Convert.ToBoolean(dr["IsUpdateExtraImage"]);
            }

            if (!string.IsNullOrWhiteSpace(dr["ExtraImage"].ToString()) && dr["ExtraImage"] != DBNull.Value)
            {
                // This reverses the '|' join in SaveProductData and UpdateProduct: "a.jpg|b.jpg"
                // becomes two images, "a.jpg" and "b.jpg".
                product.ExtraImage = WishProductImage.Create(dr["ExtraImage"].ToString().Split('|'));
            }

            if (dr["ProductLocaStatus"].ToString() != null)
            {
                // The stored text is parsed back into WSProductLocalStatus with Enum.Parse, which
                // throws if the text is neither a member name nor a number. That includes an empty
                // column.
                product.ProductLocaStatus = (WSProductLocalStatus)Enum.Parse(typeof(WSProductLocalStatus), dr["ProductLocaStatus"].ToString());
            }

            if (dr["IsEnable"] != DBNull.Value)
            {
                product.IsEnable = Convert.ToBoolean(dr["IsEnable"]);
            }

            if (dr["IsUpdateImage"] != DBNull.Value)
            {
                product.IsUpdateImage = Convert.ToBoolean(dr["IsUpdateImage"]);
            }

            if (dr["LocaUpdateTime"].ToString() != null)
            {
                // Convert.ToDateTime reads the stored timestamp; a stored value it cannot convert
                // makes the whole product load throw.
                product.LocaUpdateTime = Convert.ToDateTime(dr["LocaUpdateTime"]);
            }

            // The error message is copied only when it is non-blank, so products without an error
            // keep the constructor's value.
            if (!string.IsNullOrWhiteSpace(dr["PrdocutErrorMessage"].ToString()) && dr["PrdocutErrorMessage"] != DBNull.Value)  
            {
                product.ProductErrorMessage = dr["PrdocutErrorMessage"].ToString();
            }

            // A blank or NULL review status maps to ReviewStatusEnum.Null instead of going to
            // Enum.Parse; any other text must be a ReviewStatusEnum name or number.
            if (!string.IsNullOrWhiteSpace(dr["ReviewStatus"].ToString()) && dr["ReviewStatus"] != DBNull.Value)
            {
                product.ReviewStatus = (ReviewStatusEnum)Enum.Parse(typeof(ReviewStatusEnum), dr["ReviewStatus"].ToString());
            }
            else
            {
                product.ReviewStatus = ReviewStatusEnum.Null;
            }

            #endregion

            #endregion

            #region 变种信息
          
            // Variants are attached only for a positive ProductSeqID; otherwise Variants stays at
            // whatever WishProduct's constructor gives it.
            if (product.ProductSeqID> 0)
            {
                product.Variants = GetProductVariants(variantsTable, product);
            }
            #endregion

            return product;
        }


        /// <summary>
        /// Picks this product's rows out of the shared variants table with a DataTable filter
        /// expression. For ProductSeqID 42 the filter is "ProductSeqID=42". No match gives an empty
        /// array, not null.
        /// </summary>
        static WishProductVariants[] GetProductVariants(DataTable VariantsTable, WishProduct product) {
            IList<WishProductVariants> variants = new List<WishProductVariants>();
            DataRow[] drs = VariantsTable.Select(string.Concat("ProductSeqID=", product.ProductSeqID));
            foreach (DataRow dr in drs)
            {
                variants.Add(GetProductVariant(dr, product));
            }
            return variants.ToArray();
        }

        /// <summary>
        /// Builds one variant from a row, passing the owning product to the variant's constructor.
        /// DeleteVariants later reads the owner's ProductSeqID through OwnerProduct.
        /// </summary>
        static WishProductVariants GetProductVariant(DataRow dr, WishProduct product) {
            WishProductVariants variants = new WishProductVariants(product);
            if (dr["SeqID"].ToString() != null)
            {
                // SeqID is read with Convert.ToInt32 here, while the write paths bind it as Int64.
                variants.SeqID = Convert.ToInt32(dr["SeqID"]);
            }

            if (dr["VariantsID"].ToString() != null)
            {
                variants.VariantsID = dr["VariantsID"].ToString();
            }

            if (dr["SKU"].ToString() != null)
            {
                variants.SKU = dr["SKU"].ToString();
            }

            if (dr["Color"].ToString() != null)
            {
                variants.Color = dr["Color"].ToString();
            }

            if (dr["Size"].ToString() != null)
            {
                variants.Size = dr["Size"].ToString();
            }

            if (dr["Inventory"].ToString() != null)
            {
                variants.Inventory = Convert.ToInt32(dr["Inventory"]);
            }

            if (dr["Price"].ToString() != null)
            {
                variants.Price = Convert.ToDouble(dr["Price"]);
            }

            if (dr["ShippingCost"].ToString() != null)
            {
                variants.ShippingCost = Convert.ToDouble(dr["ShippingCost"]);
            }

            if (dr["Msrp"].ToString() != null && dr["Msrp"]!=DBNull.Value)
            {
                variants.Msrp = Convert.ToDouble(dr["Msrp"]);
            }

            // Like the product flags, each variant flag is set only from a non-NULL column.
            if (dr["Enabled"] != DBNull.Value)
            {
                variants.Enabled = Convert.ToBoolean(dr["Enabled"]);
            }

            if (dr["ShippingMaxTime"].ToString() != null)
            {
                variants.ShippingMaxTime = Convert.ToInt32(dr["ShippingMaxTime"]);
            }

            if (dr["ShippingMinTime"].ToString() != null)
            {
                variants.ShippingMinTime = Convert.ToInt32(dr["ShippingMinTime"]);
            }

            #region 变种本地属性

            if (dr["IsUpdateImage"] != DBNull.Value)
            {
                variants.IsUpdateImage = Convert.ToBoolean(dr["IsUpdateImage"]);
            }

            if (dr["IsUpdateVariants"] != DBNull.Value)
            {
                variants.IsUpdateVariants = Convert.ToBoolean(dr["IsUpdateVariants"]);
            }

            if (!string.IsNullOrWhiteSpace(dr["MainImage"].ToString()) && dr["MainImage"] != DBNull.Value)
            {
                // The variant image is rebuilt as a ProductImageModel holding only the URI, unlike
                // the product image, which goes through WishProductImage.Create.
                variants.MainImage = new ProductImageModel { ImageUri = dr["MainImage"].ToString() };
            }

            if (!string.IsNullOrWhiteSpace(dr["VariantsErrorMessage"].ToString()) && dr["VariantsErrorMessage"] != DBNull.Value)
            {
                variants.VariantsErrorMessage = dr["VariantsErrorMessage"].ToString();
            }

            #endregion
            return variants;
        }
        #endregion

        #region 产品批量更新
     
        /// <summary>
        /// Overwrites one product row and rewrites its variants in a single transaction, and
        /// returns true on success. It uses the static overload's default flag (false), which
        /// deletes every stored variant of the product and inserts the current Variants as new rows
        /// with new SeqIDs.
        /// </summary>
        public bool UpdateProduct(WishProduct product)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        UpdateProduct(product, transaction);
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally {
                        conn.Close();
                    }
                }
            }
        }

    

        /// <summary>
        /// Writes the product row with REPLACE, including its SeqID. SQLite's REPLACE removes a row
        /// that clashes on a unique or primary key before inserting, so an existing product is
        /// overwritten in place. With isDeleteVariants true, each variant is replaced keeping its
        /// own SeqID. With false, all stored variants are deleted and the current ones inserted
        /// fresh. product.Variants must not be null.
        /// </summary>
        static void UpdateProduct(WishProduct product, SQLiteTransaction transaction,bool isDeleteVariants=false)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // SeqID is written explicitly, unlike in SaveProductData, so the row keeps the id
                // that variants and later lookups reference.
                sbSql.Append("replace into WishProduct(");
                sbSql.Append("SeqID,ProductID,ShopSeqID,ShopName,Name,Description,ParentSku,NumSold,NumSaves,Tags,Brand,LandingPageUrl,UPC,IsUpdateMainImage,MainImage,IsUpdateExtraImage,ExtraImage,ProductLocaStatus,IsEnable,IsUpdateImage,LocaUpdateTime,PrdocutErrorMessage,ReviewStatus");
                sbSql.Append(") values(");
                sbSql.Append("@SeqID,@ProductID,@ShopSeqID,@ShopName,@Name,@Description,@ParentSku,@NumSold,@NumSaves,@Tags,@Brand,@LandingPageUrl,@UPC,@IsUpdateMainImage,@MainImage,@IsUpdateExtraImage,@ExtraImage,@ProductLocaStatus,@IsEnable,@IsUpdateImage,@LocaUpdateTime,@PrdocutErrorMessage,@ReviewStatus");
                sbSql.Append(");");
                SQLiteParameter[] pars = new SQLiteParameter[] 
                { 
                    new SQLiteParameter("@SeqID", DbType.Int64){Value=product.ProductSeqID},
                    new SQLiteParameter("@ProductID", DbType.String,50){Value=product.ProductID},
                    new SQLiteParameter("@ShopSeqID", DbType.Int32){Value=product.Shop==null?0:product.Shop.ShopSeqID},
                    new SQLiteParameter("@ShopName", DbType.String,100){Value=product.Shop==null?string.Empty:product.Shop.ShopName},
                    new SQLiteParameter("@Name", DbType.String,400){Value=product.Name},
                    new SQLiteParameter("@Description", DbType.String,4000){Value=product.Description},
                    new SQLiteParameter("@ParentSku", DbType.String,300){Value=product.ParentSku},
                    new SQLiteParameter("@NumSold", DbType.Int32){Value=product.NumSold},
                    new SQLiteParameter("@NumSaves", DbType.Int32){Value=product.NumSaves},
                    new SQLiteParameter("@Tags", DbType.String,2000){Value=product.Tags},
                    new SQLiteParameter("@Brand", DbType.String,200){Value=product.Brand},
                    new SQLiteParameter("@LandingPageUrl", DbType.String,500){Value=product.LandingPageUrl},
                    new SQLiteParameter("@UPC", DbType.String,100){Value=product.UPC},
                    new SQLiteParameter("@IsUpdateMainImage", DbType.Boolean){Value=product.IsUpdateMainImage},
                    new SQLiteParameter("@MainImage", DbType.String,300){Value=product.MainImage?.ImageUri},
                    new SQLiteParameter("@IsUpdateExtraImage", DbType.Boolean){Value=product.IsUpdateExtraImage},
                    new SQLiteParameter("@ExtraImage", DbType.String,5000){Value=product.ExtraImage == null ? null : string.Join("|", product.ExtraImage.Select(i => i.ImageUri))},
                    new SQLiteParameter("@ProductLocaStatus", DbType.String,20){Value=product.ProductLocaStatus},
                    new SQLiteParameter("@IsEnable", DbType.Boolean){Value=product.IsEnable},
                    new SQLiteParameter("@IsUpdateImage", DbType.Boolean){Value=product.IsUpdateImage},
                    new SQLiteParameter("@LocaUpdateTime", DbType.DateTime){Value=product.LocaUpdateTime},
                    new SQLiteParameter("@PrdocutErrorMessage", DbType.String,1000){Value=product.ProductErrorMessage},
                    new SQLiteParameter("@ReviewStatus", DbType.String,20){Value=product.ReviewStatus},
                };

                using (SQLiteCommand cmd = new SQLiteCommand(sbSql.ToString(), transaction.Connection,transaction))
                {
                    cmd.CommandType = CommandType.Text;
                    Helper.AddParameter(cmd, pars);
                    cmd.ExecuteNonQuery();

                    // The replace path keeps each variant's SeqID. Variant rows for this product
                    // that are no longer in product.Variants stay in the table.
                    if (isDeleteVariants)
                    {
                        foreach (var variants in product.Variants)
                        {
                            ReplaceProductVariants(variants, product.ProductSeqID, transaction);
                        }
                    }
                    else {
                        // isOnlyVariants true removes only the variant rows; the product row just
                        // written stays. The inserts that follow give each variant a new SeqID,
                        // and those ids are not copied back to the objects.
                        deleteProduct(product, transaction, true);
                        foreach (var variants in product.Variants)
                        {
                            SaveProductVariants(variants, product.ProductSeqID, transaction);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
        #region 批量删除产品
        /// <summary>
        /// 批量删除产品
        /// </summary>
        /// <param name="products">要删除产品集合</param>
        public void DeleteProduct(WishProduct[] products)
        {
            // All products are deleted in one transaction, so a failure on any of them leaves
            // every product in place.
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (WishProduct prd in products)
                        {
                            // For each product, its variant rows go first and then its product
                            // row, both keyed on ProductSeqID.
                            deleteProduct(prd,transaction);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally { 
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a product's variant rows and, unless isOnlyVariants is true, the product row
        /// itself. Both statements run as one command text on the caller's transaction.
        /// UpdateProduct calls it with true to clear variants before reinserting them.
        /// </summary>
        static void deleteProduct(WishProduct product, SQLiteTransaction transaction, bool isOnlyVariants = false)
        {
            StringBuilder sbSql = new StringBuilder();
            // ProductSeqID is a number formatted straight into the SQL text; no parameters are
            // used here.
            sbSql.AppendFormat("delete from WishProductVariants where ProductSeqID={0};", product.ProductSeqID);
            if (!isOnlyVariants)
            {
                sbSql.AppendFormat("delete from WishProduct where SeqID={0};", product.ProductSeqID);
            }
            using (SQLiteCommand cmd = new SQLiteCommand(sbSql.ToString(), transaction.Connection, transaction))
            {
                cmd.CommandType = CommandType.Text;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除变种
        /// </summary>
        /// <param name="variants"></param>
        public void DeleteVariants(WishProductVariants variants)
        {
            // Removes a single variant with one statement on its own connection; no transaction is
            // opened because only one row is affected.
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        // The row must match both the variant's SeqID and its owner's
                        // ProductSeqID, so OwnerProduct must be set. A variant built by
                        // GetProductVariant has it passed to its constructor.
                        string sql = string.Format("delete from WishProductVariants where SeqID={0} and ProductSeqID={1}", variants.SeqID, variants.OwnerProduct.ProductSeqID);
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally {
                    conn.Close();
                }
            }
        }



        #endregion
        #region 本地产品更新时间
        /// <summary>
        /// Stamps the product with the current local time and writes that same value to its row, so
        /// the object and the database agree. It runs on the caller's transaction and does not
        /// commit.
        /// </summary>
        private void ProductLoadTimeUpdate(WishProduct product, SQLiteTransaction transaction)
        {
            product.LocaUpdateTime = DateTime.Now;
            string sql = string.Format("update WishProduct set LocaUpdateTime=@LocaUpdateTime where SeqID={0}", product.ProductSeqID);
            SQLiteParameter[] pars = new SQLiteParameter[]
            {
                new SQLiteParameter("@LocaUpdateTime", DbType.DateTime){Value=product.LocaUpdateTime},
            };
            using (SQLiteCommand cmd = new SQLiteCommand(sql, transaction.Connection, transaction))
            {
                cmd.CommandType = CommandType.Text;
                Helper.AddParameter(cmd, pars);
                cmd.ExecuteNonQuery();
            }
        }
        #endregion

        #region 产品使用状态设置
        /// <summary>
        /// Sets the product row's IsEnable flag and update time, then sets the same Enabled value
        /// on each of its variants, all in one transaction. The variants are updated only if the
        /// product update matched a row.
        /// </summary>
        public void ProductEnableOrDisable(WishProduct product, bool isEnable)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // One timestamp is taken so the row and the in-memory product get exactly
                        // the same value.
                        DateTime dt = DateTime.Now;
                        string sql = "update WishProduct set IsEnable=@IsEnable,LocaUpdateTime=@LocaUpdateTime where SeqID=@SeqID;";
                        SQLiteParameter[] pars = new SQLiteParameter[] 
                        {
                            new SQLiteParameter("@IsEnable", DbType.Boolean){Value=isEnable},
                            new SQLiteParameter("@LocaUpdateTime", DbType.DateTime){Value=dt},
                            new SQLiteParameter("@SeqID", DbType.Int64){Value=product.ProductSeqID},
                        };
                        int result = 0;
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, transaction.Connection,transaction))
                        {
                            cmd.CommandType = CommandType.Text;
                            Helper.AddParameter(cmd, pars);
                            result = cmd.ExecuteNonQuery();
                        }
                        // A result of 0 means no row has this SeqID: the variants are not touched,
                        // the object's time is not changed, and the commit still runs with nothing
                        // to save.
                        if (result > 0)
                        {
                            product.LocaUpdateTime = dt;
                            foreach (var variants in product.Variants)
                            {
                                // Each variant is updated by its own SeqID, so product.Variants
                                // must be non-null and hold variants that already have ids.
                                UpdateVariantsIsEnable(variants, isEnable, transaction);
                            }
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally { 
                        conn.Close();
                    }
                }
            }
        }


        /// <summary>
        /// Changes one variant's Enabled flag in its own transaction; the parent product's row and
        /// update time are left as they are.
        /// </summary>
        public void VariantsEnableOrDisable(WishProductVariants variants, bool isEnable)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        UpdateVariantsIsEnable(variants, isEnable, transaction);
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally {
                        conn.Close();
                    }
                }
            }
        }



       /// <summary>
       /// Updates the Enabled column of the variant row with this SeqID on the caller's
       /// transaction; a SeqID with no row changes nothing and raises no error.
       /// </summary>
       static void UpdateVariantsIsEnable(WishProductVariants variants, bool isEnable, SQLiteTransaction transaction)
        {
            string sql = "update WishProductVariants set Enabled=@Enabled where SeqID=@SeqID;";
            SQLiteParameter[] pars = new SQLiteParameter[] 
            {
                new SQLiteParameter("@Enabled", DbType.Boolean){Value=isEnable},
                new SQLiteParameter("@SeqID", DbType.Int64){Value=variants.SeqID},
            };
            using (SQLiteCommand cmd = new SQLiteCommand(sql, transaction.Connection, transaction))
            {
                cmd.CommandType = CommandType.Text;
                Helper.AddParameter(cmd, pars);
                cmd.ExecuteNonQuery();
            }
        }



        #endregion

        #region 批量更新

        /// <summary>
        /// 批量更新,保存产品数据
        /// </summary>
        /// <param name="products"></param>
        public void SaveProducts(WishProduct[] products)
        {
            // Inserts all products as new rows in one transaction. Each product gets its new SeqID
            // written back, and a failure on any of them undoes them all.
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (WishProduct wp in products)
                        {
                            // SaveProductData always inserts, so passing a product that is already
                            // stored creates a second row with a new SeqID.
                            SaveProductData(wp, transaction);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally { 
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 批量更新
        /// </summary>
        public void BatchDeleteAndSave(WishProduct[] delProducts, WishProduct[] saveProducts)
        {
            // Inserts saveProducts and deletes delProducts as one all-or-nothing unit.
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // Inserts run before deletes; each saved product receives its new SeqID
                        // before any delete is issued.
                        foreach (WishProduct wp in saveProducts)
                        {
                            SaveProductData(wp, transaction);
                        }
                        // Deletes are keyed on each product's ProductSeqID, removing its variant
                        // rows and then its product row.
                        foreach (WishProduct wp in delProducts)
                        {
                            deleteProduct(wp, transaction);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 更新产品,(产品可能有变动,变种也有可能有变动,用replace来更新)
        /// </summary>
        /// <param name="products"></param>
        public void UpdateProducts(WishProduct[] products)
        {
            // Overwrites existing products and their variants by SeqID in one transaction, using
            // the replace path for variants, which keeps their existing SeqIDs.
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (WishProduct wp in products)
                        {
                            // Passing true selects ReplaceProductVariants, so variant ids stay
                            // stable. Stored variants missing from wp.Variants are not removed.
                            UpdateProduct(wp, transaction, true);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        throw ex;
                    }
                    finally { 
                        conn.Close();
                    }
                }
            }
        }




        /// <summary>
        /// Writes one variant with REPLACE and its existing SeqID, so a stored row with that id is
        /// overwritten in place instead of a duplicate being added. productSeqID is written as the
        /// owner, so this can also move a variant to another product.
        /// </summary>
        static void ReplaceProductVariants(WishProductVariants variants, long productSeqID, SQLiteTransaction transaction)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.Append("replace into WishProductVariants(");
                sbSql.Append("SeqID,ProductSeqID,VariantsID,SKU,Color,Size,Inventory,Price,ShippingCost,Msrp,Enabled,ShippingMaxTime,ShippingMinTime,IsUpdateImage,IsUpdateVariants,MainImage,VariantsErrorMessage");
                sbSql.Append(") values(");
                sbSql.Append("@SeqID,@ProductSeqID,@VariantsID,@SKU,@Color,@Size,@Inventory,@Price,@ShippingCost,@Msrp,@Enabled,@ShippingMaxTime,@ShippingMinTime,@IsUpdateImage,@IsUpdateVariants,@MainImage,@VariantsErrorMessage");
                sbSql.Append(");");
                SQLiteParameter[] pars = new SQLiteParameter[] 
                {
                    new SQLiteParameter("@SeqID", DbType.Int64){Value=variants.SeqID},
                    new SQLiteParameter("@ProductSeqID", DbType.Int64){Value=productSeqID},
                    new SQLiteParameter("@VariantsID", DbType.String,100){Value=variants.VariantsID},
                    new SQLiteParameter("@SKU", DbType.String,100){Value=variants.SKU},
                    new SQLiteParameter("@Color", DbType.String,100){Value=variants.Color},
                    new SQLiteParameter("@Size", DbType.String,100){Value=variants.Size},
                    new SQLiteParameter("@Inventory", DbType.Int32){Value=variants.Inventory},
                    new SQLiteParameter("@Price", DbType.Double){Value=variants.Price},
                    new SQLiteParameter("@ShippingCost", DbType.Double){Value=variants.ShippingCost},
                    new SQLiteParameter("@Msrp", DbType.Double){Value=variants.Msrp},
                    new SQLiteParameter("@Enabled", DbType.Boolean){Value=variants.Enabled},
                    new SQLiteParameter("@ShippingMaxTime", DbType.Int32){Value=variants.ShippingMaxTime},
                    new SQLiteParameter("@ShippingMinTime", DbType.Int32){Value=variants.ShippingMinTime},
                    new SQLiteParameter("@IsUpdateImage", DbType.Boolean){Value=variants.IsUpdateImage},
                    new SQLiteParameter("@IsUpdateVariants", DbType.Boolean){Value=variants.IsUpdateVariants},
                    new SQLiteParameter("@MainImage", DbType.String,400){Value=variants.MainImage?.ImageUri},
                    new SQLiteParameter("@VariantsErrorMessage", DbType.String,1000){Value=variants.VariantsErrorMessage},
                };
                using (SQLiteCommand cmd = new SQLiteCommand(sbSql.ToString(), transaction.Connection, transaction))
                {
                    cmd.CommandType = CommandType.Text;
                    Helper.AddParameter(cmd, pars);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 报关逻辑操作

        /// <summary>
        /// Reads name, image, SKU and declaration values for the given SKUs, one entry per matching
        /// variant row. The reader columns are taken by position, in the order of the select list
        /// built by GetDeclareSqlString.
        /// </summary>
        public List<ProductDeclare> LoadProductDeclare(List<string> listSku)
        {
            List<ProductDeclare> resultData = new List<ProductDeclare>();
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        // The SQL text comes from GetDeclareSqlString, which places the quoted
                        // SKUs directly into the statement.
                        cmd.CommandText = GetDeclareSqlString(listSku);
                        SQLiteDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            ProductDeclare proDeclare = new ProductDeclare();
                            // Indexes 0 to 9 are product Name, product MainImage, SKU,
                            // DeclareCost, DeclarePrice, DeclareWeight, DeclareTradeName,
                            // DeclareTradeNameCN, DeclareRemark and ProductID. Changing the select
                            // list means changing these indexes.
                            proDeclare.Name = reader[0].ToString();
                            proDeclare.MainImage = reader[1].ToString();
                            proDeclare.SKU = reader[2].ToString();
                            proDeclare.DeclareTradeName = reader[6].ToString();
                            proDeclare.DeclareTradeNameCN = reader[7].ToString();
                            proDeclare.DeclareRemark = reader[8].ToString();
                            // A NULL declaration number reads as an empty string and becomes 0.
                            // For example, a NULL DeclareCost gives 0.0, while a stored 12.5 gives
                            // 12.5.
                            proDeclare.DeclareCost = Convert.ToDouble(reader[3].ToString()=="" ? "0":reader[3].ToString());
                            proDeclare.DeclarePrice = Convert.ToDouble(reader[4].ToString() == "" ? "0" : reader[4].ToString());
                            proDeclare.DeclareWeight = Convert.ToDouble(reader[5].ToString() == "" ? "0" : reader[5].ToString());
                            // ProductUri is a Wish product page address built from the product's
                            // ProductID.
                            proDeclare.ProductUri = string.Format("https://wish.com/c/{0}", reader[9].ToString());
                            resultData.Add(proDeclare);
                        }
                        cmd.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
            return resultData;
        }

        /// <summary>
        /// Writes declaration values onto every variant row whose SKU matches, for each item, in
        /// one transaction. If anything throws, the whole batch is rolled back and the exception is
        /// not passed on, so the caller gets no error.
        /// </summary>
        public void SaveProductDeclare(ProductDeclare[] datas)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                conn.Open();
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    // One command is reused for all items; only its parameter values change on
                    // each pass.
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        try
                        {
                            string sqlvar = "update WishProductVariants set DeclareCost=@DeclareCost,DeclarePrice=@DeclarePrice,DeclareWeight=@DeclareWeight,DeclareTradeName=@DeclareTradeName,DeclareTradeNameCN=@DeclareTradeNameCN,DeclareRemark=@DeclareRemark where SKU = @SKU;";
                            cmd.CommandText = sqlvar;
                            foreach (var item in datas)
                            {
                                // Clearing the parameters first stops the previous item's
                                // parameters from piling up on the reused command.
                                cmd.Parameters.Clear();
                                // A null DeclareCost is stored as NULL, while null DeclarePrice
                                // and DeclareWeight are stored as 0. Null text fields and a null
                                // SKU become empty strings, and an empty SKU matches only variants
                                // whose SKU is empty.
                                SQLiteParameter[] pars = new SQLiteParameter[]
                                {
                                    new SQLiteParameter("@DeclareCost", DbType.Double){Value=(object)item.DeclareCost ?? DBNull.Value},
                                    new SQLiteParameter("@DeclarePrice", DbType.Double){Value=item.DeclarePrice == null ? 0 : item.DeclarePrice},
                                    new SQLiteParameter("@DeclareWeight", DbType.Double){Value=item.DeclareWeight == null ? 0 : item.DeclareWeight},
                                    new SQLiteParameter("@DeclareTradeName", DbType.String){Value=item.DeclareTradeName ?? string.Empty},
                                    new SQLiteParameter("@DeclareTradeNameCN", DbType.String){Value=item.DeclareTradeNameCN ?? string.Empty},
                                    new SQLiteParameter("@DeclareRemark", DbType.String){Value=item.DeclareRemark ?? string.Empty},
                                    new SQLiteParameter("@SKU", DbType.String){Value=item.SKU ?? string.Empty},
                                };
                                Helper.AddParameter(cmd, pars);
                                cmd.ExecuteNonQuery();
                            }
                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first declaration row for one SKU, or null when none matches.
        /// </summary>
        public ProductDeclare GetProductDeclareBySku(string sku)
        {
            return LoadProductDeclare(new List<string> { sku }).FirstOrDefault();
        }

        /// <summary>
        /// Builds the declaration query for a list of SKUs. Blank SKUs are skipped, each remaining
        /// one is single-quoted with embedded quotes doubled, and the trailing comma is removed.
        /// For example, ["A1", "O'K", ""] produces the condition in ('A1','O''K').
        /// </summary>
        public string GetDeclareSqlString(List<string> listSku)
        {
            string sqlstringFist = string.Empty;
            string sqlstringLast = string.Empty;

            // The WHERE clause filters on the variant's SKU, so only products that have a variant
            // with one of the SKUs produce rows, even though the join is a left join.
            sqlstringFist = "select product.Name,product.MainImage,sku.[SKU],sku.[DeclareCost],sku.[DeclarePrice],sku.[DeclareWeight],sku.[DeclareTradeName],sku.[DeclareTradeNameCN],sku.[DeclareRemark],product.[ProductID] from WishProduct product left join WishProductVariants sku on product.[SeqID] = sku.[ProductSeqID] where sku.[SKU] in (";
            foreach (string sku in listSku)
            {
                if (!string.IsNullOrWhiteSpace(sku))
                {
                    // Doubling each single quote keeps a SKU such as O'K inside its string literal
                    // as 'O''K'.
                    sqlstringLast = sqlstringLast + "'" + sku.Replace("'", "''") + "',";
                }
            }
            // The last character of the built list is the trailing comma, which is dropped before
            // the closing bracket is added. With no usable SKUs the condition is an empty in ().
            sqlstringFist += (sqlstringLast.Length > 0 ? sqlstringLast.Remove(sqlstringLast.Count() - 1, 1) : string.Empty) +")";
           
            return sqlstringFist;
        }

        #endregion
    }
}
