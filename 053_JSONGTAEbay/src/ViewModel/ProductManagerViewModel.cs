/*
 * Backs the eBay product manager screen. It holds the product search tree and its selected node,
 * and hands product operations to a shop-specific ProductBLL: download, online sync, ending
 * listings, relisting, delete, status change, publish, and import/export. Long operations are
 * either queued as GTATask objects on TaskEngine or run through ThreadProxy, with DefaultCallback
 * reporting errors. SelectedSearchItemChanged is the shared reload signal: it is raised when
 * SelectedSearchItem is assigned, after a download completes and after a delete. The selected
 * products live in the view and are read through the constructor callbacks, which are marshalled
 * onto the owner's dispatcher thread when called from another thread.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.ViewModel
{
    public class ProductManagerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used only for its dispatcher: GetSelectedItems and CheckIsSelected test access against
        /// it and marshal the view callbacks onto its thread.
        /// </summary>
        private readonly DependencyObject _owner;
        /// <summary>
        /// These callbacks are supplied by the view, which owns the grid selection; this view model
        /// never stores the selected products itself.
        /// </summary>
        private readonly Func<EbayProductBasicInfo[]> _getSelectedItems;
        private readonly Func<bool> _checkIsSelected;
        private readonly Action<EbayProductBasicInfo, EbayProductBasicInfo> _replaceSelectedItems;
        /// <summary>
        /// Its CanExecute is true only while a search node is selected.
        /// </summary>
        public static readonly RelayCommand<ProductManagerViewModel> RefreshProduct = new RelayCommand<ProductManagerViewModel>(RefreshExecute, RefreshCanExecute);
        public static Func<ProductViewModel> GetCurrViewModel { get; set; }
        private EbayBaseDetailsBLL _eBayBaseDetailsBLL = null;
        private ProductSearchItem _searchItem;
        private ProductSearchItem[] _searchItems;
        private ProductSearchItem _selectedSearchItem;
        private ProductViewModel _viewModel;
        /// <summary>
        /// Set when a download task is queued and cleared in Dowmload_Completed, so a second
        /// Dowmload call before completion is ignored rather than queuing a parallel download.
        /// </summary>
        private bool IsDownloading;

        public ProductManagerViewModel.ConfirmSelectionItemsDelegate ConfirmSelectionItems { get; set; }

        public ProductManagerViewModel(
            DependencyObject owner,
            OnlineShop currentShop,
            Func<EbayProductBasicInfo[]> getSelectedItems,
            Func<bool> checkIsSelected,
            Action<EbayProductBasicInfo, EbayProductBasicInfo> replaceSelectedItems)
        {
            // CurrentShop is assigned first because both BLL factories below read it.
            this.CurrentShop = currentShop;
            this._viewModel = new ProductViewModel();
            this._eBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances(CurrentShop);
            this._productBLL = ProductBLL.CreateInstance(CurrentShop);
           // Builds the search tree, then picks its pre-selected node; obj is null when no node in
           // the tree has IsSelected set.
           this._searchItem = ProductSearchItem.CreateNodeList();
            this._searchItem.TryGetSelectedItem(out var obj);
            // The tree is exposed as a single-root array holding the whole tree.
            this.SearchItems = new ProductSearchItem[1]
            {
        this._searchItem
            };
            // No handler can be attached to SelectedSearchItemChanged or PropertyChanged while the
            // constructor is still running, so this assignment only stores the node.
            this.SelectedSearchItem = obj;
            // The argument checks come after the shop-dependent setup, so a null owner or callback
            // is reported only after the BLL instances have been created.
            if (owner == null)
                throw new ArgumentNullException(nameof(owner));
            if (getSelectedItems == null)
                throw new ArgumentNullException(nameof(getSelectedItems));
            if (checkIsSelected == null)
                throw new ArgumentNullException(nameof(checkIsSelected));
            if (replaceSelectedItems == null)
                throw new ArgumentNullException(nameof(replaceSelectedItems));
            this._owner = owner;
            this._getSelectedItems = getSelectedItems;
            this._checkIsSelected = checkIsSelected;
            this._replaceSelectedItems = replaceSelectedItems;
        }

        public event EventHandler SelectedSearchItemChanged;

        /// <summary>
        /// The setter adds the handler to SelectedSearchItemChanged instead of replacing it, and
        /// also stores it in the static ProductViewModel.ProductSaveAsExecute. Assigning twice
        /// subscribes twice, and the getter returns the whole combined event delegate.
        /// </summary>
        public EventHandler ProductSaveAsExecute
        {
            get
            {
                return this.SelectedSearchItemChanged;
            }
            set
            {
                this.SelectedSearchItemChanged += value;
                ProductViewModel.ProductSaveAsExecute = value;
            }
        }

        private ProductBLL _productBLL;
        public ProductBLL ProductBLL
        {
            get { return _productBLL; }
            private set
            {
                if (_productBLL != value)
                {
                    _productBLL = value;
                }
                // PropertyChanged is raised even when the value is unchanged; the same holds for
                // SearchItems and SelectedSearchItem.
                this.OnPropertyChanged(nameof(ProductBLL));
            }
        }

        public ProductSearchItem[] SearchItems
        {
            get
            {
                return this._searchItems;
            }
            set
            {
                if (this._searchItems != value)
                    this._searchItems = value;
                this.OnPropertyChanged(nameof(SearchItems));
            }
        }

        public ProductSearchItem SelectedSearchItem
        {
            get
            {
                return this._selectedSearchItem;
            }
            // Every assignment, even of the same node, raises PropertyChanged and then
            // SelectedSearchItemChanged, so re-selecting a node makes listeners reload.
            set
            {
                if (this._selectedSearchItem != value)
                    this._selectedSearchItem = value;
                this.OnPropertyChanged(nameof(SelectedSearchItem));
                if (this.SelectedSearchItemChanged == null)
                    return;
                this.SelectedSearchItemChanged((object)this, EventArgs.Empty);
            }
        }

        private static void RefreshExecute(ProductManagerViewModel viewModel)
        {
        }

        private static bool RefreshCanExecute(ProductManagerViewModel viewModel)
        {
            return viewModel.SelectedSearchItem != null;
        }

        /// <summary>
        /// 下载Product
        /// </summary>
        public void Dowmload(DateTime? startTime, DateTime? endTime, bool isSelling, bool isCover, int siteID)
        {
            // Only one download runs at a time; calls made while one is pending are dropped
            // silently.
            if (!this.IsDownloading)
            {
                // The object array fills GetProduct's first five parameters in declaration order,
                // so it must stay in step with the Action's signature; the GTATask parameter is
                // not part of it.
                GTATask gtaTask = new GTATask(EbayLang.StartDowmLoad, new Action<DateTime?, DateTime?, bool, bool, int, GTATask>(this.GetProduct), true, true, new object[5]
                {
          (object) startTime,
          (object) endTime,
          (object) isSelling,
          (object) isCover,
          (object) siteID
                });
                TaskEngine.AddTask(gtaTask);
                // When the task completes, Dowmload_Completed tells listeners to reload.
                gtaTask.TaskCompleted += new RunWorkerCompletedEventHandler(this.Dowmload_Completed);
                this.IsDownloading = true;
            }
        }

        public void Dowmload_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // Signals listeners that the product list changed, then clears the flag so the next
            // Dowmload call is accepted.
            this.SelectedSearchItemChanged((object)this, new EventArgs());
            this.IsDownloading = false;
        }

        private void GetProduct(DateTime? startTime, DateTime? endTime, bool isSelling, bool isCover, int siteID, GTATask task)
        {
            this.ProductBLL.DownloadProduct(startTime, endTime, isSelling, isCover, siteID, task);
        }

        /// <summary>
        /// 根据ItemID获取线上产品资料
        /// </summary>
        public void GetOnLineProductByID(EbayProductBasicInfo[] items)
        {
            // Queues ProductBLL.GetOnLineProduct as a background task with the items as its only
            // array argument; nothing here waits for it or triggers a reload afterwards.
            TaskEngine.AddTask(new GTATask(Lang.SyncSelectedProducts, new Action<EbayProductBasicInfo[], GTATask>(this.ProductBLL.GetOnLineProduct), true, true, new object[1]
            {
        (object) items
            }));
        }

        /// <summary>
        ///  获取本地产品资料
        /// </summary>
        public EbayItemBusinessProduct[] GetProduct(EbayProductBasicInfo[] products)
        {
            return this.ProductBLL.GetProduct(products);
        }

        /// <summary>
        /// 更新BaseDetails
        /// </summary>
        public void BaseDetails_UpData(int siteID)
        {
            // Uses AppContext.CurrentShop rather than this.CurrentShop, and the siteID is
            // formatted into the task caption.
            TaskEngine.AddTask(new GTATask(string.Format(Lang.BaseDetails, (object)siteID), new Action<OnlineShop, int, GTATask>(this.Refresh), false, false, new object[2]
            {
        (object) AppContext.CurrentShop,
        (object) siteID
            }));
        }

        /// <summary>
        /// Runs inside the task queued by BaseDetails_UpData; shop and i are the two values from
        /// its argument array, i being the site ID.
        /// </summary>
        private void Refresh(OnlineShop shop, int i, GTATask task)
        {
            this._eBayBaseDetailsBLL.Refresh(shop, i, false);
        }

        public event EventHandler Refresh1;
               
        /// <summary>
        /// Raises Refresh1 with this view model as sender if any handler is attached.
        /// </summary>
        protected void OnRefresh()
        {
            if (this.Refresh1 == null)
                return;
            this.Refresh1((object)this, new EventArgs());
        }

        /// <summary>
        /// 批量下架
        /// </summary>
        public void BatchOffline(EbayProductBasicInfo[] items, EbayEndingReason reason)
        {
            // The array order (items, reason) matches the first two parameters of
            // ProductBLL.EndItems.
            TaskEngine.AddTask(new GTATask(Lang.OnlineOfflineProductSearchItemTag, new Action<EbayProductBasicInfo[], EbayEndingReason,GTATask>(this.ProductBLL.EndItems), true, true,new object[] { items, reason }));
        }

        /// <summary>
        /// 删除产品资料
        /// </summary>
        public void DeleteProductData(EbayProductBasicInfo[] items, bool isDelete)
        {

            // Runs DeleteProducts off the calling thread; any exception reaches DefaultCallback
            // and is shown as a message box.
            ThreadProxy.Execute<EbayProductBasicInfo[], bool>(DeleteProducts, items, isDelete, DefaultCallback);
        }

        public void DeleteProducts(EbayProductBasicInfo[] items, bool isDelete)
        {
            this.ProductBLL.DeleteProductData(items, isDelete);
            // Marshals SelectedSearchItemChanged back onto the application's UI thread; the
            // two-element array supplies null for both sender and e.
            Application.Current.Dispatcher.Invoke(this.SelectedSearchItemChanged, new object[2]);
        }
        /// <summary>
        /// 批量刊登
        /// </summary>
        public void RelistItem(EbayProductBasicInfo[] items, EbayItemBusinessProduct product)
        {
            // Queues ProductBLL.RelistItems with the selected items and the product as its first
            // two arguments.
            TaskEngine.AddTask(new GTATask(Lang.ProductsListed, new Action<EbayProductBasicInfo[], EbayItemBusinessProduct,GTATask>(this.ProductBLL.RelistItems), true, true, new object[] { items, product }));
            
        }

        
        /// <summary>
        ///  批量更改本地Product状态
        /// </summary>
        public void Modification_LocalStatus(EbayProductBasicInfo[] products, ProductLocalStatus? localStatus,ProductOnLineStatus? lineStatus)
        {
            // Uses the same background-plus-DefaultCallback pattern as DeleteProductData; either
            // status may be null and is passed through unchanged.
            ThreadProxy.Execute<EbayProductBasicInfo[], ProductLocalStatus?, ProductOnLineStatus?>(ProductBLL.Modification_LocalStatus, products, localStatus, lineStatus, DefaultCallback);
           
        }
        /// <summary>
        /// 检索本地产品数据
        /// </summary>
        public EbayItemBusinessProduct GetOneProduct(int seqID)
        {
            return ProductBLL.GetOneProduct(seqID);
        }


        /// <summary>
        /// 异步执行回调函数（检查异常）
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            // Only failed runs produce UI output; a successful result is ignored.
            if (result.HasError)
            {
                
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        ///  批量刊登Product
        /// </summary>
        public void BatchPublished(EbayProductBasicInfo[] products, GTATask task)
        {
            // Takes an existing GTATask rather than queuing one, so it runs as a task body. It
            // first loads the full local records for the basic infos, then publishes them,
            // reporting through the same task.
            task.Message = EbayLang.LoadDatas;
            EbayItemBusinessProduct[] businessProducts=this.ProductBLL.GetProduct(products);
            this.ProductBLL.PublishedProducts(businessProducts, task);
        }

        public OnlineShop CurrentShop { get; private set; }

        public event PropertyChangedEventHandler _propertyChanged;
       
        /// <summary>
        /// Explicit accessors forward to the public _propertyChanged event, which OnPropertyChanged
        /// raises; handlers can be attached through either one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged == null)
                return;
            this._propertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
        }

        private static void ImportExecuted(ProductManagerViewModel viewModel)
        {
        }

        private static bool ImportCanExecuted(ProductManagerViewModel viewModel)
        {
            return true;
        }

        public EbayProductBasicInfo[] GetSelectedItems()
        {
            // On the owner's thread the callback runs directly; on other threads Dispatcher.Invoke
            // runs it synchronously on that thread and the object result is cast back.
            if (this._owner.CheckAccess())
                return this._getSelectedItems();
            return (EbayProductBasicInfo[])this._owner.Dispatcher.Invoke((Delegate)this._getSelectedItems);
        }

        public bool CheckIsSelected()
        {
            if (this._owner.CheckAccess())
                return this._checkIsSelected();
            // Re-enters CheckIsSelected on the dispatcher thread, where CheckAccess succeeds and
            // the view callback is called directly.
            return (bool)this._owner.Dispatcher.Invoke(new Func<bool>(this.CheckIsSelected));
        }

        public Func<bool, EbaySiteDetails> OpenSelectCountry { get; set; }

       

        /// <summary>
        /// Lets the user choose one package or spreadsheet file and imports it into the current
        /// shop; cancelling the dialog does nothing.
        /// </summary>
        public void ImportData()
        {
            OpenFileDialog folderDialog = new OpenFileDialog();
            folderDialog.DefaultExt = "*.pkg;*.zip";
            folderDialog.Filter = "Packet (*.pkg;*.zip;*.csv;*.xls;*.xlsx)|*.pkg;*.zip;*.csv;*.xls;*.xlsx|Packet (*.pkg)|*.pkg|Packet (*.zip)|*.zip|Excel (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";
            folderDialog.Multiselect = false;
            var result = folderDialog.ShowDialog();
            if (result == true)
            {
                new EbayProductPacket(AppContext.CurrentShop).Import(folderDialog.FileName);
            }
        }

        /// <summary>
        /// 导入产品数据
        /// </summary>
        public void ImportData(bool isCover,bool isSeqId)
        {
            OpenFileDialog folderDialog = new OpenFileDialog();
            folderDialog.DefaultExt = "*.pkg;*.zip";
            folderDialog.Filter = "Packet (*.pkg;*.zip;*.csv;*.xls;*.xlsx)|*.pkg;*.zip;*.csv;*.xls;*.xlsx|Packet (*.pkg)|*.pkg|Packet (*.zip)|*.zip|Excel (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";
            folderDialog.Multiselect = false;
            var result = folderDialog.ShowDialog();
            if (result == true)
            {
                // Uses the same dialog as the parameterless overload, but isCover and isSeqId are
                // passed on to EbayProductPacket.
                new EbayProductPacket(AppContext.CurrentShop, isCover, isSeqId).Import(folderDialog.FileName);
            }
        }

        /// <summary>
        /// Extracts only config.inf into a new GUID-named folder beside the packet, reads it,
        /// strips newlines and parses the rest as an int; e.g. contents "2\r\n" become "2" and
        /// return 2. A missing entry, empty file or unparsable text yields 0, and the temporary
        /// folder is deleted recursively in finally in every case.
        /// </summary>
        public int GetImportShopType(string packetFile)
        {
            string guid = Guid.NewGuid().ToString();
            string destinationFolder = Path.Combine(Path.GetDirectoryName(packetFile), guid);
            try
            {

                if (FileUtility.UnpackSpecifiedFiles(packetFile, destinationFolder, "config.inf"))
                {
                    using (StreamReader str = new StreamReader(Path.Combine(destinationFolder, "config.inf")))
                    {
                        string value = str.ReadToEnd();
                        if (!string.IsNullOrEmpty(value))
                        {
                            return Convert.ToInt32(value.Replace(Environment.NewLine, ""));
                        }

                    }

                }
                return 0;
            }
            catch
            {
                return 0;
            }
            finally
            {
                Directory.Delete(destinationFolder, true);
            }

        }

        /// <summary>
        /// 导出产品包
        /// </summary>  
        public void ExcportData(ProductManagerViewModel viewModel)
        {
            // Reads the selection from the view model passed in, which need not be this instance,
            // through its dispatcher-aware GetSelectedItems.
            var items = viewModel.GetSelectedItems();
            if (items != null && items.Length != 0)
            {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = "*.zip";
                saveFileDialog.Filter = "Packet (*.zip)|*.zip|Packet (*.pkg)|*.pkg";

                bool? exportResult = saveFileDialog.ShowDialog();
                if (exportResult.HasValue && exportResult.Value)
                {
                    new EbayProductPacket(AppContext.CurrentShop).Export(saveFileDialog.FileName,items );
                }
            }
            else
            {
                // A null or empty selection shows a notice instead of opening a save dialog.
                MessageBoxHelper.ShowMessage("提示", "没有选择产品或已选择产品暂不支持此操作，请重新选择产品!", false);
            }
        }

        /// <summary>
        /// Its CanExecute returns true unconditionally.
        /// </summary>
        public static RelayCommand<ProductManagerViewModel> Import= new RelayCommand<ProductManagerViewModel>(ImportExecuted, ImportCanExecuted);

        /// <summary>
        /// products is passed by ref so the handler can hand back a different collection to operate
        /// on.
        /// </summary>
        public delegate bool ConfirmSelectionItemsDelegate(string operateType, ref IEnumerable products, bool isMulti = true, params Option[] options);


        
    }
}
