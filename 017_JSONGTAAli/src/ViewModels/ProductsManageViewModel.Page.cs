/*
 * Queues a download of online products by ID that keeps going when one product fails, saves a
 * downloaded image under a name built from kind and index and cleaned of invalid characters, and
 * adds a static AppUtility member that maps a shop to its nickname.
 */
using System;
using System.IO;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品管理视图模型中各部分共用、没有一部分写出的成员：导出取列的方式、下载图片的保存、销售单位
    /// </summary>
    public partial class ProductsManageViewModel
    {
        /// <summary>
        /// 导出时每一列从产品取值的方式：按产品字段（GetExcelColumnForProduct_Price）或按价格表（ExcelColumnForProduct_Price）
        /// </summary>
        private Func<ExportColumn, ExcelColumn<AliProduct>> FuncAliProduct;

        /// <summary>
        /// 销售单位（UnitNameSelect 按单位编号取名称）
        /// </summary>
        private readonly UnitBLL _unit = UnitBLL.Instance;

        /// <summary>
        /// 按产品编号下载线上产品（覆盖本地）：在任务中逐个下载，一个失败不影响其余的，结束时报告成功与失败的个数
        /// </summary>
        public void DownloadByProductIds(long[] productIds)
        {
            TaskEngine.AddTask(new GTATask(string.Format("{0}下载指定的产品", CurrentShop), new Action<long[], GTATask>(DownloadByProductIdsTask), true, true, new object[] { productIds }));
        }

        private void DownloadByProductIdsTask(long[] productIds, GTATask task)
        {
            int failed = 0;
            for (int i = 0; i < productIds.Length; i++)
            {
                task.CheckIsPause();
                // The counter shown is 1-based, e.g. the first of five IDs shows 1/5.
                task.Message = string.Format("正在下载第 {0}/{1} 个产品…", i + 1, productIds.Length);
                try
                {
                    _productBLL.DownloadByProductIds(productIds[i]);
                }
                catch (Exception)
                {
                    // Any exception from one download is counted and the loop moves on; the error
                    // itself is not kept.
                    failed++;
                }
            }
            // Successes are derived as total minus failures, e.g. 10 IDs with 2 failures report 8
            // and 2.
            task.Message = string.Format("下载完成：成功 {0} 个，失败 {1} 个", productIds.Length - failed, failed);
        }

        /// <summary>
        /// 把一张图片存进产品的文件夹：文件名为图片种类与序号（再加上 SKU 的名称部分），扩展名取自图片地址，没有时为 .jpg；
        /// 空地址不存
        /// </summary>
        private void SaveImage(DownLoadWatermark kind, string folder, int index, string imageUri, string namePart = null)
        {
            if (string.IsNullOrWhiteSpace(imageUri))
                return;
            // For an absolute URI the extension comes from the path only, so a query string is
            // ignored; any other value is read as plain text.
            string extension = Path.GetExtension(new Uri(imageUri, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(imageUri).AbsolutePath : imageUri);
            // An extension over five characters including the dot, e.g. ".image", falls back to
            // .jpg; ".jpeg" is kept.
            if (string.IsNullOrEmpty(extension) || extension.Length > 5)
                extension = ".jpg";
            // E.g. index 2 and namePart "-Red" give the kind's enum name followed by "_2-Red";
            // characters invalid in file names then become underscores.
            string name = string.Format("{0}_{1}{2}", kind, index, namePart);
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            // WriteAllBytes overwrites any existing file with the same name.
            File.WriteAllBytes(Path.Combine(folder, name + extension), ImageUtility.DownloadImage(imageUri));
        }
    }

    /// <summary>
    /// AppUtility 上按店铺取显示文字的方法（122 的 AppUtility 不认识 OnlineShop）：导出的“所属店铺”列
    /// </summary>
    public static class AppUtilityShopExtensions
    {
        extension(AppUtility)
        {
            // Declared in an extension block for AppUtility, so it is called as
            // AppUtility.CurrentShopTransform(shop); a null shop gives null instead of throwing.
            public static string CurrentShopTransform(OnlineShop shop)
            {
                return shop == null ? null : shop.Nickname;
            }
        }
    }
}
