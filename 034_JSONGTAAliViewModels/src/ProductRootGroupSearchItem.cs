/*
 * Builds a root search node over all of a shop's products, with one child node per product group
 * plus an Ungrouped node. Setting CurrentShop fetches that shop's ProductGroupBLL, and the
 * GroupBLL setter rebuilds the children and subscribes to DatasChanged so later group changes
 * rebuild them again. The node's own filter drops products whose LocalState is NotInBizCentre. A
 * refresh asks the user first, then queues a download-all task on TaskEngine.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace JSON.GTA.Ali.ViewModels
{
    public class ProductRootGroupSearchItem : ProductSearchItem
    {
        public ProductRootGroupSearchItem()
        {
            Tag = Lang.AllGroupProductSearchItemTag;
        }

        private ProductGroupBLL _groupBLL;
        public ProductGroupBLL GroupBLL
        {
            get
            {
                return _groupBLL;
            }
            private set
            {
                // The old BLL is unsubscribed before the field changes and the new one is
                // subscribed only after the rebuild, so a replaced BLL no longer triggers rebuilds
                // of this node.
                if (_groupBLL != value)
                {
                    if (GroupBLL != null)
                    {
                        GroupBLL.DatasChanged -= GroupBLL_DatasChanged;
                    }
                    _groupBLL = value;
                    OnPropertyChanged("GroupBLL");
                    RefreshChildNodes();
                    if (GroupBLL != null)
                    {
                        GroupBLL.DatasChanged += GroupBLL_DatasChanged;
                    }
                }
            }
        }

        private void GroupBLL_DatasChanged(object sender, EventArgs e)
        {
            // The rebuild is run through AppContext's synchronization context rather than directly
            // on whatever thread raised DatasChanged.
            AppContext.asyncOperation.SynchronizationContext.Send(RefreshChildNodes);
        }

        private void RefreshChildNodes()
        {        
            List<ProductGroupSearchItem> list = new List<ProductGroupSearchItem>();
            if (GroupBLL != null && GroupBLL.Datas != null)
            {
                foreach (var group in GroupBLL.Datas)
                {
                    list.Add(new ProductGroupSearchItem(group));
                }
            }
            // Ungrouped is always appended last: three groups give four child nodes, and a null
            // BLL or null Datas gives only the Ungrouped node.
            list.Add(new ProductGroupSearchItem(AliProductGroup.Ungrouped));

            this.ChildNodes = new ObservableCollection<SearchItem>(list);
        }

        protected override bool SelfFilter(AliProduct product)
        {
            return product.LocalState != LocalState.NotInBizCentre; 
        }

        public override bool CanRefreshDatas
        {
            get
            {
                return true;
            }
        }

        protected override GTATask LoadDatas(bool isRefresh)
        {
            if (isRefresh)
            {
                bool? confirm = MessageBoxHelper.ConfirmYesNoCancel(string.Format(Confirms.DownloadAssignGroupProduct, Keywords.All), null);
                // A null answer means cancel, so no task is queued and null is returned; a yes or
                // no answer is passed on to DownloadAll as confirm.Value.
                if (confirm.HasValue)
                {
                    string reason = String.Format(Lang.SyncAllProducts, CurrentShop.ToString());
                    var task = new GTATask(reason, new Action<bool, ProductOnlineState?, AliProductGroup, GTATask>(Product.EnsureInstance(CurrentShop).DownloadAll), true, true, confirm.Value, null, null);
                    TaskEngine.AddTask(task);
                    return task;
                }
            }
            return null;
        }

        public override ONLINE_SHOP CurrentShop
        {
            get
            {
                return base.CurrentShop;
            }
            set
            {
                base.CurrentShop = value;
                // Reads CurrentShop back after the base setter, so the group BLL follows whatever
                // value the base stored.
                GroupBLL = ProductGroupBLL.EnsureInstance(CurrentShop);
            }
        }
    }
}
