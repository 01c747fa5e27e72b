/*
 * Shows a paged list of liquidation product records fetched from the inventory API, with a date
 * and text filter, a page-size choice and copying of selected SKUs. The window creates a private
 * view model as its DataContext, and its button and Enter-key handlers only ask that view model to
 * reload. The view model reloads whenever PageIndex or PageSize actually changes. Each load runs
 * the API call through ThreadProxy, appends every returned item, wrapped in
 * LiquidationProductsInfo, to a fresh Datas collection, and clears IsWaiting in the callback.
 * Constructing the view model already starts the first load, because PageIndex moves from 0 to 1.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Interaction logic for InventoryStockList.xaml
    /// </summary>
    public partial class InventoryStockList : BaseWindow
    {
        private InventoryStockListViewModel _viewModel;

        public InventoryStockList()
        {
            InitializeComponent();
            // Creating the view model starts loading page 1 before the page-size choices below are
            // assigned.
            this.DataContext = _viewModel = new InventoryStockListViewModel();
            // The list includes 100, which is the view model's starting PageSize.
            cbxPageSize.ItemsSource = new int[] { 50,100,200,500,1000};
        }


        private void btnSerach_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the current PageIndex with the current filters; the page is not reset to 1.
            _viewModel.LoadDatas();
        }

        /// <summary>
        /// 产品SKU复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopySku_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the clipboard is left untouched.
            if (listView.SelectedItems.Count > 0)
            {
                List<string> skus = new List<string>();
                foreach (LiquidationProductsInfo info in listView.SelectedItems.Cast<LiquidationProductsInfo>())
                {
                    skus.Add(info.LiquidationProduct.ProductInfo.Sku);
                }
                // Each SKU goes on its own line in SelectedItems order; for example, rows with
                // SKUs A1 and B2 give "A1", a newline, then "B2".
                Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, skus));
            }
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in a search box has the same effect as the search button.
            if (e.Key == Key.Return)
            {
                _viewModel.LoadDatas();
            }
        }

        /// <summary>
        /// Backs the window's bindings: filter values, the current page, the loaded rows and the
        /// waiting state. Every property setter raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        private class InventoryStockListViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// The explicit event accessors give a plain delegate field, so NonSerialized can be
            /// applied to it.
            /// </summary>
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            /*start:属性更改事件处理器*/
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
            /*end:属性更改事件处理器*/

            private readonly JSON.GTA.API.Contract.IInventory _api;

            private DateTime? _serachTime;
            private string _serachTxt;
            private ObservableCollection<LiquidationProductsInfo> _datas;
            private int _pageIndex;
            private int _pageSize = 100;
            private int _pageCount;
            private string _waitMessage;
            private bool _isWaiting;

            public InventoryStockListViewModel()
            {
                // The client must exist before PageIndex is set, because that setter calls
                // LoadDatas, which uses _api.
                _api = ApiClient.GetInventoryClient();
                // Changing from the default 0 to 1 raises PageIndex and starts the first load.
                PageIndex = 1;
            }

            public void LoadDatas()
            {
                // IsWaiting is set before the call and cleared only in DefaultCallback, after
                // either success or error.
                IsWaiting = true;
                // A new collection replaces the old one, so the bound list empties at once and
                // Load appends to this instance.
                Datas = new ObservableCollection<LiquidationProductsInfo>();
                ThreadProxy.Execute(Load, DefaultCallback, null);
            }

            private void Load()
            {
                // The wait message is set here, inside the work handed to ThreadProxy, not in
                // LoadDatas.
                WaitMessage = "数据正在加载中.....";
                // The filters are passed as they stand; a null SerachTime or SerachTxt goes to the
                // API unchanged.
                var result = _api.GetLiquidationProducts(PageIndex, PageSize, SerachTime, SerachTxt, true);
                // On a null result the list stays empty and PageCount keeps its previous value.
                if (result != null)
                {
                    foreach (var p in result.Items)
                    {
                        // Rows are added with AddForThread rather than Add, one per returned item,
                        // in the API's order.
                        Datas.AddForThread(new LiquidationProductsInfo(p));
                    }
                    PageCount = result.PageCount;
                }
            }

            void DefaultCallback(Utilities.ThreadProxyCallbackResult e)
            {
                IsWaiting = false;
                // Errors from Load are shown in a message box; any rows added before the failure
                // stay in the list.
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }

            public DateTime? SerachTime
            {
                get { return _serachTime; }
                set
                {
                    if (_serachTime != value)
                    {
                        _serachTime = value;
                        OnPropertyChanged("SerachTime");
                    }
                }
            }

            public String SerachTxt
            {
                get { return _serachTxt; }
                set
                {
                    if (_serachTxt != value)
                    {
                        _serachTxt = value;
                        OnPropertyChanged("SerachTxt");
                    }
                }
            }

            public ObservableCollection<LiquidationProductsInfo> Datas
            {
                get { return _datas; }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }

            public Int32 PageIndex
            {
                get { return _pageIndex; }
                set
                {
                    if (_pageIndex != value)
                    {
                        _pageIndex = value;
                        OnPropertyChanged("PageIndex");
                        // Any real page change reloads at once; setting the same page again does
                        // nothing.
                        LoadDatas();
                    }
                }
            }

            public Int32 PageSize
            {
                get { return _pageSize; }
                set
                {
                    if (_pageSize != value)
                    {
                        _pageSize = value;
                        OnPropertyChanged("PageSize");
                        // A new page size reloads while keeping the current PageIndex.
                        LoadDatas();
                    }
                }
            }

            public Int32 PageCount
            {
                get { return _pageCount; }
                set
                {
                    if (_pageCount != value)
                    {
                        _pageCount = value;
                        OnPropertyChanged("PageCount");
                    }
                }
            }
            public String WaitMessage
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
            public Boolean IsWaiting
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
        }

        /// <summary>
        /// Wraps one API record for display and adds a computed Profit value.
        /// </summary>
        public class LiquidationProductsInfo
        {
            public LiquidationProductsInfo(LiquidationProducts product)
            {
                this.LiquidationProduct = product;
            }

            public LiquidationProducts LiquidationProduct { get; set; }


            public int Profit
            {
                get
                {
                    // Counted quantity minus original quantity: 12 counted against 10 recorded
                    // gives 2, while 8 against 10 gives -2.
                    return LiquidationProduct.RealityProductQuantity - LiquidationProduct.OriginalQuantity;
                }

            }
        }
    }

}
