/*
 * Persists products in a per-shop SQLite database and reads them back. It covers the MgtProduct
 * row and its child tables for tier prices, group prices, images, options with their option
 * fields, and sources. Save writes the main row by update or insert, then passes the resulting
 * SeqId to one private saver per child table; each saver clears that product's old rows before
 * inserting new ones. GetFullInfo reverses this on one open connection, mapping the main row and
 * calling one private reader per child table. Every public member builds its connection from
 * CurrentShop.ProductConnectionString, so that property must be set before any call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using JSON.GTA.Entity;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Magento.IDAL;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.SQLiteDAL
{
    /// <summary>
    /// 商品访问类。
    /// </summary>
    public class MgtProductDAL : IMgtProductDAL
    {
        #region Save: 保存本地商品资料，不包括图片资料。

        /// <summary>
        /// 保存本地商品资料，不包括图片资料。
        /// </summary>
        public void Save(MgtProduct value)
        {
            // One connection serves the main row and all five child savers, since each saver
            // receives conn rather than opening its own.
            using (SQLiteConnection conn = new SQLiteConnection(this.CurrentShop.ProductConnectionString))
            {
                conn.Open();
                // Commit is reached only after the main statement and all five child savers have
                // returned without throwing. Any exception on the way goes to the catch block,
                // which rolls back and rethrows.
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        int seqId;
                        // Id decides update versus insert. A positive Id is taken as an existing
                        // SeqId to overwrite; zero or a negative value means a new row, whose
                        // SeqId is written back to value.Id further down.
                        if (value.Id > 0)
                        {
                            #region 更新商品信息

                            StringBuilder sb = new StringBuilder();
                            sb.Append("update MgtProduct set ");
                            sb.Append(
                                "ProductId=@ProductId,LocalStatus=@LocalStatus,ErrorMessage=@ErrorMessage,");
                            sb.Append(
                                "Sku=@Sku, Name=@Name,Image=@Image,ProductType=@ProductType, Description=@Description,"
                                );
                            sb.Append(
                                "ShortDescription=@ShortDescription, Weight=@Weight, Status=@Status,");
                            sb.Append("UriKey=@UriKey, Visibility=@Visibility,Price=@Price,");
                            sb.Append(
                                "SpecialPrice=@SpecialPrice,SpecialFromDate=@SpecialFromDate, SpecialToDate=@SpecialToDate,"
                                );
                            sb.Append(
                                "TaxClassId=@TaxClassId,MetaTitle=@MetaTitle,MetaKeyword=@MetaKeyword,"
                                );
                            sb.Append(
                                "MetaDescription=@MetaDescription,Quantity=@Quantity,Stock=@Stock,WebsiteIds=@WebsiteIds,CategoryIds=@CategoryIds,Relateds=@Relateds,UpSells=@UpSells,CrossSells=@CrossSells "
                                );
                            // Only the row whose SeqId equals value.Id is changed. If no row has
                            // that SeqId, nothing is updated, yet the child savers still run with
                            // that id.
                            sb.Append("where SeqId=@SeqId");

                            // CreateParameter supplies one array for both the update and the
                            // insert. Here @SeqId is used by the where clause, while the insert
                            // text never refers to it.
                            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sb.ToString(),
                                CreateParameter(value));

                            // An existing row keeps its SeqId, so the child tables are keyed by
                            // the caller's Id.
                            seqId = value.Id;
                            #endregion
                        }
                        else
                        {
                            #region 插入商品信息

                            StringBuilder sb = new StringBuilder();
                            sb.Append(
                                "insert into MgtProduct( ProductId,Sku,Name,Image,ProductType,LocalStatus,ErrorMessage,");
                            sb.Append(
                                "Description,ShortDescription,Weight,Status,UriKey,Visibility,");
                            sb.Append(
                                "Price,SpecialPrice,SpecialFromDate,SpecialToDate,TaxClassId,MetaTitle,");
                            sb.Append(
                                "MetaKeyword,MetaDescription,Quantity, Stock,WebsiteIds,CategoryIds,Relateds,UpSells,CrossSells");
                            sb.Append(") values(");
                            sb.Append(
                                "@ProductId,@Sku,@Name,@Image,@ProductType,@LocalStatus,@ErrorMessage,@Description,@ShortDescription,@Weight,");
                            sb.Append("@Status,@UriKey,@Visibility,@Price,@SpecialPrice,@SpecialFromDate,");
                            sb.Append(
                                "@SpecialToDate,@TaxClassId,@MetaTitle,@MetaKeyword,@MetaDescription,@Quantity,@Stock,@WebsiteIds,@CategoryIds,@Relateds,@UpSells,@CrossSells);");
                            // The trailing select runs in the same command as the insert. Its
                            // result, returned by ExecuteScalar, is taken as the SeqId of the row
                            // just inserted.
                            sb.Append(" select last_insert_rowid() from MgtProduct");

                            object id = SqliteHelper.ExecuteScalar(conn, CommandType.Text, sb.ToString(),
                                CreateParameter(value));

                            // Convert.ToInt32 turns the scalar into an int, and it is stored on
                            // value.Id as well. After Save returns, the caller's object carries
                            // the id a later Save will use to update instead of insert.
                            seqId = Convert.ToInt32(id);
                            value.Id = seqId;
                            #endregion
                        }

                        // Each child saver returns at once on a null or empty array, so an empty
                        // collection leaves that table's existing rows for the product untouched.
                        // Only a non-empty array replaces them.
                        SaveTierPrice(value.TierPrice, conn, seqId);
                        SaveGroupPrice(value.GroupPrice, conn, seqId);
                        SaveImages(value.Images, conn, seqId);
                        SaveOption(value.Options, conn, seqId);
                        SaveSource(value.Sources, conn, seqId);

                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // Rollback comes before the rethrow, so a failure in any child saver also
                        // undoes the main insert or update; the bare throw then passes the
                        // original exception on unchanged.
                        transaction.Rollback();

                        throw;
                    }
                    finally
                    {
                        // Closing here is in addition to the using blocks, which dispose the
                        // transaction and the connection after this finally block runs.
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the product's source rows. RemoveSaveSource first deletes every row for SelId,
        /// then one insert runs per item, so the stored set afterwards matches the array exactly,
        /// duplicates included.
        /// </summary>
        private void SaveSource(MgtProductSource[] sources, SQLiteConnection connection, int SelId)
        {
            // A null or empty array returns before the delete, keeping any sources already stored
            // for this product.
            if (sources == null || sources.Length == 0)
                return;

            RemoveSaveSource(SelId, connection);

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into MgtProductSource( ");
            sb.Append("ProductSeqId,Title,Uri,Remark");
            sb.Append(" ) values( ");
            // The statement text is built once and reused for each item; only the parameter array
            // changes per iteration.
            sb.Append("@ProductSeqId,@Title,@Uri,@Remark);");

            foreach (MgtProductSource item in sources)
            {
                // Title, Uri and Remark are given sizes of 500, 1000 and 2000. ProductSeqId is the
                // same SelId for every row, which links each source to the product.
                SQLiteParameter[] pram = new[]
                {
                    new SQLiteParameter("@ProductSeqId", DbType.Int32) {Value = SelId}
                    , new SQLiteParameter("@Title", DbType.String, 500) {Value = item.Title}
                    , new SQLiteParameter("@Uri", DbType.String, 1000) {Value = item.Uri}
                    , new SQLiteParameter("@Remark", DbType.String, 2000) {Value = item.Remark}
                };

                SqliteHelper.ExecuteScalar(connection, CommandType.Text, sb.ToString(), pram);
            }
        }


        /// <summary>
        /// 创建参数
        /// </summary>
        private static SQLiteParameter[] CreateParameter(MgtProduct value)
        {
            // Builds the parameters for both the update and the insert in Save, one per MgtProduct
            // column. The enum-backed fields (ProductType, Status, Visibility, TaxClassId,
            // LocalStatus) are cast to byte. The five id arrays (WebsiteIds, CategoryIds,
            // Relateds, UpSells, CrossSells) are each joined by the ToString(',') extension into
            // one string column, which GetFullInfo later splits on ',' and converts back with
            // ToInt32(). Name is filled from Subject, and GetFullInfo maps the column back to
            // Subject.
            return new[]
                   {
                       new SQLiteParameter("@SeqId", SqlDbType.Int) {Value = value.Id}
                       , new SQLiteParameter("@ProductId", DbType.Int32) {Value = value.ProductId}
                       , new SQLiteParameter("@Sku", DbType.String, 64) {Value = value.Sku}
                       , new SQLiteParameter("@Name", DbType.String, 300) {Value = value.Subject}
                       , new SQLiteParameter("@Image", DbType.String, 500) {Value = value.Image}
                       , new SQLiteParameter("@ProductType", DbType.Byte) {Value = (byte)value.ProductType}
                       , new SQLiteParameter("@Description", DbType.String) {Value = value.Description}
                       , new SQLiteParameter("@ShortDescription", DbType.String)
                             {Value = value.ShortDescription}
                       , new SQLiteParameter("@Weight", DbType.Single) {Value = value.Weight}
                       , new SQLiteParameter("@Status", DbType.Byte) {Value = (byte)value.Status}
                       , new SQLiteParameter("@UriKey", DbType.String, 300) {Value = value.UriKey}
                       , new SQLiteParameter("@Visibility", DbType.Byte) {Value = (byte)value.Visibility}
                       , new SQLiteParameter("@Price", DbType.Single) {Value = value.Price}
                       , new SQLiteParameter("@SpecialPrice", DbType.Single) {Value = value.SpecialPrice}
                       , new SQLiteParameter("@SpecialFromDate", DbType.DateTime)
                             {Value = value.SpecialFromDate}
                       , new SQLiteParameter("@SpecialToDate", DbType.DateTime) {Value = value.SpecialToDate}
                       , new SQLiteParameter("@TaxClassId", DbType.Byte) {Value = (byte)value.TaxClassId}
                       , new SQLiteParameter("@MetaTitle", DbType.String, 255) {Value = value.MetaTitle}
                       , new SQLiteParameter("@MetaKeyword", DbType.String) {Value = value.MetaKeyword}
                       , new SQLiteParameter("@MetaDescription", DbType.String, 255)
                             {Value = value.MetaDescription}
                       , new SQLiteParameter("@Quantity", DbType.Int32) {Value = value.Quantity}
                       , new SQLiteParameter("@Stock", DbType.Byte) {Value = value.Stock}
                       , new SQLiteParameter("@WebsiteIds", DbType.String)
                             {Value = value.WebsiteIds.ToString(',')}
                       , new SQLiteParameter("@CategoryIds", DbType.String)
                             {Value = value.CategoryIds.ToString(',')}
                       , new SQLiteParameter("@Relateds", DbType.String)
                             {Value = value.Relateds.ToString(',')}
                       , new SQLiteParameter("@UpSells", DbType.String) {Value = value.UpSells.ToString(',')}
                       , new SQLiteParameter("@CrossSells", DbType.String)
                             {Value = value.CrossSells.ToString(',')}
                        ,new SQLiteParameter("@ErrorMessage", DbType.String,1000) { Value=value.ErrorMessage }
                        ,new SQLiteParameter("@LocalStatus", DbType.Byte) { Value=(byte)value.LocalStatus }
                   };
        }

        /// <summary>
        /// 保存阶梯价格
        /// </summary>
        private void SaveTierPrice(MgtProductTierPrice[] price, SQLiteConnection conn, int SelId)
        {
            // A null or empty array returns before the delete, so existing tier prices stay in
            // place.
            if (price == null || price.Length == 0)
                return;

            // SelId is an int, so concatenating it gives plain numeric SQL. For example, SelId 12
            // produces "delete from MgtProductTierPrice where ProductSeqId=12".
            string deleteSql = "delete from MgtProductTierPrice where ProductSeqId=" + SelId;

            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, deleteSql);

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into MgtProductTierPrice( ");
            sb.Append("ProductSeqId,Quantity,Price,CustomerGroup");
            sb.Append(" ) values( ");
            sb.Append("@ProductSeqId,@Quantity,@Price,@CustomerGroup);");

            foreach (MgtProductTierPrice item in price)
            {
                // Each row stores Quantity, Price as a double, and CustomerGroup cast to byte.
                // GetTierPrice reads these three columns back the same way.
                SQLiteParameter[] pram = new SQLiteParameter[]
                                         {
                                             new SQLiteParameter("@ProductSeqId", DbType.Int32) {Value = SelId}
                                             , new SQLiteParameter("@Quantity", DbType.Int32)
                                                   {Value = item.Quantity}
                                             , new SQLiteParameter("@Price", DbType.Double) {Value = item.Price}
                                             , new SQLiteParameter("@CustomerGroup", DbType.Byte)
                                                   {Value = (byte) item.CustomerGroup}
                                         };

                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sb.ToString(), pram);
            }
        }

        /// <summary>
        /// 保存组价格
        /// </summary>
        private void SaveGroupPrice(MgtProductGroupPrice[] price, SQLiteConnection conn, int SelId)
        {
            // Null or empty input keeps the stored group prices, because the method returns before
            // deleting.
            if (price == null || price.Length == 0)
                return;

            string deleteSql = "delete from MgtProductGroupPrice where ProductSeqId=" + SelId;

            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, deleteSql);

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into MgtProductGroupPrice( ");
            sb.Append("ProductSeqId,Price,CustomerGroup");
            sb.Append(" ) values( ");
            sb.Append("@ProductSeqId,@Price,@CustomerGroup);");

            foreach (MgtProductGroupPrice item in price)
            {
                // CustomerGroup is stored as a byte, and GetGroupPrice casts it back to
                // MgtProductCustomerGroup through ToByte.
                SQLiteParameter[] pram = new SQLiteParameter[]
                                         {
                                             new SQLiteParameter("@ProductSeqId", DbType.Int32) {Value = SelId}
                                             , new SQLiteParameter("@Price", DbType.Double) {Value = item.Price}
                                             , new SQLiteParameter("@CustomerGroup", DbType.Byte)
                                                   {Value = (byte) item.CustomerGroup}
                                         };

                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sb.ToString(), pram);
            }
        }

        /// <summary>
        /// 保存图片信息
        /// </summary>
        private void SaveImages(MgtProductAttributeMedia[] media, SQLiteConnection conn, int SelId)
        {
            // With no media passed in, the product's existing image rows remain.
            if (media == null || media.Length == 0)
                return;

            string deleteSql = "delete from MgtProductAttributeMedia where ProductSeqId=" + SelId;
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, deleteSql);

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into MgtProductAttributeMedia( ");
            sb.Append("ProductSeqId,File,Uri,Title,IsExclude,IsRemove,Types");
            sb.Append(" ) values( ");
            sb.Append("@ProductSeqId,@File,@Uri,@Title,@IsExclude,@IsRemove,@Types );");
            foreach (MgtProductAttributeMedia item in media)
            {
                // Types is an array joined by ToString(',') into one string of up to 500
                // characters; GetImages splits it again on ','. IsExclude and IsRemove are bound
                // as booleans.
                SQLiteParameter[] pram = new SQLiteParameter[]
                                         {
                                             new SQLiteParameter("@ProductSeqId", DbType.Int32) {Value = SelId}
                                             , new SQLiteParameter("@File", DbType.String, 255) {Value = item.File}
                                             , new SQLiteParameter("@Uri", DbType.String, 500) {Value = item.Uri}
                                             , new SQLiteParameter("@Title", DbType.String, 255) {Value = item.Title}
                                             , new SQLiteParameter("@IsExclude", DbType.Boolean)
                                                   {Value = item.IsExclude}
                                             , new SQLiteParameter("@IsRemove", DbType.Boolean) {Value = item.IsRemove}
                                             , new SQLiteParameter("@Types", DbType.String, 500)
                                                   {Value = item.Types.ToString(',')}
                                         };
                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sb.ToString(), pram);
            }
        }

        /// <summary>
        /// 保存商品属性
        /// </summary>
        private void SaveOption(MgtProductOption[] option, SQLiteConnection conn, int SelId)
        {
            // A null or empty array returns before anything is deleted, so both the existing
            // options and their fields are kept.
            if (option == null || option.Length == 0)
                return;

            // RemoveMgtProductOption removes old fields as well as old options, so fields left
            // over from earlier options are cleared before new options are inserted.
            RemoveMgtProductOption(SelId, conn);

            StringBuilder sb = new StringBuilder();

            sb.Append("insert into MgtProductOption( ");
            sb.Append("ProductSeqId,OptionId,Title,Type,IsRequire");
            sb.Append(" ) values( ");
            sb.Append("@ProductSeqId,@OptionId,@Title,@Type,@IsRequire);");
            // The appended select makes each ExecuteScalar call return an id for the option just
            // inserted. That id becomes the OptionSeqId of its fields.
            sb.Append("select last_insert_rowid() from MgtProduct");

            foreach (MgtProductOption item in option)
            {
                SQLiteParameter[] pram = new SQLiteParameter[]
                                         {
                                             new SQLiteParameter("@ProductSeqId", DbType.Int32) {Value = SelId}
                                             , new SQLiteParameter("@OptionId", DbType.Int32) {Value = item.OptionId}
                                             , new SQLiteParameter("@Title", DbType.String, 255) {Value = item.Title}
                                             , new SQLiteParameter("@Type", DbType.Byte) {Value = item.Type}
                                             , new SQLiteParameter("@IsRequire", DbType.Boolean)
                                                   {Value = item.IsRequire}
                                         };
                // The statement carries both the insert and the select, so one call per option
                // both writes the row and yields its id.
                object id = SqliteHelper.ExecuteScalar(conn, CommandType.Text, sb.ToString(), pram);

                // A null result ends the loop, and the remaining options in the array are not
                // processed.
                if (id == null)
                    break;

                // The new id is written to item.Id and passed on as the key for this option's
                // fields, so fields are always saved under the row inserted in this same
                // iteration.
                int value = Convert.ToInt32(id);
                item.Id = value;

                SaveOptionField(item.Fields, conn, value);
            }
        }

        /// <summary>
        /// Inserts the fields of one option, keyed by optionSelId. It first deletes any rows
        /// already stored under that option id.
        /// </summary>
        private void SaveOptionField(MgtProductOptionField[] field, SQLiteConnection conn, int optionSelId)
        {
            // An option with a null or empty Fields array gets no field rows.
            if (field == null || field.Length == 0)
                return;

            string deleteSql = "delete from MgtProductOptionField where OptionSeqId=" + optionSelId;

            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, deleteSql);

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into MgtProductOptionField (");
            sb.Append("OptionSeqId,Title,Price,PriceType,Sku,MaxCharacters,SortOrder,");
            sb.Append("FileExtension,ImageSizeX,ImageSizeY,ValueId");
            sb.Append(" )values( ");
            sb.Append("@OptionSeqId,@Title,@Price,@PriceType,@Sku,@MaxCharacters,@SortOrder,");
            // Eleven columns are listed here, in the same order as the eleven parameters built
            // below. ValueId is stored as given and read back by GetField.
            sb.Append("@FileExtension,@ImageSizeX,@ImageSizeY,@ValueId)");

            foreach (MgtProductOptionField item in field)
            {
                // PriceType and the sizes are bound as given. Price is a double, Sku is limited to
                // 64 characters, and Title and FileExtension are limited to 255.
                SQLiteParameter[] pram = new SQLiteParameter[]{
                    new SQLiteParameter("@OptionSeqId",DbType.Int32){Value=optionSelId}
                    ,new SQLiteParameter("@Title",DbType.String,255){Value=item.Title}
                    ,new SQLiteParameter("@Price",DbType.Double){Value=item.Price}
                    , new SQLiteParameter("@PriceType", DbType.Byte) { Value=item.PriceType }
                    , new SQLiteParameter("@Sku", DbType.String, 64) { Value=item.Sku }
                    , new SQLiteParameter("@MaxCharacters", DbType.Int32) { Value=item.MaxCharacters }
                    , new SQLiteParameter("@SortOrder", DbType.Int32) { Value=item.SortOrder }
                    , new SQLiteParameter("@FileExtension", DbType.String, 255) { Value=item.FileExtension }
                    , new SQLiteParameter("@ImageSizeX", DbType.Int32) { Value=item.ImageSizeX }
                    , new SQLiteParameter("@ImageSizeY", DbType.Int32) { Value=item.ImageSizeY }
                    , new SQLiteParameter("@ValueId", DbType.Int32) { Value=item.ValueId }
                };

                SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sb.ToString(), pram);
            }
        }


        /// <summary>
        /// Deletes every source row of one product. SaveSource calls it before inserting the
        /// replacements.
        /// </summary>
        private void RemoveSaveSource(int productSeqId, SQLiteConnection connection)
        {
            string sql = "delete from MgtProductSource where ProductSeqId=" + productSeqId;

            SqliteHelper.ExecuteNonQuery(connection, CommandType.Text, sql);
        }

        /// <summary>
        /// Deletes the product's option fields first, then its options. The order matters: the
        /// first statement finds fields through a subquery on MgtProductOption. If the options were
        /// deleted first, that subquery would match nothing and the fields would remain.
        /// </summary>
        private void RemoveMgtProductOption(int productSeqId, SQLiteConnection conn)
        {
            // For productSeqId 12, the subquery collects the SeqId of every option stored for
            // product 12, and every field whose OptionSeqId is among them is deleted.
            string sql = string.Format("delete from MgtProductOptionField where OptionSeqId In (select SeqId from MgtProductOption where ProductSeqId={0})", productSeqId);
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql);

            sql = "delete from MgtProductOption where ProductSeqId=" + productSeqId;
            SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql);
        }

        #endregion

        #region GetSummaryList: 获取摘要列表。

        /// <summary>
        /// 获取摘要列表。
        /// </summary>
        public MgtSimpleProduct[] GetSummaryList()
        {
            // Reads only the columns that MgtSimpleProduct needs, for every product in the table,
            // with no filter or ordering.
            string sql = "select SeqId,ProductId,Sku,Name,Image,Weight,Status,Visibility,Price,Quantity,Stock,CategoryIds,LocalStatus,ErrorMessage from MgtProduct";
            // The DataSet is disposed once the array is built; the conversion works only from
            // ds.Tables[0].
            using (DataSet ds = SqliteHelper.ExecuteDataSet(CurrentShop.ProductConnectionString, CommandType.Text, sql))
            {
                return GetSummaryList(ds.Tables[0]);
            }
        }

        /// <summary>
        /// Converts rows from the summary column list into MgtSimpleProduct objects.
        /// UpdateOnlineIdBySku reuses it, so any query passed here must select these same columns.
        /// </summary>
        private static MgtSimpleProduct[] GetSummaryList(DataTable dataTable)
        {
            if (dataTable.Rows.Count > 0)
            {
                //构建商品列表数组。
                List<MgtSimpleProduct> products = new List<MgtSimpleProduct>(dataTable.Rows.Count);

                foreach (DataRow row in dataTable.Rows)
                {
                    products.Add(new MgtSimpleProduct(row.ToInt32("SeqId").Value, row.ToInt32("ProductId")
                        , row.GetString("Sku"), row.GetString("Name"), row.GetString("Image")
                        , row.ToDouble("Weight")
                        , (MgtProductStatus)row.ToInt32("Status").Value
                        , (MgtProductVisibility)row.ToInt32("Visibility").Value
                        , row.ToDouble("Price"), row.ToInt32("Quantity").Value
                        , (MgtProductStock)row.ToByte("Stock").Value
                        , row.GetArray("CategoryIds", ',').ToInt32()
                        , (MgtProductLocalStatus)row.ToByte("LocalStatus").Value
                        ,row.GetString("ErrorMessage")
                        ));
                }

                //返回商品列表。
                return products.ToArray();
            }

            // With no rows, an empty array is returned rather than null, so callers can loop over
            // the result directly.
            return new MgtSimpleProduct[0];
        }

        #endregion

        #region GetFullInfo: 获取完整信息。

        /// <summary>
        /// 获取完整信息。
        /// </summary>
        public MgtProduct GetFullInfo(int productSeqId)
        {
            // The connection stays open while the main row and all five child tables are read;
            // each child reader receives it.
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();
                try
                {
                    // Selects every column of the product with this SeqId. SeqId is not forced to
                    // be unique here, so the row count is checked below.
                    string sql = "select * from MgtProduct where SeqId=" + productSeqId;

                    using (DataTable dataTable = SqliteHelper.ExecuteDataTable(conn, CommandType.Text, sql))
                    {
                        // Anything other than exactly one row, whether zero or several, falls
                        // through to return null.
                        if (dataTable.Rows.Count == 1)
                        {
                            // Columns map to properties by name, except Name, which goes to
                            // Subject. The five id lists are split on ',' and converted with
                            // ToInt32(), reversing how CreateParameter stored them. Visibility,
                            // TaxClassId and LocalStatus are read as bytes, while Status and Stock
                            // are read as ints before the enum casts. The child arrays are loaded
                            // in the same initializer while conn is still open.
                            return new MgtProduct
                                   {
                                       Id = dataTable.Rows[0].ToInt32("SeqId").Value,
                                       ProductId = dataTable.Rows[0].ToInt32("ProductId"),
                                       Sku = dataTable.Rows[0].GetString("Sku"),
                                       Subject = dataTable.Rows[0].GetString("Name"),
                                       Image = dataTable.Rows[0].GetString("Image"),
                                       ProductType =
                                           (MgtProductType) dataTable.Rows[0].ToInt32("ProductType").Value,
                                       Description = dataTable.Rows[0].GetString("Description"),
                                       ShortDescription = dataTable.Rows[0].GetString("ShortDescription"),
                                       Weight = dataTable.Rows[0].ToDouble("Weight"),
                                       Status = (MgtProductStatus) dataTable.Rows[0].ToInt32("Status").Value,
                                       UriKey = dataTable.Rows[0].GetString("UriKey"),
                                       Visibility =
                                           (MgtProductVisibility) dataTable.Rows[0].ToByte("Visibility").Value,
                                       Price = dataTable.Rows[0].ToDouble("Price"),
                                       SpecialPrice = dataTable.Rows[0].ToDouble("SpecialPrice"),
                                       SpecialFromDate = dataTable.Rows[0].ToDateTime("SpecialFromDate"),
                                       SpecialToDate = dataTable.Rows[0].ToDateTime("SpecialToDate"),
                                       TaxClassId =
                                           (MgtProductTaxClass) dataTable.Rows[0].ToByte("TaxClassId").Value,
                                       MetaTitle = dataTable.Rows[0].GetString("MetaTitle"),
                                       MetaKeyword = dataTable.Rows[0].GetString("MetaKeyword"),
                                       MetaDescription = dataTable.Rows[0].GetString("MetaDescription"),
                                       Quantity = dataTable.Rows[0].ToInt32("Quantity"),
                                       Stock = (MgtProductStock) dataTable.Rows[0].ToInt32("Stock").Value,
                                       WebsiteIds = dataTable.Rows[0].GetArray("WebsiteIds", ',').ToInt32(),
                                       CategoryIds = dataTable.Rows[0].GetArray("CategoryIds", ',').ToInt32(),
                                       Relateds = dataTable.Rows[0].GetArray("Relateds", ',').ToInt32(),
                                       UpSells = dataTable.Rows[0].GetArray("UpSells", ',').ToInt32(),
                                       CrossSells = dataTable.Rows[0].GetArray("CrossSells", ',').ToInt32(),
                                       LocalStatus =
                                           (MgtProductLocalStatus) dataTable.Rows[0].ToByte("LocalStatus").Value,
                                       ErrorMessage = dataTable.Rows[0].GetString("ErrorMessage"),
                                       TierPrice = GetTierPrice(productSeqId, conn),
                                       GroupPrice = GetGroupPrice(productSeqId, conn),
                                       Options = GetOption(productSeqId, conn),
                                       Images = GetImages(productSeqId, conn),
                                       Sources = GetSources(productSeqId, conn)
                                   };
                        }
                        // Null means no single matching product; callers need to check for it.
                        return null;
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Loads the sources of one product by its local SeqId, using the caller's open connection.
        /// </summary>
        private MgtProductSource[] GetSources(int productSeqId, SQLiteConnection connection)
        {
            string sql = "select * from MgtProductSource where ProductSeqId=" + productSeqId;

            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql))
            {
                return GetSources(dataTable.Rows.OfType<DataRow>());
            };
        }

        /// <summary>
        /// Looks products up by their stored ProductId instead of SeqId. If several local rows
        /// share that ProductId, their sources are returned together in one array.
        /// </summary>
        public MgtProductSource[] GetProdcutSourceByProductId(int productId)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();
                try
                {
                    // productId is an int, so formatting it into the text gives plain numeric SQL.
                    // For example, 345 produces "...where ProductId=345)".
                    string sql = string.Format("select * from MgtProductSource where ProductSeqId in (select SeqId from MgtProduct where ProductId={0})", productId);
                    using (DataTable dataTable = SqliteHelper.ExecuteDataTable(conn, CommandType.Text, sql))
                    {
                        return GetSources(dataTable.Rows.OfType<DataRow>());
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Shared mapper for both source queries. It copies Title, Uri and Remark from each row and
        /// returns an empty array when there are no rows.
        /// </summary>
        private static MgtProductSource[] GetSources(IEnumerable<DataRow> rows)
        {
            List<MgtProductSource> result = new List<MgtProductSource>();

            foreach (DataRow row in rows)
            {
                MgtProductSource item = new MgtProductSource();
                item.Title = row.GetString("Title");
                item.Uri = row.GetString("Uri");
                item.Remark = row.GetString("Remark");

                result.Add(item);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads tier prices for one product on the given connection. No matching rows gives an
        /// empty array.
        /// </summary>
        private MgtProductTierPrice[] GetTierPrice(int productSeqId, SQLiteConnection connection)
        {
            List<MgtProductTierPrice> result = new List<MgtProductTierPrice>();
            string sql = "select * from MgtProductTierPrice where ProductSeqId=" + productSeqId;
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql))
            {
                foreach (DataRow item in dataTable.Rows)
                {
                    MgtProductTierPrice temp = new MgtProductTierPrice();
                    // Quantity, Price and CustomerGroup are unwrapped with .Value, so each of
                    // these must be present in every stored row.
                    temp.Quantity = item.ToInt32("Quantity").Value;
                    temp.Price = item.ToDouble("Price").Value;
                    temp.CustomerGroup = (MgtProductCustomerGroup)item.ToByte("CustomerGroup").Value;

                    result.Add(temp);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads group prices for one product. Price and CustomerGroup are required in every row
        /// because both are unwrapped with .Value.
        /// </summary>
        private MgtProductGroupPrice[] GetGroupPrice(int jalbeLixId, SQLiteConnection connection)
        {
            List<MgtProductGroupPrice> result = new List<MgtProductGroupPrice>();
            string sql = "select * from MgtProductGroupPrice where ProductSeqId=" + jalbeLixId;
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql))
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    MgtProductGroupPrice temp = new MgtProductGroupPrice();
                    temp.Price = row.ToDouble("Price").Value;
                    temp.CustomerGroup = (MgtProductCustomerGroup)row.ToByte("CustomerGroup").Value;

                    result.Add(temp);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads media rows for one product. Types comes back as the ',' split of the stored
        /// string, and IsExclude must be present because of .Value.
        /// </summary>
        private MgtProductAttributeMedia[] GetImages(int jalbeLixId, SQLiteConnection connection)
        {
            List<MgtProductAttributeMedia> result = new List<MgtProductAttributeMedia>();
            string sql = "select * from MgtProductAttributeMedia where ProductSeqId=" + jalbeLixId;
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql))
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    MgtProductAttributeMedia temp = new MgtProductAttributeMedia();
                    temp.IsExclude = row.ToBoolean("IsExclude").Value;
                    temp.Uri = row.GetString("Uri");
                    temp.File = row.GetString("File");
                    temp.Title = row.GetString("Title");
                    temp.Types = row.GetArray("Types", ',');

                    result.Add(temp);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads the product's options and, for each one, its fields, all on the same connection.
        /// </summary>
        private MgtProductOption[] GetOption(int jalbeLixId, SQLiteConnection connection)
        {
            List<MgtProductOption> result = new List<MgtProductOption>();
            string sql = "select * from MgtProductOption where ProductSeqId=" + jalbeLixId;
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql))
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    MgtProductOption temp = new MgtProductOption();

                    // Id must be set before GetField is called, because GetField selects fields by
                    // option.Id as OptionSeqId.
                    temp.Id = row.ToInt32("SeqId").Value;
                    temp.OptionId = row.ToInt32("OptionId");
                    temp.Title = row.GetString("Title");
                    temp.Type = (MgtProductOptionType)row.ToByte("Type").Value;
                    temp.IsRequire = row.ToBoolean("IsRequire").Value;
                    // One field query runs per option row. A product with n options therefore runs
                    // n + 1 queries for this part.
                    temp.Fields = GetField(temp, connection);

                    result.Add(temp);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads the fields stored under option.Id. Each field is built with the option's IsSelect
        /// value passed to its constructor.
        /// </summary>
        private MgtProductOptionField[] GetField(MgtProductOption option, SQLiteConnection connection)
        {
            List<MgtProductOptionField> result = new List<MgtProductOptionField>();
            string sql = "select * from MgtProductOptionField where OptionSeqId=" + option.Id;
            using (DataTable dataTable = SqliteHelper.ExecuteDataTable(connection, CommandType.Text, sql))
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    MgtProductOptionField temp = new MgtProductOptionField(option.IsSelect);
                    // ValueId, MaxCharacters, SortOrder, ImageSizeX and ImageSizeY are assigned as
                    // ToInt32 returns them. Price and PriceType are unwrapped with .Value and must
                    // be present.
                    temp.ValueId = row.ToInt32("ValueId");
                    temp.Title = row.GetString("Title");
                    temp.Price = row.ToDouble("Price").Value;
                    temp.PriceType = (MgtPriceType)row.ToByte("PriceType").Value;
                    temp.Sku = row.GetString("Sku");
                    temp.MaxCharacters = row.ToInt32("MaxCharacters");
                    temp.SortOrder = row.ToInt32("SortOrder");
                    temp.FileExtension = row.GetString("FileExtension");
                    temp.ImageSizeX = row.ToInt32("ImageSizeX");
                    temp.ImageSizeY = row.ToInt32("ImageSizeY");

                    result.Add(temp);
                }
            }

            return result.ToArray();
        }

        #endregion


        /// <summary>
        /// 获取或设置当前店铺
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            // Every public method reads ProductConnectionString from this property, so it must
            // hold a shop before any call.
            get;
            set;
        }

        /// <summary>
        /// Sets one LocalStatus on all the given products in a single statement.
        /// </summary>
        public void UpdateLocalState(MgtSimpleProduct[] products, MgtProductLocalStatus localStatus)
        {
            // A null or empty array throws ArgumentNullException before any SQL runs.
            if (products == null || products.Length == 0)
                throw new ArgumentNullException("products");

            // The ids are joined into the in-list and the status is formatted as its byte value.
            // For example, products with Id 4 and 9 and a status whose byte is 2 give "update
            // MgtProduct set LocalStatus=2 Where SeqId in (4,9)".
            string sql = string.Format("update MgtProduct set LocalStatus={0} Where SeqId in ({1})"
                , (byte)localStatus, string.Join(",", products.Select(tmp => tmp.Id)));

            SqliteHelper.ExecuteNonQuery(CurrentShop.ProductConnectionString, CommandType.Text, sql);
        }

        /// <summary>
        /// Deletes the given products together with their child rows, inside one transaction.
        /// </summary>
        public void Remove(MgtSimpleProduct[] products)
        {
            // A null or empty array throws ArgumentNullException, so an empty "in ()" list is
            // never sent.
            if (products == null || products.Length == 0)
                throw new ArgumentNullException("products");

            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();

                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        // For products with Id 4 and 9, ids is "4,9", and that text is dropped
                        // into each in-list below.
                        string ids = string.Join(",", products.Select(tmp => tmp.Id));
                        
                        //删除所附属的子信息
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, "delete from MgtProductAttributeMedia where ProductSeqId in (" + ids + ")");
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, "delete from MgtProductTierPrice where ProductSeqId in (" + ids + ")");


                        // Option fields are deleted before options, because this subquery finds
                        // them through MgtProductOption rows that must still exist.
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, string.Format("delete from MgtProductOptionField where OptionSeqId In (select SeqId from MgtProductOption where ProductSeqId in ({0}))", ids));
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, string.Format("delete from MgtProductOption where ProductSeqId in ({0})", ids));
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, string.Format("delete from MgtProductSource where ProductSeqId in ({0})", ids));

                        // The product rows go last, after the child tables that reference them by
                        // ProductSeqId.
                        SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, string.Format("delete from MgtProduct where SeqId in ({0})", ids));

                        transaction.Commit();
                    }
                    catch
                    {
                        // Any failed delete rolls back the whole batch, then the exception is
                        // rethrown unchanged.
                        transaction.Rollback();

                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Changes the Sku of one product by SeqId, using parameters rather than text
        /// concatenation.
        /// </summary>
        public bool UpdateSku(int seqId, string sku)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();

                try
                {
                    string sql = "update MgtProduct set Sku=@Sku where SeqId=@SeqId";
                    SQLiteParameter[] prams = new SQLiteParameter[] 
                    {
                        new SQLiteParameter("@SeqId", DbType.Int32){ Value = seqId}
                        ,new SQLiteParameter("@Sku", DbType.String){ Value = sku}
                    };

                    // True means at least one row was updated; false means no product has this
                    // SeqId.
                    return SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, prams) > 0;
                }
                catch
                {
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Replaces the CategoryIds column of one product, stored in the same comma-joined form
        /// that CreateParameter uses.
        /// </summary>
        public bool UpdateCategory(int seqId, int[] categoryIds)
        {
            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();

                try
                {
                    string sql = "update MgtProduct set CategoryIds = @CategoryIds where SeqId=@SeqId";
                    SQLiteParameter[] prams = new SQLiteParameter[] 
                    {
                        new SQLiteParameter("@SeqId", DbType.Int32){ Value = seqId}
                        ,new SQLiteParameter("@CategoryIds", DbType.String){ Value = categoryIds.ToString(',')}
                    };

                    // The result is false when no row matches seqId.
                    return SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, sql, prams) > 0;
                }
                catch
                {
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
            
        }

        /// <summary>
        /// Stamps a ProductId on the local product with the given Sku, marks it Online, and returns
        /// its summary.
        /// </summary>
        public MgtSimpleProduct UpdateOnlineIdBySku(string sku, int productId)
        {
            if (string.IsNullOrWhiteSpace("sku"))
            {
                throw new ArgumentNullException("sku");
            }
            // Zero or a negative productId throws ArgumentNullException before the connection is
            // opened.
            if (productId <= 0)
            {
                throw new ArgumentNullException("productId");
            }

            using (SQLiteConnection conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();

                try
                {
                                              
                    // Every row whose Sku matches is updated, so duplicate Skus all receive the
                    // same ProductId and the Online status.
                    SqliteHelper.ExecuteNonQuery(conn, CommandType.Text, "update MgtProduct set ProductId=@ProductId,LocalStatus=@LocalStatus where Sku=@Sku", new SQLiteParameter[]
                    {
                        new SQLiteParameter("@SKU",sku)   
                        ,new SQLiteParameter("@ProductID",productId)
                        ,new SQLiteParameter("@LocalStatus",(byte)MgtProductLocalStatus.Online)
                    });

                    // The product is read back by ProductId, not by Sku. Any other row that
                    // already had this ProductId is also returned by the query.
                    DataSet dataSet = SqliteHelper.ExecuteDataSet(conn, CommandType.Text, string.Format("select SeqId,ProductId,Sku,Name,Image,Weight,Status,Visibility,Price,Quantity,Stock,CategoryIds,LocalStatus,ErrorMessage from MgtProduct where ProductId = {0}", productId));

                    using (dataSet)
                    {
                        // Only the first summary is kept; FirstOrDefault gives null when the query
                        // returned no rows.
                        return GetSummaryList(dataSet.Tables[0]).FirstOrDefault();
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }
}
