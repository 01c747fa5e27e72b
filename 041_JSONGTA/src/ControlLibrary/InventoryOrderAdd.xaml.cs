/*
 * Builds a new inventory-count order from chosen products. The user pages and filters products
 * through InventoryManageViewModel, adds the selected rows to a running set whose size shows in
 * selectTxt, and can copy SKUs, open product links or edit filters. Finishing turns each collected
 * product into a LiquidationProducts line and passes the array to
 * InventoryOrderBLL.AddLiquidationTask through ThreadProxy. On success the callback sets
 * DialogResult to true, which closes the dialog; on error it shows the message and keeps the
 * dialog open.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryOrderAdd.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryOrderAdd : BaseWindow
    {
        InventoryManageViewModel _viewModel;
        InventoryOrderBLL _bll;
        /// <summary>
        /// Collects products across several pages and searches; the current list selection is only
        /// added when the add button is pressed.
        /// </summary>
        List<Product> SelectDatas = new List<Product>();
        public InventoryOrderAdd()
        {
            InitializeComponent();
            // Matches the empty SelectDatas at start.
            selectTxt.Text = "0";
            cbxPageSize.ItemsSource = new List<int>() { 10, 20, 30, 50, 100 };
            DataContext = _viewModel = new InventoryManageViewModel(null);

            _bll = InventoryOrderBLL.EnsureInstance;
        }

        #region Church

        /// <summary>
        /// Shows a prompt and returns false when nothing is selected, so callers can return early.
        /// </summary>
        private bool IsCheck()
        {
            if (listView.SelectedItems.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要操作的项");
                return false;
            }
        }

        private Product[] GetSelectedItems()
        {
            return listView.SelectedItems.Cast<Product>().ToArray();
        }
        #endregion

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.LoadDatas();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window opened with ShowDialog, returning false to
            // the caller.
            DialogResult = false;
        }

        private void btnAddSelect_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                SelectDatas.AddRange(GetSelectedItems());
                // Duplicates are removed with Product's default equality, so adding the same rows
                // twice does not raise the count.
                SelectDatas = SelectDatas.Distinct().ToList();
                selectTxt.Text = SelectDatas.Count.ToString();
            }
        }

        private void btnEnd_Click(object sender, RoutedEventArgs e)
        {
            List<LiquidationProducts> liquidationProducts = new List<LiquidationProducts>();
            foreach (var item in SelectDatas)
            {
                // Each line records the product's current Quantity as the original amount and
                // starts the counted amount at 0.
                liquidationProducts.Add(new LiquidationProducts() { OriginalQuantity = item.Quantity, ProductId = item.Id, RealityProductQuantity = 0, CreateTime = DateTime.Now });
            }
            // Turns on the busy state before the save starts; SaveCallback turns it off.
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "盘点单正在创建中.....";
            // An empty SelectDatas still sends an empty array.
            ThreadProxy.Execute<LiquidationProducts[], bool>(_bll.AddLiquidationTask, liquidationProducts.ToArray(), SaveCallback);
           
        }
        private void SaveCallback(ThreadProxyCallbackResult e)
        {
            _viewModel.IsWaiting = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }
            // Closing with true lets the window that opened this dialog know an order was created.
            DialogResult = true;
        }


        private void CopySku_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                List<string> skus = new List<string>();

                foreach (var item in GetSelectedItems())
                {
                    skus.Add(item.Sku);
                }
                // SKUs are joined with one per line in selection order.
                ClipboardUtility.SetText(string.Join(Environment.NewLine, skus));
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so the indeterminate state also unselects all rows.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void OpenUrl_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = (Hyperlink)sender;
            string str = link.Tag == null ? null : link.Tag.ToString();
            // Only non-blank Tag text starting with http: or https: is opened; anything else shows
            // the invalid-link message.
            if (!string.IsNullOrWhiteSpace(str) && new Regex("^https?:").IsMatch(str))
            {
                WebUtility.OpenUrl(new Uri(str));
            }
            else
            {
                MessageBoxHelper.ShowMessage("产品链接无效，无法打开！");
            }
        }

        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            // A null argument opens the filter dialog for a new filter, while the edit handler
            // passes the FilterInfo from the link's Tag.
            InventoryFilter result = new InventoryFilter(null);
            result.Owner = Window.GetWindow(this);
            if (result.ShowDialog() == true)
            {
                _viewModel.UpdateFilters();
            }
        }
        private void EditorFilter_Click(object sender, RoutedEventArgs e)
        {
            var link = (Hyperlink)(sender);
            InventoryFilter inventoryFilter = new InventoryFilter(link.Tag as FilterInfo);
            inventoryFilter.Owner = Window.GetWindow(this);
            if (inventoryFilter.ShowDialog() == true)
            {
                _viewModel.UpdateFilters();
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            OnSearch();
        }

        private void OnSearch()
        {
            // TextChanged can fire during InitializeComponent, before the view model exists, so
            // searching is skipped until the window is initialized.
            if (!this.IsInitialized)
            {
                return;
            }
            // Blank or whitespace-only text is sent as an empty string rather than the spaces
            // typed.
            if (!string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                _viewModel.SearchValue = txtSearch.Text;
            }
            else
            {
                _viewModel.SearchValue = string.Empty;
            }
            _viewModel.LoadDatas();
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box reloads the unfiltered list at once, while non-empty text waits for
            // Enter or the search button.
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                _viewModel.SearchValue = string.Empty;
                _viewModel.LoadDatas();
            }
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OnSearch();
            }
        }
    }
}
