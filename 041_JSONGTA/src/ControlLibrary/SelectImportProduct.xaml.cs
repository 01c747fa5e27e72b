/*
 * Window that lists associated Ali shops, picks a default one and at once downloads that shop's
 * products on a BackgroundWorker while a waiting message is shown. The nested view model builds
 * the shop list and recomputes the available product statuses whenever the selected shop changes.
 * The window constructor sets up the download source and the worker and starts it. DoWork fills
 * ProductInfos, ProgressChanged rewrites the wait message, and RunWorkerCompleted releases the
 * worker and clears the waiting flag.
 */
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SelectImportProduct.xaml 的交互逻辑
    /// </summary>
    public partial class SelectImportProduct : BaseWindow
    {
        #region ViewModel
        /// <summary>
        /// Bindable state for the window: the waiting flag and text, the shop list and selection,
        /// the statuses for the selected shop and the downloaded products; each setter raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        class SelectImportProductModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            bool _isWaiting = false;

            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            string _waitMessage;

            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            ObservableCollection<ProductInfo> _productInfos;

            public ObservableCollection<ProductInfo> ProductInfos
            {
                get { return _productInfos; }
                set
                {
                    if (_productInfos != value)
                    {
                        _productInfos = value;
                        OnPropertyChanged("ProductInfos");
                    }
                }
            }


            /// <summary>
            /// Only Ali shops are kept. The first becomes the default, and a later one equal to
            /// AppContext.CurrentShop replaces it: for shops [A Ali, B other, C Ali and current]
            /// the list is [A, C] and C is selected. With no Ali shop, SelectShop stays null. Every
            /// entry gets wish shop id 0.
            /// </summary>
            public SelectImportProductModel()
            {

                ShopInfo defaultShop = null;
                var wishShops = new System.Collections.Generic.List<ShopInfo>();
                ShopInfo info;
                foreach (var item in AppContext.AssociatedShops)
                {
                    if (item.ShopType != JSON.GTA.API.Contract.ShopType.Ali)
                    {
                        continue;
                    }

                    info = new ShopInfo(item, 0);

                    if (defaultShop == null)
                    {
                        defaultShop = info;
                    }
                    else if (item == AppContext.CurrentShop)
                    {
                        defaultShop = info;
                    }

                    wishShops.Add(info);
                }

                this.ShopDatas = wishShops.ToArray();

                // Assigning the selection here runs the setter, which also fills AliProductStatus.
                this.SelectShop = defaultShop;
            }

            #region 加载
            private void Search()
            {
                if (this.SelectShop != null)
                {

                }
            }
            #endregion

            ShopInfo[] _shopDatas;

            public ShopInfo[] ShopDatas
            {
                get { return _shopDatas; }
                private set
                {
                    if (_shopDatas != value)
                    {
                        _shopDatas = value;
                        OnPropertyChanged("ShopDatas");
                    }
                }
            }

            ShopInfo _selectShop;

            public ShopInfo SelectShop
            {
                get { return _selectShop; }
                set
                {
                    if (_selectShop != value)
                    {
                        _selectShop = value;
                        OnPropertyChanged("SelectShop");

                        // Runs after the notification, so each change of shop also replaces the
                        // status list.
                        LoadProductStatus();
                    }
                }
            }

            #region ProductStatus
            ProductStatus[] _aliProductStatus;

            public ProductStatus[] AliProductStatus
            {
                get { return _aliProductStatus; }
                set
                {
                    if (_aliProductStatus != value)
                    {
                        _aliProductStatus = value;
                        OnPropertyChanged("AliProductStatus");
                    }
                }
            }

            /// <summary>
            /// Ali shops get four statuses; any other type gets an empty array rather than null, so
            /// callers can test Length.
            /// </summary>
            void LoadProductStatus()
            {
                if (this.SelectShop.ShopType == JSON.GTA.API.Contract.ShopType.Ali)
                {
                    this.AliProductStatus = new ProductStatus[]{ 
                        ProductStatus.onSelling,
                        ProductStatus.offline
                        ,ProductStatus.auditing 
                        ,ProductStatus.editingRequired
                    };
                }
                else
                {
                    this.AliProductStatus = new ProductStatus[0];
                }
            }
            #endregion
        }
        #endregion

        private SelectImportProductModel _viewModel;


        public SelectImportProduct()
        {
            InitializeComponent();
            // The view model constructor has already chosen SelectShop, and the next line reads
            // its ShopType, so this window expects at least one associated Ali shop.
            this.DataContext = _viewModel = new SelectImportProductModel();

            if (_viewModel.SelectShop.ShopType == JSON.GTA.API.Contract.ShopType.Ali)
            {
                // _pro has to be set before RunWorkerAsync below, because DoWork calls it.
                _pro = AliQmApi.Current;
            }

            _viewModel.IsWaiting = true;

            _viewModel.WaitMessage = "正在加载数据...";

            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.ProgressChanged += _backgroundWorkder_ProgressChanged;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;

            // All handlers are attached before the worker starts, so none of its events are raised
            // before a handler is attached.
            _backgroundWorker.RunWorkerAsync();
        }

        private void _backgroundWorkder_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The percentage is divided by 100 and shown with two decimals: a reported value of
            // 5000 shows 50.00%, while 50 shows 0.50%.
            _viewModel.WaitMessage = string.Format("正在获取产品……({0:0.00}%)", e.ProgressPercentage / 100.0);
        }

        private BackgroundWorker _backgroundWorker;

        IDownLoadProduct _pro;

        /// <summary>
        /// 查询SKU
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker is handed to DownloadProduct; nothing else in this class calls
            // ReportProgress, so any progress messages come from that call.
            BackgroundWorker worker = (BackgroundWorker)sender;

            List<ProductStatus> productStatus = new List<ProductStatus>();

            // Only on-selling products are requested, whatever statuses AliProductStatus offers.
            productStatus.Add(ProductStatus.onSelling);

            var datas = _pro.DownloadProduct(_viewModel.SelectShop, productStatus.ToArray(), null, worker);

            // Wrapping the result in a new collection replaces ProductInfos as a whole, so
            // bindings are notified once through the setter rather than once per item.
            _viewModel.ProductInfos = new ObservableCollection<ProductInfo>(datas);

        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // The null check and the reset to null stop a second completion call from touching a
            // disposed worker.
            if (_backgroundWorker != null)
            {
                _backgroundWorker.ProgressChanged -= _backgroundWorkder_ProgressChanged;
                _backgroundWorker.Dispose();
                _backgroundWorker = null;
            }
            // Cleared after the worker is released, ending the waiting state set in the
            // constructor.
            _viewModel.IsWaiting = false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
        }

        private void searchText_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void listView_Filter(object sender, FilterEventArgs e)
        {
        }
    }
     
}
