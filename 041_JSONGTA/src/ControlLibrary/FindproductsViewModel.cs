/*
 * View model for the product search window: it holds the search tree, the current page of
 * products, the paging counters, the wait state and the authorization flag, and raises
 * PropertyChanged so the bindings follow. The constructor starts a background load of the tree
 * root and a token check, and its callback then selects the first child node. Search asks
 * FindProductBLL for one page filtered by SearchText, the selected node's Code and PageSize,
 * replaces Items and recomputes Count and PageCount. Changing PageIndex or PageSize starts a new
 * background search by itself. UpdateItems merges imported product details into Items and into
 * confirmDatas, the list the window hands back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.DataTableConverter;
using System.Windows;
using JSON.GTA.Distributor;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    class FindProductsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Successfully imported models, kept to one entry per ProductId by UpdateItems; the window
        /// exposes this list as SelectedDatas.
        /// </summary>
        public List<DRPProductModel> confirmDatas = new List<DRPProductModel>();
        private FindProductBLL _productBLL;

        public FindProductsViewModel()
        {
            // ProductBLL is assigned before the worker starts because LoadDatas uses it on that
            // thread.
            this.ProductBLL = FindProductBLL.CreateFindProductBLL;
            this.IsWaiting = true;
            this.WaitMessage = lang.Loading;
            ThreadProxy.Execute(this.LoadDatas, this.LoadDatasCallback, null);

        }

        #region private methods
        /// <summary>
        /// 装载数据
        /// </summary>
        private void LoadDatas()
        {
           
            this.SearchRoot = ProductBLL.GetSearchItemModels();
            // The token check runs on the same worker, so IsAccessToken is known once loading
            // completes.
            this.FindAccessToken();
        }
        private void LoadDatasCallback(ThreadProxyCallbackResult result)
        {
            // The wait flag is cleared before the error check, so the window can still be closed
            // after a failed load.
            this.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // Only the root's first child is selected; if the root has no children, nothing is
            // selected.
            this.SelectedSearchItem = this.SearchRoot.ChildNodes.FirstOrDefault();
            if (this.SelectedSearchItem != null) this.SelectedSearchItem.IsSelected = true;
        }
        /// <summary>
        /// 装载子项
        /// </summary>
        /// <param name="searchRoot"></param>
        private void LoadSearchRootChildNodes(SearchItemModel searchRoot)
        {
            // Children are fetched by the node's Tag as a string, or by an empty string when Tag
            // is null. IsLoadChildNodes is cleared only when children come back, so a load that
            // returns nothing runs again on the next expand. Each new child is hooked up for its
            // own lazy load.
            var root = ProductBLL.GetSearchItemModels(searchRoot.Tag==null ? "": searchRoot.Tag.ToString());
            if (root != null && root.ChildNodes != null)
            {
                searchRoot.IsLoadChildNodes = false;
                searchRoot.ChildNodes = root.ChildNodes;
                foreach (var item in searchRoot.ChildNodes)
                {
                    item.Item_ExpandedChange += this.SearchTree_Item_Expanded;
                }
            }
        }
        /// <summary>
        /// 要先展开并且需要准备加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchTree_Item_Expanded(object sender, EventArgs e)
        {
            var item = sender as SearchItemModel;
            // Loads only on expansion of a node not yet loaded; collapse events and loaded nodes
            // are ignored.
            if (item != null && item.IsExpanded && item.IsLoadChildNodes)
            {
                ThreadProxy.Execute(LoadSearchRootChildNodes, item);
            }
        }
        #endregion


        #region public methods
        /// <summary>
        /// 是否有效
        /// </summary>
        /// <returns></returns>
        public bool FindAccessToken()
        {
            // Stores the result in IsAccessToken, which raises its change notification, and also
            // returns it.
            return this.IsAccessToken = ProductBLL.FindToken();
        }
       
        /// <summary>
        /// 刷新授权
        /// </summary>
        /// <returns></returns>
        public bool RefreshAccessToken()
        {
            // The token is checked first; if it is missing, a DRPException with code "401" is
            // thrown, which the window's callbacks treat as the signal to open the authorization
            // dialog.
            if (!this.FindAccessToken())
            {
                throw new DRPException(false, "401", "授权过期，或没有授权码");
            }
            return ProductBLL.RefreshToken();
        }
         /// <summary>
         /// 清除本地授权
         /// </summary>
        public void ClerToken()
        {
            ProductBLL.DeleteToken();
            this.FindAccessToken();
        }

       /// <summary>
       /// 获得商品的web url
       /// </summary>
       /// <param name="productId"></param>
       /// <returns></returns>
        public string GetProductWebUrl(string productId)
        {
         return   ProductBLL.GetProductWebUrl(productId);
        }

        /// <summary>
        /// 获得协议的 web url
        /// </summary>
        /// <param name="enterpriseId"></param>
        /// <returns></returns>
        public string GetXieYiWebUrl(string enterpriseId)
        {
            return ProductBLL.GetXieYiWebUrl(enterpriseId);
        }
      
        /// <summary>
        /// 获得商品
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public DRPProductModel[] FindMoldeList(string[] ids)
        {
            // Returned models may carry a per-product ErrorMessage instead of details; UpdateItems
            // handles both cases.
            return ProductBLL.FindAllByIds(ids);
        }
       

        public void UpdateItems(DRPProductModel model)
        {
            // Looks up the row on the current page with the same ProductId.
            DRPProductModel find = this.Items.FirstOrDefaultForThread(i=>i.ProductId==model.ProductId);
            // An empty ErrorMessage means the details were fetched. The row is marked imported,
            // and the new model replaces any earlier confirmDatas entry with the same ProductId.
            // Importing product A twice leaves one entry, the newer model.
            if (string.IsNullOrWhiteSpace(model.ErrorMessage))//获取详情成功
            {
                find.ErrorMessage = "导入成功";
                find.IsDRP = true;
                DRPProductModel temp = this.confirmDatas.FirstOrDefault(i => i.ProductId == model.ProductId);
                if (temp != null)
                {
                    this.confirmDatas.Remove(temp);
                }
                this.confirmDatas.Add(model);
            }
            else
            {
                // On failure the row is removed and reinserted at the same index so the collection
                // reports a change and the list redraws with the error. If the row is not on the
                // current page, the error is shown in a message box instead.
                int index = this.Items.IndexOfForThread(find);
                if (index > -1)
                {
                    this.Items.RemoveAtForThread(index);
                    find.ErrorCode = model.ErrorCode;
                    find.ErrorMessage = model.ErrorMessage;
                    this.Items.InsertForThread(index, find);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(model.ErrorMessage);
                }
            }
        }
      
        #endregion

        public FindProductBLL ProductBLL
        {
            get
            {
                return this._productBLL;
            }
            private set
            {
                if (this._productBLL != value)
                {
                    this._productBLL = value;
                }
            }
        }

        public event EventHandler Refresh;
        /// <summary>
        /// Raised at the end of every Search.
        /// </summary>
        protected void OnRefresh()
        {
            if (Refresh != null)
                Refresh(this, EventArgs.Empty);
        }

        private int _selectItemsCount;
        public int SelectItemsCount
        {
            get { return _selectItemsCount; }
            set
            {
                if (this._selectItemsCount != value)
                {
                    this._selectItemsCount = value;
                    this.OnPropertyChanged("SelectItemsCount");
                }
            }
        }


        private bool _isAccessToken;
        /// <summary>
        /// 是否有Token
        /// </summary>
        public bool IsAccessToken
        {
            get
            {
                return this._isAccessToken;
            }
          private  set
            {
                if (this._isAccessToken != value)
                {
                    this._isAccessToken = value;
                    this.OnPropertyChanged("IsAccessToken");
                }
            }
        }

        private int _pageCount;
        public int PageCount
        {
            get { return this._pageCount; }
            private set
            {
                if (this._pageCount != value)
                {
                    this._pageCount = value;
                    OnPropertyChanged("PageCount");
                }
            }
        }
        /// <summary>
        /// Starts at 1. A new non-zero value runs a background search of that page; setting 0 only
        /// updates the value.
        /// </summary>
        private int _pageIndex = 1;
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    OnPropertyChanged("PageIndex");
                    if (value != 0)
                    {
                        this.IsWaiting = true;
                        ThreadProxy.Execute(this.Search, this._pageIndex,searchCallbackMethod);
                    }
                }
            }
        }
        private int _count;
        public int Count
        {
            get { return this._count; }
            // Notifies on every set, even when the value is unchanged.
            private set
            {  
                this._count = value;
                OnPropertyChanged("Count");
            }
        }

        private string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (this._searchText != value)
                {
                    this._searchText = value;
                    this.OnPropertyChanged("SearchText");
                }
            }
        }

        private SearchItemModel _searchRoot;
        /// <summary>
        /// 搜索项
        /// </summary>
        public SearchItemModel SearchRoot
        {
            get { return _searchRoot; }
            set
            {
                if (_searchRoot != value)
                {
                    this._searchRoot = value;
                    OnPropertyChanged("SearchRoot");
                }
            }
        }

        private bool _isWaiting;
        /// <summary>
        /// 是否等待
        /// </summary>
        public bool IsWaiting
        {
            get { return this._isWaiting; }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }
        private string _waitMessage;
        /// <summary>
        /// 等待的消息
        /// </summary>
        public string WaitMessage
        {
            get { return this._waitMessage; }
            set
            {
                // Case-sensitive comparison; string.Compare also accepts null on either side.
                if (string.Compare(this._waitMessage, value, false) != 0)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        private ObservableCollection<DRPProductModel> _items;
        /// <summary>
        /// 列表的项
        /// </summary>
        public ObservableCollection<DRPProductModel> Items
        {
            get
            {
                return this._items;
            }
            private set
            {
                // A null assignment is ignored, so Items keeps the previous page.
                if (value != null)
                {
                    this._items = value;
                    this.OnPropertyChanged("Items");
                }
            }
        }

        private SearchItemModel _selectedSearchItem;
        /// <summary>
        /// 被选取的查找项
        /// </summary>
        public SearchItemModel SelectedSearchItem
        {
            get
            {
                return _selectedSearchItem;
            }
            set
            {
                if (_selectedSearchItem != value)
                {
                    this._selectedSearchItem = value;
                    // Assigning a node also marks it selected, so the tree highlight follows the
                    // view model.
                    if (value != null && !this._selectedSearchItem.IsSelected) { this._selectedSearchItem.IsSelected = true; }
                    this.OnPropertyChanged("SelectedSearchItem");
                }
            }
        }


        private int _pageSize=10;
        /// <summary>
        /// 每页显示数据
        /// </summary>
        public int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                // On page 1 the search runs directly. Otherwise setting PageIndex to 1 starts the
                // search through that setter, so exactly one search runs. For example, on page 3
                // switching from 10 to 20 sets PageIndex to 1, and page 1 is fetched with 20 rows.
                if (_pageSize != value)
                {
                    _pageSize = value;
                    OnPropertyChanged("PageSize");
                    this.IsWaiting = true;
                    if (this.PageIndex == 1)
                    {
                        ThreadProxy.Execute(this.Search, 1, searchCallbackMethod);
                    }
                    else
                    {
                        this.PageIndex = 1;
                    }
                }
            }
        }
        #region 属性变化
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public void Search(int pageIndex)
        {

            int count =0;
            // count receives the total number of matches across all pages, not just this page.
            DRPProductModel[] models = ProductBLL.SummaryProducts( pageIndex,this.SearchText,this.SelectedSearchItem.Code,this.PageSize, out count);
           
            // Items is replaced as a whole rather than updated in place.
            this.Items = new ObservableCollection<DRPProductModel>(models);
            this.Count = count;
            // Rounds up to whole pages: Count 45 with page size 10 gives 45 % 10 = 5 > 0, so 4 + 1
            // = 5 pages; Count 40 gives 4; Count 0 gives 0.
            PageCount = Count % _pageSize > 0 ? Count / _pageSize + 1 : Count / _pageSize;
            this.OnRefresh();
        }
        public void searchCallbackMethod(ThreadProxyCallbackResult e)
        {
            // The wait flag is cleared whether or not the search failed.
            this.IsWaiting = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
        }
    }
}
