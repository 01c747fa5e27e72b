/*
 * Edits customs declaration data (declared price, weight, cost, and Chinese and English trade
 * names) for a batch of invoices or products shown as ProductDeclare rows. Either constructor
 * builds a BatchDeclareViewModel from its array and makes it the DataContext. Import, export and
 * save go to that view model, while the bulk-edit handlers change the selected rows directly. The
 * declaration list held by the view model's productDeclareBLL is cleared when the window closes,
 * and the selected count is sent to that BLL on every selection change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.ViewModels;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// BatchUpdateDeclare.xaml 的交互逻辑
    /// </summary>
    public partial class BatchUpdateDeclare : BaseWindow
    {
        /// <summary>
        /// Assigned in either constructor before any handler can run, so the handlers use it
        /// without null checks.
        /// </summary>
        private BatchDeclareViewModel _batchDeclareViewModel = null;
        public BatchUpdateDeclare(WishInvoice[] data)
        {
            InitializeComponent();
            this.DataContext = _batchDeclareViewModel = new BatchDeclareViewModel(data);
            // The Closing handler clears the declaration list and then detaches itself.
            this.Closing += BatchUpdateDeclare_Closing;
        }
        public BatchUpdateDeclare(WishProduct[] data)
        {
            InitializeComponent();
            this.DataContext = _batchDeclareViewModel = new BatchDeclareViewModel(data);
            this.Closing += BatchUpdateDeclare_Closing;
        }

        private void BatchUpdateDeclare_Closing(object o, System.ComponentModel.CancelEventArgs e)
        {
            // The null checks let the window close even if productDeclareBLL or its DeclareList
            // was never set.
            if (_batchDeclareViewModel.productDeclareBLL != null && _batchDeclareViewModel.productDeclareBLL.DeclareList != null)
            {
                _batchDeclareViewModel.productDeclareBLL.DeclareList.Clear();
            }
            this.Closing -= BatchUpdateDeclare_Closing;
        }


        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Import_Click(object sender, RoutedEventArgs e)
        {
            _batchDeclareViewModel.ImportData();
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Export_Click(object sender, RoutedEventArgs e)
        {
            ProductDeclare[] selectDeclareArry = GetSelectedProducts();
            // Export runs only when at least one row is selected; an empty selection shows a
            // message instead.
            if (selectDeclareArry.Count() != 0)
            {
                _batchDeclareViewModel.ExportData(selectDeclareArry);
            }
            else
            {
                MessageBoxHelper.ShowMessage("未选择产品");
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Save_Click(object sender, RoutedEventArgs e)
        {
            _batchDeclareViewModel.SaveData();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, which also runs the
            // Closing handler, so the list is cleared here and again there.
            _batchDeclareViewModel.productDeclareBLL.DeclareList.Clear();
            this.DialogResult = false;
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 计算选中数量
            _batchDeclareViewModel.productDeclareBLL.SelectSkuQuantity = GetSelectedProducts().Count();
        }

        private void AdjustDeclarePrice_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
                return;

            // The menu item's CommandParameter selects the operation: "Clear" empties the field
            // after confirmation, and any other value is mapped to an AdjustWay by AdjustHelper.
            string adjustWay = (e.OriginalSource as MenuItem).CommandParameter.ToString();
            if (adjustWay == "Clear")
            {
                if (MessageBoxHelper.Confirm("确定清空报关价?")==false)
                   return ;
                foreach (ProductDeclare item in ListBoxExt.GetSelectedItems<ProductDeclare>(listView))
                {
                    // Null clears the value rather than setting it to zero.
                    item.DeclarePrice = null;
                }
                return;
            }
            AdjustWay adjust = AdjustHelper.GetAdjustWay(adjustWay);
            double coefficient = 0;
            // coefficient starts at 0 and rows change only if the dialog is confirmed; each row is
            // recomputed from its own current value, which is passed to Calc even when null.
            if (InputDialog.ShowInputDialog(string.Format("将报关单价{0}", AdjustHelper.GetAdjustWayTitle(adjust)), ref coefficient))
                foreach (ProductDeclare item in ListBoxExt.GetSelectedItems<ProductDeclare>(listView))
                {
                    // The last argument to Calc is 2 for declared price and cost but 3 for weight.
                    item.DeclarePrice = AdjustHelper.Calc(item.DeclarePrice, adjust, coefficient, 2);
                }

        }

        private void AdjustDeclareWeight_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
                return;

            string adjustWay = (e.OriginalSource as MenuItem).CommandParameter.ToString();
            if (adjustWay == "Clear")
            {
                if (MessageBoxHelper.Confirm("确定清空报关重量?") == false)
                    return;
                foreach (ProductDeclare item in ListBoxExt.GetSelectedItems<ProductDeclare>(listView))
                {
                    item.DeclareWeight = null;
                }
                return;
            }
            AdjustWay adjust = AdjustHelper.GetAdjustWay(adjustWay);
            double coefficient = 0;
            if (InputDialog.ShowInputDialog(string.Format("将报关重量{0}", AdjustHelper.GetAdjustWayTitle(adjust)), ref coefficient))
                foreach (ProductDeclare item in ListBoxExt.GetSelectedItems<ProductDeclare>(listView))
                {
                    // Same flow as the price adjustment, but with 3 as the final argument to Calc
                    // instead of 2.
                    item.DeclareWeight = AdjustHelper.Calc(item.DeclareWeight, adjust, coefficient, 3);
                }
        }

        private void AdjustCostPrice_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
                return;
            string adjustWay = (e.OriginalSource as MenuItem).CommandParameter.ToString();
            if (adjustWay == "Clear")
            {
                if (MessageBoxHelper.Confirm("确定清空成本价?") == false)
                    return;
                foreach (ProductDeclare item in ListBoxExt.GetSelectedItems<ProductDeclare>(listView))
                {
                    item.DeclareCost = null;
                }
                return;
            }
            AdjustWay adjust = AdjustHelper.GetAdjustWay(adjustWay);
            double coefficient = 0;
            if (InputDialog.ShowInputDialog(string.Format("将成本价{0}", AdjustHelper.GetAdjustWayTitle(adjust)), ref coefficient))
                foreach (ProductDeclare item in ListBoxExt.GetSelectedItems<ProductDeclare>(listView))
                {
                    // Cost passes the same final argument of 2 as the declared price.
                    item.DeclareCost = AdjustHelper.Calc(item.DeclareCost, adjust, coefficient, 2);
                }
        }

        private void AdjustTradeNameCN_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
                return;
            string tradeNameCN = string.Empty;
            // The one entered name overwrites the Chinese trade name of every selected row.
            if (InputDialog.ShowInputDialog("请输入中文品名", ref tradeNameCN))
                foreach (ProductDeclare item in ListBoxExt.GetSelectedItems<ProductDeclare>(listView))
                {
                    item.DeclareTradeNameCN = tradeNameCN;
                }
        }

        private void AdjustTradeNameEN_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
                return;
            string tradeName = string.Empty;
            if (InputDialog.ShowInputDialog("请输入英文品名", ref tradeName))
                foreach (ProductDeclare item in ListBoxExt.GetSelectedItems<ProductDeclare>(listView))
                {
                    // Every selected row receives the same English trade name.
                    item.DeclareTradeName = tradeName;
                }
        }

        private bool CheckIsSelected()
        {
            // Counts all selected rows, so multi-selection and select-all pass this check.
            if (listView.SelectedItems.Count > 0)
                return true;
            else
            {
                MessageBoxHelper.ShowMessage("请选择要操作项");
                return false;
            }
        }

        private ProductDeclare[] GetSelectedProducts()
        {
            // Cast throws if the list holds anything other than ProductDeclare items.
            return listView.SelectedItems.Cast<ProductDeclare>().ToArray();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Unchecked and indeterminate states both deselect every row, because only an exact
            // true selects all.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }
    }
}
