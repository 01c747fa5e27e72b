/*
 * A search-tree node that filters products by their online selling state. The public constructor
 * builds the root node with no state and four children, one per state, and gives the Offline child
 * its own list view. The private constructor stores the state and derives the tag. SelfFilter
 * matches the exact state, or for the root any product that has a ProductId and is not deleted.
 * Refresh is always offered and, after confirmation, queues a download task limited to the node's
 * state, or covering all products for the root.
 */
using System;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Language;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.ViewModels
{
    internal class ProductOnlineStateSearchItem : ProductSearchItem
    {
        private readonly ProductOnlineState? _state;

        public ProductOnlineStateSearchItem()
            : this(null)
        {
            // Children use the private constructor, so they have no children of their own.
            ChildNodes.Add(new ProductOnlineStateSearchItem(ProductOnlineState.OnSelling));
            ChildNodes.Add(new ProductOnlineStateSearchItem(ProductOnlineState.Offline) { View = ProductListView.Offline });
            ChildNodes.Add(new ProductOnlineStateSearchItem(ProductOnlineState.Auditing));
            ChildNodes.Add(new ProductOnlineStateSearchItem(ProductOnlineState.EditingRequired));
        }

        private ProductOnlineStateSearchItem(ProductOnlineState? state)
        {
            _state = state;
            Tag = ConvertToTag(state);
        }

        protected override bool SelfFilter(AliProduct product)
        {
            if (_state != null)
            {
                return product.OnlineState == _state;
            }
            // Root rule: a local-only product with a null ProductId is not listed, nor is a
            // deleted one.
            return product.ProductId != null && product.LocalState != LocalState.Deleted;
        }

        public override bool CanRefreshDatas
        {
            get { return true; }
        }

        protected override GTATask LoadDatas(bool isRefresh)
        {
            if (isRefresh)
            {
                // For the root the prompt names all products, and for a child it names that
                // state's display name.
                var result = MessageBoxHelper.ConfirmYesNoCancel(Confirms.DownloadAssignStatusProduct.FormatWith(_state == null ? Keywords.All : _state.Value.GetDisplayName()));
                if (result != null)
                {
                    string description;
                    if (_state != null)
                    {
                        description = Lang.SyncProductByState.FormatWith(CurrentShop.ToString(), _state.Value.GetDisplayName());
                    }
                    else
                    {
                        description = Lang.SyncAllProducts.FormatWith(CurrentShop.ToString());
                    }
                    // This is the same DownloadAll call as the group node, but it passes this
                    // node's state (null for the root) and no group.
                    var task = new GTATask(description, new Action<bool, ProductOnlineState?, AliProductGroup, GTATask>(Product.EnsureInstance(CurrentShop).DownloadAll), true, true, result.Value, _state, null);
                    TaskEngine.AddTask(task);
                    return task;
                }
            }
            return null;
        }

        /// <summary>
        /// A null state or any unlisted state falls back to the generic online tag.
        /// </summary>
        protected static string ConvertToTag(ProductOnlineState? state)
        {
            if (state != null)
            {
                switch (state)
                {
                    case ProductOnlineState.OnSelling:
                        return Lang.OnlineOnSellingProductSearchItemTag;
                    case ProductOnlineState.Offline:
                        return Lang.OnlineOfflineProductSearchItemTag;
                    case ProductOnlineState.Auditing:
                        return Lang.OnlineAuditingProductSearchItemTag;
                    case ProductOnlineState.EditingRequired:
                        return Lang.OnlineEditingRequiredProductSearchItemTag;
                    default:
                        break;
                }
            }
            return Lang.OnlineProductSearchItemTag;
        }
    }
}
