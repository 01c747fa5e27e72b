/*
 * Runs the two-step batch image compression and the import of products into the current shop.
 * Images_Compress hands each product to a ProductViewModel editor and records in _compressOwners
 * which product each candidate image came from; ReplaceCompressImage must follow with the
 * dictionary that call returned, because it looks owners up there to choose the backup folder.
 * Import keeps only AliProduct items, applies the page's chosen groups, queues itself when no task
 * is given, then saves each product as a new local product and adds its row to the summary list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品管理页面调用的、用到编辑器（ProductViewModel）或页面本身的视图模型成员：选中产品的批量压缩图片
    /// （每个产品交给 ProductViewModel 的单个产品形式），从店铺或分销导入产品
    /// </summary>
    public partial class ProductsManageViewModel
    {
        /// <summary>
        /// 压缩候选图片来自哪个产品（本地编号），替换时原图备份到该产品的图片目录
        /// </summary>
        private readonly Dictionary<string, int> _compressOwners = new Dictionary<string, int>();

        /// <summary>
        /// 批量压缩图片的第一步：选中产品中大于 3M 的本地图片压缩到临时文件，键为原图，值为压缩后的文件
        /// </summary>
        public Dictionary<string, string> Images_Compress(AliProductItem[] items)
        {
            var result = new Dictionary<string, string>();
            var editor = new ProductViewModel(false, CurrentShop);
            // Cleared at the start of each run, so a later compression forgets the owners recorded
            // by an earlier one; every access to the map is locked.
            lock (_compressOwners)
                _compressOwners.Clear();
            foreach (var item in items ?? new AliProductItem[0])
            {
                AliProduct product = _productBLL.GetLocalProductById(item.ID);
                if (product == null)
                    continue;
                var compressed = editor.Images_Compress(product);
                if (compressed == null)
                    continue;
                // An image already collected from an earlier product keeps its first owner, so a
                // shared file is replaced and backed up only once.
                foreach (var image in compressed.Where(c => !result.ContainsKey(c.Key)))
                {
                    result.Add(image.Key, image.Value);
                    lock (_compressOwners)
                        _compressOwners[image.Key] = product.ID;
                }
            }
            return result;
        }

        /// <summary>
        /// 批量压缩图片的第二步：用压缩后的文件替换原图（原图备份到所属产品图片目录的 original 文件夹）
        /// </summary>
        public void ReplaceCompressImage(Dictionary<string, string> compressImages)
        {
            if (compressImages == null)
                return;
            foreach (var image in compressImages)
            {
                int localId;
                // A key not found in _compressOwners leaves localId 0, which is then passed to
                // GetProductImagePath.
                lock (_compressOwners)
                    _compressOwners.TryGetValue(image.Key, out localId);
                string backupPath = Path.Combine(_productBLL.GetProductImagePath(localId), "original");
                if (!Directory.Exists(backupPath))
                    Directory.CreateDirectory(backupPath);
                string name = Path.GetFileName(new Uri(image.Key).LocalPath);
                string backup = Path.Combine(backupPath, name);
                // Finds a free backup name by adding a counter prefix, e.g. a.jpg, then 1_a.jpg,
                // then 2_a.jpg.
                for (int i = 1; File.Exists(backup); i++)
                    backup = Path.Combine(backupPath, i + "_" + name);
                // Order matters: the original is copied to the backup before it is deleted, and
                // the compressed file is copied into the original path before the temporary file
                // is deleted.
                File.Copy(image.Key, backup);
                File.Delete(image.Key);
                File.Copy(image.Value, image.Key);
                File.Delete(image.Value);
            }
        }

        /// <summary>
        /// 已导入链接：选中的速卖通产品导入为本店铺的新产品（分组为页面上刚选的分组）；其他平台的产品不能导入
        /// </summary>
        public void ImprotForShop(ICrossPlatform[] items, GTATask task)
        {
            // Items that are not AliProduct are counted in the message but left out of the import.
            var products = (items ?? new ICrossPlatform[0]).OfType<AliProduct>().ToArray();
            if (products.Length < (items ?? new ICrossPlatform[0]).Length)
                ControlLibrary.MessageBoxHelper.ShowMessage(string.Format("{0}个其他平台的产品不能导入", items.Length - products.Length));
            // Groups chosen on the page replace each product's GroupIds; with none chosen the
            // products keep their own.
            var groups = Views.ProductsManage.SelectGroup;
            if (groups != null)
            {
                foreach (var product in products)
                    product.GroupIds = groups.ToList();
            }
            ImprotForProduct(products, task);
        }

        /// <summary>
        /// 产品（分销转换来的、其他店铺的）在任务中存为本店铺的新本地产品，并加入产品列表
        /// </summary>
        public void ImprotForProduct(AliProduct[] products, GTATask task)
        {
            if (products == null || products.Length == 0)
                return;
            if (task == null)
            {
                // As in CatherSmt, a null task queues the same method and the work runs when the
                // engine calls back.
                TaskEngine.AddTask(new GTATask(string.Format("{0}导入产品", CurrentShop), new Action<AliProduct[], GTATask>(ImprotForProduct), true, true, new object[] { products }));
                return;
            }
            var productDAL = DAL.DALFactory.EnsureInstance.CreateProductDAL(CurrentShop);
            int success = 0, failed = 0;
            task.Total = (uint)products.Length;
            foreach (var product in products)
            {
                task.CheckIsPause();
                // Clearing the online ID and state and setting this shop's ID makes the save a new
                // unpublished local product, not a link to the source.
                product.ProductId = null;
                product.OnlineState = null;
                product.ShopId = CurrentShop.ShopId;
                if (_productBLL.SaveProduct(product, productDAL))
                {
                    var row = new AliProductItem();
                    row.UpdateProperty(product);
                    // Each saved product also gets a summary row, added through
                    // InsertOrReplaceForThread with AliProductItem.Compare, so the list shows it
                    // without a reload.
                    _productBLL.SummaryProducts.InsertOrReplaceForThread(row, AliProductItem.Compare);
                    success++;
                }
                else
                {
                    failed++;
                }
                task.PercentProgress = (uint)(success + failed);
                task.Message = string.Format("正在导入产品，成功{0}，失败{1}", success, failed);
            }
            task.Message = string.Format("导入完成，成功{0}，失败{1}，可在新增列表内查看！", success, failed);
        }
    }
}
