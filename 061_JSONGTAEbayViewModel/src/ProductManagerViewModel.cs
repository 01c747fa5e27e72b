/*
 * Drives an eBay product-management view: it owns the product search tree and its current
 * selection, queues product download, sync, end-listing, relist and base-data refresh work on the
 * task engine, and handles package import and export through file dialogs. The view supplies
 * callbacks at construction for reading or replacing its selected products, and these are
 * marshalled onto the owner's dispatcher thread when called from elsewhere. Changes to the search
 * selection, finished downloads and deletions all raise SelectedSearchItemChanged so that
 * listeners reload. Long operations either become GTATask instances or go through ThreadProxy,
 * whose callback shows any error in a message box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Windows;

using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.ShopInteraction;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

using Microsoft.Win32;
using JSON.Trackers;

namespace JSON.GTA.Ebay.ViewModel
{
	public class ProductManagerViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// 构造函数所接收参数说明
		/// 参数:owner:当前视图所属的Dispatcher对象<see cref="ProductManager.Owner"/>
		/// getSelectedItems: 从视图获取被选择产品的方法<see cref="ProductManager.GetSelectedItems"/>
		/// checkIsSelected: 从视图获取是否已选择产品的方法 <see cref="ProductManager.CheckIsSelected"/>
		/// replaceSelectedItems: 替换视图中被选产品的方法 <see cref="ProductManager.ReplaceSelectedItems"/>
		/// </summary>
		#region 参数以及属性成员
		private readonly System.Windows.DependencyObject _owner;
		/// <summary>
		/// View callback returning the products currently selected in the grid; GetSelectedItems
		/// calls it only on the owner's thread.
		/// </summary>
		private readonly Func<EbayProductBasicInfo[]> _getSelectedItems;
		private readonly Func<bool> _checkIsSelected;
		/// <summary>
		/// View callback taking two product infos, stored for the view's replace operation; no
		/// method here calls it.
		/// </summary>
		private readonly Action<EbayProductBasicInfo, EbayProductBasicInfo> _replaceSelectedItems;
		private EbayBaseDetailsBLL _eBayBaseDetailsBLL;
        //搜索树的选择状态
        private ProductSearchItem _searchItem = null;
        private ProductViewModel _viewModel;

        public static Func<ProductViewModel> GetCurrViewModel { get; set; }
		#endregion

		#region ConfirmSelectionItemsDelegate
		/// <summary>
		/// Passing products by ref lets the handler replace the collection the caller goes on to
		/// process.
		/// </summary>
		public delegate bool ConfirmSelectionItemsDelegate(string operateType, ref IEnumerable products, bool isMulti = true, params Option[] options);
		public ConfirmSelectionItemsDelegate ConfirmSelectionItems { get; set; }
		#endregion


		#region 构造函数
		public ProductManagerViewModel(System.Windows.DependencyObject owner, Func<EbayProductBasicInfo[]> getSelectedItems, Func<bool> checkIsSelected, Action<EbayProductBasicInfo, EbayProductBasicInfo> replaceSelectedItems)
		{
            // The search tree is built and its selected node read before the arguments are
            // checked, so these steps run even when a null argument then causes an exception.
            _viewModel = new ProductViewModel();
            _eBayBaseDetailsBLL = EbayBaseDetailsBLL.EnsureInstances(AppContext.CurrentShop);
            
            _productBLL = ProductBLL.CreateInstance(AppContext.CurrentShop);
             _searchItem = ProductSearchItem.CreateNodeList();
            ProductSearchItem selectedItem;
            // The root is wrapped in a one-element array for SearchItems, and the node the tree
            // reports as selected becomes SelectedSearchItem.
            _searchItem.TryGetSelectedItem(out selectedItem);

			this.SearchItems = new ProductSearchItem[] { _searchItem };
			this.SelectedSearchItem = selectedItem;
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			if (getSelectedItems == null)
			{
				throw new ArgumentNullException("getSelectedItems");
			}
			if (checkIsSelected == null)
			{
				throw new ArgumentNullException("checkIsSelected");
			}
			if (replaceSelectedItems == null)
			{
				throw new ArgumentNullException("replaceSelectedItems");
			}

			this._owner = owner;
			this._getSelectedItems = getSelectedItems;
			this._checkIsSelected = checkIsSelected;
			this._replaceSelectedItems = replaceSelectedItems;
		}

        /// <summary>
        /// Leaves the owner and the view callbacks unset, so GetSelectedItems and CheckIsSelected
        /// need an instance built with the four-argument constructor.
        /// </summary>
        public ProductManagerViewModel()
        {

        }
		#endregion

        #region 刷新产品
        
         public event EventHandler SelectedSearchItemChanged;

        /// <summary>
        /// The getter hands back the SelectedSearchItemChanged delegate itself; the setter
        /// subscribes the handler to that event and also stores it in the static
        /// ProductViewModel.ProductSaveAsExecute.
        /// </summary>
        public EventHandler ProductSaveAsExecute
        {
            get
            {
                return SelectedSearchItemChanged;
            }
            set
            {
                this.SelectedSearchItemChanged += value;
                ProductViewModel.ProductSaveAsExecute = value;
            }
        }
        /// <summary>
        /// 产品数据逻辑处理类
        /// </summary>
        private ProductBLL _productBLL;
        /// <summary>
        /// 搜索树集合
        /// </summary>
        private ProductSearchItem[] _searchItems;
        /// <summary>
        /// The setter raises PropertyChanged even when the value is unchanged; only the field
        /// assignment is skipped.
        /// </summary>
        public ProductBLL ProductBLL
        {
            get
            {
                return _productBLL;
            }
            private set
            {
                if (_productBLL != value)
                {
                    _productBLL = value;
                }
                OnPropertyChanged("ProductBLL");
            }
        }
        /// <summary>
        /// The view binds to this array; the constructor fills it with the single root node.
        /// </summary>
        public ProductSearchItem[] SearchItems
        {
            get { return this._searchItems; }
            set
            {
                if (_searchItems != value)
                {
                    _searchItems = value;
                }
                OnPropertyChanged("SearchItems");
            }
        }

        
        /// <summary>
        /// 搜索的集合
        /// </summary>
        private ProductSearchItem _selectedSearchItem;
        /// <summary>
        /// 刷新执行事件
        /// </summary>
        public static readonly RelayCommand<ProductManagerViewModel> RefreshProduct = new RelayCommand<ProductManagerViewModel>(RefreshExecute, RefreshCanExecute);
        /// <summary>
        /// 刷新执行事件
        /// </summary>
        /// <param name="viewModel"></param>
        private static void RefreshExecute(ProductManagerViewModel viewModel)
        {
        }
        /// <summary>
        /// 包含参数的搜索项，包括帐号与站点
        /// </summary>
        public ProductSearchItem SelectedSearchItem
        {
            get { return this._selectedSearchItem; }
            set
            {
                // Both PropertyChanged and SelectedSearchItemChanged fire on every assignment,
                // including one that repeats the current node, so listeners may reload more than
                // once. The constructor's assignment happens before anyone can subscribe, so no
                // listener hears it.
                if (_selectedSearchItem != value)
                {
                    _selectedSearchItem = value;
                }
                OnPropertyChanged("SelectedSearchItem");
                if (SelectedSearchItemChanged != null)
                    SelectedSearchItemChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Refresh is enabled only while a search node is selected.
        /// </summary>
        private static bool RefreshCanExecute(ProductManagerViewModel viewModel)
        {
            return viewModel.SelectedSearchItem != null;
        }

		/// <summary>
		/// 同eBayHelper
		/// 下载产品"未售出"、"已售出"
		/// </summary>
		/// <param name="startTime">起始时间</param>
		/// <param name="endTime">截止时间</param>
		/// <param name="isSelling">起止时间类型</param>
		/// <param name="isCover">存在时是否覆盖</param>
		/// <param name="siteID">所在国家</param>
		public void Dowmload(DateTime? startTime, DateTime? endTime, bool isSelling, bool isCover, int siteID)
		{
			// _isDownloading lets only one download be queued at a time; later calls return
			// silently until Dowmload_Completed clears the flag.
			if (!_isDownloading)
			{
				// The values after the action are passed in order to GetProduct's leading
				// parameters; GetProduct's last parameter is the GTATask.
				GTATask task = new GTATask(JSON.GTA.Ebay.BLL.EbayLang.StartDowmLoad, new Action<DateTime?, DateTime?, bool, bool, int, GTATask>(GetProduct), true, true, startTime, endTime, isSelling, isCover, siteID);
				TaskEngine.AddTask(task);
				// The completion handler is attached after the task has been queued; it raises
				// SelectedSearchItemChanged and reopens downloading.
				task.TaskCompleted += (new RunWorkerCompletedEventHandler(Dowmload_Completed));
				_isDownloading = true;
			}
		}

        /// <summary>
        /// 产品下载任务完成时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Dowmload_Completed(Object sender, RunWorkerCompletedEventArgs e)
        {
            // Tells listeners to reload the list once the download task ends, whatever its
            // outcome, and then clears _isDownloading.
            SelectedSearchItemChanged(this, new EventArgs());
			_isDownloading = false;
        }
        /// <summary>
        /// 下载产品
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="isSelling"></param>
        /// <param name="task"></param>
        private void GetProduct(DateTime? startTime, DateTime? endTime, bool isSelling, bool isCover, int siteID, GTATask task)
        {
            // Runs inside the GTATask queued by Dowmload; the task is passed through so the BLL
            // can use it while downloading.
            ProductBLL.DownloadProduct(startTime, endTime, isSelling, isCover, siteID, task);
        }

        /// <summary>
        /// 同步选中的产品
        /// </summary>
        /// <param name="items"></param>
        public void GetOnLineProductByID(EbayProductBasicInfo[] items)
        {   
            // The BLL method is queued directly as the task action; items is its first argument.
            GTATask task = new GTATask(Lang.SyncSelectedProducts, new Action<EbayProductBasicInfo[], GTATask>(ProductBLL.GetOnLineProduct), true, true, items);
            TaskEngine.AddTask(task);
        }
        /// <summary>
        /// 获取单个商品,q鼋用于全部商品和已归属的商品 
        /// </summary>
        /// <param name="products"></param>
        public EbayItemBusinessProduct[] GetProduct(EbayProductBasicInfo[] products)
        {
            return ProductBLL.GetProduct(products);
        }
        /// <summary>
        /// 国家更改后自动更新基础资料数据
        /// </summary>
        /// <param name="siteID"></param>
        public void BaseDetails_UpData(int siteID)
        {
            // Unlike the other queued tasks, this one passes false for both flags. The task text
            // is Lang.BaseDetails formatted with the site ID, e.g. site 3 fills {0} with "3".
            GTATask task = new GTATask(string.Format(Lang.BaseDetails, siteID), new Action<OnlineShop, int, GTATask>(this.Refresh), false, false, AppContext.CurrentShop, siteID);
            TaskEngine.AddTask(task);
        }
        /// <summary>
        /// 加载指定国家的分类与政策
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="i"></param>
        /// <param name="task"></param>
        private void Refresh(OnlineShop shop, int i, GTATask task)
        {
            // Always passes false as the third argument, whatever the caller wanted.
            _eBayBaseDetailsBLL.Refresh(shop, i, false);
        }
        public event EventHandler Refresh1;
        /// <summary>
        /// Raises Refresh1 only when it has subscribers; no code here calls it.
        /// </summary>
        protected void OnRefresh()
        {
            if (Refresh1 != null)
            {
                Refresh1(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// 批量下架
        /// </summary>
        /// <param name="items"></param>
        /// <param name="reason"></param>
        public void BatchOffline(EbayProductBasicInfo[] items, EbayEndingReason reason)
        {

            // Queues EndItems with the chosen items and ending reason as its first two arguments.
            GTATask task = new GTATask(Lang.OnlineOfflineProductSearchItemTag, new Action<EbayProductBasicInfo[], EbayEndingReason, GTATask>(this.ProductBLL.EndItems), true, true, items, reason);
            TaskEngine.AddTask(task);
        }
        /// <summary>
        /// 下架并删除备份
        /// </summary>
        /// <param name="items"></param>
        /// <param name="isDelete"></param>
        public void DeleteProductData(EbayProductBasicInfo[] items, bool isDelete)
        {
            // Runs DeleteProducts through ThreadProxy with the two arguments; a failure ends up in
            // DefaultCallback's message box.
            JSON.GTA.Utilities.ThreadProxy.Execute(DeleteProducts, items, isDelete, DefaultCallback, null);
        }
        public void DeleteProducts(EbayProductBasicInfo[] items, bool isDelete)
        {
            // After the BLL deletes, the change event is invoked synchronously on the
            // application's dispatcher with both sender and args null, so handlers must not rely
            // on either.
            ProductBLL.DeleteProductData(items, isDelete);
            System.Windows.Application.Current.Dispatcher.Invoke(
                SelectedSearchItemChanged, new object[2]);
        }
        /// <summary>
        /// 批量上架
        /// </summary>
        /// <param name="items"></param>
        public void RelistItem(EbayProductBasicInfo[] items, EbayItemBusinessProduct product)
        {
            // The given product is passed to RelistItems together with every selected item.
            GTATask task = new GTATask(Lang.ProductsListed, new Action<EbayProductBasicInfo[], EbayItemBusinessProduct, GTATask>(this.ProductBLL.RelistItems), true, true, items, product);
            TaskEngine.AddTask(task);
            
        }
        /// <summary>
        /// 对备货中的商品进行本地状态修改
        /// </summary>
        /// <param name="products">选择商品</param>
        /// <param name="localStatus">本地状态</param>
        /// <param name="lineStatus">线上状态</param>
        public void Modification_LocalStatus(EbayProductBasicInfo[] products,ProductLocalStatus? localStatus,ProductOnLineStatus? lineStatus)
        {
            // Calls the BLL method with the products and both optional statuses; a null status is
            // handed to it unchanged.
            JSON.GTA.Utilities.ThreadProxy.Execute(ProductBLL.Modification_LocalStatus, products,localStatus,lineStatus, DefaultCallback, null);
        }

        /// <summary>
        /// 获取单个商品 by sequenceID
        /// </summary>
        public EbayItemBusinessProduct GetOneProduct(int seqID)
        {
            return ProductBLL.GetOneProduct(seqID);
        }

		/// <summary>
		/// Shows only the error message from the ThreadProxy result; a successful run produces no
		/// feedback.
		/// </summary>
		private void DefaultCallback(ThreadProxyCallbackResult result)
		{
			if (result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
		}


        /// <summary>
        /// Runs inside a task the caller creates. It sets the task message, loads the full business
        /// products for the basic infos, then publishes them with the same task.
        /// </summary>
        public void BatchPublished(EbayProductBasicInfo[] products, GTATask task)
        {
            task.Message = EbayLang.LoadDatas;
            EbayItemBusinessProduct[] tmp = ProductBLL.GetProduct(products);
            ProductBLL.PublishedProducts(tmp, task);
        }

        private ONLINE_SHOP _currentShop;
        /// <summary>
        /// Import and export cast this value to OnlineShop, so it must be set before they run.
        /// Setting it raises no PropertyChanged.
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get { return this._currentShop; }
            set
            {
                if (_currentShop != value)
                {
                    _currentShop = value;
                }
            }
        }

		#region INotifyPropertyChanged 成员

		/// <summary>
		/// Backing delegate for PropertyChanged; the event's add and remove accessors forward to
		/// it, and OnPropertyChanged invokes it.
		/// </summary>
		public event PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// 属性更改事件
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				this._propertyChanged += value;
			}
			remove
			{
				this._propertyChanged -= value;
			}
		}
		/// <summary>
		/// 属性更改
		/// </summary>
		/// <param name="propertyName"></param>
		public void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the notification is dropped.
			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
		#endregion
		#region 导入
		/// <summary>
		/// 导入
		/// </summary>
		#region 属性以及方法成员
		private bool _isDownloading;

		/// <summary>
		/// 导入
		/// </summary>
		public static RelayCommand<ProductManagerViewModel> Import = new RelayCommand<ProductManagerViewModel>(ImportExecuted, ImportCanExecuted);
		#region Refactor
        /// <summary>
        /// 导入，从第三方插件
        /// </summary>
        /// <param name="viewModel"></param>
        private static void ImportExecuted(ProductManagerViewModel viewModel)
        {
            // Any exception from the plugin interaction is discarded. The finally block still
            // records the plugin's DownloadInfo, casting the plugin to BasePluginImport.
            var plugin = ShopInteractionPluginHelper.EnsureInstance(viewModel.CurrentShop);
            try
            {
                plugin.ExcuteInteraction(viewModel.CurrentShop);
            }
            catch
            {
            }
            finally
            {
                PluginObject.Instance.ImportPlugin = new PluginInfo(((BasePluginImport)plugin).DownloadInfo);
            }
        }
        /// <summary>
        /// 导入检验
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        private static bool ImportCanExecuted(ProductManagerViewModel viewModel)
        {
           
                return true;
           
        }
		#endregion
		#region 导入最终版
		/// <summary>
		/// 获取已选择的产品
		/// </summary>
		/// <returns>返回型为是数据库实体对象</returns>
		public EbayProductBasicInfo[] GetSelectedItems()
		{
			// Off the owner's thread, the view callback is marshalled with a synchronous
			// Dispatcher.Invoke and the result cast with as, so a non-array result becomes null.
			return this._owner.CheckAccess() ?
				this._getSelectedItems() : this._owner.Dispatcher.Invoke(this._getSelectedItems) as EbayProductBasicInfo[];
		}
		/// <summary>
		/// view检验是否选择了产品
		/// </summary>
		/// <returns></returns>
		public bool CheckIsSelected()
		{
			// Off the owner's thread this method re-invokes itself on the dispatcher, where
			// CheckAccess then succeeds and the view callback runs.
			return this._owner.CheckAccess() ?
				this._checkIsSelected() : (bool)this._owner.Dispatcher.Invoke((Func<bool>)CheckIsSelected);
		}
		/// <summary>
		/// 委托打开产品自定义样式编辑窗口 选择 站点 ,true表示选择国家，false表示选择自定义样式选择界面
		/// </summary>
		public Func<bool, EbaySiteDetails> OpenSelectCountry { get; set; }
		/// <summary>
		/// 导入最终版
		/// </summary>
		public void ImportData()
		{
			// Every exception from the dialog, the shop-type check or the import is swallowed, and
			// the user gets no message.
			try
			{
				//打开OpenFileDialog
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.DefaultExt = "*.pkg;*.zip";
				// Accepts pkg, zip and spreadsheet files. Spreadsheets carry no config.inf, so
				// GetImportShopType returns 0 and they take the default conversion branch.
				openFileDialog.Filter = "Packet (*.pkg;*.zip;*.csv;*.xls;*.xlsx)|*.pkg;*.zip;*.csv;*.xls;*.xlsx|Packet (*.pkg)|*.pkg|Packet (*.zip)|*.zip|Excel (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";
				openFileDialog.Multiselect = false;
				bool? dialogResult = openFileDialog.ShowDialog();
				//单选时
				if (dialogResult == true)
				{
					EbaySiteDetails site;
					// Shop type 2 imports directly as an eBay packet. Type 1 and every other
					// value, including 0 for a missing or unreadable config, ask for a site and
					// convert with AnyToEbay.
					int shoptype = GetImportShopType(openFileDialog.FileName);
					if (shoptype == 1)
					{
						site = this.OpenSelectCountry(false);
						AnyToEbay aliToEbayClass = new AnyToEbay();
						aliToEbayClass.AliToEbay(openFileDialog.FileName, (OnlineShop)this.CurrentShop, site);
					}
					else if (shoptype == 2)
					{
						// The eBay packet is imported without asking for a site; the second
						// argument is null.
						EbayProductPacket ep = new EbayProductPacket((OnlineShop)this.CurrentShop);
						ep.Import(openFileDialog.FileName, null);
					}
					else //默认是aliexpress
					{
						site = this.OpenSelectCountry(false);
						AnyToEbay aliToEbayClass = new AnyToEbay();
						aliToEbayClass.AliToEbay(openFileDialog.FileName, (OnlineShop)this.CurrentShop, site);
					}
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// 判断包属于哪个商城，1阿里，2海外，其它默认阿里，不存在返回0
        /// 解压包到临时目录，然后查找包内config.inf文件，临时目录删除
        /// </summary>
        /// <param name="packetFile"></param>
        /// <returns></returns>
        public int GetImportShopType(string packetFile)
        {
            // A fresh GUID folder next to the package keeps the extraction from colliding with
            // existing folders.
            string guid = Guid.NewGuid().ToString();
            string directoryPath = Path.Combine(Path.GetDirectoryName(packetFile), guid);

            try
            {
                // Only config.inf is unpacked. If it is absent the result is 0.
                if (FileUtility.UnpackSpecifiedFiles(packetFile, directoryPath, "config.inf"))
                {
                    string filePath = Path.Combine(directoryPath, "config.inf");
                    using (StreamReader streamReader = new StreamReader(filePath))
                    {
                        string conStr = streamReader.ReadToEnd();
                        if (!string.IsNullOrEmpty(conStr))
                        {
                            // The file content with line breaks removed must be an integer:
                            // "2\r\n" becomes "2" and gives 2. Text such as "abc" makes Convert
                            // throw, and the catch returns 0.
                            return Convert.ToInt32(conStr.Replace(Environment.NewLine, ""));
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
                // The temporary folder and its contents are deleted on every path, including after
                // a successful return.
                Directory.Delete(directoryPath, true);
            }
        }

		/// <summary>
		/// 导出从产品管理窗口选择的数据
		/// </summary>
		public void ExcportData(ProductManagerViewModel viewModel)
		{
			// Reads the selection through the viewModel argument rather than this instance;
			// GetSelectedItems marshals to the view thread when needed.
			JSON.GTA.Ebay.Entity.EbayProductBasicInfo[] item = viewModel.GetSelectedItems();
			if (item != null && item.Length > 0)
			{
				//打开SaveFileDialog
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.DefaultExt = "*.zip";
				// The zip filter is listed first, so it is selected when the dialog opens.
				saveFileDialog.Filter = "Packet (*.zip)|*.zip|Packet (*.pkg)|*.pkg";
				bool? dialogResult = saveFileDialog.ShowDialog();
				//单选时
				if (dialogResult == true)
				{
					EbayProductPacket ep = new EbayProductPacket((OnlineShop)viewModel.CurrentShop);
					// Exports only the products that were selected before the dialog was shown,
					// with null as the third argument.
					ep.Export(saveFileDialog.FileName, item, null);
				}
			}
			else
			{
				// Also shown when GetSelectedItems returns null, for example when the marshalled
				// result was not an array.
				JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("提示", "没有选择产品或已选择产品暂不支持此操作，请重新选择产品!");
			}
		}
		#endregion

		#endregion
		#endregion
	}
}
