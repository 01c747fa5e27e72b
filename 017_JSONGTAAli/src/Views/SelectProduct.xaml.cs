/*
 * Provides a WPF page for choosing products from one online shop, filtered by product group and by
 * search text, and exposes the choice to callers through ISelectProduct. The constructor builds a
 * ProductsManageViewModel and passes it three callbacks from this page, which read the selection,
 * check it and swap items in it. It then preselects any given product ids, fills the group
 * drop-down and runs a first search. The search box holds comma-separated text and the multi-line
 * box holds the same entries one per line, and each box rewrites the other. Callers can load full
 * details of the selected products on a background thread through ThreadProxy, with progress
 * reported through SetLoadProgress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectProduct.xaml 的交互逻辑
    /// </summary>
    public partial class SelectProduct : Page, ISelectProduct, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is subscribed, so the setter can raise it before any
        /// binding exists.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 获取视图模型
        /// </summary>
        private readonly ProductsManageViewModel _viewModel;
        private ObservableCollection<ProductGroupInfos> _productGroups;
        /// <summary>
        /// 产品分组(下拉框中显示的类型)
        /// </summary>
        public ObservableCollection<ProductGroupInfos> ProductGroups
        {
            get
            {
                return _productGroups;
            }
            set
            {
                // Raises the event only when the reference changes, so assigning the same
                // collection again notifies no one.
                if (_productGroups != value)
                {
                    _productGroups = value;
                    OnPropertyChanged("ProductGroups");
                }
            }
        }
        /// <summary>
        /// 分组
        /// </summary>
        private List<ProductGroupInfos> Groups;

        /// <summary>
        /// Assigned only outside design mode, and read by the SelectedItemsId setter to find the
        /// shop's summary products.
        /// </summary>
        private readonly OnlineShop _shop;
        /// <summary>
        /// productIds are preselected in the list, and IsSingle switches the list to single
        /// selection and removes the header of the select-all column.
        /// </summary>
        public SelectProduct(OnlineShop currentShop, int[] productIds = null, bool IsSingle = false)
        {
            InitializeComponent();
            
            // In the designer, the view model and the shop stay unset and only the code after this
            // block runs.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                _shop = currentShop;

                //商品搜索使用的视图模型
                _viewModel = new ProductsManageViewModel(this, currentShop, GetSelectedItems, CheckIsSelected,
                    ReplaceSelectedItems, true);

                // Chooses the third child of the third child of the search root as the default
                // search item, or null when the root is missing.
                _viewModel.SelectedSearchItem = _viewModel.SearchRoot?.ChildNodes[2]?.ChildNodes[2];

                // The view model raises Refresh to have the list reapply its view.
                _viewModel.Refresh += _viewModel_Refresh;

                this.DataContext = _viewModel;

                // Runs after DataContext is set, and the setter adds each matching summary product
                // to the list's selection.
                SelectedItemsId = productIds;

                if (IsSingle)
                {
                    _checkBox.Header = null;
                    productList.SelectionMode = SelectionMode.Single;
                }
            }

            // Flattens the group tree so that each top group (level 1) is followed by its child
            // groups (level 2). For example, A with children A1 and A2, then B, gives A(1), A1(2),
            // A2(2), B(1).
            Groups = new List<ProductGroupInfos>();
            if (_viewModel?.GroupBLL?.Datas != null)
            {
                foreach (AliProductGroup pg in _viewModel.GroupBLL.Datas)
                {
                    Groups.Add(new ProductGroupInfos(1, pg.Id, pg.Name)
                    {
                        IsChild = pg.ChildGroups.IsEmptyAndGreaterThanZero()
                    });

                    if (pg.ChildGroups.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var cg in pg.ChildGroups)
                        {
                            Groups.Add(new ProductGroupInfos(2, cg.Id, cg.Name));
                        }
                    }
                }
            }

            // The final order is "all groups" with GroupId 1, then the flattened groups, then
            // "ungrouped" with GroupId 0.
            ProductGroups = new ObservableCollection<ProductGroupInfos>();

            //所有分组
            ProductGroups.AddForThread(new ProductGroupInfos(1, 1, "全部分组"));

            //有分组时添加
            ProductGroups.AddRangeForThread(Groups);

            //不属于任何分组的商品
            ProductGroups.AddForThread(new ProductGroupInfos(1, 0, "未分组"));

            productGroup.SelectedItem = ProductGroups[0];

            // Makes the same call as productGroup_SelectionChanged: the group id as text ("1"
            // here) and mode 20.
            _viewModel.Search(ProductGroups[0].GroupId.ToString(),20);
        }

        private void _viewModel_Refresh(object sender, EventArgs e)
        {
            productList.Refresh();
        }

        /// <summary>
        /// A callback for the view model that keeps the selection when an item object is replaced
        /// by a new one. If the old item is not selected, the selection is left as it is.
        /// </summary>
        private void ReplaceSelectedItems(AliProductItem oldValue, AliProductItem newValue)
        {
            if (productList.SelectedItems.Contains(oldValue))
            {
                productList.SelectedItems.Remove(oldValue);
                productList.SelectedItems.Add(newValue);
            }
        }

        /// <summary>
        /// Shared by the view model, the SelectedItemsId getter and the detail loading.
        /// </summary>
        public AliProductItem[] GetSelectedItems()
        {
            return productList.GetSelectedItems<AliProductItem>();
        }

        /// <summary>
        /// A check run by the view model. It returns true when at least one product is selected;
        /// otherwise it shows a message and returns false.
        /// </summary>
        public bool CheckIsSelected()
        {
            if (productList.SelectedItems.Count > 0)
                return true;

            MessageBoxHelper.ShowMessage(lang.NoSelectProductMessage);
            return false;
        }


        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void Search()
        {
            // Returns without searching until the page is initialized, because change events can
            // arrive while the controls are still being built.
            if (!this.IsInitialized)
                return;

            _viewModel.Search(searchText.Text, searchMode.SelectedIndex);
        }

        private void searchText_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter, or emptying the box, starts a search. The text is then copied to _textBox,
            // split on ASCII or full-width commas: "12,34，56" becomes three lines.
            if (e.Key == Key.Return || searchText.Text == "")
                Search();

            if (!string.IsNullOrWhiteSpace(searchText.Text))
            {
                var temp = searchText.Text.Split(new[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries);
                this._textBox.Text = string.Join(Environment.NewLine, temp);
            }
        }

        private void productList_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = _viewModel.Filter(e.Item);
        }

        /// <summary>
        /// In single-selection mode the checkbox only shows a message and changes no selection.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (productList.SelectionMode != SelectionMode.Single)
            {
                if ((sender as CheckBox)?.IsChecked == true)
                    productList.SelectAll();
                else
                    productList.UnselectAll();
            }
            else
            {
                MessageBoxHelper.ShowMessage("不允许多选");
            }
        }

        private void searchMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsInitialized)
                return;

            // Changing the search mode searches again only when there is non-blank search text.
            if (!string.IsNullOrWhiteSpace(searchText.Text))
            {
                Search();
            }
        }

        public bool IsSelected
        {
            get { return productList.IsSelected(); }
        }

        /// <summary>
        /// Returns the same selection as the public method, typed as ICrossPlatform.
        /// </summary>
        ICrossPlatform[] ISelectProduct.GetSelectedItems()
        {
            return productList.GetSelectedItems<ICrossPlatform>();
        }

        /// <summary>
        /// Passed to the view model when details are loaded, and may be null.
        /// </summary>
        public Action<int, int> SetLoadProgress { get; set; }

        /// <summary>
        /// 已经设置或将要设置选定项
        /// </summary>
        public int[] SelectedItemsId
        {
            // For each id, looks the product up among the shop's summary products and selects it
            // when found. Ids that are not found are skipped, and null adds nothing.
            set
            {
                _selectedItemsId = value;

                if (value != null)
                {
                    for (var i = 0; i < value.Length; i++)
                    {
                        var item = Product.EnsureInstance(_shop, false).SummaryProducts?.ToArray()?.Where(m => m.ID == value[i]).FirstOrDefault();
                        if (item != null)
                            productList.SelectedItems.Add(item);
                    }
                }
            }
            // Reads the list's current selection, not the stored array, so ids that were never
            // found do not appear here.
            get { return (from m in GetSelectedItems() select m.ID).ToArray(); }
        }


        /// <summary>
        /// 异步获取选定项的详细信息
        /// </summary>
        /// <param name="isLoadProperty">是否加载详情</param>
        /// <param name="callback"></param>
        public void AsyncGetSelectedItemsForDatail(bool isLoadProperty, Action<ThreadProxyCallbackResult> callback)
        {
            // The selected items are read here, on the calling thread, before ThreadProxy runs the
            // detail load and passes its result to callback.
            ThreadProxy.Execute(GetSelectedItemsForDatail, GetSelectedItems(), isLoadProperty, callback);
        }

        /// <summary>
        /// 异步获取选定项的详细信息的业务
        /// </summary>
        /// <param name="items"></param>
        /// <param name="isLoadProperty"></param>
        /// <returns></returns>
        private ICrossPlatform[] GetSelectedItemsForDatail(AliProductItem[] items, bool isLoadProperty)
        {
            // Converts the items to ids, loads either all properties or none, and casts the
            // results to ICrossPlatform.
            return _viewModel.GetSelectedItemsForDatail(items.Select(p => p.ID).ToArray(),
                    isLoadProperty ? ReadProductPropertyWays.All : ReadProductPropertyWays.None, SetLoadProgress).Cast<ICrossPlatform>().ToArray();
        }

        /// <summary>
        /// The reverse of searchText_KeyUp: non-blank lines are joined with commas, so lines "12",
        /// "", "34" give "12,34".
        /// </summary>
        private void _textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var temp = _textBox.Text.SplitExt(Environment.NewLine);
            this.searchText.Text = string.Join(",", temp.Where(o => !string.IsNullOrWhiteSpace(o)));
        }

        private void productGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only when SelectedValue is a long group id, so choosing "ungrouped" searches
            // "0" with mode 20.
            if (sender is System.Windows.Controls.ComboBox combo && combo != null && combo.SelectedValue is long value && this.IsInitialized)
            {
                _viewModel.Search(value.ToString(), 20);
            }
        }

        private void SelectProduct_Click(object sender, RoutedEventArgs e)
        {
            // Expects a Hyperlink whose Tag holds the list item, and makes that item the selected
            // one.
            var link = (Hyperlink)sender;
            productList.SelectedItem = link.Tag;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the Tag is an AliProductItem, and opens the product's page built
            // from its ProductId.
            if ((sender as Hyperlink)?.Tag is AliProductItem p)
            {
                WebUtility.OpenUrl($"http://www.aliexpress.com/item//{p.ProductId}.html");
            }
        }

        private int[] _selectedItemsId = null;
        /// <summary>
        /// The dialog lists only the flattened groups, without the "all" and "ungrouped" entries. A
        /// null answer from the confirm box cancels; otherwise its value becomes the first
        /// argument. The chosen group is rebuilt without children, or passed as null when none is
        /// chosen. The object array supplies DownloadAll's first three parameters in order.
        /// </summary>
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            //未选中分组,下载时全部下载
            var view = new DownLoadProduct(Groups);
            if (view.ShowDialog() == true)
            {
                var confirm = MessageBoxHelper.ConfirmYesNoCancel(Confirms.DownloadProduct);
                if (confirm != null)
                {
                    AliProductGroup temp = null;
                    if (view.SelectGroup != null)
                    {
                        temp = new AliProductGroup(view.SelectGroup.GroupId, view.SelectGroup.GroupName, null);
                    }
                    TaskEngine.AddTask(new GTATask($"同步{_viewModel.CurrentShop}店铺产品",
                        new Action<bool, ProductOnlineState[], AliProductGroup, GTATask>(_viewModel.ProductBLL.DownloadAll),
                        true, true, new object[] { confirm.Value, view.SelectOnlineStates, temp }));
                }
            }
        }

        /// <summary>
        /// 查看产品上传历史记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Record_Click(object sender, RoutedEventArgs e)
        {
            // Any other Tag type gives null, and the history window opens only when the collection
            // passes IsEmptyAndGreaterThanZero.
            var value = (sender as Hyperlink)?.Tag as System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.PMSProductImportShopInfo>;
            if (value != null && value.IsEmptyAndGreaterThanZero())
            {
                var win = new ImportRecord(value.ToList());
                win.ShowDialog();
            }
        }

    }
}
