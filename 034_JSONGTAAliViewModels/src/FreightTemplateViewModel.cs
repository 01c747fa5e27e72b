/*
 * Keeps one view model per online shop, each holding that shop's freight templates as an array.
 * Creating a view model starts a background load through ThreadProxy: ReadData returns the locally
 * stored templates and, when there are any, queues a task that fetches the online list. The
 * outcome reaches LoadDataCallback, which either sets Items or shows an error, and then clears
 * IsLoading. The static Refresh command reloads straight from the online source. It can run only
 * while the given view model is not loading, and every change to IsLoading tells the command to
 * re-evaluate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Tasks;
using System.ComponentModel;
using System.Threading;
using JSON.GTA.Utilities;
using JSON.GTA.Commands;

namespace JSON.GTA.Ali.ViewModels
{
    public class FreightTemplateViewModel:INotifyPropertyChanged
    {
        /// <summary>
        /// Maps each shop to its view model; entries are added by GetInstance and never removed.
        /// </summary>
        private static Dictionary<ONLINE_SHOP, FreightTemplateViewModel> collection = new Dictionary<ONLINE_SHOP, FreightTemplateViewModel>();

        private delegate IList<AliFreightTemplate> LoadDataDelegate();

        private FreightTemplate _bll = null;

        private AliFreightTemplate[] _items = null;

        /// <summary>
        /// Captured on the thread that constructs the view model and handed to ThreadProxy with
        /// every load.
        /// </summary>
        private SynchronizationContext _currentSynchronizationContext = SynchronizationContext.Current;

        private FreightTemplateViewModel(ONLINE_SHOP shop)
        {
            _bll =FreightTemplate.EnsureInstance(shop);
            this.AsyncLoadData(new LoadDataDelegate(ReadData));
        }

        public FreightTemplate BLL
        {
            get { return _bll; }
        }

        private IList<AliFreightTemplate> ReadData()
        {
            var list = this.BLL.GetLocalFreightTemplate();
            // The online sync is queued only when local templates exist; a null or empty local
            // list is returned as is, with no sync.
            if (list != null && list.Count > 0)
            {
                var taskName = string.Format(lang.SyncFreightTemplate, this.BLL.CurrentShop);
                var task = new GTATask(taskName, new Func<IList<AliFreightTemplate>>(this.BLL.GetOnline));
                TaskEngine.AddTask(task);
            }
            // This clears IsLoading from the worker before the callback also clears it, so the
            // callback's assignment raises no second notification.
            IsLoading = false;
            return list;
        }

        private IList<AliFreightTemplate> RefreshData()
        {
            return this.BLL.GetOnline();
        }

        private void AsyncLoadData(LoadDataDelegate loadData)
        {
            this.IsLoading = true;
            ThreadProxy.AsyncExecuted(loadData,
                                      this._currentSynchronizationContext,
                                      new AsyncExecMethodCallback(LoadDataCallback));
        }


        protected void LoadDataCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasException)
            {
                MessageBoxHelper.ShowMessage(string.Format(lang.FreightTemplateLoadFailFormat, result.Exception.Message));
            }
            else
            {
                // A result that is not a template list, or that is null, leaves Items set to null.
                var list = result.Value as IList<AliFreightTemplate>;
                if (list != null)
                {                    
                    // ToArray always builds a new array, so the Items setter sees a new reference
                    // and raises its events even when the contents have not changed.
                    this.Items = list.ToArray();
                }
                else
                {
                    this.Items = null;
                }
            }
            IsLoading = false;
        }

        private void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Result is IList<AliFreightTemplate>)
                {
                    Items = (e.Result as IList<AliFreightTemplate>).ToArray();                    
                }
            }
            catch { }
        }

        public AliFreightTemplate[] Items
        {
            get { return _items; }
            set
            {
                // This compares references only, so assigning the current array again raises
                // nothing.
                if (_items != value)
                {
                    _items = value;
                    // ItemsChanged fires before PropertyChanged for every real change.
                    OnItemsChanged();
                    OnPropertyChanged("Items");
                }
            }
        }

        public event EventHandler ItemsChanged;

        protected virtual void OnItemsChanged()
        {
            if (ItemsChanged != null)
            {
                ItemsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A single command is shared by all instances; its parameter picks the view model to
        /// refresh.
        /// </summary>
        public static RelayCommand<FreightTemplateViewModel> Refresh = new RelayCommand<FreightTemplateViewModel>(new Action<FreightTemplateViewModel>(RefreshExecuted), new Func<FreightTemplateViewModel, bool>(RefreshCanExecute));

        private bool _isLoading = false;

        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                    // Makes bound controls re-query RefreshCanExecute, so Refresh is disabled
                    // while a load is running.
                    Refresh.OnCanExecuteChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static void RefreshExecuted(FreightTemplateViewModel viewModel)
        {
            viewModel.AsyncLoadData(new LoadDataDelegate(viewModel.RefreshData));
        }

        private static bool RefreshCanExecute(FreightTemplateViewModel viewModel)
        {
            // A null parameter, or a view model that is still loading, cannot be refreshed.
            return viewModel != null && !viewModel.IsLoading;
        }

        public static FreightTemplateViewModel GetInstance(ONLINE_SHOP shop)
        {
            FreightTemplateViewModel viewModel;
            // The first call for a shop builds the view model and starts its load; later calls
            // return the cached one even if it is still loading.
            if (!collection.TryGetValue(shop, out viewModel))
            {
                viewModel = new FreightTemplateViewModel(shop);
                collection[shop] = viewModel;
            }
            return viewModel;
        }
    }
}
