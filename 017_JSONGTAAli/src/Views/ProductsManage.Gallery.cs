/*
 * Tracks the downloads of the SKU picture replacement by subscribing once to the shared download
 * pool. The first read of hasDownLoad attaches the handlers. After that, each added task records
 * its original address, and each finished task adds to the success or failure count and resets the
 * in-progress counts from the pool. The other helpers show the replacement picture window, match
 * the selected products to SKU attribute values, detect multi-SKU items and create a batch of
 * publish times.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// The page's state and helpers that only its SKU-picture pieces (ProductsManage.9/.4) use: the
    /// download bookkeeping of the SKU attribute picture replacement (fed by NetCache's download pool),
    /// the targeted replacement's search, and the offline publish's options.
    /// </summary>
    public partial class ProductsManage
    {
        /// <summary>
        /// This list is filled only by the TaskAdded handler attached in WatchNetCache.
        /// </summary>
        private readonly List<string> _hasDownLoad = new List<string>();
        /// <summary>
        /// Guards WatchNetCache so the pool handlers are attached only once per page.
        /// </summary>
        private bool _watchingNetCache;
        private int _nowLoading;
        private int _nowAdd;
        // 本次替换中下载完成和失败的张数
        private int nowChange;
        private int nowFail;
        // 本次替换中下载失败的图片
        private string[] notAvailable = new string[0];

        /// <summary>
        /// 本次替换要下载的图片（替换图的地址，加入下载时记下）
        /// </summary>
        private List<string> hasDownLoad
        {
            get
            {
                // Reading the list is what starts the watching, so code that records downloads
                // must read hasDownLoad before tasks are added, or those tasks go unrecorded.
                WatchNetCache();
                return _hasDownLoad;
            }
        }

        /// <summary>
        /// 还在下载的图片张数（本程序下载时）；下载都完成时为 0
        /// </summary>
        private int nowLoading
        {
            get { return _nowLoading; }
            // Once the pool has no tasks left, any value assigned is stored as 0; setting 3 while
            // the pool is empty stores 0.
            set { _nowLoading = NetCache.Instance.TasksPool.NowFindTaskCount == 0 ? 0 : value; }
        }

        /// <summary>
        /// 还在处理的图片张数（有图片处理服务时）；处理都完成时为 0
        /// </summary>
        private int nowAdd
        {
            get { return _nowAdd; }
            set { _nowAdd = NetCache.Instance.TasksPool.NowFindTaskCount == 0 ? 0 : value; }
        }

        private void WatchNetCache()
        {
            if (_watchingNetCache)
                return;
            _watchingNetCache = true;
            var pool = NetCache.Instance.TasksPool;
            // Records each new task's InitialImagesUrl.
            pool.TaskAdded += (sender, e) => _hasDownLoad.Add(e.Data.InitialImagesUrl);
            pool.TaskFinished += (sender, e) =>
            {
                if (e.Error == null)
                {
                    nowChange++;
                }
                else
                {
                    nowFail++;
                    // The array is rebuilt with the failed address appended, so [a] becomes [a,
                    // b].
                    notAvailable = notAvailable.Concat(new[] { e.Data.InitialImagesUrl }).ToArray();
                    Log("下载图片失败：" + e.Data.InitialImagesUrl + "，" + e.Error.Message);
                }
                // Both counts are set from the pool's remaining tasks, and the setters turn them
                // into 0 once the pool is empty.
                nowLoading = nowAdd = pool.NowFindTaskCount;
            };
        }

        private void Log(string message)
        {
            LogProvider.GetCurrentClassLogger().Info(message);
        }

        /// <summary>
        /// 显示（没有时先建）替换用的图片窗口，列出找到的替换图
        /// </summary>
        private void NewImage(ref ImgForm imgForm)
        {
            // imgForm is passed by ref so that a window created here is kept by the caller and
            // reused on the next call.
            if (imgForm == null)
                imgForm = new ImgForm();
            imgForm.Owner = Window.GetWindow(this);
            // The window is refilled from the business object's current image data every time it
            // is shown.
            imgForm.SetImages(_viewModel.ProductBLL.ImagesData);
            imgForm.Show();
        }

        /// <summary>
        /// 在所选产品中找有这些 SKU 属性值的产品及其现在的图片；有找到时为真
        /// </summary>
        private bool FindPropPics(IEnumerable<CustomPropertyValue> values)
        {
            // Selected rows whose original product cannot be found are dropped.
            var products = _viewModel.GetSelectedItems()
                .Select(i => _viewModel.ProductBLL.GetOriginalProductById(i.ID))
                .Where(p => p != null)
                .ToArray();
            bool found = false;
            foreach (var value in values)
            {
                // Each value's product list is rebuilt from scratch, so repeated searches do not
                // pile up products.
                value.Products.Clear();
                value.SaveProduct = _viewModel.ProductBLL.UpdateProductStableNumberId;
                foreach (var product in products)
                {
                    // A product with no SKU property list is treated as having none, and a
                    // property counts only if both its attribute ID and its value ID match.
                    var property = (product.SkuPropertyList ?? new ReadOnlyCollection<AliProductSkuProperty>(new AliProductSkuProperty[0]))
                        .FirstOrDefault(p => p != null && p.AttrId == value.AttrId && p.AttrValueId == value.ValueId);
                    if (property == null)
                        continue;
                    value.Products.Add(product);
                    // The old image is taken from the first matching product that has a custom
                    // image, and later matches do not overwrite it.
                    if (value.OldImageUri == null && property.CustomImage != null)
                        value.OldImageUri = property.CustomImage.ImageUri;
                    found = true;
                }
            }
            if (!found)
                MessageBoxHelper.ShowMessage("所选产品中没有这些属性值");
            return found;
        }

        /// <summary>
        /// 所选产品中有多 SKU 的（商家编码不止一个）
        /// </summary>
        private static bool IsMultiSkuRelationProducts(AliProductItem[] items)
        {
            // An item is multi-SKU when its code splits into more than one non-empty part on
            // semicolons; "A;B" counts, "A;" does not.
            return (items ?? new AliProductItem[0]).Any(i => !string.IsNullOrWhiteSpace(i.SkuCode)
                && i.SkuCode.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length > 1);
        }

        /// <summary>
        /// 从现在起、避开已占用的时间点的一批发布时间
        /// </summary>
        private static BatchTimeSpecData NewBatchTimeSpecData(IEnumerable<DateTime> holes)
        {
            // The batch starts from the current time, and holes are passed through for the batch
            // object to avoid.
            return new BatchTimeSpecData(DateTime.Now, holes);
        }
    }
}
