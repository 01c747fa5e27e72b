/*
 * A window for editing customs declaration data on products in bulk. Its view model,
 * BatchOrderDeclareViewModel, is built from a list of SKUs and is also the DataContext. Import,
 * export and save go to the view model. Export sends only the selected rows and refuses when none
 * are selected. The batch handlers work on the selected ProductDeclare rows. They can clear a
 * field after confirmation, change a numeric field by an adjustment that AdjustHelper derives from
 * the button's command parameter and a number the user enters, or overwrite a trade name with
 * entered text. Each selection change writes the current selected count into the view model's
 * orderDeclareBLL.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.Utilities;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// Interaction logic for BatchOrderDeclare.xaml
    /// </summary>
    public partial class BatchOrderDeclare : BaseWindow
    {
        /// <summary>
        /// The same instance is the DataContext, so changes made through it show in the bindings.
        /// </summary>
        BatchOrderDeclareViewModel _batchOrderDeclareViewModel;
        
        public BatchOrderDeclare(List<string> listSku)
        {
            InitializeComponent();

            // The view model is created after InitializeComponent, so the XAML bindings pick it up
            // through the DataContext assignment.
            this.DataContext = _batchOrderDeclareViewModel = new BatchOrderDeclareViewModel(listSku);
            
        }

        public void Import_Click(Object sender, RoutedEventArgs e)
        {
            _batchOrderDeclareViewModel.ImportData();
        }

        public void Export_Click(Object sender, RoutedEventArgs e)
        {
            ProductDeclare[] orders = GetSelectedOrders();
            // An empty selection shows a message instead of calling export.
            if (orders.Count() != 0)
            {
                _batchOrderDeclareViewModel.ExportData(orders);
            }
            else
            {
                MessageBoxHelper.ShowMessage("未选择产品");
            }
        }
        
        public void Save_Click(Object sender, RoutedEventArgs e)
        {
            _batchOrderDeclareViewModel.SaveData();
        }

        public void Exit_Click(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The count is recomputed on every selection change, including changes made by select
            // all or unselect all.
            _batchOrderDeclareViewModel.orderDeclareBLL.SelectSkuQuantity = GetSelectedOrders().Count();
        }

        #region 选中项批量操作
        void AdjustDeclarePrice_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
               //批量修改
                string parameter = ((ICommandSource)e.OriginalSource).CommandParameter.ToString();
                //清空操作
                if (parameter == "Clear")
                {
                    if (MessageBoxHelper.Confirm("确定清空报关价?"))
                    {
                        foreach (ProductDeclare order in listView.GetSelectedItems<ProductDeclare>())
                        {
                            order.DeclarePrice = null;
                        }
                    }
                    // This returns whether or not the user confirmed, so "Clear" never goes on to
                    // the adjustment prompt.
                    return;
                }

                AdjustWay adjustWay = AdjustHelper.GetAdjustWay(parameter);
                // The number is passed by ref so the dialog can write the entered value back. If
                // the dialog is cancelled, no row is changed.
                double dNumber = (double)0;
                string strTip = string.Format("将报关单价{0}", AdjustHelper.GetAdjustWayTitle(adjustWay));
                if (InputDialog.ShowInputDialog(strTip, ref dNumber))
                {
                    foreach (ProductDeclare order in listView.GetSelectedItems<ProductDeclare>())
                    {
                        // Each row is adjusted from its own current price. The final argument
                        // passed to Calc is 2 here, compared with 3 for weights.
                        order.DeclarePrice = AdjustHelper.Calc(order.DeclarePrice, adjustWay, dNumber, 2);
                    }
                }
            }
        }

        /// <summary>
        /// This follows the same pattern as the price handler but for DeclareWeight, and it passes
        /// 3 as the final argument to Calc.
        /// </summary>
        void AdjustDeclareWeight_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                //批量修改
                string parameter = ((ICommandSource)e.OriginalSource).CommandParameter.ToString();
                //清空操作
                if (parameter == "Clear")
                {
                    if (MessageBoxHelper.Confirm("确定清空报关重量?"))
                    {
                        foreach (ProductDeclare order in listView.GetSelectedItems<ProductDeclare>())
                        {
                            order.DeclareWeight = null;
                        }
                    }
                    return;
                }

                AdjustWay adjustWay = AdjustHelper.GetAdjustWay(parameter);
                double dNumber = (double)0;
                string strTip = string.Format("将报关重量{0}", AdjustHelper.GetAdjustWayTitle(adjustWay));
                if (InputDialog.ShowInputDialog(strTip, ref dNumber))
                {
                    foreach (ProductDeclare order in listView.GetSelectedItems<ProductDeclare>())
                    {
                        order.DeclareWeight = AdjustHelper.Calc(order.DeclareWeight, adjustWay, dNumber, 3);
                    }
                }
            }
        }

        /// <summary>
        /// This follows the same pattern for DeclareCost, and it passes 2 as the final argument to
        /// Calc.
        /// </summary>
        void AdjustCostPrice_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                //批量修改
                string parameter = ((ICommandSource)e.OriginalSource).CommandParameter.ToString();
                //清空操作
                if (parameter == "Clear")
                {
                    if (MessageBoxHelper.Confirm("确定清空成本价?"))
                    {
                        foreach (ProductDeclare order in listView.GetSelectedItems<ProductDeclare>())
                        {
                            order.DeclareCost = null;
                        }
                    }
                    return;
                }

                AdjustWay adjustWay = AdjustHelper.GetAdjustWay(parameter);
                double dNumber = (double)0;
                string strTip = string.Format("将成本价{0}", AdjustHelper.GetAdjustWayTitle(adjustWay));
                if (InputDialog.ShowInputDialog(strTip, ref dNumber))
                {
                    foreach (ProductDeclare order in listView.GetSelectedItems<ProductDeclare>())
                    {
                        order.DeclareCost = AdjustHelper.Calc(order.DeclareCost, adjustWay, dNumber, 2);
                    }
                }
            }
        }

        /// <summary>
        /// Every selected row gets the same Chinese trade name that was entered, and rows are left
        /// unchanged if the dialog is cancelled.
        /// </summary>
        void AdjustTradeNameCN_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                string strNewTrade = string.Empty;
                if (InputDialog.ShowInputDialog("请输入中文品名", ref strNewTrade))
                {
                    foreach (ProductDeclare order in listView.GetSelectedItems<ProductDeclare>())
                    {
                        order.DeclareTradeNameCN = strNewTrade;
                    }
                }
            }
        }

        /// <summary>
        /// Every selected row gets the same English trade name, written to DeclareTradeName.
        /// </summary>
        void AdjustTradeNameEN_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                string strNewTrade = string.Empty;
                if (InputDialog.ShowInputDialog("请输入英文品名", ref strNewTrade))
                {
                    foreach (ProductDeclare order in listView.GetSelectedItems<ProductDeclare>())
                    {
                        order.DeclareTradeName = strNewTrade;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// This returns false and tells the user when nothing is selected, which stops each batch
        /// handler before it prompts.
        /// </summary>
        private bool CheckIsSelected()
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要操作项");
                return false;
            }
        }

        private ProductDeclare[] GetSelectedOrders()
        {
            // The selection is copied into an array, so later selection changes do not affect the
            // array that was returned.
            return listView.SelectedItems.Cast<ProductDeclare>().ToArray();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Only a checked state selects all; unchecked and indeterminate states both clear the
            // selection.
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
