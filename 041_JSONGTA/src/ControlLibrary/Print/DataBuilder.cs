/*
 * Builds the DataSet used to print purchase lists. Each PurchaseEntity becomes a flat
 * PurchaseItem, the list is wrapped in a BuilderItem and passed to PrintHelperBase.CreateDataSet.
 * The DataTable and DataColumn attributes name the "Purchase" table and its columns. Each
 * PurchaseItem constructor downloads its product image and blocks until the download callback
 * marks a DefaultImage holder as done, so items are built one after another on the calling thread.
 * Helper calls this from a BackgroundWorker's DoWork.
 */
namespace JSON.GTA.ControlLibrary.Print
{
    using System.Data;
    using JSON.GTA.API.Contract;
    using System.Collections.Generic;
    using JSON.DataTableConverter;

    internal static class DataBuilder
    {
        /// <summary>
        /// 获取打印数据
        /// </summary>
        /// <param name="datas">选中的数据</param>
        /// <returns></returns>
        public static DataSet GetPrintDatas(IEnumerable<PurchaseEntity> datas)
        {
            // Only one report type exists, so this goes straight to the purchase builder.
            return GetPurchase(datas);
        }

        /// <summary>
        /// 采购单
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private static DataSet GetPurchase(IEnumerable<PurchaseEntity> datas)
        {
            var purchases = new List<PurchaseItem>();
            // Items are built in the order of datas, each waiting for its own image before the
            // next starts.
            foreach (var item in datas)
            {
                var temp = new PurchaseItem(item);
                if (temp != null)
                {
                    purchases.Add(temp);
                }
            }

            var builder = new BuilderItem<PurchaseItem>(purchases);

            return PrintHelperBase.CreateDataSet(builder);
        }
    }

    /// <summary>
    /// Holder passed as the download Tag; Picture stays null if the download or the file read
    /// fails.
    /// </summary>
    internal class DefaultImage
    {
        public DefaultImage()
        {
            // Starts false so the constructor's wait loop keeps polling until the callback sets
            // it.
            this.IsDownloaded = false;
        }
        [DataColumn("Picture")]
        public byte[] Picture { get; set; }

        public bool IsDownloaded { get; set; }
    }

    /// <summary>
    /// 采购单打印数据项
    /// </summary>
    [DataTable("Purchase")]
    internal class PurchaseItem
    {
        /// <summary>
        /// Finds its target through result.Tag, so one static method serves every item.
        /// </summary>
        private static void DownloadCompletedCallback(JSON.GTA.Caching.ImageDownlaodResult result)
        {
            DefaultImage entity = result.Tag as DefaultImage;

            if (entity != null)
            {
                if (result.Error == null)
                {
                    try
                    {
                        // A read failure is swallowed, leaving Picture null.
                        entity.Picture = System.IO.File.ReadAllBytes(result.LocalFile);
                    }
                    catch
                    {
                    }
                }
                // Set outside the error check, so the waiting constructor is released whether or
                // not the download succeeded.
                entity.IsDownloaded = true;
            }
        }

        public PurchaseItem(PurchaseEntity items)
        {
            // A fresh holder per item keeps one item's callback from writing another item's
            // picture.
            DefaultImage image = new DefaultImage();
            JSON.GTA.Caching.ImageDownloader.Download(items.ImageUrl, DownloadCompletedCallback, image);

            // Polls every 300 ms with no timeout; the loop ends only when the callback sets
            // IsDownloaded.
            while (!image.IsDownloaded)
            {
                System.Threading.Thread.Sleep(300);
            }

            // The ImageUrl column holds the picture bytes, not a URL, and is null when no picture
            // was read.
            this.ImageUrl = image.Picture;
            this.InventoryQuantity = items.InventoryQuantity;
            // Missing nullable counts print as 0, and a missing UnitCost as 0m.
            this.MinQuantity = items.MinQuantity.GetValueOrDefault();
            // Turns the flag into yes/no display text for the printed sheet.
            this.OnSale = items.OnSale ? "是" : "否";
            this.Positions = items.Positions;
            this.ProductName = items.ProductName;
            this.Property = items.Property;
            this.PurchaseForecast = items.PurchaseForecast.GetValueOrDefault();
            this.PurchaseQuantity = items.PurchaseQuantity.GetValueOrDefault();
            this.Remark = items.Remark;
            this.Sku = items.Sku;
            this.UnitCost = items.UnitCost.GetValueOrDefault();
            this.Url = items.Url;
        }

        /// <summary>
        /// 图片
        /// </summary>
        [DataColumn("ImageUrl")]
        public byte[] ImageUrl { get; set; }

        /// <summary>
        /// 库存
        /// </summary>
        [DataColumn("InventoryQuantity")]
        public int InventoryQuantity { get; set; }

        /// <summary>
        /// 最小数量
        /// </summary>
        [DataColumn("MinQuantity")]
        public int MinQuantity { get; set; }

        /// <summary>
        /// 在售
        /// </summary>
        [DataColumn("OnSale")]
        public string OnSale { get; set; }

        /// <summary>
        /// 仓位
        /// </summary>
        [DataColumn("Positions")]
        public string Positions { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        [DataColumn("ProductName")]
        public string ProductName { get; set; }

        /// <summary>
        /// 产品属性
        /// </summary>
        [DataColumn("Property")]
        public string Property { get; set; }

        /// <summary>
        /// 采购预计数量
        /// </summary>
        [DataColumn("PurchaseForecast")]
        public int PurchaseForecast { get; set; }

        /// <summary>
        /// 采购数量
        /// </summary>
        [DataColumn("PurchaseQuantity")]
        public int PurchaseQuantity { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataColumn("Remark")]
        public string Remark { get; set; }

        /// <summary>
        /// SKU
        /// </summary>
        [DataColumn("Sku")]
        public string Sku { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [DataColumn("UnitCost")]
        public decimal UnitCost { get; set; }

        /// <summary>
        /// 链接
        /// </summary>
        [DataColumn("Url")]
        public string Url { get; set; }
    }
}
