/*
 * Keeps the shop's product summary list and fills it from the online store. SummaryProducts loads
 * lazily from the shop's product store, and EnsureInstance with includeOffLineProduct reloads it
 * in place. DownloadAll pages through the online product lists per state, fetches each product's
 * details, saves them, and updates the matching list row through InsertOrReplaceForThread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 店铺商品的摘要列表、明细读取与从线上同步（Product.cs 至 Product.11 中其余部分仍在构建之外）
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// 同步时每页下载的商品数
        /// </summary>
        private const int DownloadPageSize = 50;

        private ObservableCollection<AliProductItem> _summaryProducts;

        /// <summary>
        /// 店铺的商品摘要（产品列表的数据源），首次读取时从店铺商品库载入；保存、下载后以 InsertOrReplaceForThread 更新
        /// </summary>
        public ObservableCollection<AliProductItem> SummaryProducts
        {
            get
            {
                // Double-checked lazy load: the second null test inside the lock stops two threads
                // that both saw null from loading the list twice.
                if (_summaryProducts == null)
                {
                    lock (_instances)
                    {
                        if (_summaryProducts == null)
                            _summaryProducts = new ObservableCollection<AliProductItem>(_productDAL.GetProductList(true).Select(ToItem));
                    }
                }
                return _summaryProducts;
            }
        }

        /// <summary>
        /// 店铺的商品业务对象（摘要列表含各状态的产品）；includeOffLineProduct 时重新从商品库载入全部摘要（含下架的产品）
        /// </summary>
        public static Product EnsureInstance(OnlineShop shop, bool includeOffLineProduct)
        {
            Product instance = EnsureInstance(shop);
            // Only an already loaded list is refreshed, since an unread list is loaded later by
            // the lazy getter anyway. The existing collection is cleared and refilled rather than
            // replaced, so anything holding it keeps seeing the new rows.
            if (includeOffLineProduct && instance._summaryProducts != null)
            {
                var items = instance._productDAL.GetProductList(true).Select(ToItem).ToArray();
                instance._summaryProducts.ClearForThread();
                instance._summaryProducts.AddRangeForThread(items);
            }
            return instance;
        }

        private static AliProductItem ToItem(AliProduct product)
        {
            var item = new AliProductItem();
            item.UpdateProperty(product);
            return item;
        }

        /// <summary>
        /// 同步店铺产品：下载线上 state 状态（为空时全部状态）的产品
        /// </summary>
        public void DownloadAll(bool isCover, ProductOnlineState? state, AliProductGroup group, GTATask task)
        {
            DownloadAll(isCover, state == null ? null : new[] { state.Value }, group, task);
        }

        /// <summary>
        /// 同步店铺产品：下载线上 states 状态（为空时全部状态）、group 分组（为空时全部分组）的产品（带详情）存入店铺商品库，并更新摘要列表
        /// </summary>
        /// <param name="isCover">是否覆盖本地的修改</param>
        public void DownloadAll(bool isCover, ProductOnlineState[] states, AliProductGroup group, GTATask task)
        {
            IProductAPI api = ProductQmApi.EnsureInstance(CurrentShop);
            // No states means every ProductOnlineState value, each listed separately.
            if (states == null || states.Length == 0)
                states = (ProductOnlineState[])Enum.GetValues(typeof(ProductOnlineState));
            long? groupId = group == null ? (long?)null : group.Id;
            var summaries = new List<AliProduct>();
            foreach (var state in states)
            {
                // totalPage starts at 1 so the first page is requested, and FindProductList then
                // reports the real page count. For example, 120 products at 50 per page give 3, so
                // the loop goes on to pages 2 and 3.
                int totalPage = 1;
                for (int page = 1; page <= totalPage; page++)
                {
                    if (task != null) task.CheckIsPause();
                    summaries.AddRange(api.FindProductList(state, groupId, page, DownloadPageSize, out totalPage));
                }
            }
            // Total is the number of listed products, and PercentProgress counts products done (i
            // + 1) rather than a percentage.
            if (task != null) task.Total = (uint)summaries.Count;
            for (int i = 0; i < summaries.Count; i++)
            {
                if (task != null) task.CheckIsPause();
                AliProduct summary = summaries[i];
                AliProduct product = api.GetProductInfo(summary.ProductId.Value, true);
                // The detail is merged with the list entry. Online state and price range come from
                // the summary, while group IDs and images are taken from it only when the detail
                // lacks them.
                product.OnlineState = summary.OnlineState;
                if (product.GroupIds == null || product.GroupIds.Count == 0)
                    product.GroupIds = summary.GroupIds;
                if (product.Images == null)
                    product.Images = summary.Images;
                product.MinPrice = summary.MinPrice;
                product.MaxPrice = summary.MaxPrice;
                int localId = _productDAL.SaveDownloaded(product, isCover);
                // The saved row is read back by its local ID so the list shows what was actually
                // stored.
                var saved = _productDAL.GetProductList(true, new[] { localId }).FirstOrDefault();
                if (saved != null)
                    SummaryProducts.InsertOrReplaceForThread(ToItem(saved), AliProductItem.Compare);
                if (task != null) task.PercentProgress = (uint)(i + 1);
            }
        }
    }
}
