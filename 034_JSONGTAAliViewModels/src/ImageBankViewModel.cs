/*
 * Keeps a view model for one shop's image bank. It holds a tree of search items whose per-node
 * image counts follow the shop's image collection, exposes storage capacity figures, and queues
 * uploads into the selected group. Assigning CurrentShop picks the business-logic object through
 * ImageBank.EnsureInstance. That object recounts the tree, watches the image collection (or waits
 * for LoadedImages if images are not loaded yet), and fetches capacity on a worker thread.
 * Collection changes become incremental count updates, while a reset causes a full recount. A
 * static refresh command fetches online groups asynchronously and blocks re-entry until its
 * callback runs on the captured synchronization context.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Tasks;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// The delegates, owner and captured context are fixed at construction, while shop, bank
    /// object, selection and sizes change as the user works.
    /// </summary>
    public class ImageBankViewModel : INotifyPropertyChanged
    {
        private SelectImagesDelegate _selectLocalImages;
        private SelectImagesDelegate _selectOnlineImages;
        private ShowMessageNoTitleDelegate _showMessage;
        private ConfirmDelegate _confirmDelegate;
        private DependencyObject _owner;
        private ONLINE_SHOP _currentShop;
        private SearchItem _searchRootItem;
        private SearchItem _selectedSearchItem;
        private ImageBank _imageBankBLL;
        private double _totalSize = 0;
        private double _useSize = 0;
        /// <summary>
        /// Captured when the instance is created, so it is the context of the creating thread;
        /// EndRefreshImageGroup is delivered back through it.
        /// </summary>
        private SynchronizationContext _currentSynchronizationContext = SynchronizationContext.Current;

        public ImageBankViewModel(DependencyObject owner, SelectImagesDelegate selectLocal, SelectImagesDelegate selectOnline, ConfirmDelegate confirmDelegate, ShowMessageNoTitleDelegate showMessage)
        {
            _owner = owner;
            this.SearchRootItem = ImageGroupSearchItem.CreateSearchRootItem();
            // Only image group items of type Local get the child-change handler, so only their
            // counts are rebuilt when their child nodes change.
            foreach (var item in this.SearchRootItem.ChildNodes.OfType<ImageGroupSearchItem>())
            {
                if (item.ImageType == ImageType.Local)
                {
                    item.ChildNodesChanged += SearchItem_ChildNodesChanged;
                }
            }
           _selectLocalImages = selectLocal;
           _selectOnlineImages = selectOnline;
           _confirmDelegate = confirmDelegate;
           _showMessage = showMessage;
        }

        /// <summary>
        /// Rebuilds counts for just the group that raised the event: its counts are cleared and
        /// every image is counted again. Nothing happens while no bank is set or its images are not
        /// loaded.
        /// </summary>
        void SearchItem_ChildNodesChanged(object sender, System.EventArgs e)
        {
            if (this.ImageBankBLL != null && this.ImageBankBLL.Images != null)
            {
                var imageGroupSearchItem = sender as ImageGroupSearchItem;
                imageGroupSearchItem.CountClear();
                if (imageGroupSearchItem != null)
                {
                    // ToArray takes a snapshot, so the loop does not walk the live collection.
                    foreach (var image in this.ImageBankBLL.Images.ToArray())
                    {
                        imageGroupSearchItem.CountCalc(image, true);
                    }
                }
            }
        }


        public ONLINE_SHOP CurrentShop
        {
            get
            {
                return _currentShop;
            }
            set
            {
                // Compared by reference, so assigning the same shop again does nothing: no
                // recount, no resubscription and no capacity fetch.
                if (!object.ReferenceEquals(_currentShop, value))
                {
                    _currentShop = value;
                    // The search tree receives the shop as well as the view model, before the bank
                    // object is swapped.
                    this.SearchRootItem.CurrentShop = value;
                    if (value != null)
                    {
                        this.ImageBankBLL = ImageBank.EnsureInstance(value);
                    }
                    else
                    {
                        this.ImageBankBLL = null;
                    }
                }
            }
        }

        /// <summary>
        /// 搜索根目录
        /// </summary>
        public SearchItem SearchRootItem
        {
            get
            {
                return _searchRootItem;
            }
            private set
            {
                if (!object.ReferenceEquals(_searchRootItem, value))
                {
                    _searchRootItem = value;
                    this.OnPropertyChanged("SearchRootItem");
                }
            }
        }

        /// <summary>
        /// 当前选中的搜索目录
        /// </summary>
        public SearchItem SelectedSearchItem
        {
            get
            {
                if (_selectedSearchItem == null)
                {
                    // With no explicit selection the root's first child is reported, so
                    // UploadImages always gets an item to read a group from.
                    return this.SearchRootItem.ChildNodes[0];
                }
                else
                {
                    return _selectedSearchItem;
                }
            }
            set
            {
                // 原设计需求要求清空空间时，只要点击”图片搜索树“，就需要实时清除历史搜索栏，
                // 加入value为null的情况为能马上执行command事件
                if (value != null)
                {
                    _selectedSearchItem = value;
                    if (!_selectedSearchItem.IsSelected)
                    {
                        _selectedSearchItem.IsSelected = true;
                    }
                }
                else
                {
                    this.SelectedSearchItem = this.SearchRootItem.ChildNodes[0];
                }
                // Refresh fires on every assignment, even when the same item is set again, so
                // listeners re-run the search for the chosen node.
                this.OnRefresh();
            }
        }

        /// <summary>
        /// 获取图片银行的业务逻辑层
        /// </summary>
        /// <value>
        /// The image bank BLL.
        /// </value>
        public ImageBank ImageBankBLL
        {
            get
            {
                return _imageBankBLL;
            }
            set
            {
                if (!object.ReferenceEquals(_imageBankBLL, value))
                {
                    // The old bank's collection is unsubscribed first, so its later changes no
                    // longer alter this tree's counts.
                    if (_imageBankBLL != null && _imageBankBLL.Images != null)
                    {
                        _imageBankBLL.Images.CollectionChanged -= Images_CollectionChanged;
                    }

                    _imageBankBLL = value;

                    if (_imageBankBLL != null)
                    {
                        if (_imageBankBLL.Images != null)
                        {
                            // Counts are rebuilt from the current images before subscribing, so
                            // later events adjust a correct total instead of a stale one.
                            ReCalcSearchItemCount();
                            _imageBankBLL.Images.CollectionChanged += Images_CollectionChanged;
                        }
                        else
                        {
                            // Images are not loaded yet, so the recount and subscription are
                            // deferred to _imageBankBLL_LoadedImages.
                            _imageBankBLL.LoadedImages += _imageBankBLL_LoadedImages;
                        }

                        // Runs on a worker thread, so TotalSize and UseSize are set and raise
                        // PropertyChanged from that thread, not the UI thread.
                        System.Action<ImageBank> task = (bll) =>
                            {
                                AliImageBankInfo info = bll.GetImageBankInfo();
                                this.TotalSize = info.Capicity;
                                this.UseSize = info.Useage;
                            };
                        ThreadProxy.AsyncExecuted(task, _imageBankBLL);
                    }
                    this.OnPropertyChanged("ImageBankBLL");
                }
            }
        }

        /// <summary>
        /// 获取图片银行的总容量 单位是M
        /// </summary>
        /// <value>
        /// The total size.
        /// </value>
        public double TotalSize
        {
            get
            {
                return _totalSize;
            }
            private set
            {
                // Exact comparison; PropertyChanged is raised only when the value actually
                // differs.
                if (_totalSize != value)
                {
                    _totalSize = value;
                    OnPropertyChanged("TotalSize");
                }
            }
        }

        /// <summary>
        /// 获取图片银行已使用容量 单位是M
        /// </summary>
        /// <value>
        /// The use size.
        /// </value>
        public double UseSize
        {
            get
            {
                return _useSize;
            }
            private set
            {
                if (_useSize != value)
                {
                    _useSize = value;
                    OnPropertyChanged("UseSize");
                    // CanUseSize is derived from UseSize, so its notification is raised together
                    // with UseSize.
                    OnPropertyChanged("CanUseSize");
                }
            }
        }

        /// <summary>
        /// 获取图片银行还剩余的容量 单位是M
        /// </summary>
        /// <value>
        /// The can use size.
        /// </value>
        public double CanUseSize
        {
            get
            {
                // For example, a total of 500 and a use of 120.5 give 379.5.
                return TotalSize - UseSize;
            }
        }

        /// <summary>
        /// Runs once the bank has loaded its images: counts are built from them and collection
        /// changes are followed from then on.
        /// </summary>
        private void _imageBankBLL_LoadedImages(object sender, System.EventArgs e)
        {
            ReCalcSearchItemCount();
            _imageBankBLL.Images.CollectionChanged += Images_CollectionChanged;
        }

        /// <summary>
        /// Add counts new items, Remove subtracts old ones, Replace subtracts the old then counts
        /// the new, and Reset recounts everything. Move and any other action change no counts.
        /// </summary>
        private void Images_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        BatchCalcSearchItemCount(e.NewItems);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        BatchCalcSearchItemCount(e.OldItems, false);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    {
                        BatchCalcSearchItemCount(e.OldItems, false);
                        BatchCalcSearchItemCount(e.NewItems);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    {
                        ReCalcSearchItemCount();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears every count under the root, then recounts a snapshot of all images. This needs
        /// ImageBankBLL and its Images to be set.
        /// </summary>
        private void ReCalcSearchItemCount()
        {
            this.SearchRootItem.CountClear();
            BatchCalcSearchItemCount(this.ImageBankBLL.Images.ToArray());
        }

        /// <summary>
        /// Each item is passed to the root's CountCalc, which adds when isAdd is true and subtracts
        /// otherwise. A null collection, as in a Reset event, is ignored.
        /// </summary>
        private void BatchCalcSearchItemCount(System.Collections.IEnumerable collection, bool isAdd = true)
        {
            if (collection != null)
            {
                foreach (var image in collection)
                {
                    this.SearchRootItem.CountCalc(image, isAdd);
                }
            }
        }

        /// <summary>
        /// 当店铺没有图片分组返回，自动同步远程分组目录
        /// </summary>
        private void LocdGroupData()
        {
            // Only when no groups are held locally is a task queued with TaskEngine to fetch all
            // online groups; the shop name goes into the task text.
            if (ImageBankBLL.Groups.Count <= 0)
            {
                GTATask task = new GTATask(string.Format(lang.SyncImageGroups, CurrentShop.ToString()), new System.Func<IList<AliImageGroup>>(ImageBankBLL.GetOnlineAllGroups));
                TaskEngine.AddTask(task);
            }
        }

        private void AsyncLoadGroupData()
        {
            // Runs LocdGroupData on a worker thread so the group check and task queuing stay off
            // the caller's thread.
            ThreadProxy.AsyncExecuted(new System.Action(LocdGroupData));
        }

        /// <summary>
        /// 刷新图片文件夹命令
        /// </summary>
        public static RelayCommand<ImageBankViewModel> RefreshImageGroup = new RelayCommand<ImageBankViewModel>(RefreshImageGroupExecuted, RefreshImageGroupCanExecute);
        /// <summary>
        /// True while an online group refresh is running; the command cannot execute during that
        /// time.
        /// </summary>
        private bool isRefreshImageGroup = false;

        private static void RefreshImageGroupExecuted(ImageBankViewModel viewModel)
        {
            viewModel.BeginRefreshImageGroup();
        }

        private static bool RefreshImageGroupCanExecute(ImageBankViewModel viewModel)
        {
            return !viewModel.isRefreshImageGroup;
        }

        private void BeginRefreshImageGroup()
        {
            // The flag is set and CanExecuteChanged raised before the fetch starts, so a bound
            // control is disabled before a second click can arrive.
            isRefreshImageGroup = true;
            RefreshImageGroup.OnCanExecuteChanged();
            ThreadProxy.AsyncExecuted(new System.Func<IList<AliImageGroup>>(ImageBankBLL.GetOnlineAllGroups), _currentSynchronizationContext, EndRefreshImageGroup);
        }

        private void EndRefreshImageGroup(ThreadProxyCallbackResult result)
        {
            // Cleared whether the fetch succeeded or failed, so the command is usable again either
            // way. A failure is reported through the message delegate with the exception's
            // message.
            isRefreshImageGroup = false;
            RefreshImageGroup.OnCanExecuteChanged();
            if (result.HasException)
            {
                this._showMessage.Invoke(string.Format(lang.RefreshImageGroupFailFormat, result.Exception.Message));
            }
        }

        /// <summary>
        /// 图片搜索目录刷新事件
        /// </summary>
        public event System.EventHandler Refresh;


        /// <summary>
        /// Raised by the SelectedSearchItem setter so listeners can reload images for the chosen
        /// node.
        /// </summary>
        protected void OnRefresh()
        {
            if (Refresh != null)
            {
                Refresh(this, System.EventArgs.Empty);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// productName holds the name of the property that changed.
        /// </summary>
        public void OnPropertyChanged(string productName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(productName));
            }
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="items">文件路径</param>
        public void UploadImages(IEnumerable<KeyValuePair<System.Uri, bool>> items)
        {
            if (items != null)
            {
                // The group id comes from the selected item's Tag when that tag is an
                // AliImageGroup. Otherwise, for example when a non-group node is selected, images
                // are queued with group 0.
                var group = this.SelectedSearchItem.Tag as AliImageGroup;
                foreach (var item in items)
                {
                    if (group != null)
                    {
                        // Each entry's AbsoluteUri and its bool value go to the bank's upload
                        // queue unchanged.
                        this.ImageBankBLL.AddImageToUploadQueue(item.Key.AbsoluteUri, group.GroupId, item.Value);
                    }
                    else
                    {
                        this.ImageBankBLL.AddImageToUploadQueue(item.Key.AbsoluteUri, 0, item.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 选择图片事件
    /// </summary>
    public class SelectImageEventArgs : System.EventArgs
    {
        /// <summary>
        /// 获取选择的图片
        /// </summary>
        /// <value>
        /// The images.
        /// </value>
        public IEnumerable<AliImage> Images { get; set; }

        /// <summary>
        /// 获取或者设置是否需要进行取消操作
        /// </summary>
        /// <value>
        ///	<c>true</c> if cancel; otherwise, <c>false</c>.
        /// </value>
        public bool Cancel { get; set; }

        /// <summary>
        /// 获取选择类型
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public SelectImageType Type { get; private set; }

        /// <summary>
        /// 获取当前处理的店铺
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectImageEventArgs"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public SelectImageEventArgs(ONLINE_SHOP currentShop, SelectImageType type)
        {
            this.CurrentShop = currentShop;
            this.Type = type;
            // Cancel starts false; a handler sets it to true to ask the raiser to cancel the
            // operation.
            this.Cancel = false;
        }
    }
}
