/*
 * Builds the search tree for the product list. Each ProductSearchItem pairs a display tag with a
 * predicate over AliProductItem summaries and can hold child nodes. CreateRoot assembles a fixed
 * tree, and the two private factories build its online-state and local-state leaves, taking their
 * tags from DisplayHelper.
 */
using System;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品列表的搜索分区：按本地或线上状态筛选产品摘要
    /// </summary>
    public class ProductSearchItem : SearchItem
    {
        private readonly Func<AliProductItem, bool> _filter;

        /// <summary>
        /// The childNodes are appended in the order given; passing none makes a leaf.
        /// </summary>
        public ProductSearchItem(string tag, Func<AliProductItem, bool> filter, params SearchItem[] childNodes)
        {
            Tag = tag;
            _filter = filter;
            foreach (var item in childNodes)
            {
                ChildNodes.Add(item);
            }
        }

        public override bool Filter(AliProductItem value)
        {
            // Null items never match; a null predicate matches every non-null item.
            return value != null && (_filter == null || _filter(value));
        }

        /// <summary>
        /// 搜索树：[0] 全部产品，[1] 新增（本地未发布），[2] 线上产品（其下按在线状态），[3] 本地状态（修改过、草稿、发布失败），[4] 回收站
        /// </summary>
        public static SearchItem CreateRoot()
        {
            // Every node except the last excludes LocalState.Delete. Deleted products therefore
            // appear only under the recycle-bin node, which sits directly under the root and
            // matches Delete alone.
            return new SearchItem
            {
                ChildNodes =
                {
                    new ProductSearchItem("全部产品", p => p.LocalState != LocalState.Delete),
                    new ProductSearchItem("新增", p => p.ProductId == null && p.LocalState != LocalState.Delete),
                    new ProductSearchItem("线上产品", p => p.ProductId != null && p.LocalState != LocalState.Delete,
                        OnlineState(ProductOnlineState.onSelling),
                        OnlineState(ProductOnlineState.offline),
                        OnlineState(ProductOnlineState.auditing),
                        OnlineState(ProductOnlineState.editingRequired)),
                    new ProductSearchItem("本地状态", p => p.LocalState != LocalState.None && p.LocalState != LocalState.Delete,
                        LocalStateItem(LocalState.Changed),
                        LocalStateItem(LocalState.Draft),
                        LocalStateItem(LocalState.PublishFail)),
                    LocalStateItem(LocalState.Delete)
                }
            };
        }

        private static ProductSearchItem OnlineState(ProductOnlineState state)
        {
            // This also excludes Delete, so a product in the recycle bin drops out of every
            // online-state node.
            return new ProductSearchItem(DisplayHelper.GetDisplayName(state), p => p.OnlineState == state && p.LocalState != LocalState.Delete);
        }

        private static ProductSearchItem LocalStateItem(LocalState state)
        {
            // This matches the state exactly, with no Delete exclusion, which is why the same
            // factory can build the recycle-bin node.
            return new ProductSearchItem(DisplayHelper.GetDisplayName(state), p => p.LocalState == state);
        }
    }
}
