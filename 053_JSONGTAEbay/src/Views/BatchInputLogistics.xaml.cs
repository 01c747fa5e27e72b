/*
 * Backs a dialog for editing logistics rows in bulk. A view model built from the order BLL and an
 * optional LogisticsInfo list is the DataContext. Most buttons first check that listView has a
 * selection, then write one value into a field of every selected row, editing the rows in place.
 * Save validates through the view model and each row's Error, and the dialog ends with a true
 * result once the view model raises SaveFinish. The order BLL is also kept on its own so that
 * custom shipping types can be added.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// BatchInputLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class BatchInputLogistics : BaseWindow
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="orderBLL">订单BLL, 该参数不能为空</param>
        /// <param name="logisticsInfoList">物流信息列表, 该参数可以为Null</param>
        public BatchInputLogistics(OrderBLL orderBLL, IList<LogisticsInfo> logisticsInfoList = null)
        {
            InitializeComponent();

            _orderBll = orderBLL;
            // Assigning one instance to both DataContext and _viewModel means the handlers act on
            // the same object the XAML binds to.
            DataContext = _viewModel = new BatchInputLogisticsViewModel(orderBLL, logisticsInfoList);
            // SaveFinish is the only path in this class that ends the dialog with a true result.
            _viewModel.SaveFinish += new EventHandler(_viewModel_SaveFinish);
        }

        BatchInputLogisticsViewModel _viewModel;
        OrderBLL _orderBll;

        private void _viewModel_SaveFinish(object sender, EventArgs e)
        {
            DialogResult = true;
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when nothing is selected, and scrolling is then skipped.
            if (_viewModel.SelectedItem != null)
                listView.ScrollIntoView(_viewModel.SelectedItem);
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is null for an indeterminate box, and that case falls to UnselectAll along
            // with false.
            bool? result = (sender  as CheckBox).IsChecked;
            if (result == true)
                listView.SelectAll();
            else
                listView.UnselectAll();
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // The row to delete arrives as the button's CommandParameter, and anything that is not
            // a LogisticsInfo is ignored.
            LogisticsInfo info = (sender as ICommandSource).CommandParameter as LogisticsInfo;
            if (info != null)
                _viewModel.RemoveItem(info);
        }

        private void AutoBuildTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // A null answer means the user cancelled, and nothing changes. Otherwise the
                // negated answer becomes isFillAll, so No rewrites every selected row and Yes
                // fills only rows whose tracking number is empty.
                bool? result = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmWhetherToOverwriteTheFilled, this);
                if (result.HasValue)
                {
                    // The service is matched by exact name; if none matches, no numbers are
                    // generated at all.
                    EbayShippingDetails chinaPostAirMail = ShippingBLL.Instance.ShippingDatas.FirstOrDefault(tmp => tmp.ShippingServiceName == "China Post");

                    if (chinaPostAirMail != null)
                        AutoBuildTrackingNumber(!result.Value, chinaPostAirMail, listView.GetSelectedItems<LogisticsInfo>());
                }
            }
        }

        private static void AutoBuildTrackingNumber(bool isFillAll, EbayShippingDetails chinaPostAirMail, LogisticsInfo[] logisticsList)
        {
            // One Random serves the whole batch rather than one per row.
            Random random = new Random();
            foreach (LogisticsInfo logistics in logisticsList)
            {
                // Rows that already have a tracking number are kept unless isFillAll is true.
                if (isFillAll || string.IsNullOrEmpty(logistics.TrackingNumber))
                {
                    // Next(1000000000) yields 0 to 999999999, formatted as nine zero-padded digits
                    // between the quoted literals RB and CN; for example, 42 becomes
                    // RB000000042CN. Values are random, not unique, so two rows can get the same
                    // number.
                    logistics.TrackingNumber = random.Next(1000000000).ToString("'RB'000000000'CN'");

                    // Each row that gets a number also gets the matched service name as its
                    // shipping method.
                    if (chinaPostAirMail != null)
                        logistics.BuyerSelectLogistics = chinaPostAirMail.ShippingServiceName;
                }
            }
        }

        private void ClearTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Clearing happens only after confirmation and touches selected rows only.
                if (MessageBoxHelper.Confirm(Confirms.ClearTrackingNumberBySelectedItems))
                {
                    foreach (LogisticsInfo i in listView.SelectedItems)
                        i.TrackingNumber = string.Empty;
                }
            }
        }

        private void BatchWeight_Click(object sender, RoutedEventArgs e)
        {
            // The batch setters in this class share one pattern. Nothing happens unless rows are
            // selected and the input dialog returns true, and the entered value then overwrites
            // that field on every selected row, including rows that already had a value.
            double weight = 0;
            if (CheckIsSelected() && InputDialog.ShowInputDialog(lang.BatchLogisticsWeightTitle, out weight))
            {
                foreach (LogisticsInfo i in listView.SelectedItems)
                    i.Weight = weight;
            }
        }

        private void BatchLogisticsRemark_Click(object sender, RoutedEventArgs e)
        {
            string memo = string.Empty;
            if (CheckIsSelected() && InputDialog.ShowInputDialog(lang.BatchLogisticsRemarkTitle, true, out memo))
            {
                foreach (LogisticsInfo i in listView.SelectedItems)
                    i.Memo = memo;
            }
        }

        private void BatchPostAccountId_Click(object sender, RoutedEventArgs e)
        {
            string id = string.Empty;
            if (CheckIsSelected() && InputDialog.ShowInputDialog(lang.BatchPostAccountIdTitle, out id))
            {
                foreach (LogisticsInfo i in listView.SelectedItems)
                    i.PostAccountId = id;
            }
        }

        private void BatchPostAccountName_Click(object sender, RoutedEventArgs e)
        {
            string id = string.Empty;
            if (CheckIsSelected() && InputDialog.ShowInputDialog(lang.BatchPostAccountNameTitle, out id))
            {
                foreach (LogisticsInfo i in listView.SelectedItems)
                    i.PostAccountName = id;
            }
        }

        private void BatchPostAccountAddress_Click(object sender, RoutedEventArgs e)
        {
            string id = string.Empty;
            if (CheckIsSelected() && InputDialog.ShowInputDialog(lang.BatchPostAccountAddressTitle, out id))
            {
                foreach (LogisticsInfo i in listView.SelectedItems)
                    i.PostAccountAddress = id;
            }
        }

        private void RemoveDelcarePrice_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // The mode comes from the clicked item's CommandParameter via e.OriginalSource,
                // not sender. The text Clear zeroes the declared value, and any other text is
                // turned into an AdjustWay by AdjustHelper.
                string wayText = (e.OriginalSource as ICommandSource).CommandParameter.ToString();
                if (wayText == "Clear")
                {
                    if (MessageBoxHelper.Confirm("确定清空报关价值?"))
                    {
                        foreach (LogisticsInfo i in listView.SelectedItems)
                            i.Data.TradePrice = 0;
                    }
                }
                else
                {
                    AdjustWay way = AdjustHelper.GetAdjustWay(wayText);
                    double inputAmount = 0;

                    if (InputDialog.ShowInputDialog(string.Format("将报关价值{0}", AdjustHelper.GetAdjustWayTitle(way)), out inputAmount))
                    {
                        foreach (LogisticsInfo i in listView.SelectedItems)
                            i.Data.TradePrice = AdjustHelper.Calc(i.Data.TradePrice, way, inputAmount) ?? 0;
                    }
                }
            }

        }

        private void RemoveInvalid_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveInvalidItem))
            {
                // ToArray copies the matches first so Items is not changed while it is being
                // enumerated. Rows in Error or NoLoad state are removed whether or not they are
                // selected.
                foreach (LogisticsInfo i in _viewModel.Items.Where(tmp => tmp.DataLoadState == LoadState.Error || tmp.DataLoadState == LoadState.NoLoad).ToArray())
                    _viewModel.Items.Remove(i);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Validation runs in two stages: the view model's completeness check, then each row's
            // Error. The first row with an error is selected, scrolled to and reported, and
            // nothing is saved.
            if (_viewModel.CheckNewRecordIsComplete())
            {
                foreach (LogisticsInfo i in _viewModel.Items)
                {
                    string error = i.Error;
                    if (!string.IsNullOrEmpty(error))
                    {
                        ScrollIntoView(i);
                        MessageBoxHelper.ShowMessage(error);
                        return;
                    }
                }
                _viewModel.SaveLogistics();
            }
        }

        private void ScrollIntoView(LogisticsInfo item)
        {
            // The row is selected through the view model, then the list scrolls to it and takes
            // focus so the reported row is visible.
            _viewModel.SelectedItem = item;
            listView.ScrollIntoView(item);
            listView.Focus();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Ends the dialog with a false result and keeps no further state.
            DialogResult = false;
        }


        private void BatchReturnPostOffice_Click(object sender, RoutedEventArgs e)
        {
            string id = string.Empty;
            if (CheckIsSelected() && InputDialog.ShowInputDialog(lang.BatchReturnPostOfficeTitle, out id))
            {
                foreach (LogisticsInfo i in listView.SelectedItems)
                    i.ReturnPostOffice = id;
            }
        }

        /// <summary>
        /// 批量设置运输方式
        /// </summary>
        private void SetShippingWay_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // The service comes from the menu item's CommandParameter, and only its
                // ShippingServiceName is copied onto the rows.
                EbayShippingDetails shipping = (sender as MenuItem).CommandParameter as EbayShippingDetails;
                foreach (LogisticsInfo i in listView.SelectedItems)
                    i.BuyerSelectLogistics = shipping.ShippingServiceName;
            }
        }

        /// <summary>
        /// 检测是否任意选择了一条记录
        /// </summary>
        /// <returns></returns>
        private bool CheckIsSelected()
        {
            // Shared guard for the batch actions: it shows a message and returns false when no row
            // is selected.
            if (listView.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return false;
            }
            return true;
        }

        #region 添加自定义物流方式
        /// <summary>
        /// 添加物流方式
        /// </summary>
        private void InsertLogistics_Click(object sender, RoutedEventArgs e)
        {
            SelectShippingType selectShipping = new SelectShippingType();
            // Owner ties the picker to the window that contains this control.
            selectShipping.Owner = GetWindow(this);
            if (selectShipping.ShowDialog() == true)
            {
                // The chosen shipping types go to OrderBLL.AddEbayShippingDetails through
                // ThreadProxy. DefaultCallback only reports an error message and otherwise does
                // nothing.
                ThreadProxy.Execute(_orderBll.AddEbayShippingDetails, selectShipping.ShippingTypeList, DefaultCallback);
            }
            selectShipping = null;
        }

        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
        #endregion

        private void BatchShipCost_Click(object sender, RoutedEventArgs e)
        {
            double cost = 0;
            // Uses the same batch pattern for freight: the entered cost replaces Freight on each
            // selected row.
            if (CheckIsSelected() && InputDialog.ShowInputDialog(lang.BatchLogisticsCostTitle, out cost))
            {
                foreach (LogisticsInfo i in listView.SelectedItems)
                    i.Freight = cost;
            }
        }
    }
}
