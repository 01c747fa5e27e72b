/*
 * Reads products from ALI_PRODUCT into AliProduct objects and saves products downloaded from the
 * online shop. Both GetProductList overloads build one parameterized query and turn each row into
 * a product through ReadProduct. ReadProduct prefers a whole product serialized in the DATA column
 * and otherwise maps the individual columns. The four-argument overload then remaps marks against
 * a caller-supplied list. SaveDownloaded matches a download to a local row by its online
 * PRODUCT_ID, inserts or updates it under the store's lock, and returns the local ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.DAL
{
    public partial interface IProductDAL
    {
        /// <summary>
        /// 店铺商品库中的商品（ID 为本地编号）：localIds 不为空时只取这些，productId 有值时只取该线上商品；isSummary 时不读详情
        /// </summary>
        IList<AliProduct> GetProductList(bool isSummary, int[] localIds = null, long? productId = null);

        /// <summary>
        /// 同上（productId 为 0 时不限线上编号）；商品的标记换为程序标记（marks）中编号相同的那些
        /// </summary>
        IList<AliProduct> GetProductList(bool isSummary, int[] localIds, long productId, JSON.GTA.API.Contract.MemberMark[] marks);

        /// <summary>
        /// 保存从线上下载的商品：按线上编号对应本地商品，没有时新增；isCover 为否时本地修改过的商品不被覆盖。返回本地编号
        /// </summary>
        int SaveDownloaded(AliProduct product, bool isCover);
    }

    internal partial class ProductDAL
    {
        public IList<AliProduct> GetProductList(bool isSummary, int[] localIds = null, long? productId = null)
        {
            var parameters = new Dictionary<string, object>();
            var where = new List<string>();
            if (localIds != null)
            {
                for (int i = 0; i < localIds.Length; i++)
                    parameters["id" + i] = localIds[i];
                where.Add(localIds.Length == 0 ? "0" : "[ID] IN (" + string.Join(",", localIds.Select((id, i) => "@id" + i)) + ")");
            }
            if (productId != null)
            {
                parameters["PRODUCT_ID"] = productId.Value;
                where.Add("[PRODUCT_ID] = @PRODUCT_ID");
            }
            // With no filters the WHERE clause is omitted and every product is returned, newest
            // local ID first.
            string sql = "SELECT * FROM [ALI_PRODUCT]" + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "") + " ORDER BY [ID] DESC";
            using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
            {
                return Db.Query(connection, sql, parameters).Rows.Cast<DataRow>().Select(r => ReadProduct(r, isSummary)).ToList();
            }
        }

        public IList<AliProduct> GetProductList(bool isSummary, int[] localIds, long productId, JSON.GTA.API.Contract.MemberMark[] marks)
        {
            // A productId of 0 or below becomes null, so it applies no filter.
            IList<AliProduct> products = GetProductList(isSummary, localIds, productId > 0 ? productId : (long?)null);
            if (marks != null)
            {
                // Only products that already carry marks are touched, and only when marks is not
                // null.
                foreach (var product in products.Where(p => p.Marks != null && p.Marks.Count > 0))
                    product.Marks = new JSON.GTA.API.Contract.MarkCollection(product.Marks
                        .Select(m => marks.FirstOrDefault(k => k.SeqId == m.SeqId)).Where(m => m != null).ToArray());
            }
            return products;
        }

        private AliProduct ReadProduct(DataRow row, bool isSummary)
        {
            // 整件保存过的商品从 DATA 列读出，本地编号、状态与标记以列为准
            string data = Db.Has(row, "DATA") ? Db.Str(row, "DATA") : null;
            // Db.Has guards the lookup because SELECT * may return no DATA column. An absent or
            // empty DATA falls through to the per-column mapping below.
            if (!string.IsNullOrEmpty(data))
            {
                AliProduct whole = FromJson<AliProduct>(data);
                whole.ID = Db.Int(row, "ID");
                whole.ShopId = CurrentShop.ShopId;
                whole.LocalState = Db.Enum(row, "LOCAL_STATE", LocalState.None);
                // A NULL ONLINE_STATE stays null rather than becoming the enum's zero value.
                whole.OnlineState = Db.LongN(row, "ONLINE_STATE") == null ? (ProductOnlineState?)null : (ProductOnlineState)Db.Long(row, "ONLINE_STATE");
                string marks = Db.Str(row, "MARKS");
                // Marks are taken from the column only when it holds something; otherwise the
                // marks inside the JSON are kept. Business info, by contrast, is always taken from
                // its column.
                if (!string.IsNullOrEmpty(marks))
                    whole.Marks = new JSON.GTA.API.Contract.MarkCollection(FromJson<JSON.GTA.API.Contract.MemberMark[]>(marks));
                whole.ProductBusinessInfo = FromJson<AliProEverydayBusinessInfo[]>(Db.Str(row, "BUSINESS_INFO"));
                // Summary reads clear the detail, the same as the per-column path does.
                if (isSummary)
                    whole.Detail = null;
                return whole;
            }
            // The column keeps a single group. A positive GROUP_ID gives a one-element GroupIds
            // list, and 0 or less gives an empty one.
            long groupId = Db.Long(row, "GROUP_ID");
            // Images are stored as one ';'-separated string, so "a.jpg;b.jpg" becomes two entries.
            // An empty value gives null Images.
            string images = Db.Str(row, "IMAGES");
            return new AliProduct
            {
                ID = Db.Int(row, "ID"),
                ProductId = Db.LongN(row, "PRODUCT_ID"),
                ShopId = CurrentShop.ShopId,
                Subject = Db.Str(row, "SUBJECT"),
                CategoryId = Db.Long(row, "CATEGORY_ID"),
                GroupIds = groupId > 0 ? new List<long> { groupId } : new List<long>(),
                Images = string.IsNullOrEmpty(images) ? null : AliProductImage.Create(images.Split(';')),
                ProductPrice = Db.Dbl(row, "PRODUCT_PRICE"),
                MinPrice = Db.Dbl(row, "MIN_PRICE"),
                MaxPrice = Db.Dbl(row, "MAX_PRICE"),
                Detail = isSummary ? null : Db.Str(row, "DETAIL"),
                Keyword = Db.Str(row, "KEYWORD"),
                UnitID = Db.Int(row, "PRODUCT_UNIT"),
                DeliveryTime = Db.Int(row, "DELIVERY_TIME"),
                FreightTemplateId = Db.Long(row, "TEMPLATE_ID"),
                PromiseTemplateID = Db.Long(row, "PROMISETEMPLATEID"),
                GrossWeight = Db.Dbl(row, "GROSS_WEIGHT"),
                PackageLength = Db.Int(row, "PACKAGE_LENGTH"),
                PackageWidth = Db.Int(row, "PACKAGE_WIDTH"),
                PackageHeight = Db.Int(row, "PACKAGE_HEIGHT"),
                SkuCode = Db.Str(row, "SKU_CODE"),
                LocalState = Db.Enum(row, "LOCAL_STATE", LocalState.None),
                OnlineState = Db.LongN(row, "ONLINE_STATE") == null ? (ProductOnlineState?)null : (ProductOnlineState)Db.Long(row, "ONLINE_STATE"),
                GmtCreate = Db.Date(row, "GMT_CREATE"),
                UpdateTime = Db.Date(row, "UPDATE_DATE"),
                ProductBusinessInfo = FromJson<AliProEverydayBusinessInfo[]>(Db.Str(row, "BUSINESS_INFO")),
            };
        }

        public int SaveDownloaded(AliProduct product, bool isCover)
        {
            // LOCAL_STATE is forced to None, so a saved download ends in that state unless the
            // update below is skipped.
            var values = Columns(product);
            values["LOCAL_STATE"] = LocalState.None;
            // 下载的商品不带本地的 SKU 编码、错误信息和标记
            foreach (var local in new[] { "SKU_CODE", "ERROR_MESSAGE", "MARKS" })
                values.Remove(local);
            // The lock from Db.GetLock is held across both the lookup and the write. Other code
            // locking the same store therefore cannot insert the same online product between them.
            lock (Db.GetLock(CurrentShop.ProductConnectionString))
            {
                using (var connection = Db.Open(CurrentShop.ProductConnectionString, Db.ProductScript))
                {
                    // Matches on the online PRODUCT_ID and takes the first row found.
                    DataRow row = Db.Query(connection, "SELECT [ID],[LOCAL_STATE] FROM [ALI_PRODUCT] WHERE [PRODUCT_ID] = @PRODUCT_ID", new { PRODUCT_ID = product.ProductId })
                        .Rows.Cast<DataRow>().FirstOrDefault();
                    // With no local row yet, the download is inserted and its new key is returned.
                    if (row == null)
                        return (int)Db.InsertRow(connection, "ALI_PRODUCT", values);
                    // A row marked Changed keeps its local edits unless isCover is set, and either
                    // way its existing ID is returned. For example, Changed row 12 with isCover
                    // false returns 12 and is left untouched.
                    int id = Db.Int(row, "ID");
                    // 本地修改过的商品只在选择覆盖时以线上的替换
                    if (isCover || Db.Enum(row, "LOCAL_STATE", LocalState.None) != LocalState.Changed)
                        Db.UpdateRow(connection, "ALI_PRODUCT", values, "[ID] = @ID", new { ID = id });
                    return id;
                }
            }
        }
    }
}
