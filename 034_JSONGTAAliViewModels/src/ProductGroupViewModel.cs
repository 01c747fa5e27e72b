/*
 * Keeps one view model per online shop holding that shop's product groups for binding.
 * Construction starts a background load through ThreadProxy, passing the synchronization context
 * captured at creation and LoadDataCallback, which replaces Items and clears the busy flags. A
 * task handed back by the business layer can replace Items again later, when it completes. The
 * static Refresh command reloads from the online source and is enabled only while neither a load
 * nor a refresh is running. GetInstance creates and caches the instances.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Commands;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Security;
using JSON.GTA.Tasks;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品组视图类
    /// </summary>
    public class ProductGroupViewModel : INotifyPropertyChanged
    {
        public readonly ProductGroup GroupBLL;
        private ObservableCollection<AliProductGroup> _items;
        private bool _isLoading;
        private bool _isRefreshing;
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Captured on the thread that runs the constructor, through GetInstance, and later handed
        /// to ThreadProxy. It is null if that thread has no synchronization context.
        /// </summary>
        private SynchronizationContext _currentSynchronizationContext = SynchronizationContext.Current;
        private ProductGroupViewModel(ONLINE_SHOP shop)
        {
            GroupBLL = new ProductGroup(shop);
            Items = new ObservableCollection<AliProductGroup>();
            AsyncLoadData(ReadData);
            return;
        }
        private IList<AliProductGroup> ReadData()
        {
            GTATask t;
            // Returns a list right away and may also give out a task; when that task completes,
            // task_TaskCompleted swaps in its result, so Items can change after IsLoading is
            // already false.
            var list = GroupBLL.GetProductGroups(out t);
            if (t != null)
            {
                t.TaskCompleted += task_TaskCompleted;
            }
            return list;
        }
        private IList<AliProductGroup> RefreshData()
        {
            return GroupBLL.GetAllOnlineProductGroups(true);
        }
        private void AsyncLoadData(LoadDataDelegate loadData, bool isRefresh = false)
        {
            // A running load blocks both kinds of request, so only one runs at a time; a blocked
            // request is dropped, not queued.
            if (IsLoading || IsRefreshing)
            {
                return;
            }

            if (isRefresh)
            {
                IsRefreshing = true;
            }
            else
            {
                IsLoading = true;
            }
            // The flag set above stays true until LoadDataCallback clears it.
            ThreadProxy.AsyncExecuted(loadData, _currentSynchronizationContext, LoadDataCallback, new object[0]);
            return;
        }
        private void LoadDataCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasException)
            {
                MessageBoxHelper.ShowMessage(string.Format(lang.ProductGroupLoadFailFormat, result.Exception.Message));
            }
            else
            {
                Items = new ObservableCollection<AliProductGroup>(result.Value as IList<AliProductGroup>);
            }
            // Clears both flags whichever one was set, after success or failure, which re-enables
            // Refresh.
            IsRefreshing = IsLoading = false;
            return;
        }
        private void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // If Result is null or not a list, the exception is swallowed and the current
                // Items are kept.
                Items = new ObservableCollection<AliProductGroup>(e.Result as IList<AliProductGroup>);
            }
            catch
            {
            }
            return;
        }
        /// <summary>
        /// 产品组集合
        /// </summary>
        public ObservableCollection<AliProductGroup> Items
        {
            get
            {
                return _items;
            }
            set
            {
                if (_items != value)
                {
                    // Items is replaced as a whole rather than edited in place, so bindings see a
                    // single Items change for each load.
                    _items = value;
                    OnPropertyChanged("Items");
                }
                return;
            }
        }
        /// <summary>
        /// 说明对象的属性值是否正在数据加载中
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                    // Refresh is static and shared by every instance, so a flag change on any view
                    // model raises the command's CanExecute change.
                    Refresh.OnCanExecuteChanged();
                }
                return;
            }
        }
        /// <summary>
        /// 是否处于刷新状态
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            private set
            {
                if (_isRefreshing != value)
                {
                    _isRefreshing = value;
                    OnPropertyChanged("IsRefreshing");
                    Refresh.OnCanExecuteChanged();
                }
                return;
            }
        }
        private delegate IList<AliProductGroup> LoadDataDelegate();
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized on an instance accessor locks on this object, so concurrent subscribe
            // and unsubscribe calls do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _propertyChanged += value;
                return;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _propertyChanged -= value;
                return;
            }
        }
        /// <summary>
        /// 产生指定属性的 PropertyChanged 事件。
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            return;
        }
        /// <summary>
        /// 刷新产品组
        /// </summary>
        public static readonly RelayCommand<ProductGroupViewModel> Refresh = new RelayCommand<ProductGroupViewModel>(Refresh_Executed, Refresh_CanExecuted);
        private static void Refresh_Executed(ProductGroupViewModel parameter)
        {
            // The command parameter is the view model itself; isRefresh true sets IsRefreshing and
            // loads through RefreshData instead of ReadData.
            parameter.AsyncLoadData(parameter.RefreshData, true);
        }
        private static bool Refresh_CanExecuted(ProductGroupViewModel viewModel)
        {
            // A null parameter yields false, so the command stays disabled until a view model is
            // bound.
            return viewModel != null && !viewModel.IsRefreshing && !viewModel.IsLoading;
        }
        /// <summary>
        /// Holds one view model per shop, keyed by the shop object's equality, for as long as the
        /// program runs.
        /// </summary>
        private static Dictionary<ONLINE_SHOP, ProductGroupViewModel> collection = new Dictionary<ONLINE_SHOP, ProductGroupViewModel>();
        /// <summary>
        /// 获取实例
        /// </summary>
        /// <param name="shop">在线店铺对象</param>
        /// <returns>返回关联到指定在线店铺的产品组视图对象</returns>
        public static ProductGroupViewModel GetInstance(ONLINE_SHOP shop)
        {
            ProductGroupViewModel res;
            // For example, two calls with the same shop return the same object, and only the first
            // starts a load.
            if (!collection.TryGetValue(shop, out res))
            {
                res = new ProductGroupViewModel(shop);
                collection[shop] = res;
            }
            return res;
        }
    }
}
