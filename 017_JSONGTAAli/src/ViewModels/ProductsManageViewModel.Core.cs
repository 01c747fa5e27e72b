/*
 * Keeps the shared state of the product-management view model: the shop, its product and group
 * business objects, the search tree, and the current search condition. The page supplies callbacks
 * for reading and replacing the list selection, and they are exposed through GetSelectedItems and
 * CheckIsSelected. Search turns the text into either a keyword array or a set of local IDs in a
 * group, then raises Refresh. The list then calls Filter for each item, which combines the
 * selected search node with that condition. Changing SelectedSearchItem raises PropertyChanged,
 * then SelectedCategoryChanged, then Refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 产品管理（及选择产品页）的视图模型：店铺、产品业务、分组、搜索树与列表的搜索筛选
    /// </summary>
    public partial class ProductsManageViewModel
    {
        /// <summary>
        /// 按分组搜索（Search 的 mode）：关键字为分组编号，1 为全部分组，0 为未分组
        /// </summary>
        public const int SearchByGroup = 20;

        private readonly FrameworkElement _view;
        private readonly OnlineShop _currentShop;
        private readonly Product _productBLL;
        /// <summary>
        /// Callbacks from the page let the view model read and edit the list's selection without
        /// holding the list control itself.
        /// </summary>
        private readonly Func<AliProductItem[]> _getSelectedItems;
        private readonly Func<bool> _checkIsSelected;
        private readonly Action<AliProductItem, AliProductItem> _replaceSelectedItems;
        private readonly bool _isSelect;

        /// <param name="view">所属的页</param>
        /// <param name="currentShop">店铺</param>
        /// <param name="getSelectedItems">读列表所选产品</param>
        /// <param name="checkIsSelected">检查是否选了产品（未选时提示）</param>
        /// <param name="replaceSelectedItems">以新的产品摘要替换列表中选中的旧摘要</param>
        /// <param name="isSelect">是否为选择产品页</param>
        public ProductsManageViewModel(FrameworkElement view, OnlineShop currentShop, Func<AliProductItem[]> getSelectedItems,
            Func<bool> checkIsSelected, Action<AliProductItem, AliProductItem> replaceSelectedItems, bool isSelect)
        {
            _view = view;
            _currentShop = currentShop;
            _getSelectedItems = getSelectedItems;
            _checkIsSelected = checkIsSelected;
            _replaceSelectedItems = replaceSelectedItems;
            _isSelect = isSelect;
            // Both business objects come from EnsureInstance with the shop rather than being
            // constructed here.
            _productBLL = Product.EnsureInstance(currentShop);
            GroupBLL = ProductGroupBLL.EnsureInstance(currentShop);
            SearchRoot = ProductSearchItem.CreateRoot();
            SearchRoot.CurrentShop = currentShop;
            // The first child of the new search root starts selected; the backing field is set
            // directly, so no PropertyChanged, SelectedCategoryChanged or Refresh fires during
            // construction.
            _selectedSearchItem = SearchRoot.ChildNodes[0];
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 列表需要重新筛选时触发
        /// </summary>
        public event EventHandler Refresh;

        private void OnRefresh()
        {
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 选中的搜索分区改变后触发
        /// </summary>
        public event EventHandler SelectedCategoryChanged;

        public OnlineShop CurrentShop
        {
            get { return _currentShop; }
        }

        public Product ProductBLL
        {
            get { return _productBLL; }
        }

        public ProductGroupBLL GroupBLL { get; private set; }

        /// <summary>
        /// 确认要处理的产品（页提供的筛选窗口）
        /// </summary>
        public ConfirmSelectionItemsDelegate ConfirmSelectionItems { get; set; }

        public AliProductItem[] GetSelectedItems()
        {
            return _getSelectedItems();
        }

        public bool CheckIsSelected()
        {
            return _checkIsSelected();
        }

        /// <summary>
        /// 列表的数据源：店铺的产品摘要
        /// </summary>
        public IEnumerable<AliProductItem> Products
        {
            // Returns SummaryProducts unchanged; narrowing happens only in Filter, which the list
            // calls per item.
            get { return _productBLL.SummaryProducts; }
        }

        /// <summary>
        /// 搜索树的根
        /// </summary>
        public SearchItem SearchRoot { get; private set; }

        private SearchItem _selectedSearchItem;

        /// <summary>
        /// 选中的搜索分区：列表只显示满足它的产品
        /// </summary>
        public SearchItem SelectedSearchItem
        {
            get { return _selectedSearchItem; }
            set
            {
                // Assigning the item already selected does nothing, so the list is not re-filtered
                // for no reason.
                if (_selectedSearchItem != value)
                {
                    _selectedSearchItem = value;
                    OnPropertyChanged("SelectedSearchItem");
                    // Subscribers to SelectedCategoryChanged run before Refresh, so their changes
                    // are in place when the list re-filters.
                    SelectedCategoryChanged?.Invoke(this, EventArgs.Empty);
                    OnRefresh();
                }
            }
        }

        /// <summary>
        /// Condition set by Search: at most one of _keywords and _groupProductIds is non-null, and
        /// both null means no search; _searchMode and _isExact keep the last values even after
        /// clearing.
        /// </summary>
        private string[] _keywords;
        private int _searchMode;
        private bool _isExact;
        private HashSet<int> _groupProductIds;

        /// <summary>
        /// 是否有生效的搜索条件
        /// </summary>
        public bool HasSearch
        {
            get { return _keywords != null || _groupProductIds != null; }
        }

        /// <summary>
        /// 搜索产品：mode 0 按标题（包含，isExact 时相等），1 按线上产品 ID，SearchByGroup 按分组；多个关键字以逗号分隔，满足其一即可；空文本清除搜索
        /// </summary>
        public void Search(string text, int mode, bool isExact = false)
        {
            // Splits on both the ASCII and the full-width comma, then trims and drops blanks; e.g.
            // "red, ，blue " yields ["red", "blue"] because the lone space trims to empty.
            var keywords = (text ?? string.Empty).Split(new[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => k.Trim()).Where(k => k.Length > 0).ToArray();
            _searchMode = mode;
            _isExact = isExact;
            // The previous condition is always discarded first, so empty text or an unparsable
            // group number leaves no search active.
            _keywords = null;
            _groupProductIds = null;
            if (mode == SearchByGroup)
            {
                long groupId;
                // Only the first keyword is read as the group number; "0" selects ungrouped
                // products, while "1" leaves _groupProductIds null and filters nothing.
                if (keywords.Length > 0 && long.TryParse(keywords[0], out groupId) && groupId != 1)
                {
                    _groupProductIds = GetGroupProductIds(groupId);
                }
            }
            else if (keywords.Length > 0)
            {
                _keywords = keywords;
            }
            // Raised even when the condition ends up empty, so clearing the search shows every
            // item again.
            OnRefresh();
        }

        /// <summary>
        /// 分组中的产品（本地编号）；groupId 为 0 时为不属于任何分组的产品
        /// </summary>
        private HashSet<int> GetGroupProductIds(long groupId)
        {
            // Loads details with ReadProductPropertyWays.None for every product in the summary
            // list, then keeps the local IDs whose GroupIds match.
            var ids = (Products ?? Enumerable.Empty<AliProductItem>()).Select(p => p.ID).ToArray();
            var products = _productBLL.GetLocalProductsDetail(ids, ReadProductPropertyWays.None);
            return new HashSet<int>(products
                .Where(p => groupId == 0 ? p.GroupIds == null || p.GroupIds.Count == 0 : p.GroupIds != null && p.GroupIds.Contains(groupId))
                .Select(p => p.ID));
        }

        /// <summary>
        /// 列表的筛选：满足选中的搜索分区与搜索条件
        /// </summary>
        public bool Filter(object item)
        {
            var product = item as AliProductItem;
            if (product == null)
                return false;
            // Checks run in order: search node, group set, then keywords; the first failing one
            // rejects the item.
            if (SelectedSearchItem != null && !SelectedSearchItem.Filter(product))
                return false;
            if (_groupProductIds != null && !_groupProductIds.Contains(product.ID))
                return false;
            if (_keywords != null)
            {
                // Mode 1 compares the whole online ID as text, so it is always exact whatever
                // isExact says, and products with no ProductId never match.
                if (_searchMode == 1)
                    return product.ProductId != null && _keywords.Contains(product.ProductId.Value.ToString());
                var subject = product.Subject ?? string.Empty;
                // Other modes compare the title case-insensitively and accept if any keyword fits;
                // e.g. keyword "dress" matches "Summer Dress" only when isExact is false.
                return _keywords.Any(k => _isExact
                    ? string.Equals(subject, k, StringComparison.OrdinalIgnoreCase)
                    : subject.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            return true;
        }

        /// <summary>
        /// 读取产品的详细数据（本地编号），way 指定属性的读取方式
        /// </summary>
        public AliProduct[] GetSelectedItemsForDatail(int[] ids, ReadProductPropertyWays way, Action<int, int> setProgress)
        {
            return _productBLL.GetLocalProductsDetail(ids, way, setProgress);
        }
    }
}
