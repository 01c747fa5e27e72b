/*
 * Shows a shop-picking window that lists online shops and hosts a product list page in MainFrame,
 * which must implement IListForm. The window mostly forwards IListForm calls to that page, and
 * Bind stores the shop id and product ids and passes them to whatever page is loaded. When
 * IsLaodAttrName is set, pressing OK enumerates the full selection on a BackgroundWorker and
 * caches it in _fullDatas. Later GetSelectedDatas calls return that cache. Closing only hides the
 * window, so the same instance is reused, and each time it is shown again its cache and Result are
 * reset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Infrastructure;
using JSON.GTA.ViewModel.CrossPlatform;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Windows.Data;
using System.Windows.Navigation;

namespace JSON.GTA.View.CrossPlatform
{
    /// <summary>
    /// SelectProducts.xaml 的交互逻辑
    /// </summary>
    [ScopedRegionManager]
    public partial class SelectProducts : BaseWindow, INavigationAware, IProvideRegionScopeInfo, IListForm
    {
        private SelectProductsViewModel _viewModel;
        private ONLINE_SHOP _currentShop;
        /// <summary>
        /// Holds the cache filled by the worker. It is null until a load finishes and is cleared
        /// every time the window becomes visible.
        /// </summary>
        private ICrossPlatform[] _fullDatas;
        /// <summary>
        /// This field is non-null only while a load runs. It is disposed and nulled on completion,
        /// and OnClosing uses it to cancel the load.
        /// </summary>
        private BackgroundWorker _backgroupWorker;
        private Func<ONLINE_SHOP, bool> _shopFilter;
        /// <summary>
        /// These hold the last arguments given to Bind. BindChild replays them to each page that
        /// MainFrame loads.
        /// </summary>
        private long[] _productIds;
        private long _shopId;
       
        /// <summary>
        /// The region manager is resolved from the Unity container and attached before
        /// InitializeComponent, so it is already set when the XAML content is built.
        /// </summary>
        public SelectProducts()
        {
            _viewModel = new SelectProductsViewModel();
            IUnityContainer container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            IRegionManager regionManager = container.Resolve<IRegionManager>();
            RegionManager.SetRegionManager(this, regionManager);
            InitializeComponent();
            this.DataContext = _viewModel;
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(SelectProducts_IsVisibleChanged);
        }

        /// <summary>
        /// Because close is turned into hide, each new showing starts with no cached data and with
        /// Result false.
        /// </summary>
        void SelectProducts_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                _fullDatas = null;
                this.Result = false;
            }
        }

        #region INavigationAware 成员

        /// <summary>
        /// Returning false means this instance is never reused as a navigation target.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
           
        }

        #endregion

        #region IProvideRegionScopeInfo 成员

        public string ViewName
        {
            get { return null; }
        }

        public bool CreateRegionManagerScope
        {
            get { return true; }
        }

        #endregion

        #region IListForm 成员

        public bool Result
        {
            get;
            set;
        }

        /// <summary>
        /// HasSelected confirms that the frame content is an IListForm, so the cast below is not
        /// null. The cache is returned only when attribute names are wanted and the full data is
        /// requested. Summary requests always go to the page.
        /// </summary>
        public IEnumerable<ICrossPlatform> GetSelectedDatas(bool isSummary)
        {
            if (this.HasSelected)
            {
                if (this._fullDatas != null && this.IsLaodAttrName && !isSummary)
                    return _fullDatas;

                IListForm dataSoruce = this.MainFrame.Content as IListForm;
                dataSoruce.IsLaodAttrName = this.IsLaodAttrName;
                return dataSoruce.GetSelectedDatas(isSummary);
            }
            // With nothing selected, the result is an empty array rather than null.
            return new ICrossPlatform[0];
        }

        #endregion

        #region 属性
        /// <summary>
        /// 当前选择的店铺
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get { return _currentShop; }
            set
            {
                _currentShop = value;
                if (_currentShop != null)
                    this.Title = string.Format(Lang.SelectProductsTitleFormat, _currentShop.SHOP_NAME);
                // Refreshing the view runs CollectionViewSource_Filter again for every platform.
                CollectionViewSource viewSource = this.TryFindResource("CollectionViewSource") as CollectionViewSource;
                if (viewSource != null && viewSource.View != null)
                    viewSource.View.Refresh();
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// Without attribute loading, OK succeeds at once. With it, the window stays open until the
        /// worker finishes, and the progress text starts at 0 of the page's Count.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (this.HasSelected)
            {
                IListForm dataSoruce = this.MainFrame.Content as IListForm;
                if (dataSoruce != null)
                {
                    dataSoruce.IsLaodAttrName = this.IsLaodAttrName;

                    if (IsLaodAttrName)
                    {
                        this.SetIsShowProgressBar(true);
                        this.SetProgressMessage(string.Format(Lang.LoadingDataMessageing, 0, dataSoruce.Count));
                        _backgroupWorker = new BackgroundWorker();
                        _backgroupWorker.WorkerSupportsCancellation = true;
                        _backgroupWorker.DoWork += new DoWorkEventHandler(backgroupWorker_DoWork);
                        _backgroupWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroupWorker_RunWorkerCompleted);
                        _backgroupWorker.RunWorkerAsync(dataSoruce);
                    }
                    else
                    {
                        this.Result = true;
                        this.Close();
                    }

                }
            }
            else 
            {
                // With nothing selected, the window stays open and shows a message.
                MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
            }
        }

        /// <summary>
        /// The worker is created on the UI thread, so this handler runs there. After a cancel it
        /// does nothing more. After an error it shows the message and leaves the window open, so
        /// Result stays false.
        /// </summary>
        void backgroupWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _backgroupWorker.Dispose();
            _backgroupWorker = null;
            this.SetIsShowProgressBar(false);
            if (!e.Cancelled)
            {
                if (e.Error != null)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                    return;
                }
                this.Result = true;
                this.Close();
            }
        }

        /// <summary>
        /// Runs on the worker thread and walks the full selection, since isSummary is false.
        /// Progress is posted per item, for example 1/3, 2/3, 3/3. Cancellation is checked after
        /// each progress update. _fullDatas is set only after a complete pass, so a cancelled load
        /// leaves no partial cache.
        /// </summary>
        void backgroupWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            List<ICrossPlatform> datas = new List<ICrossPlatform>();
            IListForm dataSoruce = (IListForm)e.Argument;
            dataSoruce.IsLaodAttrName = this.IsLaodAttrName;
            var selectedDatas = dataSoruce.GetSelectedDatas(false);
            int i = 0;
            uint count = dataSoruce.Count;
            foreach (var product in selectedDatas)
            {
                i++;
                SetMessage(string.Format(Lang.LoadingDataMessageing, i, count));
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                datas.Add(product);
            }
            _fullDatas = datas.ToArray();
        }

        /// <summary>
        /// Progress text can only be set on the UI thread. From the worker, Dispatcher.Invoke
        /// blocks until the text is set.
        /// </summary>
        private void SetMessage(string message)
        {

            if (App.Current.IsUIThread())
            {
                this.SetProgressMessage(message);
            }
            else
            {
                App.Current.Dispatcher.Invoke(new Action<string>(this.SetProgressMessage), message);
            }
        }
        #endregion

        #region protect
        /// <summary>
        /// base.OnClosing runs first, but e.Cancel is then forced to true. Every close request,
        /// including the one after OK, cancels any running load, hides the window and detaches it
        /// from its owner.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (_backgroupWorker != null && _backgroupWorker.IsBusy)
                _backgroupWorker.CancelAsync();
            e.Cancel = true;
            this.Hide();
            this.Owner = null;
        }
        #endregion

        /// <summary>
        /// This is false when the frame has no content or its content is not an IListForm.
        /// Otherwise the page's own selection state decides.
        /// </summary>
        public bool HasSelected
        {
            get
            {
                if (this.MainFrame.HasContent &&
                    this.MainFrame.Content is IListForm)
                {
                    IListForm list = this.MainFrame.Content as IListForm;
                    return list.HasSelected;
                }
                return false;
            }
        }

        public ONLINE_SHOP SelectedShop
        {
            get {
                if (_viewModel.SelectedShop != null)
                    return _viewModel.SelectedShop.Shop;
                return null;
            }
        }

        /// <summary>
        /// Items that are not Platform objects are rejected, because Filter returns false for null.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            Platform platform = e.Item as Platform;
            e.Accepted = Filter(platform);
        }

        /// <summary>
        /// A platform is listed only if it is an online shop, has a shop, that shop is displayed,
        /// and it passes ShopFilter when one is set.
        /// </summary>
        private bool Filter(Platform platform)
        {
            return platform != null &&
                platform.ShopType == ShopType.OnlineShop &&
                platform.Shop != null &&
                platform.Shop.IsDisplay && (ShopFilter == null || ShopFilter(platform.Shop));
        }

        public Func<ONLINE_SHOP, bool> ShopFilter
        {
            get { return _shopFilter; }
            set
            {
                // A refresh and reselection happen only when a different delegate is assigned.
                // Setting the same one again does nothing.
                if (_shopFilter != value)
                {
                    _shopFilter = value;
                    RefreshViewSource();
                }
            }
        }

        /// <summary>
        /// Refreshes the filtered view and then selects the first platform that remains. When
        /// called off the UI thread, it re-runs itself through Dispatcher.Invoke and blocks until
        /// that finishes.
        /// </summary>
        private void RefreshViewSource()
        {
            if (this.CheckAccess())
            {
                CollectionViewSource viewSource = this.TryFindResource("CollectionViewSource") as CollectionViewSource;
                if (viewSource != null && viewSource.View != null)
                {
                    viewSource.View.Refresh();
                    // An empty view leaves the current selection as it was.
                    if (!viewSource.View.IsEmpty)
                    {
                        this._viewModel.SelectedShop = viewSource.View.OfType<Platform>().FirstOrDefault();
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(RefreshViewSource));
            }
        }

        public void Bind(long shopId, long[] productIds)
        {
            _productIds = productIds;
            _shopId = shopId;
            // The view is refreshed only when there is no selected shop or it differs from shopId.
            // The refresh then selects the first shop that passes the filter.
            if (_viewModel.SelectedShop == null ||
                _shopId != _viewModel.SelectedShop.Shop.SHOP_ID)
            {
                RefreshViewSource();
            }
            BindChild();
           
        }

        /// <summary>
        /// A page that finishes loading after Bind was called still receives the stored shop id and
        /// product ids.
        /// </summary>
        private void MainFrame_LoadCompleted(object sender, NavigationEventArgs e)
        {
            BindChild();
        }

        private void BindChild()
        {
            IListForm page = this.MainFrame.Content as IListForm;
            if (page != null)
            {
                page.Bind(_shopId, _productIds);
            }
        }

        /// <summary>
        /// Counts the summary selection. Each call enumerates it again through GetSelectedDatas.
        /// </summary>
        public uint Count
        {
            get { return (uint)this.GetSelectedDatas(true).Count(); }
        }

        /// <summary>
        /// The initial selection is the first shop in the view model's list that passes the same
        /// Filter used by the list view. It is null if none does.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._viewModel.SelectedShop = _viewModel.PlatformViewModel.Shops.FirstOrDefault(item => Filter(item));
        }

        /// <summary>
        /// When true, OK preloads the full selection in the background before closing. It is also
        /// passed to the page before each query.
        /// </summary>
        public bool IsLaodAttrName
        {
            get;
            set;
        }
    }
}
