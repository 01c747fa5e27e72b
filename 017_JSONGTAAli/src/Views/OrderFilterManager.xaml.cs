/*
 * Code-behind for a window that creates or edits a saved order filter. The constructor fills the
 * list boxes and kind drop-downs with fixed values and builds an OrderFilterViewModels from the
 * given filter or quick template, which becomes the DataContext. When a filter is passed in, its
 * multi-select values and check states are copied onto the controls. The Add/Remove handlers edit
 * the view model's collections directly through dialogs. Save copies the control selections back
 * into the view model before it writes the filter file, and SaveAs clears the filter ID before it
 * reuses Save.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;


namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderFilterManager.xaml 的交互逻辑
    /// </summary>
    public partial class OrderFilterManager : BaseWindow
    {
        /// <summary>
        /// Single view model shared by every handler; the collections it exposes are edited in
        /// place or swapped for new ObservableCollection instances, depending on the handler.
        /// </summary>
        private OrderFilterViewModels _viewModels;

        public OrderFilterManager(OrderFilterConditions filter = null, QuickTemplateInfo quickTemplate = null)
        {
            InitializeComponent();
            // Fixed set of order states offered for selection; selections made here are read back
            // in Save_Click as AliOrderState values.
            listBox.ItemsSource = new AliOrderState[] { 
            AliOrderState.PLACE_ORDER_SUCCESS,
            AliOrderState.IN_CANCEL,
            AliOrderState.FINISH,
            AliOrderState.WAIT_BUYER_ACCEPT_GOODS,
            AliOrderState.WAIT_SELLER_SEND_GOODS,
            AliOrderState.SELLER_PART_SEND_GOODS,
            AliOrderState.IN_ISSUE,
            AliOrderState.SendFailed,
            AliOrderState.FINISH,
            AliOrderState.FINISH,
            AliOrderState.FINISH,
             };
            sendGoodsListBox.ItemsSource = new SendGoodsOperator[] { 
            
            SendGoodsOperator.SELLER_SEND_GOODS,
             SendGoodsOperator.WAREHOUSE_SEND_GOODS,
             };
            // Unlike the two lists above, logistics states come straight from every value of the
            // LogisticsState enum.
            listBoxLogisticsStatus.ItemsSource = Enum.GetValues(typeof(LogisticsState));
            // Every condition-kind combo box shares the same FilterConditionKinds value array as
            // its items.
            fCorderStatusKind.ItemsSource = fCCountryKind.ItemsSource = fCMarkKind.ItemsSource = fCSkuCodeKind.ItemsSource = fCLogisticsKind.ItemsSource = fCProductNameKind.ItemsSource = logisticsWaysFCKinds.ItemsSource = paymentMethodFCKinds.ItemsSource= fCorderSendGoodsKind.ItemsSource = Enum.GetValues(typeof(FilterConditionKinds));
            // Set after the ItemsSource assignments so the bindings in the XAML resolve against
            // the new view model.
            this.DataContext = _viewModels = new OrderFilterViewModels(filter, quickTemplate);
            // A non-null filter means edit mode: the delete and save-as buttons are shown and the
            // saved selections are restored onto the controls.
            if (filter != null)
            {
                delete.Visibility = Visibility.Visible;
                saveAs.Visibility = Visibility.Visible;
                if (_viewModels.OrderStatus != null && _viewModels.OrderStatus.Length > 0)
                {
                    // ListBox.SelectedItems is read-only for binding, so saved states are pushed
                    // into it by hand; an empty or null saved array leaves the list's default
                    // selection untouched.
                    listBox.SelectedItems.Clear();
                    foreach (AliOrderState state in _viewModels.OrderStatus)
                    {
                        listBox.SelectedItems.Add(state);
                    }
                    listBox.IsEnabled = true;
                }
                if (_viewModels.SendGoodsOperators != null && _viewModels.SendGoodsOperators.Length > 0)
                {
                    sendGoodsListBox.SelectedItems.Clear();
                    foreach (SendGoodsOperator state in _viewModels.SendGoodsOperators)
                    {
                        sendGoodsListBox.SelectedItems.Add(state);
                    }
                    sendGoodsListBox.IsEnabled = true;
                }
                if (_viewModels.LogisticsStatus != null && _viewModels.LogisticsStatus.Length > 0)
                {
                    listBoxLogisticsStatus.SelectedItems.Clear();
                    foreach (LogisticsState state in _viewModels.LogisticsStatus)
                    {
                        listBoxLogisticsStatus.SelectedItems.Add(state);
                    }
                    listBoxLogisticsStatus.IsEnabled = true;
                }

                // IsContainsNumber is a nullable flag: true checks only the "contains" box, false
                // checks only the "not contains" box, and null checks neither.
                if (filter.IsContainsNumber == true)
                {
                    chkContainsNumber.IsChecked = true;
                }
                if (filter.IsContainsNumber == false)
                {
                    chkNotContainsNumber.IsChecked = true;
                }
                if (filter.Isoftened == true)
                {
                    often.IsChecked = true;
                }
            }

        }

        /// <summary>
        /// Generic remove button for list rows: its CommandTarget must be an ItemsControl whose
        /// ItemsSource implements IList, and the CommandParameter is the item removed from that
        /// list.
        /// </summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            ((btn.CommandTarget as ItemsControl).ItemsSource as IList).Remove(btn.CommandParameter);
        }

        /// <summary>
        /// The country dialog starts from the current countries, and on OK its whole list replaces
        /// the collection; on cancel nothing changes.
        /// </summary>
        private void AddCountry_Click(object sender, RoutedEventArgs e)
        {
            SelectCountry sc = new SelectCountry(_viewModels.FilterCountries);
            if (sc.ShowDialog() == true)
            {
                _viewModels.FilterCountries = new ObservableCollection<CountryCode>(sc.CountryList);
            }

        }

        private void RmoveAllCountry_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有国家？"))
            {
                _viewModels.FilterCountries.Clear();
            }
        }

        /// <summary>
        /// Existing codes are shown one per line for editing, and the edited text fully replaces
        /// the list. For example "A\r\nB\r\n\r\nA" splits to A, B, A and leaves the list as A, B.
        /// Lines holding only spaces are not removed by the split.
        /// </summary>
        private void AddSkuCode_Click(object sender, RoutedEventArgs e)
        {
            string text = string.Join(Environment.NewLine, _viewModels.ProductSkuCodeList);
            if (InputDialog.ShowInputDialog("请输入商家编码(每个单独一行)", true, ref text))
            {
                string[] strs = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                _viewModels.ProductSkuCodeList.Clear();
                foreach (var item in strs)
                {
                    if (!_viewModels.ProductSkuCodeList.Contains(item))
                    {
                        _viewModels.ProductSkuCodeList.Add(item);
                    }
                }
            }
        }

        private void RemoveAllSkuCode_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有商家编码？"))
            {
                _viewModels.ProductSkuCodeList.Clear();
            }
        }

        /// <summary>
        /// Names are stored in lower case, so "Shirt" and "shirt" on separate lines collapse into
        /// one entry "shirt".
        /// </summary>
        private void AddProductName_Click(object sender, RoutedEventArgs e)
        {
            string text = string.Join(Environment.NewLine, _viewModels.ProductNameList);
            if (InputDialog.ShowInputDialog("请输入产品名称(每个单独一行)", true, ref text))
            {
                string[] strs = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                _viewModels.ProductNameList.Clear();
                foreach (var item in strs)
                {
                    if (!_viewModels.ProductNameList.Contains(item.ToLower()))
                    {
                        _viewModels.ProductNameList.Add(item.ToLower());
                    }
                }
            }
        }

        private void RemoveAllProductName_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有产品名称？"))
            {
                _viewModels.ProductNameList.Clear();
            }
        }
        /// <summary>
        /// Each line is parsed by OrderProductPropertyCollection.TryCreate; lines that fail to
        /// parse are dropped without any message, after the old list has already been cleared.
        /// </summary>
        private void AddProperty_Click(object sender, RoutedEventArgs e)
        {
            string text = string.Join(Environment.NewLine, _viewModels.ProductPropertyList);
            if (InputDialog.ShowInputDialog("请输入产品属性(例如：属性名1:属性值1;属性名2:属性值2，每个单独一行)", true, ref text))
            {
                string[] strs = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                _viewModels.ProductPropertyList.Clear();
                foreach (var item in strs)
                {
                    OrderProductPropertyCollection p;
                    if (OrderProductPropertyCollection.TryCreate(item, out p))
                    {
                        _viewModels.ProductPropertyList.Add(p);
                    }
                }
            }
        }

        private void RmoveAllProperty_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有产品属性？"))
            {
                _viewModels.ProductPropertyList.Clear();
            }
        }

        /// <summary>
        /// Saving only proceeds when the view model reports no validation error; otherwise that
        /// error text is shown and nothing is written.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_viewModels.Error))
                {
                    // Selections are copied from the list boxes at save time because they are not
                    // bound to the view model.
                    _viewModels.OrderStatus = listBox.SelectedItems.Cast<AliOrderState>().ToArray();
                    _viewModels.SendGoodsOperators = sendGoodsListBox.SelectedItems.Cast<SendGoodsOperator>().ToArray();
                    _viewModels.LogisticsStatus = listBoxLogisticsStatus.SelectedItems.Cast<LogisticsState>().ToArray();
                    // Both boxes checked maps to null and a single box maps to true or false; if
                    // neither is checked, IsContainsNumber keeps whatever value the view model
                    // already held.
                    if (chkContainsNumber.IsChecked == true && chkNotContainsNumber.IsChecked == true)
                    {
                        _viewModels.IsContainsNumber = null;
                    }
                    else if (chkContainsNumber.IsChecked == true)
                    {
                        _viewModels.IsContainsNumber = true;
                    }
                    else if (chkNotContainsNumber.IsChecked == true)
                    {
                        _viewModels.IsContainsNumber = false;
                    }
                    if (often.IsChecked == true)
                    {
                        _viewModels.Isoften = true;
                    }
                    else { _viewModels.Isoften = false; }
                    // The window closes only when the file write reports success; a false result
                    // keeps it open with a failure message.
                    if (_viewModels.SaveOrEditorFilterFile())
                    {
                        this.Close();
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("保存失败!");
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(string.Join(Environment.NewLine, new string[] { _viewModels.Error }));
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Asks for confirmation with the filter's file name, and closes the window only if the
        /// delete succeeds.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(string.Format("确定删除 <b>{0}</b> ", _viewModels.FileName)))
            {
                if (_viewModels.DeleteFilterFile())
                {
                    this.Close();
                }
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Unlike the text-based lists, marks are merged rather than replaced: each selected mark
        /// is added only if no mark with the same SeqId is already listed.
        /// </summary>
        private void AddMarks_Click(object sender, RoutedEventArgs e)
        {
            var win = new SelectMarks(AppContext.CurrentShop, true, false) { Owner = this, Title = "请选择将要筛选的标记" };
            if (win.ShowDialog() == true)
            {
                var selectMarks = win.GetSelectedMarks();
                foreach (var mark in selectMarks)
                {
                    if (!_viewModels.MarkList.Contains(m => m.SeqId == mark.SeqId))
                    {
                        _viewModels.MarkList.Add(mark);
                    }
                }
            }
        }

        private void RmoveAllMarks_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有标记？"))
            {
                _viewModels.MarkList.Clear();
            }
        }

        /// <summary>
        /// Offers every logistics way from LogisticsBLL with the current buyer choices preselected;
        /// a null result leaves the current list as it is, otherwise the result replaces it.
        /// </summary>
        private void AddBuyerChooseLogistics_click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<MemberAliLogisticsWay> ways = new ObservableCollection<MemberAliLogisticsWay>(LogisticsBLL.EnsureInstance().AllLogisticses);
            var list = ShowHideConfig.ShowDialog<MemberAliLogisticsWay>("选择买家物流", ways, _viewModels.BuyerLogistics, Window.GetWindow(this));
            if (list != null)
            {
                _viewModels.BuyerLogistics = new ObservableCollection<MemberAliLogisticsWay>(list);
            }
        }
        private void RmoveAllBuyerChooseLogistics_click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有物流?"))
            {
                _viewModels.BuyerLogistics.Clear();
            }
        }

        /// <summary>
        /// Clearing the filter ID before calling Save_Click lets the current settings be saved
        /// without the ID of the filter being edited, so the edited filter is left alone.
        /// </summary>
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.ConfirmYesNo("确认另存为新的模版", null))
            {
                _viewModels.RemoveFilterID();
                Save_Click(sender, e);
            }
        }
        /// <summary>
        /// Same flow as the buyer logistics picker, but it writes to SellerLogisticsWays.
        /// </summary>
        private void AddLogisticsWays_click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<MemberAliLogisticsWay> ways = new ObservableCollection<MemberAliLogisticsWay>(LogisticsBLL.EnsureInstance().AllLogisticses);

            var list = ShowHideConfig.ShowDialog<MemberAliLogisticsWay>("选择发货物流", ways, _viewModels.SellerLogisticsWays, Window.GetWindow(this));
            if (list != null)
            {
                _viewModels.SellerLogisticsWays = new ObservableCollection<MemberAliLogisticsWay>(list);
            }
        }

        private void RmoveAllLogisticsWays_click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有物流?"))
            {
                _viewModels.SellerLogisticsWays.Clear();
            }
        }
        /// <summary>
        /// Same replace-and-dedupe flow as the SKU codes: matching is exact and case-sensitive, and
        /// the original casing is kept.
        /// </summary>
        private void AddPaymentMethod_click(object sender, RoutedEventArgs e)
        {
            string text = string.Join(Environment.NewLine, _viewModels.PaymentMethodList);
            if (InputDialog.ShowInputDialog("请输入付款方式(每个单独一行)", true, ref text))
            {
                string[] strs = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                _viewModels.PaymentMethodList.Clear();
                foreach (var item in strs)
                {
                    if (!_viewModels.PaymentMethodList.Contains(item))
                    {
                        _viewModels.PaymentMethodList.Add(item);
                    }
                }
            }
        }
        private void RmoveAllPaymentMethod_click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有付款方式?"))
            {
                _viewModels.PaymentMethodList.Clear();
            }
        }
    }
}
