/*
 * eBay product page that loads a shop's products when CurrentShop is set. It lists products
 * matching the selected search tree item and the keyword. Toolbar actions read the list selection
 * and delegate to ProductManagerViewModel. The view model reaches back into the page through three
 * callbacks: read the selection, check that something is selected, and replace an item.
 * ShowProducts refreshes the list after each change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.GTA.Utilities;
using AppContext = JSON.GTA.AppContext;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// eBay 产品管理页（EbayShopContrller 的产品管理菜单与旧的 Menus 打开）：左边是产品搜索树，右边是本地保存的产品；
    /// 下载、同步、下架、删除和数据包的导入导出交给 ProductManagerViewModel
    /// </summary>
    public partial class ProductsManage : Page, IPage
    {
        private ProductManagerViewModel _viewModel;
        private ONLINE_SHOP _currentShop;

        /// <summary>
        /// Loads nothing until CurrentShop is set.
        /// </summary>
        public ProductsManage()
        {
            InitializeComponent();
        }

        public ProductsManage(OnlineShop currentShop)
            : this()
        {
            CurrentShop = (ONLINE_SHOP)currentShop;
        }

        /// <summary>
        /// 本页的店铺（旧的 Menus 经容器设置）；设置后载入该店铺的产品
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get { return _currentShop; }
            set
            {
                _currentShop = value;
                // Setting null keeps the previous view model and list.
                if (value != null)
                    Open((OnlineShop)value);
            }
        }

        private void Open(OnlineShop shop)
        {
            // Sets the application-wide current shop, which Add_Click later passes to
            // SelectCountry.
            AppContext.CurrentShop = shop;
            _viewModel = new ProductManagerViewModel(this, GetSelectedItems, CheckIsSelected, ReplaceSelectedItem) { CurrentShop = _currentShop };
            _viewModel.SelectedSearchItemChanged += (s, e) => ShowProducts();
            // Returns the chosen site, or null if the dialog is cancelled.
            _viewModel.OpenSelectCountry = isAdd =>
            {
                var select = new SelectCountry(isAdd, shop) { Owner = Window.GetWindow(this) };
                return select.ShowDialog() == true ? select.selectSite : null;
            };
            DataContext = _viewModel;
            // Products are initialized through ThreadProxy. The list is filled in the callback
            // even after an error, with whatever data is available.
            ThreadProxy.Execute(_viewModel.ProductBLL.BeginInitialize, result =>
            {
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                ShowProducts();
            });
        }

        /// <summary>
        /// 列出所选搜索项（与关键字）相符的产品
        /// </summary>
        private void ShowProducts()
        {
            var item = _viewModel.SelectedSearchItem;
            var datas = _viewModel.ProductBLL.Data;
            // The list stays empty while no search item is chosen or the data is not yet loaded.
            if (item == null || datas == null)
            {
                listView.ItemsSource = null;
                return;
            }
            string key = keyWord.Text;
            // Each product is tested by the search item with the keyword and the fixed all-sites
            // label.
            listView.ItemsSource = datas.Where(p => item.Filter(p, key, "所有站点")).ToArray();
        }

        private EbayProductBasicInfo[] GetSelectedItems()
        {
            return listView.SelectedItems.Cast<EbayProductBasicInfo>().ToArray();
        }

        private bool CheckIsSelected()
        {
            if (listView.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return false;
            }
            return true;
        }

        private void ReplaceSelectedItem(EbayProductBasicInfo oldItem, EbayProductBasicInfo newItem)
        {
            var datas = _viewModel.ProductBLL.Data;
            // The edited item replaces the old one at the same position. If the old item is not
            // found, the list is only refreshed.
            int index = datas.IndexOf(oldItem);
            if (index >= 0)
                datas[index] = newItem;
            ShowProducts();
        }

        private void SearchTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var item = e.NewValue as ProductSearchItem;
            // Ignores tree nodes that are not search items, and clicks made before a shop is
            // loaded.
            if (item != null && _viewModel != null)
                _viewModel.SelectedSearchItem = item;
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            ShowProducts();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // 选站点，再选分类，然后打开添加产品窗口
            new SelectCountry(true, AppContext.CurrentShop) { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            // Downloads products from the last 30 days up to now.
            _viewModel.Dowmload(DateTime.Now.AddDays(-30), DateTime.Now, true, true, 0);
        }

        private void Sync_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
                _viewModel.GetOnLineProductByID(GetSelectedItems());
        }

        private void Offline_Click(object sender, RoutedEventArgs e)
        {
            // 下架原因由 ProductDiscontinued 选择
            if (!CheckIsSelected())
                return;
            var discontinued = new ProductDiscontinued { Owner = Window.GetWindow(this) };
            // Products are taken offline only when the reason dialog is confirmed.
            if (discontinued.ShowDialog() == true)
                _viewModel.BatchOffline(GetSelectedItems(), discontinued.EndingReason);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Deletion needs both a selection and the user's confirmation.
            if (CheckIsSelected() && MessageBoxHelper.Confirm("确定删除选中的产品？"))
                _viewModel.DeleteProductData(GetSelectedItems(), true);
        }

        /// <summary>
        /// 批量编辑选中的产品：经插件 BatchEditHelper 打开批量编辑窗口，编辑后的产品已存入本地
        /// </summary>
        private void BatchEdit_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelected())
                return;
            try
            {
                var products = _viewModel.ProductBLL.GetProduct(GetSelectedItems());
                // The list is refreshed only when the batch edit reports success.
                if (Plugins.BatchEditHelper.EnsureInstance(_currentShop).ExcuteBatchEdit(products, SelectImageUrl))
                    ShowProducts();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 批量编辑的选图：本地图片经文件对话框选取；其他来源本页不提供（null 即未选）
        /// </summary>
        private static Uri SelectImageUrl(ONLINE_SHOP shop, JSON.GTA.Entity.SelectImageType type)
        {
            if (type != JSON.GTA.Entity.SelectImageType.Local)
                return null;
            // The filter has one entry, whose description is the same as its pattern, listing the
            // common image types.
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "*.jpg;*.jpeg;*.png;*.gif;*.bmp|*.jpg;*.jpeg;*.png;*.gif;*.bmp" };
            return dialog.ShowDialog() == true ? new Uri(dialog.FileName) : null;
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ImportData();
            // Refreshed because the import may add products.
            ShowProducts();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ExcportData(_viewModel);
        }
    }
}
