/*
 * Lists the SKU stock of the chosen shop's products, lets the user edit each target stock by hand,
 * by bulk add/subtract/replace or from an Excel sheet, and sends the edited ones back online.
 * Loading and submitting run through ThreadProxy, and their callbacks update the window. _options
 * is the list being edited, and each load replaces it. The product IDs and template given at
 * construction apply only while OwnerShop is selected. _isSubmitting blocks closing while a submit
 * is running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Microsoft.Win32;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 批量修改 SKU 库存：列出店铺已发布产品的 SKU 库存（产品页给出所选产品或库存模板），可对选中项
    /// 增加/减少/替换库存、按 SKU 编码从 Excel 导入，提交后逐个产品改线上库存（021 Product.SubmitSkuStocks）。
    /// 每个店铺只开一个（OwnerShop）
    /// </summary>
    public partial class BatchSkuStock : BaseWindow
    {
        private readonly long[] _productIds;
        private readonly Templat _templat;
        /// <summary>
        /// Bound to the list view and replaced on every load, so unsubmitted edits are lost when
        /// the shop changes.
        /// </summary>
        private List<AliProductSkuOption> _options = new List<AliProductSkuOption>();
        /// <summary>
        /// True from the start of Submit_Click until its callback runs, and checked by
        /// BaseWindow_Closing.
        /// </summary>
        private bool _isSubmitting;

        /// <summary>
        /// Opens with no product IDs and no template.
        /// </summary>
        public BatchSkuStock(OnlineShop ownerShop, OnlineShop[] shops)
            : this(ownerShop, shops, null, null)
        {
        }

        public BatchSkuStock(OnlineShop ownerShop, OnlineShop[] shops, long[] productIds, Templat templat)
        {
            InitializeComponent();
            this.OwnerShop = ownerShop;
            this._productIds = productIds;
            this._templat = templat;
            SetShops(shops);
        }

        /// <summary>
        /// 打开此窗口的店铺
        /// </summary>
        public OnlineShop OwnerShop { get; private set; }

        /// <summary>
        /// 可切换的店铺（为空时只有 OwnerShop）；选中 OwnerShop 并加载它的库存
        /// </summary>
        public void SetShops(OnlineShop[] shops)
        {
            var list = new List<OnlineShop>();
            if (this.OwnerShop != null)
                list.Add(this.OwnerShop);
            if (shops != null)
                list.AddRange(shops.Where(s => s != null && s != this.OwnerShop));
            shopCombo.ItemsSource = list;
            // If there is no OwnerShop, the first listed shop is chosen, or nothing at all when
            // the list is empty.
            shopCombo.SelectedItem = this.OwnerShop ?? list.FirstOrDefault();
        }

        private OnlineShop SelectedShop
        {
            get { return shopCombo.SelectedItem as OnlineShop; }
        }

        private void Shop_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Load();
        }

        private void Load()
        {
            var shop = SelectedShop;
            if (shop == null)
                return;
            // 所选产品与模板只属于打开窗口的店铺
            var productIds = shop == this.OwnerShop ? _productIds : null;
            var templat = shop == this.OwnerShop ? _templat : null;
            waitText.Text = "正在加载产品库存...";
            // The callback runs after the fetch. On error, the previous _options and list stay as
            // they were.
            ThreadProxy.Execute(() => BLL.Product.EnsureInstance(shop).GetSkuStockOptions(productIds, templat), (ThreadProxyCallbackResult<AliProductSkuOption[]> r) =>
            {
                waitText.Text = string.Empty;
                if (r.HasError)
                {
                    MessageBoxHelper.ShowMessage(r.Error.Message);
                    return;
                }
                // A null result is shown as an empty list rather than leaving the old rows in
                // place.
                _options = (r.Result ?? new AliProductSkuOption[0]).ToList();
                listView.ItemsSource = _options;
            });
        }

        /// <summary>
        /// Returns an empty array after telling the user, so callers only need to check the length.
        /// </summary>
        private AliProductSkuOption[] SelectedOptions()
        {
            var selected = listView.SelectedItems.Cast<AliProductSkuOption>().ToArray();
            if (selected.Length == 0)
                MessageBoxHelper.ShowMessage("请选择要修改的SKU");
            return selected;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
                listView.SelectAll();
            else
                listView.UnselectAll();
        }

        /// <summary>
        /// change takes the current stock and the entered value and returns the new stock.
        /// </summary>
        private void ChangeSelected(string title, Func<int, int, int> change)
        {
            var selected = SelectedOptions();
            if (selected.Length == 0)
                return;
            // The input dialog starts at 0. Nothing changes if the user cancels.
            int value = 0;
            if (InputDialog.ShowInputDialog(title, ref value))
            {
                foreach (var option in selected)
                    option.TargetIpmSkuStock = Math.Max(0, change(option.TargetIpmSkuStock, value));
            }
        }

        private void AddSelect_Click(object sender, RoutedEventArgs e)
        {
            ChangeSelected("增加选中库存：", (stock, value) => stock + value);
        }

        private void SubtractSelect_Click(object sender, RoutedEventArgs e)
        {
            ChangeSelected("减少选中库存：", (stock, value) => stock - value);
        }

        private void ReplaceSelect_Click(object sender, RoutedEventArgs e)
        {
            ChangeSelected("替换选中库存：", (stock, value) => value);
        }

        /// <summary>
        /// 从 Excel 导入：选出 SKU 编码列和库存列（SelectColumnBatchSkuStock），按 SKU 编码覆盖或添加库存
        /// </summary>
        private void ImportExcel_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Excel|*.xls;*.xlsx" };
            if (dialog.ShowDialog() != true)
                return;
            try
            {
                ExcelMapping.ExcelColumn[] columns;
                using (DataTable table = ExcelMapping.GetDataTable(dialog.FileName, out columns))
                {
                    // Maps each header title to its column index. Columns with a negative index or
                    // a blank title are skipped, and if a title repeats, the first column with it
                    // is kept.
                    var columnsName = new Dictionary<string, int>();
                    foreach (var column in columns.Where(c => c.Index >= 0 && !string.IsNullOrWhiteSpace(c.Title)))
                    {
                        if (!columnsName.ContainsKey(column.Title))
                            columnsName.Add(column.Title, column.Index);
                    }
                    var select = new SelectColumnBatchSkuStock(columnsName) { Owner = this };
                    if (select.ShowDialog() != true)
                        return;
                    // Keyed by the trimmed SKU code. A later row with the same code overwrites an
                    // earlier one, and rows with a blank code or a non-integer stock are skipped.
                    var stocks = new Dictionary<string, int>();
                    foreach (DataRow row in table.Rows)
                    {
                        var code = Convert.ToString(row[select._viewModel.SelectItemSkuColumnNum]);
                        int stock;
                        if (!string.IsNullOrWhiteSpace(code) && int.TryParse(Convert.ToString(row[select._viewModel.SelectItemStockColumnNum]), out stock))
                            stocks[code.Trim()] = stock;
                    }
                    // Whether the selection dialog's selectExcute equals 1 is passed on as a flag.
                    // The count that ApplySkuStocks returns is what the user is told.
                    int count = BLL.Product.ApplySkuStocks(_options, stocks, select.selectExcute == 1);
                    MessageBoxHelper.ShowMessage(string.Format("已导入 {0} 个SKU的库存", count));
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the file or applying the stock is shown as a message
                // only.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            var shop = SelectedShop;
            // Only options marked IsChanged are sent, so nothing is submitted when there is no
            // change.
            var changed = _options.Where(o => o.IsChanged).ToArray();
            if (shop == null || changed.Length == 0)
            {
                MessageBoxHelper.ShowMessage("没有修改过的库存");
                return;
            }
            _isSubmitting = true;
            waitText.Text = "正在修改产品库存...";
            // The result is shown as the number of products changed. _isSubmitting is cleared on
            // both success and error.
            ThreadProxy.Execute(() => BLL.Product.EnsureInstance(shop).SubmitSkuStocks(changed), (ThreadProxyCallbackResult<int> r) =>
            {
                _isSubmitting = false;
                waitText.Text = string.Empty;
                if (r.HasError)
                    MessageBoxHelper.ShowMessage(r.Error.Message);
                else
                    MessageBoxHelper.ShowMessage(string.Format("已修改 {0} 个产品的库存", r.Result));
            });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_isSubmitting)
            {
                MessageBoxHelper.ShowMessage("不能关闭窗体，正在修改产品库存，请完成修改后再关闭窗体");
                // Cancelling the close keeps the window and its callback alive until the submit
                // finishes.
                e.Cancel = true;
            }
        }
    }
}
