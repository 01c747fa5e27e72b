/*
 * Plain data rows for the local capture box: a product as listed, and a record of a product
 * imported into a shop. Platform, capture time and import state are held as display strings.
 */
using System;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// 本地采集箱（CaptureProduct.db）列表中的一个商品
    /// </summary>
    public class ListProducts
    {
        /// <summary>
        /// Local id in the capture box; ImportShop holds the same id as a long.
        /// </summary>
        public int ProductLocalId { get; set; }

        /// <summary>
        /// 采集来源平台（PlatFormType 的数值）
        /// </summary>
        public string CaptureType { get; set; }

        public string Subject { get; set; }

        public string ProductImage { get; set; }

        public double ProductPrice { get; set; }

        public string CaptureUrl { get; set; }

        /// <summary>
        /// 最后一次采集的时间
        /// </summary>
        public string CaptureTime { get; set; }

        /// <summary>
        /// 是否已导入当前店铺（已导入、未导入）
        /// </summary>
        public string IsImport { get; set; }
    }

    /// <summary>
    /// 本地采集箱中的商品导入店铺的记录
    /// </summary>
    public class ImportShop
    {
        public long ProductLocalId { get; set; }

        public int ShopId { get; set; }

        public string ShopName { get; set; }

        /// <summary>
        /// Shop type kept as a plain number.
        /// </summary>
        public int ShopType { get; set; }

        public DateTime ImportTime { get; set; }
    }
}
