/*
 * Shows the products linked to one marketing module in a WPF window, and lets the user filter them
 * by keyword, copy titles or product IDs, open a product page, and sync or delete links. The
 * constructor builds the nested ViewModel, which fetches the link list from the marketing client
 * and is the window's DataContext. Edit, delete and sync clicks may first call
 * LanguagesConfigurationShowDialog, then pass a ViewModel method, its arguments and
 * DefaultModuleProductRelationCallback to ThreadProxy.Execute. That callback clears the waiting
 * flag and reloads the list. The filter reads _searchText and _hasSearch, which Search_Click sets
 * before it refreshes the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Data;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    /// <summary>
    /// MarketingProductRelationNew.xaml 的交互逻辑
    /// </summary>
    public partial class MarketingProductRelationNew : BaseWindow
    {
        #region Fields (7) 

        /// <summary>
        /// Same instance that the constructor assigns to DataContext, so the click handlers and the
        /// bindings share one state.
        /// </summary>
        private readonly ViewModel _viewModel;
        /// <summary>
        /// 查詢篩選集合
        /// </summary>
        private CollectionViewSource _collectionViewSource;
        /// <summary>
        /// 打开语言界面的方法
        /// </summary>
        public Func<int, bool?> LanguagesConfigurationShowDialog = null;
        /// <summary>
        /// 关键字
        /// </summary>
        private string _searchText;
        /// <summary>
        /// 是否有关键字，用于判断查询点击按钮的时候，没有关键字的时候不需要刷新查询
        /// </summary>
        private bool _hasSearch;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// The ViewModel constructor fetches the relation list at once, so the server call happens
        /// while the window is being built.
        /// </summary>
        public MarketingProductRelationNew(JSON.GTA.API.Contract.MarketingModuleNew markteingNew, MarketingModuleInfo moduleInfo)
        {
            InitializeComponent();
            // DataContext is set after InitializeComponent, so bindings declared in XAML resolve
            // against this ViewModel.
            DataContext = _viewModel = new ViewModel(markteingNew, moduleInfo);
        }

        #endregion Constructors 

        #region Methods (15) 

        // Private Methods (15) 

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Looks up the resource keyed "CollectionViewSource". If it is missing, the field
            // stays null and Search_Click skips the refresh.
            _collectionViewSource = TryFindResource("CollectionViewSource") as CollectionViewSource;
        }

        /// <summary>
        /// With no keyword, every row is accepted. Otherwise a row passes when its Title or its
        /// ProductID as text contains the keyword, ignoring case under the current culture. For
        /// example, the keyword "123" keeps ProductID 41234.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var item = e.Item as MarketingModuleProductRelation;
            e.Accepted = !_hasSearch//没有搜索关键字，那么select为true
                    || (item != null //转换不为空
                    && (item.Title.IndexOf(_searchText, StringComparison.CurrentCultureIgnoreCase) >= 0//包含关键字
                    || item.ProductID.ToString().IndexOf(_searchText, StringComparison.CurrentCultureIgnoreCase) >= 0));
        }
        private void Search_Click(object sender, RoutedEventArgs e)
        {   //点击搜索时,根据条件刷新查询
            // The raw text, including any surrounding spaces, is what the filter matches against.
            _searchText = searchText.Text;
            // Empty or whitespace-only input turns filtering off, so every row shows again after
            // the refresh.
            _hasSearch = !string.IsNullOrWhiteSpace(_searchText);
            if (_collectionViewSource != null && _collectionViewSource.View != null)
            {
                // Refresh reruns CollectionViewSource_Filter over every item.
                _collectionViewSource.View.Refresh();
            }
        }

        /// <summary>
        /// 是否选择
        /// </summary>
        public bool IsSelected
        {
            // Guards the copy and sync handlers, so they do nothing when no row is selected.
            get { return listView.SelectedItems.Count > 0; }
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            
            // The row's relation item travels in the clicked Hyperlink's Tag.
            Hyperlink hyperlink = e.Source as Hyperlink;
            MarketingModuleProductRelation rel = hyperlink.Tag as MarketingModuleProductRelation;
            
            
            bool isMultilin = false;
            // A null dialog result cancels the edit. True makes isMultilin true and false leaves
            // it false. When no dialog delegate is set, the update runs with isMultilin false.
            if (LanguagesConfigurationShowDialog != null)
            {
                var result = LanguagesConfigurationShowDialog(1);//传入1 表示 编辑模块图片的时候 弹出模块位置选择
                if (!result.HasValue) return;//如果返回错误 取消更新
                if (result.Value == true) isMultilin = true;//如果返回true 则更新子类别  
            }

            // Sets the waiting state before dispatch; DefaultModuleProductRelationCallback clears
            // it when the work ends.
            this._viewModel.IsWaiting = true;
            this._viewModel.WaitMessage = "正在更新产品...";
            //注意点  调用委托 其实是 异步执行的调用 并不是同步执行
            ThreadProxy.Execute(this._viewModel.SyncModuleProductRelation, rel, isMultilin, this._viewModel.DefaultModuleProductRelationCallback);
        }
        private void Del_Click(object sender, RoutedEventArgs e)
        {

            Hyperlink hyperlink = e.Source as Hyperlink;
            MarketingModuleProductRelation rel = hyperlink.Tag as MarketingModuleProductRelation;

            // Declining the confirmation skips both the language dialog and the delete.
            if (MessageBoxHelper.ConfirmYesNo(string.Format("确认是否删除模块关联记录？{0}同时将自动移除产品详情中的模块信息!", Environment.NewLine)))
            {

                bool isMultilin = false;
                if (LanguagesConfigurationShowDialog != null)
                {
                    // Same rule as in Edit_Click: a null result aborts the delete, and a true
                    // result makes isMultilin true.
                    var result = LanguagesConfigurationShowDialog(1);//传入1 表示 编辑模块图片的时候 弹出模块位置选择
                    if (!result.HasValue) return;//如果返回错误 取消更新
                    if (result.Value == true) isMultilin = true;//如果返回true 则更新子类别  
                }

                this._viewModel.IsWaiting = true;
                this._viewModel.WaitMessage = "正在删除产品详情引用的模块信息...";
                //注意点  调用委托 其实是 异步执行的调用 并不是同步执行
                ThreadProxy.Execute(this._viewModel.DelModuleProductRelation, rel, isMultilin, this._viewModel.DefaultModuleProductRelationCallback);
            }
        }

        private void CopyTitle_Click(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<String> titles = new List<String>();

                // Titles are joined in the order GetSelectedItems returns them, one per line.
                titles.AddRange(listView.GetSelectedItems<MarketingModuleProductRelation>().Select(p => p.Title));
                ClipboardUtility.SetText(String.Join(Environment.NewLine, titles));
            }

        }
        private void CopyProductids_Click(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<long> titles = new List<long>();

                titles.AddRange(listView.GetSelectedItems<MarketingModuleProductRelation>().Select(p => p.ProductID));
                // Product IDs are written one per line, in selection order.
                ClipboardUtility.SetText(String.Join(Environment.NewLine, titles));
            }

        }
        /// <summary>
        /// 选中的超链接进入速卖通
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Reads the Tag from sender, whereas Edit_Click and Del_Click read it from e.Source. A
            // non-Hyperlink sender or a missing relation does nothing.
            MarketingModuleProductRelation relation = (sender as Hyperlink)?.Tag as MarketingModuleProductRelation;
            if (relation != null)
            {
                WebUtility.OpenUrl(string.Format("http://www.aliexpress.com/item//{0}.html", relation.ProductID));
            }
        }

        private void SyncProducts_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var data = new List<MarketingModuleProductRelation>();
                // The selected items are copied into a new list, and that list is what gets passed
                // on for syncing.
                data.AddRange(listView.GetSelectedItems<MarketingModuleProductRelation>());

                bool isMultilin = false;
                if (LanguagesConfigurationShowDialog != null)
                {
                    // A null result aborts the batch sync; true sets isMultilin.
                    var result = LanguagesConfigurationShowDialog(1);//传入1 表示 编辑模块图片的时候 弹出模块位置选择
                    if (!result.HasValue) return;//如果返回错误 取消更新
                    if (result.Value == true) isMultilin = true;//如果返回true 则更新子类别  
                }

                //注意点  调用委托 其实是 异步执行的调用 并不是同步执行
                ThreadProxy.Execute(this._viewModel.SyncModuleProductRelationList, data, isMultilin, this._viewModel.DefaultModuleProductRelationCallback);  
            }
        }

        #endregion Methods 

        #region Nested Classes (1) 

        /// <summary>
        /// Holds the module, the relation list and the wait state, and raises PropertyChanged for
        /// the bindings. Its public methods are the work items that the window hands to
        /// ThreadProxy.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            #region Fields (6) 
            /// <summary>
            /// 当前模块
            /// </summary>
            private readonly MarketingModuleInfo ModuleInfo;

            /// <summary>
            /// 服务器接口
            /// </summary>
            private MarketingClient _marketingDal;

            /// <summary>
            /// 属性改变的事件
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private bool _isWaiting;
            private string _waitMessage;
            private JSON.GTA.API.Contract.MarketingModuleNew _marketingModule;
            private List<MarketingModuleProductRelation> _productRelation;

            #endregion Fields 

            #region Constructors (1) 

            public ViewModel(JSON.GTA.API.Contract.MarketingModuleNew markteingDetail, MarketingModuleInfo moduleInfo)
            {
                ModuleInfo = moduleInfo;
                // The client must exist before LoadDatas runs, and MarketingModule must be set
                // before it too, because LoadDatas reads MarketingModule.MarketingID.
                _marketingDal = ApiClient.GetMarketingClient();
                MarketingModule = markteingDetail;
                LoadDatas();
            }

            /// <summary>
            /// 初始化数据
            /// </summary>
            private void LoadDatas()
            {
                // Replaces the whole list. PropertyChanged fires only when the returned list is a
                // different reference.
                ProductRelation = _marketingDal.GetProductRelationNew(this.MarketingModule.MarketingID);
            }

            #endregion Constructors 

            #region Events and Delegates (1) 

            /// <summary>
            /// 公有 事件 显式的实现 接口定义的事件存储器
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                // The handlers are kept in the _propertyChanged field, which OnPropertyChanged
                // reads.
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            #endregion Events and Delegates 

            #region Methods (6) 

            // Protected Methods (1) 


            /// <summary>
            /// 通知属性改变板定方法
            /// </summary>
            /// <param name="propertyName">触发改变的属性名称</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // Copies the delegate into a local first, so a handler removed between the null
                // check and the call cannot leave a null invoke.
                PropertyChangedEventHandler propertyChanged = _propertyChanged;
                if (propertyChanged != null)
                    propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            // Public Methods (5) 

            /// <summary>
            /// 是否正在等待
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    // Raises the notification only when the value actually changes; the other
                    // setters follow the same rule.
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>
            /// 等点消息
            /// </summary>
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

            /// <summary>
            /// 当前工作模块
            /// </summary>
            public JSON.GTA.API.Contract.MarketingModuleNew MarketingModule
            {
                get { return _marketingModule; }
                set
                {
                    if (_marketingModule != value)
                    {
                        _marketingModule = value;
                        OnPropertyChanged("MarketingModule");
                    }
                }
            }

            /// <summary>
            /// 关联产品
            /// </summary>
            public List<MarketingModuleProductRelation> ProductRelation
            {
                get { return _productRelation; }
                set
                {
                    if (_productRelation != value)
                    {
                        _productRelation = value;
                        OnPropertyChanged("ProductRelation");
                    }
                }
            }

            /// <summary>
            /// 删除关联信息的方法
            /// </summary>
            /// <param name="productRelation"></param>
            /// <param name="isMultilin"></param>
            public void DelModuleProductRelation(MarketingModuleProductRelation productRelation, bool isMultilin)
            {
                // The online delete runs first. Only if it succeeds are the local detail reference
                // and the server record removed. On failure a message is shown and nothing else
                // changes, though the callback still reloads the list.
                if (ModuleInfo.DelOnlineProductMarketingModuleNew(this.MarketingModule, productRelation, isMultilin))//删除线上
                {
                    // The true argument selects the delete path here. SyncModuleProductRelation
                    // passes false to add or update instead.
                    ModuleInfo.LoacalProductMarketingModuleNew(this.MarketingModule, productRelation, true);//删除本地详情中的引用..注意 我是删除引用 不是移除!!!
                    _marketingDal.DelProductRelationNew(productRelation.MarketingID, productRelation.ProductID);//从服务器删除
                }
                else
                {
                    MessageBoxHelper.ShowMessage("删除关联关系失败，请重试！");
                }
                
            }

            /// <summary>
            /// 默认模块关联产品的回调方法
            /// </summary>
            /// <param name="obj"></param>
            public void DefaultModuleProductRelationCallback(ThreadProxyCallbackResult obj)
            {
                // IsWaiting is cleared first, whether or not there was an error. An error shows
                // its message and skips the reload.
                this.IsWaiting = false;
                if (obj.HasError)//如果有错误
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }

                // Reloads from the server so the list reflects whatever the sync or delete
                // changed.
                LoadDatas();//完成 重新加载

            }

            /// <summary>
            /// 更新关联产品
            /// </summary>
            public void SyncModuleProductRelation(MarketingModuleProductRelation item, bool isMultilin)
            {
                // The batch path sets IsWaiting only here, because SyncProducts_Click does not set
                // it before dispatch.
                this.IsWaiting = true;
                this.WaitMessage = "更新模块到产品...";

                // The local detail is written before the online sync.
                ModuleInfo.LoacalProductMarketingModuleNew(this.MarketingModule, item, false);//增加或更新信息
                ModuleInfo.SyncOnlineProductNew(this.MarketingModule, item, isMultilin);//更新线上

            }


            /// <summary>
            /// 更新关联产品
            /// </summary>
            public void SyncModuleProductRelationList(List<MarketingModuleProductRelation> _list, bool isMultilin)
            {
                this.IsWaiting = true;
                this.WaitMessage = "更新模块到产品...";

                // idx is shown before it is incremented, so three items show progress 0/3, 1/3 and
                // 2/3, never 3/3.
                int idx = 0;
                foreach (var item in _list)
                {
                    WaitMessage = string.Format("当前进度{0}/{1},正在更新产品{2}", idx, _list.Count, item.ProductID);
                    // Items whose UpdateStatus is Approveing or Approved are skipped, but they
                    // still advance idx.
                    if (item.UpdateStatus != ProductRelationStatus.Approveing && item.UpdateStatus != ProductRelationStatus.Approved)//是否在图片银行审核中';已审核'
                    {
                        ModuleInfo.LoacalProductMarketingModuleNew(this.MarketingModule, item, false);//增加或更新信息
                        ModuleInfo.SyncOnlineProductNew(this.MarketingModule, item, isMultilin);//更新线上
                    }
                    idx++;
                }
            }

            #endregion Methods 
        }

        #endregion Nested Classes 
    }
}
