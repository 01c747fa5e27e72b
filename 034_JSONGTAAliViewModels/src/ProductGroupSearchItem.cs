/*
 * A search-tree node for one product group. The constructor builds child nodes recursively from
 * the group's child groups. SelfFilter decides by group ids whether a product belongs under this
 * node. On refresh, LoadDatas asks the user to confirm, then queues a background download task
 * limited to this group. Only leaf groups with a positive id can be refreshed, because any group
 * with a non-null ChildGroups list keeps _canRefreshDatas false.
 */
using System;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Language;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.ViewModels
{
    internal class ProductGroupSearchItem : ProductSearchItem
    {
        private readonly AliProductGroup _group;
        private bool _canRefreshDatas;

        public ProductGroupSearchItem(AliProductGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            _group = group;
            Tag = _group.Name;

            if (_group.ChildGroups != null)
            {
                foreach (var spg in _group.ChildGroups)
                {
                    ChildNodes.Add(new ProductGroupSearchItem(spg));
                }
                IsExpanded = true;
            }
            else
            {
                // Id 0 is the node that SelfFilter uses for ungrouped products, so it and any id
                // below zero are not offered for a group download.
                _canRefreshDatas = _group.Id > 0;
            }
        }

        protected override GTATask LoadDatas(bool isRefresh)
        {
            if (isRefresh)
            {
                var result = MessageBoxHelper.ConfirmYesNoCancel(Confirms.DownloadAssignGroupProduct.FormatWith(_group.Name));
                // A null answer queues nothing and returns null. Otherwise result.Value becomes
                // the first bool argument of DownloadAll, passed with no online state and this
                // group.
                if (result != null)
                {
                    var description = Lang.SyncProductByGroup.FormatWith(CurrentShop.ToString(), _group.Name);
                    var task = new GTATask(description, new Action<bool, ProductOnlineState?, AliProductGroup, GTATask>(Product.EnsureInstance(CurrentShop).DownloadAll), true, true, result.Value, null, _group);
                    TaskEngine.AddTask(task);
                    return task;
                }
            }
            return null;
        }

        public override bool CanRefreshDatas
        {
            get { return _canRefreshDatas; }
        }

        protected override bool SelfFilter(AliProduct product)
        {
            if (product.LocalState == LocalState.Deleted)
            {
                return false;
            }
            // Products with no group ids match only the id-0 node. For example, empty GroupIds
            // with _group.Id 5 gives false.
            if (product.GroupIds == null || product.GroupIds.Count == 0)
            {
                return _group.Id == 0;
            }
            if (_group.Id != 0)
            {
                // A parent matches only through its direct children's ids, never its own. For
                // example, for parent 1 with child 2, GroupIds {1} fails and {2} passes.
                if (ChildNodes != null && ChildNodes.Count > 0)
                {
                    foreach (ProductGroupSearchItem node in ChildNodes)
                    {
                        var cItem = node;
                        if (product.GroupIds.Contains(id => id == cItem._group.Id))
                            return true;
                    }
                }
                else
                {
                    return product.GroupIds.Contains(id => id == _group.Id);
                }
            }
            return false;
        }
    }
}
