/*
 * Stores product listings captured from online marketplaces in a local SQLite database file, and
 * reads them back for a product list and for import into shops. Saving goes through
 * CaptureProductManipulateType. It looks a product up by product ID and capture type, inserts or
 * updates the CaptureProduct row, then rewrites the dependent property, SKU, capture-time and
 * filter rows inside one transaction, all keyed by the product's local ID. Reads either build
 * summary rows via GetListProducts, whose where clause GetWhereSqlStr assembles, or rebuild a full
 * product object via GetCaptureProductByProductLocalId. ConnectionSqlite creates the database file
 * and tables on demand, and string arrays are flattened to ';'-terminated text on write and split
 * back on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.IO;
using System.Collections.ObjectModel;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.Entity;
using System.Reflection;
using GTA.Collect.Model;
using System.Text.RegularExpressions;
using System.Data;
using System.Windows.Controls;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// Most methods open and close their own connection from the static connection string. The
    /// per-table Sql* helpers instead run on the connection of the transaction they are handed, so
    /// they only work inside a caller that has already opened one. The only instance state is the
    /// shop last passed to LoadProductData.
    /// </summary>
    public class ProductDAL
    {
        /// <summary>
        /// 基础sql查询语句
        /// </summary>
        private static readonly string _selectSqlString = "select pro.[ProductLocalID],pro.CaptureType,pro.Subject,pro.ProductImg,pro.ProductPrice,pro.CaptureUrl,times.LastTimeCapture from captureProduct pro left join CaptureTime times on pro.ProductLocalId = times.productLocalID";

        /// <summary>
        /// 当前Db文件
        /// </summary>
        private static readonly string _dbFileName = Path.Combine(AppUtility.DataPath, "CaptureProduct.db");
        /// <summary>
        /// 连接字符串
        /// </summary>
        private static readonly string _connectionString = "Data Source=" + _dbFileName + "; Version=3;";

        /// <summary>
        /// 当前ShopId
        /// </summary>
        private OnlineShop _currentShop;

        /// <summary>
        /// Assigned by LoadProductData; AddProductToAliShop, GetListProducts and
        /// GetProductDataListDAL take the shop as a parameter rather than reading this property.
        /// </summary>
        public  OnlineShop CurrentShop
        {
            get { return _currentShop; }
            set { _currentShop = value; }
        }

        /// <summary>
        /// 加载商品报表记录(ShopId)
        /// </summary>
        /// <param name="_currentShop">当前ShopId</param>
        /// <returns>以集合的方式返回报表记录</returns>
        public ObservableCollection<ListProducts> LoadProductData(OnlineShop _currentShop)
        {
            // Remembers the shop before querying, so CurrentShop reflects the most recent list
            // load.
            CurrentShop = _currentShop;
            // No filter is applied, so every captured product is listed, most recently captured
            // first. Because of the left join, products without a CaptureTime row still appear
            // with an empty capture time, and SQLite sorts their NULL times last in descending
            // order.
            return GetListProducts(_selectSqlString + " Order by times.[LastTimeCapture] desc", _currentShop);               
        }

        /// <summary>
        /// 导入商品
        /// </summary>
        /// <param name="product">采集到的商品</param>     
        /// <param name="CurrentShop">当前shop</param>  
        public void AddProductToAliShop(CaptureProduct product, OnlineShop CurrentShop)
        {
            // Records in the local ImportShop table that this product was imported into the given
            // shop. The delete-then-insert pair leaves a single row per product and shop from this
            // method, with importTime set to the current local time.
            using (SQLiteConnection _sqlConn = new SQLiteConnection(_connectionString))
            {
                _sqlConn.Open();
                try
                {
                    // Clears any earlier record for this product and shop so the insert below
                    // replaces it instead of adding a second row.
                    using (SQLiteCommand _command = new SQLiteCommand(string.Format("delete from ImportShop where ProductLocalId = {0} and shopId = {1}", product.ProductLocalId, CurrentShop.ShopId), _sqlConn))
                    {
                        _command.ExecuteNonQuery();
                        // The same command object is reused: parameters are attached only after
                        // the delete has run, and then the command text is swapped to the insert
                        // statement.
                        _command.Parameters.AddRange(new SQLiteParameter[] {
                        new SQLiteParameter("@ProductLocalId",DbType.Int32){ Value=product.ProductLocalId},
                        new SQLiteParameter("@shopId",DbType.Int32){ Value=CurrentShop.ShopId},
                        new SQLiteParameter("@shopname",DbType.String){ Value=CurrentShop.Nickname},
                        new SQLiteParameter("@shopType",DbType.Int32){ Value=(byte)CurrentShop.ShopType},
                        new SQLiteParameter("@importTime", DbType.DateTime){Value=System.DateTime.Now}
                        });
                        // InsertImportShop names exactly the five parameters added above.
                        _command.CommandText = InsertImportShop();
                        _command.ExecuteNonQuery();
                        _command.Dispose();
                    }
                    
                }
                catch
                {

                }
                finally { _sqlConn.Close(); }
            }           
        }

        /// <summary>
        /// 获取当前商铺中商品本地Id的最大值
        /// </summary>
        /// <param name="CurrentShop">当前操作的商铺</param>
        /// <returns>该商铺的商品的最大LocalId值</returns>
        public int GetMaxProductLocalId(OnlineShop CurrentShop)
        {
            // Reads from the shop's own product database, through its ProductConnectionString and
            // the ALI_PRODUCT table, not from the capture database used by the rest of this class.
            using (SQLiteConnection _sqlConn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                _sqlConn.Open();
                try
                {
                    using (SQLiteCommand _command = new SQLiteCommand("select MAX(PRO_LOCAL_ID) from ALI_PRODUCT", _sqlConn))
                    {
                        // MAX over an empty table yields NULL, which arrives as DBNull, so a shop
                        // with no products gives 0. Otherwise the value is parsed from its text; a
                        // stored maximum of 57 returns 57.
                        object obj = _command.ExecuteScalar();
                        if (obj != null && obj != DBNull.Value)
                        {
                            return int.Parse(obj.ToString());
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
                finally { _sqlConn.Close(); }
            }
        }

        /// <summary>
        /// 查询符合条件的商品(从"采集"中获取)
        /// </summary>
        /// <param name="platform">采集平台类型(1为淘宝2为阿里巴巴国际站)</param>
        /// <param name="searchWords">模糊查询文本(数据库中Subject,ProductLocalID的逗号分割文本)</param>
        /// <param name="productId">采集的productId</param>
        /// <param name="currentShop">当前操作的店铺</param>
        /// <returns>productData集合</returns>
        public ObservableCollection<ListProducts> GetProductDataListDAL(string platform, string searchWords, string productId,OnlineShop currentShop)
        {
            // The fragment is appended directly after the join in the base select. When no filter
            // is given it is empty, and every captured product is returned in table order.
            string _whereSqlStr = GetWhereSqlStr(platform, searchWords, productId);
            return GetListProducts(_selectSqlString + _whereSqlStr, currentShop);
        }

        /// <summary>
        /// 得到查询的拼接字符串
        /// </summary>
        /// <param name="platform">平台</param>
        /// <param name="searchWords">指定查询的产品</param>
        /// <param name="productID">产品的ID</param>
        /// <returns></returns>
        public string GetWhereSqlStr(string platform, string searchWords, string productID)
        {
            // Builds a where fragment from the platform, comma-separated search terms and product
            // ID. exist records whether a platform or search clause was added, and only then is "
            // where " prefixed.
            string _whereSql = "";
            bool exist = false;

            //拼接平台条件
            if (platform == "0")
                platform = null;
            // A platform of "0" means no platform filter.
            if (platform != null)
            {
                // The value is compared as a quoted literal with single quotes doubled, so a'b
                // becomes 'a''b'.
                _whereSql = _whereSql + " and pro.CaptureType = '" + platform.Replace("'", "''") + "'";
                exist = true;
            }

            //拼接商品名称或本地ID条件
            if (searchWords != null && searchWords != "")
            {
                // Terms are split on commas and trimmed. Any term in which the regex finds a digit
                // anywhere, such as "42" or "abc1", is compared with ProductLocalID; all other
                // terms are compared with Subject. Every term is joined with or.
                string[] strArray = searchWords.Split(',');
                Regex reg = new Regex(@"\d+");
                foreach (string str in strArray)
                {
                    if (reg.IsMatch(str.Trim()))
                        _whereSql = _whereSql + " or pro.ProductLocalID = '" + str.Trim().Replace("'", "''") + "'";
                    else
                        _whereSql = _whereSql + " or pro.Subject = '" + str.Trim().Replace("'", "''") + "'";

                }
                // Each term added a leading connective, so Remove(1, 3) deletes the three
                // characters after the first space. For searchWords "42,shoes" and no platform, "
                // or pro.ProductLocalID = '42' or pro.Subject = 'shoes'" becomes "
                // pro.ProductLocalID = '42' or pro.Subject = 'shoes'". When a platform clause
                // comes first, the three characters removed are its "and" instead.
                _whereSql = _whereSql.Remove(1, 3);
                exist = true;
            }

            //拼接产品ID
            if (productID != null)
            {
                // Appended with and after whatever clauses already exist, and quoted the same way
                // as the other values.
                _whereSql = _whereSql + " and pro.ProductID ='" + productID.Replace("'", "''") + "'";
            }

            //验证有没有查询条件
            if (exist)
                _whereSql = " where " + _whereSql;

            // Collapses the " where " prefix followed by a leading " and". With platform "1"
            // alone, " where  and pro.CaptureType = '1'" is rewritten to " where  pro.CaptureType
            // = '1'"; the extra spaces are harmless in SQL.
            if (_whereSql.Contains("where"))
            {
                Regex reg = new Regex(@"where\s*and");
                _whereSql = reg.Replace(_whereSql, "where ");
            }
            return _whereSql;
        }

        /// <summary>
        /// 将数据记录对象转换成商品实体
        /// </summary>
        /// <param name="listProducts"></param>
        /// <returns></returns>
        public List<CaptureProduct> GetCaptureProductEntityByListProduct(List<ListProducts> listProducts)
        {
            // Loads each listed product in full, keeping input order. Every item costs its own
            // connection and several queries, and an entry is null where that product's load
            // threw.
            List<CaptureProduct> productList = new List<CaptureProduct>();
            foreach (var item in listProducts)
            {
                productList.Add(GetCaptureProductByProductLocalId(item.ProductLocalId));
            }
            return productList;
        }


        /// <summary>
        /// 根据产品本地ID获取产品的导入信息
        /// </summary>
        public List<ImportShop> GetImportShopRecordByLocalId(long localId)
        {
            // Returns every import record for the local ID across all shops, or an empty list if
            // there are none. Callers filter by shop themselves, as GetListProducts does by
            // ShopId.
            List<ImportShop> shopList = new List<ImportShop>();
            using (SQLiteConnection sqlConn = new SQLiteConnection(_connectionString))
            {
                sqlConn.Open();
                using (SQLiteCommand comm = new SQLiteCommand(string.Format("select * from ImportShop where ProductLocalId = {0}", localId), sqlConn))
                {
                    using (SQLiteDataReader reader = comm.ExecuteReader())
                    {
                        ImportShop shop;
                        while (reader.Read())
                        {
                            shop = new ImportShop();
                            // Columns are parsed from their text form, so a NULL column, whose
                            // ToString is "", makes the parse throw. Nothing here catches that.
                            shop.ProductLocalId = long.Parse(reader["ProductLocalId"].ToString()); ;
                            shop.ShopName = reader["shopname"].ToString();
                            shop.ShopType = int.Parse(reader["shopType"].ToString());
                            shop.ShopId = int.Parse(reader["ShopId"].ToString()); ;
                            // importTime is stored as a DateTime parameter by AddProductToAliShop
                            // and parsed back from its text with the current culture.
                            shop.ImportTime = DateTime.Parse(reader["importTime"].ToString());
                            shopList.Add(shop);
                        }
                    }
                }
                sqlConn.Close();        
            }
            return shopList;       
        }

        /// <summary>
        /// 获取采到的商品属性(根据ProductLocalId)
        /// </summary>
        /// <param name="localId">product本地id</param>
        /// <returns>CaptureProduct对象</returns>
        public CaptureProduct GetCaptureProductByProductLocalId(int localId)
        {
                // Returns a default-initialised object when the database can't be created, and
                // also when no CaptureProduct row matches; in that case the child queries below
                // yield empty arrays. If any query or parse throws, the method returns null.
                CaptureProduct capturePro = new CaptureProduct();
                try
                {
                    if (ConnectionSqlite())
                    {
                        using (SQLiteConnection sqlConn = new SQLiteConnection(_connectionString))
                        {
                            sqlConn.Open();
                            // ProductLocalId is the table's primary key, so the loop reads at most
                            // one row.
                            using (SQLiteCommand CaptureProductComm = new SQLiteCommand(string.Format("select * from CaptureProduct where ProductLocalId ={0}", localId).ToString(), sqlConn))
                            {
                                using (SQLiteDataReader reader = CaptureProductComm.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        capturePro.ProductID = reader["ProductID"].ToString();
                                        capturePro.ProductLocalId = int.Parse(reader["ProductLocalId"].ToString());
                                        capturePro.CaptureUrl = reader["CaptureUrl"].ToString();
                                        // CaptureType is stored as an integer and mapped back
                                        // through GetCaptureType.
                                        capturePro.CaptureUrlType = GetCaptureType(reader["CaptureType"].ToString());
                                        capturePro.Subject = reader["Subject"].ToString();
                                        // An empty CategoryId column makes long.Parse throw, which
                                        // sends the whole load to the catch and a null result.
                                        capturePro.CategoryId = long.Parse(reader["CategoryId"].ToString());
                                        capturePro.CategoryName = reader["CategoryName"].ToString();
                                        capturePro.ProductDeteil = reader["ProductDeteil"].ToString();
                                        // DeteilImage was written comma-joined without a trailing
                                        // comma. An empty value splits to a one-element array
                                        // holding "", not to an empty array.
                                        capturePro.DeteilImage = reader["DeteilImage"].ToString().Split(',');
                                        capturePro.Keyword = reader["Keyword"].ToString();
                                        capturePro.Productmorekeyword1 = reader["Productmorekeyword1"].ToString();
                                        capturePro.Productmorekeyword2 = reader["Productmorekeyword2"].ToString();
                                        // ProductImg and ProductGroup are ';'-terminated text;
                                        // StringToArray drops the trailing empty piece and returns
                                        // null for an empty column.
                                        capturePro.ProductImg = StringToArray(reader["ProductImg"].ToString());
                                        capturePro.ProductUnit = reader["ProductUnit"].ToString();
                                        capturePro.ProductGroup = StringToArray(reader["ProductGroup"].ToString());
                                        // IsPackSale and IsBulk are read as text, parsed as bool
                                        // and turned into 1 or 0. The column's text must be
                                        // something bool.Parse accepts, or the load fails.
                                        capturePro.IsPackSale = int.Parse(bool.Parse(reader["IsPackSale"].ToString()) == false ? "0" : "1");
                                        capturePro.PackSaleCount = int.Parse(reader["PackSaleCount"].ToString());
                                        capturePro.PackageLength = double.Parse(reader["PackageLength"].ToString());
                                        capturePro.PackageWidth = double.Parse(reader["PackageWidth"].ToString());
                                        capturePro.PackageHeigth = double.Parse(reader["PackageHeigth"].ToString());
                                        capturePro.ProductWeight = double.Parse(reader["ProductWeight"].ToString());
                                        capturePro.IsBulk = int.Parse(bool.Parse(reader["IsBulk"].ToString()) == false ? "0" : "1");
                                        capturePro.BulkMinQuautity = int.Parse(reader["BulkMinQuautity"].ToString());
                                        capturePro.BulkDisCount = double.Parse(reader["BulkDisCount"].ToString());
                                        capturePro.ProductPrice = double.Parse(reader["ProductPrice"].ToString());
                                    }
                                }
                            }
                            // Category properties are collected in row order into
                            // CagegoryProperty.
                            string selectProductPropertySql = string.Format("select * from ProductProperty where ProductLocalId = {0}", localId);              
                            ProductProperty CagegoryProperty = null;
                            List<ProductProperty> CagegoryPropertyList = new List<ProductProperty>();
                            using (SQLiteCommand ProductPropertyComm = new SQLiteCommand(selectProductPropertySql.ToString(), sqlConn))
                            {
                                using (SQLiteDataReader reader = ProductPropertyComm.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        CagegoryProperty = new ProductProperty();
                                        // An empty PropertyId or PropertyValueId becomes 0 instead
                                        // of failing the parse, unlike the CaptureProduct columns
                                        // above.
                                        CagegoryProperty.PropertyId = string.IsNullOrWhiteSpace(reader["PropertyId"].ToString())?0:long.Parse(reader["PropertyId"].ToString());
                                        CagegoryProperty.PropertyName = reader["PropertyName"].ToString();
                                        CagegoryProperty.PropertyValueId = string.IsNullOrWhiteSpace(reader["PropertyValueId"].ToString())?0:long.Parse(reader["PropertyValueId"].ToString());
                                        CagegoryProperty.PropertyValueName = reader["PropertyValueName"].ToString();
                                        CagegoryPropertyList.Add(CagegoryProperty);
                                    }
                                }
                            }

                            capturePro.CagegoryProperty = CagegoryPropertyList.ToArray();
                            // Each SkuPriceProperty row is one price line. Its SkuLocalID keys the
                            // attribute rows in SkuProperty, which are fetched by a nested query
                            // on the same connection while the outer reader is still open.
                            using (SQLiteCommand skuPricePropertyComm = new SQLiteCommand(string.Format("select * from SkuPriceProperty where ProductLocalId ={0}", localId).ToString(), sqlConn))
                            {
                                using (SQLiteDataReader reader = skuPricePropertyComm.ExecuteReader())
                                {
                                    List<SkuPriceProperty> skuPriceProList = new List<SkuPriceProperty>();
                                    SkuPriceProperty skuPrice = null;
                                    while (reader.Read())
                                    {
                                        skuPrice = new SkuPriceProperty();
                                        skuPrice.Price = double.Parse(reader["Price"].ToString());
                                        skuPrice.StoreCode = reader["StoreCode"].ToString();
                                        // SkuLocalID is the autoincrement key created when
                                        // SqlExecutSkuPriceProperty inserted this price line.
                                        int skuLocalId = int.Parse(reader["SkuLocalID"].ToString());
                                        using (SQLiteCommand skuPropertyComm = new SQLiteCommand(string.Format("select * from SkuProperty where SkuLocalID ={0} ", skuLocalId).ToString(), sqlConn))
                                        {
                                            List<ProductProperty> skuProList = new List<ProductProperty>();
                                            ProductProperty sku = null;
                                            using (SQLiteDataReader skuReader = skuPropertyComm.ExecuteReader())
                                            {
                                                while (skuReader.Read())
                                                {
                                                    sku = new ProductProperty();
                                                    // An unparsable or empty AttrId leaves the
                                                    // property's default value instead of aborting the
                                                    // product load; AttrValueId below is handled the
                                                    // same way.
                                                    try
                                                    {
                                                        sku.PropertyId = long.Parse(skuReader["AttrId"].ToString());
                                                    }
                                                    catch (Exception)
                                                    {

                                                    }
                                                    try
                                                    {
                                                        sku.PropertyValueId = long.Parse(skuReader["AttrValueId"].ToString());
                                                    }
                                                    catch (Exception)
                                                    {

                                                    }
                                                    sku.PropertyName = skuReader["AttrName"].ToString();
                                                    sku.PropertyValueName = skuReader["AttrValueName"].ToString();
                                                    sku.AttrValueImage = skuReader["AttrValueImage"].ToString();
                                                    skuProList.Add(sku);
                                                }
                                            }
                                            // A price line with no attribute rows gets an empty
                                            // array, not null.
                                            skuPrice.SkuPropertyList = skuProList.ToArray();
                                        }
                                        skuPriceProList.Add(skuPrice);
                                    }
                                    capturePro.PriceSkuList = skuPriceProList.ToArray();
                                }
                            }

                            // Filter attributes carry only a name and a value; their ids stay at
                            // their defaults. The command gets the connection after construction
                            // because this overload takes no connection.
                            using (SQLiteCommand comm = new SQLiteCommand(string.Format("select * from CombineProperty where ProductLocalId = {0}", localId)))
                            {
                                comm.Connection = sqlConn;
                                List<ProductProperty> _list = new List<ProductProperty>();
                                ProductProperty filter;
                                using (SQLiteDataReader reader = comm.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        filter = new ProductProperty();
                                        filter.PropertyName = reader["AttrName"].ToString();
                                        filter.PropertyValueName = reader["AttrValue"].ToString();
                                        _list.Add(filter);
                                    }
                                }
                                capturePro.FilterSkuPropertys = _list.ToArray();
                            }
                            sqlConn.Close();
                        }
                    }
                    return capturePro;
                }
                catch
                {
                    return null;
                }           
        }
        

        /// <summary>
        /// 根据typeid获取平台类型
        /// </summary>
        /// <param name="typeId">平台类型的id</param>
        /// <returns>平台类型</returns>
        public PlatFormType GetCaptureType(string typeId)
        {
            // Maps the stored capture type text "1" through "6" onto platform values. Anything
            // else, including "" from a NULL column, gives PlatFormType.None.
            switch (typeId)
            {
                case "1": return PlatFormType.Taobao;
                case "2": return PlatFormType.AliExpress;
                case "3": return PlatFormType.Alibaba;
                case "4": return PlatFormType.Trade;
                case "5": return PlatFormType.Tmall;
                case "6": return PlatFormType.Yhd;
                default: return PlatFormType.None;
            }
        }

        /// <summary>
        /// 删除采集商品
        /// </summary>
        /// <param name="listProduc"></param>
        /// <returns></returns>
        public List<ListProducts> DeleteProduct(List<ListProducts> listProduc)
        {
            // Removes each listed product and its dependent rows, one transaction per product, so
            // a failure rolls back only that product. Returns the products whose delete failed;
            // the list is empty when every delete succeeded.
            List<long> skuLocalIdList = new List<long>();   //存储SkuLocalId的集合
            List<ListProducts> exProductIdList = new List<ListProducts>();    //存储删除发生异常的ProductLcoalId集合
            using (SQLiteConnection sqlConn = new SQLiteConnection(_connectionString))
            {
                sqlConn.Open();
                foreach (var item in listProduc)
                {
                    string sqloldProduct = string.Format("select * from SkuPriceProperty where ProductLocalId = {0}", item.ProductLocalId);
                    // Each product's SKU ids are read before its SkuPriceProperty rows are
                    // deleted. SkuProperty rows are linked to a product only through SkuLocalID,
                    // so they could not be found afterwards.
                    using (SQLiteTransaction tranSaction = sqlConn.BeginTransaction())
                    {
                        using (SQLiteCommand comm = new SQLiteCommand(sqloldProduct, sqlConn, tranSaction))
                        {
                            using (SQLiteDataReader reader = comm.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    skuLocalIdList.Add(long.Parse(reader["SkuLocalID"].ToString()));                              
                                }
                                // The reader is closed before the same command is reused to run
                                // the delete batch.
                                reader.Close();                             
                            }
                            StringBuilder _sb = new StringBuilder();
                            // All deletes go into one multi-statement command text, run inside
                            // this product's transaction. With ProductLocalId 7, the batch starts
                            // "delete from CaptureProduct where ProductLocalID = 7;".
                            _sb.Append("delete from CaptureProduct where ProductLocalID = " + item.ProductLocalId.ToString() + ";");
                            _sb.Append("delete from CaptureTime where ProductLocalID = " + item.ProductLocalId.ToString() + ";");
                            _sb.Append("delete from ProductProperty where ProductLocalID = " + item.ProductLocalId.ToString() + ";");
                            _sb.Append("delete from SkuPriceProperty where ProductLocalID = " + item.ProductLocalId.ToString() + ";");
                            _sb.Append("delete from ImportShop where ProductLocalID = " + item.ProductLocalId.ToString() + ";");
                            foreach (long skuLocalId in skuLocalIdList)
                            {
                                _sb.Append("delete from SkuProperty where SkuLocalId = " + skuLocalId.ToString() + ";");                             
                            }
                            try
                            {
                                comm.CommandText = _sb.ToString();
                                comm.ExecuteNonQuery();
                                tranSaction.Commit();
                            }
                            catch
                            {
                                // Rolls back only this product's deletes and records it for the
                                // caller; the loop then continues with the next product.
                                tranSaction.Rollback();
                                exProductIdList.Add(item);
                            }
                        }
                    }                  
                }
                sqlConn.Close();    
            }
            return exProductIdList;    
        }

        /// <summary>
        /// 保存捕获的产品信息
        /// </summary>
        /// <param name="captureProducts">捕获的产品</param>
        public bool CaptureProductManipulateType(CaptureProduct captureProducts)
        {
            // result starts true and is never changed, so any failure reaches the caller as the
            // exception rethrown below.
            bool result =  true;
            if (ConnectionSqlite())
            {
                using (SQLiteConnection sqlConn = new SQLiteConnection(_connectionString))
                {
                    sqlConn.Open();
                    using (SQLiteTransaction tranSaction = sqlConn.BeginTransaction())
                    {
                        using (SQLiteCommand command = new SQLiteCommand())
                        {
                            try
                            {
                                //判断本地是否有采集的商品记录,包括productId,平台
                                command.CommandText = string.Format("select * from CaptureProduct where ProductID=@ProductID and CaptureType={0} ", Convert.ToInt32(captureProducts.CaptureUrlType));
                                command.Parameters.Add(new SQLiteParameter("@ProductID", DbType.String) { Value = captureProducts.ProductID ?? "" });
                                command.Connection = sqlConn;
                                SQLiteDataReader reader = command.ExecuteReader();
                                int localId = 0; bool isOld = false;
                                while (reader.Read())
                                {
                                    localId = int.Parse(reader["ProductLocalId"].ToString());
                                    isOld = true;
                                }
                                reader.Close();

                                // Re-capture of a known product. SKU ids are gathered first, then
                                // the old ProductProperty, SkuPriceProperty and SkuProperty rows
                                // are deleted, so the inserts below replace them instead of adding
                                // to them. The CaptureProduct row is updated in place and keeps
                                // its local ID.
                                if (isOld)
                                {
                                    List<int> ls = new List<int>();
                                    string stringSql = string.Format("select * from SkuPriceproperty where ProductLocalId = {0}", localId);
                                    command.CommandText = stringSql;
                                    SQLiteDataReader reader1 = command.ExecuteReader();
                                    while (reader1.Read())
                                    {
                                        ls.Add(int.Parse(reader1["SkuLocalId"].ToString()));
                                    }
                                    reader1.Close();
                                    // With SKU ids 3 and 4, the batch ends with "delete from
                                    // SkuProperty where SkuLocalId = 3;delete from SkuProperty
                                    // where SkuLocalId = 4;".
                                    string DeleteStr = "";
                                    DeleteStr += string.Format("delete from Productproperty where ProductLocalId = {0};", localId);
                                    DeleteStr += string.Format("delete from SkuPriceProperty where ProductLocalId = {0};", localId);
                                    if (ls.Count > 0)
                                    {
                                        foreach (var item in ls)
                                        {
                                            DeleteStr += string.Format("delete from SkuProperty where SkuLocalId = {0};", item);
                                        }
                                    }
                                    command.CommandText = DeleteStr;
                                    command.ExecuteNonQuery();
                                    SqlExecuteCaptureProduct(captureProducts, tranSaction, true, localId);
                                }
                                else
                                {
                                    // New product: after the insert, the highest ProductLocalId is
                                    // read back as the new row's id. This relies on autoincrement
                                    // giving the newest row the largest id, and the read happens
                                    // on the same connection inside the same transaction.
                                    SqlExecuteCaptureProduct(captureProducts, tranSaction, false);
                                    command.CommandText = "select * from CaptureProduct order by ProductLocalId desc";
                                    SQLiteDataReader reader1 = command.ExecuteReader();
                                    while (reader1.Read())
                                    {
                                        localId = int.Parse(reader1["ProductLocalId"].ToString());
                                        break;
                                    }
                                    reader1.Close();
                                }

                                // Each of these helpers needs localId, so they must run after the
                                // CaptureProduct row exists. isOld tells the time and filter
                                // helpers whether to update or clear existing rows.
                                SqlExecutProductProperty(tranSaction, localId, captureProducts.CagegoryProperty);
                                SqlExecutSkuPriceProperty(tranSaction, localId, captureProducts.PriceSkuList);
                                SqlExecutCaptureTime(tranSaction, localId, captureProducts, isOld);
                                SqlExecutCombineProperty(tranSaction, localId, captureProducts, isOld);
                                // Nothing is visible to other connections until this commit. If an
                                // exception occurs earlier, the transaction is disposed
                                // uncommitted, which rolls back every step above.
                                tranSaction.Commit();
                                sqlConn.Close();
                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }                         
                        }
                    }
                }
            }
            return result;
        }

        #region 各个表的执行
        /// <summary>
        /// 采集商品表插入或者更新
        /// </summary>
        /// <param name="captureProducts">厂家产品对象</param>
        /// <param name="transaction">事务</param>
        /// <param name="IsExist">是否在数据库中已存在</param>
        /// <param name="localId">更新时的本地ID</param>
        public void SqlExecuteCaptureProduct(CaptureProduct captureProducts, SQLiteTransaction transaction, bool IsExist, int localId = 0)
        {
            // Builds one parameter set shared by the insert and the update. The update text keys
            // on localId and leaves ProductID and CaptureType unchanged, because together they
            // identify the product.
            using (SQLiteCommand capProCommand = new SQLiteCommand())
            {
                // Detail images are joined with commas and no trailing separator, so
                // ["a.jpg","b.jpg"] gives "a.jpg,b.jpg". A null or empty array gives "".
                string deteilImages = "";
                if (captureProducts.DeteilImage != null)
                {
                    foreach (var item in captureProducts.DeteilImage)
                    {
                        deteilImages += item + ",";
                    }
                    deteilImages = deteilImages == "" ? "" : deteilImages.Remove(deteilImages.Length - 1);
                }
                // ProductImg and ProductGroup are stored ';'-terminated via
                // GetSqlParamterValueForArray, or as NULL when empty. ProductPrice is written as
                // text with two decimals, so 12.5 becomes "12.50".
                SQLiteParameter[] captureProductParams = new SQLiteParameter[] { 
                                                     new SQLiteParameter("@ProductID",DbType.String){Value=captureProducts.ProductID},
                                                      new SQLiteParameter("@CaptureType",DbType.Int32){Value=captureProducts.CaptureUrlType},
                                                     
                                                      new SQLiteParameter("@CaptureUrl",DbType.String){Value=captureProducts.CaptureUrl},
                                                      new SQLiteParameter("@Subject",DbType.String){Value=captureProducts.Subject},
                                                      new SQLiteParameter("@CategoryId",DbType.Int32){Value=captureProducts.CategoryId},
                                                      new SQLiteParameter("@CategoryName",DbType.String){Value=captureProducts.CategoryName},
                                                      new SQLiteParameter("@ProductDeteil",DbType.String){Value=captureProducts.ProductDeteil},
                                                      new SQLiteParameter("@DeteilImage",DbType.String){Value=deteilImages},
                                                      new SQLiteParameter("@Keyword",DbType.String){Value=captureProducts.Keyword},
                                                      new SQLiteParameter("@Productmorekeyword1",DbType.String){Value=captureProducts.Productmorekeyword1},
                                                      new SQLiteParameter("@Productmorekeyword2",DbType.String){Value=captureProducts.Productmorekeyword2},
                                                      new SQLiteParameter("@ProductImg",DbType.String){Value=GetSqlParamterValueForArray(captureProducts.ProductImg)},
                                                      new SQLiteParameter("@ProductUnit",DbType.String){Value=captureProducts.ProductUnit},
                                                      new SQLiteParameter("@ProductGroup",DbType.String){Value=GetSqlParamterValueForArray(captureProducts.ProductGroup)},
                                                      new SQLiteParameter("@IsPackSale",DbType.String){Value=captureProducts.IsPackSale},
                                                      new SQLiteParameter("@PackSaleCount",DbType.Int32){Value=captureProducts.PackSaleCount},
                                                      new SQLiteParameter("@PackageLength",DbType.Double){Value=captureProducts.PackageLength},
                                                      new SQLiteParameter("@PackageWidth",DbType.Double){Value=captureProducts.PackageWidth},
                                                      new SQLiteParameter("@PackageHeigth",DbType.Double){Value=captureProducts.PackageHeigth},
                                                      new SQLiteParameter("@ProductWeight",DbType.Double){Value=captureProducts.ProductWeight},
                                                      new SQLiteParameter("@IsBulk",DbType.Boolean){Value=1},
                                                      new SQLiteParameter("@BulkMinQuautity",DbType.String){Value=captureProducts.BulkMinQuautity},
                                                      new SQLiteParameter("@BulkDisCount",DbType.Double){Value=captureProducts.BulkDisCount},
                                                      new SQLiteParameter("@ProductPrice",DbType.Double){Value=captureProducts.ProductPrice.ToString("0.00")}
                                                  };
                // The command runs on the transaction's connection, so the write belongs to the
                // caller's open transaction.
                capProCommand.Connection = transaction.Connection;
                capProCommand.Parameters.AddRange(captureProductParams);
                // IsExist chooses update over insert; localId only matters for the update.
                if (IsExist)
                {
                    capProCommand.CommandText = UpdataCaptureProduct(localId);
                }
                else
                {
                    capProCommand.CommandText = InsertCaptureProduct();
                }
                int result = capProCommand.ExecuteNonQuery();
                result.ToString();
            }
        }

        /// <summary>
        /// 普通商品属性表插入
        /// </summary>
        public void SqlExecutProductProperty(SQLiteTransaction transaction, int localId, ProductProperty[] CagegoryProperty)
        {
            // A null array writes nothing. Otherwise each element is inserted with one reused
            // parameter set: ProductLocalId stays fixed and the other four values are overwritten
            // on each pass.
            using (SQLiteCommand comm = new SQLiteCommand())
            {
                if (CagegoryProperty != null)
                {
                    comm.CommandText = InsertProductProperty();
                    comm.Parameters.Add(new SQLiteParameter("@ProductLocalId", DbType.String) { Value = localId });
                    comm.Parameters.Add(new SQLiteParameter("@PropertyId", DbType.Int64));
                    comm.Parameters.Add(new SQLiteParameter("@PropertyName", DbType.String));
                    comm.Parameters.Add(new SQLiteParameter("@PropertyValueId", DbType.Int64));
                    comm.Parameters.Add(new SQLiteParameter("@PropertyValueName", DbType.String));

                    foreach (var item in CagegoryProperty)
                    {
                        comm.Parameters["@PropertyId"].Value = item.PropertyId;
                        comm.Parameters["@PropertyName"].Value = item.PropertyName;
                        comm.Parameters["@PropertyValueId"].Value = item.PropertyValueId;
                        comm.Parameters["@PropertyValueName"].Value = item.PropertyValueName;

                        comm.Connection = transaction.Connection;
                        comm.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Sku属性明细表
        /// </summary>
        public void SqlExecutSkuPriceProperty(SQLiteTransaction transaction, int localId, SkuPriceProperty[] skuPriceProperty)
        {
            // Inserts one SkuPriceProperty row per price line, then reads that product's rows back
            // to learn the autoincrement SkuLocalIDs before inserting each line's attributes.
            long skuLocalId;
            using (SQLiteCommand skuPriceComm = new SQLiteCommand())
            {
                if (skuPriceProperty != null)
                {
                    skuPriceComm.CommandText = InsertSkuPriceProperty();
                    skuPriceComm.Parameters.Add(new SQLiteParameter("@ProductLocalId", DbType.String) { Value = localId });
                    skuPriceComm.Parameters.Add(new SQLiteParameter("@StoreCode", DbType.String));
                    skuPriceComm.Parameters.Add(new SQLiteParameter("@Price", DbType.Double));
                    foreach (var item in skuPriceProperty)
                    {
                        skuPriceComm.Parameters["@StoreCode"].Value = item.StoreCode;
                        skuPriceComm.Parameters["@Price"].Value = item.Price;
                        skuPriceComm.Connection = transaction.Connection;
                        skuPriceComm.ExecuteNonQuery();
                    }
                    skuLocalId = 0;
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.CommandText = string.Format("select * from SkuPriceProperty where ProductLocalId = {0}", localId);
                        comm.Connection = transaction.Connection;
                        SQLiteDataReader reader = comm.ExecuteReader();
                        // Rows are matched to input elements by position, so the n-th row read is
                        // paired with skuPriceProperty[n]. The rows for localId must therefore be
                        // exactly the ones just inserted, returned in insert order. The caller
                        // deletes older rows first when re-capturing so that this holds.
                        int index = 0;
                        while (reader.Read())
                        {
                            skuLocalId = long.Parse(reader["SkuLocalID"].ToString());
                            // The attribute rows are inserted while this reader is still open on
                            // the same connection.
                            SqlExecutSkuProperty(transaction, skuLocalId, skuPriceProperty[index].SkuPropertyList, InsertSkuProperty());
                            index++;
                        }
                        reader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Sku属性值
        /// </summary>
        public void SqlExecutSkuProperty(SQLiteTransaction transaction, long localId, ProductProperty[] skuProperty, string sqlString)
        {
            // localId here is the SkuLocalID of one price line. A null array writes nothing and
            // null elements are skipped, so one insert runs per non-null attribute.
            using (SQLiteCommand skuComm = new SQLiteCommand())
            {
                if (skuProperty != null)
                {
                    skuComm.Parameters.Add(new SQLiteParameter("@SkuLocalID", DbType.Int32) { Value = localId });
                    skuComm.Parameters.Add(new SQLiteParameter("@AttrId", DbType.Int64));
                    skuComm.Parameters.Add(new SQLiteParameter("@AttrName", DbType.String));
                    skuComm.Parameters.Add(new SQLiteParameter("@AttrValueId", DbType.Int64));
                    skuComm.Parameters.Add(new SQLiteParameter("@AttrValueName", DbType.String));
                    skuComm.Parameters.Add(new SQLiteParameter("@AttrValueImage", DbType.String));
                    skuComm.Connection = transaction.Connection;
                    skuComm.CommandText = sqlString;
                    foreach (var item in skuProperty)
                    {
                        if (item != null)
                        {
                            skuComm.Parameters["@AttrId"].Value = item.PropertyId;
                            skuComm.Parameters["@AttrName"].Value = item.PropertyName;
                            skuComm.Parameters["@AttrValueId"].Value = item.PropertyValueId;
                            skuComm.Parameters["@AttrValueName"].Value = item.PropertyValueName;
                            skuComm.Parameters["@AttrValueImage"].Value = item.AttrValueImage;
                            skuComm.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 产品采集时间表（更新相同sql不一样）
        /// </summary>
        public void SqlExecutCaptureTime(SQLiteTransaction transaction, int localId, CaptureProduct captureProduct, bool IsExist)
        {
            // A first capture inserts a row whose first and last capture times are both set to
            // now. A re-capture updates CaptureType, CaptureUrl and LastTimeCapture on the
            // existing row and keeps its FirstTimeCapture.
            string CaptureTimeSql = "";
            using (SQLiteCommand comm = new SQLiteCommand())
            {
                if (!IsExist)
                {
                    CaptureTimeSql = InsertCaptureTime();
                    SQLiteParameter[] captureTimeParam = new SQLiteParameter[] {
                                                    new SQLiteParameter("@ProductLocalId",DbType.String){Value=localId},
                                                    new SQLiteParameter("@CaptureType",DbType.Int64){Value=captureProduct.CaptureUrlType},
                                                    new SQLiteParameter("@CaptureUrl",DbType.String){Value=captureProduct.CaptureUrl},
                                                    new SQLiteParameter("@FirstTimeCapture",DbType.DateTime){Value=System.DateTime.Now},
                                                    new SQLiteParameter("@LastTimeCapture",DbType.DateTime){Value=System.DateTime.Now},
                                                };
                    comm.Parameters.AddRange(captureTimeParam);
                }
                else
                {
                    // UpdateCaptureTime puts localId into the where clause; @newProductLocalID
                    // gets the same value, so the row keeps its product id.
                    CaptureTimeSql = UpdateCaptureTime(localId);
                    SQLiteParameter[] captureUpdateParam = new SQLiteParameter[] {
                                                    new SQLiteParameter("@newProductLocalID",DbType.String){Value=localId},
                                                    new SQLiteParameter("@CaptureType",DbType.Int64){Value=captureProduct.CaptureUrlType},
                                                    new SQLiteParameter("@CaptureUrl",DbType.String){Value=captureProduct.CaptureUrl},
                                                    new SQLiteParameter("@LastTimeCapture",DbType.DateTime){Value=System.DateTime.Now},
                                                };
                    comm.Parameters.AddRange(captureUpdateParam);
                }
                comm.Connection = transaction.Connection;
                comm.CommandText = CaptureTimeSql;
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 保存筛选属性信息
        /// </summary>
        public void SqlExecutCombineProperty(SQLiteTransaction transaction, int localId, CaptureProduct captureProduct, bool IsExist)
        {
            // On re-capture the previous filter rows are deleted first, so the stored list is
            // replaced rather than appended to.
            if (IsExist)
            {
                using (SQLiteCommand comm = new SQLiteCommand(string.Format("delete from CombineProperty where productLocalId={0}", localId), transaction.Connection))
                {
                    comm.ExecuteNonQuery();
                }
            }

            using (SQLiteCommand comm = new SQLiteCommand(InsertCombineProperty(), transaction.Connection))
            {
                // A null FilterSkuPropertys leaves the product with no filter rows. After a
                // re-capture, that means any earlier rows are gone too.
                if (captureProduct.FilterSkuPropertys != null)
                {
                    foreach (var filter in captureProduct.FilterSkuPropertys)
                    {
                        SQLiteParameter[] param = new SQLiteParameter[] { 
                        new SQLiteParameter("@ProductLocalId",DbType.Int32){Value=localId},
                        new SQLiteParameter("@AttrName",DbType.String){Value=filter.PropertyName},
                        new SQLiteParameter("@AttrValue",DbType.String){Value=filter.PropertyValueName}
                    };
                        comm.Parameters.AddRange(param);
                        comm.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 导入店铺表
        /// </summary>
        public void SqlExecutImportShop(SQLiteTransaction transaction, int localId, int newId, CaptureProduct captureProduct, bool IsExist)
        {
         
        }
        #endregion

        #region 创建数据库

        /// <summary>
        /// 验证数据库文件是否存在
        /// </summary>
        public bool ConnectionSqlite()
        {
            // Creates the file and schema on first use. Returns false only when CreateSqlite
            // fails, and true whenever the file already exists, without inspecting its tables.
            if (!File.Exists(_dbFileName))
            {
                if (!CreateSqlite())
                {
                    return false;
                }
                return true;
            }
            else
                return true;
        }

        /// <summary>
        /// 创建数据库               
        /// </summary>
        public bool CreateSqlite()
        {
            // CreateFile makes an empty database file at the path. Then all eight CREATE TABLE
            // statements and the unique index run as one command in one transaction. Either the
            // full schema is committed, or the transaction is rolled back and false is returned.
            using (SQLiteConnection sqlConn = new SQLiteConnection())
            {
                SQLiteConnectionStringBuilder sqlBuilder = new SQLiteConnectionStringBuilder();
                sqlBuilder.DataSource = _dbFileName;
                sqlConn.ConnectionString = sqlBuilder.ToString();
                SQLiteConnection.CreateFile(_dbFileName);
                sqlConn.Open();
                using (SQLiteTransaction tramSaction = sqlConn.BeginTransaction())
                {
                    try
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(CreateCaptureProductSqlString());
                        sb.Append(CreateProductPropertySqlString());
                        sb.Append(CreateSkuPricePropertySqlString());
                        sb.Append(CreateSkuPropertySqlString());
                        sb.Append(CreateCaptureTimeSqlString());
                        sb.Append(CreateImportShopSqlString());
                        sb.Append(CreateCombinePropertySqlString());
                        sb.Append(CreateCustomPropertySqlString());
                       
                        using (SQLiteCommand comm = new SQLiteCommand(sb.ToString(), sqlConn, tramSaction))
                        {
                            comm.ExecuteNonQuery();
                            tramSaction.Commit();
                        }
                        sqlConn.Close();
                        return true;
                    }
                    catch
                    {
                        tramSaction.Rollback();
                        return false;
                    }                 
                }
            }
        }

        private string CreateCaptureProductSqlString()
        {
            // Inserting the same (ProductID, CaptureType) pair twice would violate this unique
            // index. That is why CaptureProductManipulateType looks the pair up before choosing
            // between insert and update.
            return string.Format(@"create table CaptureProduct(ProductID varchar(225),ProductLocalId INTEGER not null PRIMARY KEY autoincrement,CaptureType INTEGER not null,CaptureUrl VARCHAR(500) not null,Subject VARCHAR(225) not null,CategoryId varchar(50),CategoryName varchar(255),ProductDeteil text,DeteilImage text, Keyword VARCHAR(255),Productmorekeyword1 VARCHAR(255),Productmorekeyword2 VARCHAR(255),ProductImg varchar(1024),ProductUnit varchar(50),ProductGroup varchar(500),IsPackSale bool,PackSaleCount int,PackageLength double,PackageWidth double,PackageHeigth double,ProductWeight double,IsBulk bool,BulkMinQuautity int,BulkDisCount double,ProductPrice double);CREATE UNIQUE INDEX [uniqueId] ON [CaptureProduct] ([ProductID], [CaptureType]);");
        }

        private string CreateProductPropertySqlString()
        {
            // ProductLocalId ties each category property to its CaptureProduct row; LocalID is
            // only this row's own key.
            return string.Format(@"create table ProductProperty(LocalID INTEGER not null PRIMARY KEY autoincrement,ProductLocalId INTEGER not null,PropertyId INTEGER,PropertyName varchar(225),PropertyValueId INTEGER,PropertyValueName varchar(225));");
        }

        private string CreateSkuPricePropertySqlString()
        {
            // SkuLocalID is the autoincrement key that SkuProperty rows point back to.
            return string.Format(@"create table SkuPriceProperty(SkuLocalID INTEGER not null PRIMARY KEY autoincrement,ProductLocalId INTEGER not null,StoreCode varchar(225),Price double);");
        }

        private string CreateSkuPropertySqlString()
        {
            // SkuProperty has no ProductLocalId column, so its rows are found and deleted only
            // through SkuLocalID.
            return string.Format(@"create table SkuProperty(LocalID INTEGER not null PRIMARY KEY autoincrement,SkuLocalID INTEGER  not null,AttrId INTEGER,AttrName varchar(225),AttrValueId INTEGER,AttrValueName varchar(225),AttrValueImage varchar(255));");
        }

        private string CreateCaptureTimeSqlString()
        {
            // Joined to CaptureProduct on ProductLocalId by the base select, which takes
            // LastTimeCapture for listing and sorting.
            return string.Format(@"create table CaptureTime (LocalId INTEGER not null PRIMARY KEY autoincrement,ProductLocalId INTEGER ,CaptureType INTEGER not null,CaptureUrl VARCHAR(500),FirstTimeCapture DateTime,LastTimeCapture DateTime );");
        }

        private string CreateCombinePropertySqlString()
        {
            // Holds the filter attributes that GetCaptureProductByProductLocalId returns as
            // FilterSkuPropertys.
            return string.Format(@"create table CombineProperty(LocalId Integer not null primary key autoincrement,ProductLocalId integer,AttrName varchar(225),AttrValue varchar(1024));");

        }

        private string CreateImportShopSqlString()
        {
            // One row per product and shop import, written by AddProductToAliShop and counted per
            // shop by GetListProducts.
            return string.Format(@"create table ImportShop(LocalId Integer not null primary key autoincrement,ProductLocalId integer,shopId integer,shopname varchar(125),shopType int,importTime DateTime);");
        }

        private string CreateCustomPropertySqlString()
        {
            // Name and value pairs keyed by ProductLocalId.
            return string.Format(@"create table CustomProperty(LocalId Integer not null primary key autoincrement,ProductLocalId integer,PropertyName varchar(225),PropertyValue varchar(225));");
        }
        #endregion

        /// <summary>
        /// 采集商品
        /// </summary>
        private string InsertCaptureProduct()
        {
            // ProductLocalId is omitted so SQLite assigns the next autoincrement value.
            // CaptureProductManipulateType then reads that value back as the largest id.
            return string.Format("insert into CaptureProduct(ProductID, CaptureType, CaptureUrl, Subject, CategoryId, CategoryName, ProductDeteil,DeteilImage, Keyword, Productmorekeyword1, Productmorekeyword2, ProductImg, ProductUnit, ProductGroup, IsPackSale,PackSaleCount, PackageLength, PackageWidth,PackageHeigth,ProductWeight,IsBulk,BulkMinQuautity,BulkDisCount,ProductPrice) values(@ProductID,@CaptureType,@CaptureUrl,@Subject,@CategoryId,@CategoryName,@ProductDeteil,@DeteilImage,@Keyword,@Productmorekeyword1,@Productmorekeyword2,@ProductImg,@ProductUnit,@ProductGroup,@IsPackSale,@PackSaleCount,@PackageLength,@PackageWidth,@PackageHeigth,@ProductWeight,@IsBulk,@BulkMinQuautity,@BulkDisCount,@ProductPrice);");
        }

        /// <summary>
        /// 商品属性(类目属性)
        /// </summary>
        /// <returns></returns>
        private string InsertProductProperty()
        {
            // The parameter names here must match those that SqlExecutProductProperty adds.
            return string.Format("insert into ProductProperty(ProductLocalId,PropertyId,PropertyName,PropertyValueId,PropertyValueName) values(@ProductLocalId,@PropertyId,@PropertyName,@PropertyValueId,@PropertyValueName)");
        }

        /// <summary>
        /// Sku属性明细
        /// </summary>
        /// <returns></returns>
        private string InsertSkuPriceProperty()
        {
            // SkuLocalID is left to autoincrement; SqlExecutSkuPriceProperty reads it back by
            // querying the product's rows.
            return string.Format("insert into SkuPriceProperty(ProductLocalId,StoreCode,Price) values(@ProductLocalId,@StoreCode,@Price)");
        }

        /// <summary>
        /// Sku属性值
        /// </summary>
        /// <returns></returns>
        private string InsertSkuProperty()
        {
            // @SkuLocalID is the parent price line's key, not the product's local ID.
            return string.Format("insert into SkuProperty(SkuLocalID,AttrId,AttrName,AttrValueId,AttrValueName,AttrValueImage) values(@SkuLocalID,@AttrId,@AttrName,@AttrValueId,@AttrValueName,@AttrValueImage)");
        }

        /// <summary>
        /// 采集商品时间表
        /// </summary>
        /// <returns></returns>
        private string InsertCaptureTime()
        {
            // Both time parameters are given the same value on insert.
            return string.Format("insert into CaptureTime(ProductLocalId,CaptureType,CaptureUrl,FirstTimeCapture,LastTimeCapture) values(@ProductLocalId,@CaptureType,@CaptureUrl,@FirstTimeCapture,@LastTimeCapture)");
        }

        /// <summary>
        /// 自定义商品属性 + 前台属性
        /// </summary>
        /// <returns></returns>
        private string InsertCustomProperty()
        {
            // Parameters are @ProductLocalId, @PropertyName and @PropertyValue.
            return string.Format("insert into CustomProperty(ProductLocalId,PropertyName,PropertyValue) values(@ProductLocalId,@PropertyName,@PropertyValue)");
        }

        /// <summary>
        /// 商品筛选属性
        /// </summary>
        /// <returns></returns>
        private string InsertCombineProperty()
        {
            // One row per filter attribute; the command is executed once per element.
            return string.Format("insert into CombineProperty(ProductLocalId,AttrName,AttrValue) values(@ProductLocalId,@AttrName,@AttrValue)");
        }


        /// <summary>
        /// 保存shopid
        /// </summary>
        /// <returns></returns>
        private string InsertImportShop()
        {
            // shopType receives the shop's ShopType cast to byte by AddProductToAliShop.
            return string.Format("insert into ImportShop(ProductLocalId,shopId,shopname,shopType,importTime) values(@ProductLocalId,@shopId,@shopname,@shopType,@importTime)");
        }

        /// <summary>
        /// 更新采集产品
        /// </summary>
        /// <param name="localId">本地产品Id</param>
        private string UpdataCaptureProduct(long localId)
        {
            // localId is formatted into the where clause while the column values come from
            // parameters. ProductID and CaptureType are not in the set list, so the identifying
            // pair never changes.
            return string.Format("update CaptureProduct set CaptureUrl=@CaptureUrl, Subject=@Subject, CategoryId=@CategoryId, CategoryName=@CategoryName, ProductDeteil=@ProductDeteil,DeteilImage=@DeteilImage, Keyword=@Keyword,Productmorekeyword1=@Productmorekeyword1, Productmorekeyword2=@Productmorekeyword2, ProductImg=@ProductImg, ProductUnit=@ProductUnit, ProductGroup=@ProductGroup, IsPackSale=@IsPackSale, PackageLength=@PackageLength, PackageWidth=@PackageWidth,PackageHeigth=@PackageHeigth,ProductWeight=@ProductWeight,IsBulk=@IsBulk,BulkMinQuautity=@BulkMinQuautity,BulkDisCount=@BulkDisCount,ProductPrice=@ProductPrice where ProductLocalId={0}", localId);
        }

        /// <summary>
        /// 更新导入情况
        /// </summary>
        /// <returns></returns>
        private string UpdateImportShop(int oldId, int newId)
        {
            // Rewrites rows whose ProductLocalID equals newId so they carry oldId instead.
            return string.Format("update ImportShop set ProductLocalID = {0} where ProductLocalID = {1}", oldId, newId);
        }

        /// <summary>
        /// 更新采集时间
        /// </summary>
        /// <param name="localId"></param>
        /// <returns></returns>
        private string UpdateCaptureTime(int localId)
        {
            // Only CaptureType, CaptureUrl, LastTimeCapture and the id column are set, so
            // FirstTimeCapture keeps the value from the first insert.
            return string.Format("update CaptureTime set ProductLocalID = @newProductLocalID,CaptureType=@CaptureType,CaptureUrl=@CaptureUrl,LastTimeCapture= @LastTimeCapture where ProductLocalId = {0}", localId);
        }

         /// <summary>
        /// 得到ListProducts集合(平台ID，搜索文本)
        /// </summary>
        public ObservableCollection<ListProducts> GetListProducts(string sqlString, OnlineShop currentShop)
        {
            // Rows are added as they are read. If the query or the parsing of any row throws, the
            // loop stops and the rows collected so far are returned, which may be none.
            ObservableCollection<ListProducts> data = new ObservableCollection<ListProducts>();
            try
            {
                if (ConnectionSqlite())
                {
                    using (SQLiteConnection sqlConn = new SQLiteConnection(_connectionString))
                    {
                        sqlConn.Open();
                        using (SQLiteCommand comm = new SQLiteCommand(sqlString, sqlConn))
                        {
                            ListProducts listProducts = null;
                            SQLiteDataReader reader = comm.ExecuteReader();
                            int index = 0;
                            while (reader.Read())
                            {
                                listProducts = new ListProducts();
                                try
                                {
                                    // ProductImg is stored ';'-terminated, so the first piece is
                                    // the first image: "a.jpg;b.jpg;" gives "a.jpg". An empty or
                                    // NULL column gives "".
                                    listProducts.ProductImage = reader["ProductImg"].ToString().Split(';')[0].Replace(";", "");
                                }
                                catch
                                {
                                    listProducts.ProductImage = null;
                                }
                                // The query must select ProductImg, ProductLocalId, CaptureType,
                                // Subject, ProductPrice, CaptureUrl and LastTimeCapture, as the
                                // base select does. A missing column or an empty price throws and
                                // ends the list early.
                                listProducts.ProductLocalId = int.Parse(reader["ProductLocalId"].ToString());
                                listProducts.CaptureType = reader["CaptureType"].ToString();
                                listProducts.Subject = reader["Subject"].ToString();
                                listProducts.ProductPrice = double.Parse(reader["ProductPrice"].ToString());
                                listProducts.CaptureUrl = reader["CaptureUrl"].ToString();
                                listProducts.CaptureTime = reader["LastTimeCapture"].ToString();
                                // Import status is per shop. The product's import records are
                                // loaded over a fresh connection, and only those whose ShopId
                                // equals the given shop's are counted.
                                int importCount = GetImportShopRecordByLocalId(listProducts.ProductLocalId).FindAll(p=>p.ShopId.Equals(currentShop.ShopId)).Count();
                                if (importCount != 0)
                                {
                                    // Any matching record marks the product as imported into this
                                    // shop; the two status strings are display text.
                                    listProducts.IsImport = "已导入";
                                }
                                else
                                {
                                    listProducts.IsImport = "未导入";
                                }
                                data.Add(listProducts);
                                index++;
                            }
                            reader.Close();
                        }
                    }
                }
            }
            catch
            {
            }
            return data;
        }

        /// <summary>
        /// 获取当前产品编号最大序号
        /// </summary>
        /// <returns>返回产品最大编号</returns>
        public int GetMaxProductLocalId()
        {
            // Returns the highest ProductLocalId, or 0 when CaptureProduct has no rows.
            int maxId = 0;
            using (SQLiteConnection sqlConn = new SQLiteConnection(_connectionString))
            {
                using (SQLiteCommand comm = new SQLiteCommand())
                {
                    sqlConn.Open();
                    comm.Connection = sqlConn;
                    // Sorting descending and stopping after the first row reads just the maximum
                    // id.
                    comm.CommandText = "select ProductLocalId from CaptureProduct order by ProductLocalId desc;";
                    SQLiteDataReader reader = comm.ExecuteReader();
                    while (reader.Read())
                    {
                        maxId = int.Parse(reader["ProductLocalId"].ToString());
                        break;
                    }
                    comm.Dispose();
                    sqlConn.Close();
                    // With no products present, this deletes the database file and the
                    // Capture\Images folder beside the executing assembly, recreates that folder
                    // empty and rebuilds the schema. Calling it therefore resets local capture
                    // storage whenever the table is empty.
                    if (maxId == 0)
                    {
                        File.Delete(_dbFileName);

                        Directory.Delete(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Capture", "Images"), true);
                        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Capture", "Images"));
                        CreateSqlite();

                    }
                }
            }
            return maxId;
        }

        #region 辅助方法

      
        /// <summary>
        /// array转换为string(string分割符为“;”)
        /// </summary>
        /// <param name="array">数组</param>
        /// <returns>string字符串</returns>
        private object GetSqlParamterValueForArray(string[] array)
        {
            // Each element is followed by ';', including the last, so ["a","b"] gives "a;b;". A
            // null or empty array is stored as NULL.
            string _str = "";
            if (array == null || array.Length == 0)
            {
                return DBNull.Value;
            }
            foreach (var item in array)
            {
                _str += item + ";";
            }
            return _str;
        }

        /// <summary>
        /// string转化为数组
        /// </summary>
        /// <param name="str">string字符串</param>
        /// <returns>返回有“;”分割的数组</returns>
        public string[] StringToArray(string str)
        {
            // Inverse of GetSqlParamterValueForArray. The last piece after splitting is dropped
            // because ';'-terminated text ends in an empty piece, so "a;b;" gives ["a","b"]. Empty
            // input returns null. Text without a trailing ';', such as "a;b", loses its last item
            // and yields ["a"].
            string[] array = null;
            if (str != "")
            {
                string[] strArray = str.Split(';');
                // A single ";" splits into two empty pieces and yields one empty string; "x"
                // without a separator yields an empty array.
                array = new string[strArray.Length - 1];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = strArray[i];
                }
            }
            return array;
        }
        #endregion
    }
}
