/*
 * Drives a dialog for entering shipping data (tracking number, shipping type, weight, cost and
 * remarks) for a list of LogisticsInfo rows, either passed in directly or built from invoices by
 * the view model. The view model owns the rows, the selected item, the scan mode and the save; the
 * window's batch actions change the selected rows directly. When the view model raises SaveFinish,
 * the window sets DialogResult to true, which closes it. While scan mode is on, key and text
 * previews are captured into the view model's CurrentInput buffer and submitted on Tab or Enter.
 * Save checks each row's Error before calling SaveLogistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// 运单信息批量输入界面。
    /// </summary>
    public partial class BatchInputLogistics
    {
        private BatchInputLogisticsViewModels _batchInputLogisticsViewModels;
        private OrderBLL _orderBLL;

        public BatchInputLogistics(IList<LogisticsInfo> logisticsList = null)
        {
            InitializeComponent();
            // The business object is bound to AppContext.CurrentShop and is used here only to add
            // shipping services picked in RefreshShippingTypeList_Click.
            this._orderBLL = OrderBLL.CreateInstance(AppContext.CurrentShop);
            // The view model becomes the DataContext so the XAML bindings use it; a null list is
            // passed on unchanged.
            this.DataContext = this._batchInputLogisticsViewModels = new BatchInputLogisticsViewModels(logisticsList);
            // A successful save from the view model ends the dialog through _viewModel_SaveFinish.
            _batchInputLogisticsViewModels.SaveFinish += _viewModel_SaveFinish;
        }
        /// <summary>
        /// Converts the invoices to logistics rows with the static BatchGetLogistics, then runs the
        /// main constructor with the result.
        /// </summary>
        public BatchInputLogistics(IList<WishInvoice> invoiceList)
            : this(BatchInputLogisticsViewModels.BatchGetLogistics(invoiceList))
        {
        }
        void _viewModel_SaveFinish(object sender, EventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Every batch action on selected rows calls this first; with no selection it shows a
        /// prompt and returns false, so the action does nothing.
        /// </summary>
        private bool CheckIsSelected()
        {
            if (this.listView.SelectedItems.Count > 0)
                return true;

            MessageBoxHelper.ShowMessage(lang.PleaseSelectPackage);
            return false;
        }

        #region override methods

        /// <summary>
        /// Preview events run before the focused control sees the key, so in scan mode a scanner's
        /// keystrokes go to the buffer and not into a text box; keys not listed, and LineFeed or
        /// Clear, are not marked handled and pass through.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (_batchInputLogisticsViewModels.IsScanning)
            {
                switch (e.Key)
                {
                    case Key.LineFeed:
                    case Key.Clear:
                        break;
                    case Key.Tab:
                    case Key.Return:
                        e.Handled = true;
                        // For example, if the scanner sends "RB123CN" followed by Enter,
                        // ScanAndAddCode receives "RB123CN" and the buffer is then emptied for the
                        // next code.
                        _batchInputLogisticsViewModels.ScanAndAddCode(_batchInputLogisticsViewModels.CurrentInput);
                        _batchInputLogisticsViewModels.CurrentInput = "";
                        break;
                    case Key.Delete:
                        e.Handled = true;
                        _batchInputLogisticsViewModels.CurrentInput = "";
                        break;
                    case Key.Back:
                        e.Handled = true;
                        // Backspace on an empty or blank buffer is still marked handled, so it
                        // does nothing at all.
                        if (string.IsNullOrWhiteSpace(_batchInputLogisticsViewModels.CurrentInput))
                            break;
                        // Drops the last character, e.g. "ABC" becomes "AB".
                        _batchInputLogisticsViewModels.CurrentInput = _batchInputLogisticsViewModels.CurrentInput.Remove(_batchInputLogisticsViewModels.CurrentInput.Length - 1);
                        break;
                    case Key.Escape:
                        e.Handled = true;
                        // After Escape, scan mode is off and keys reach the controls as usual.
                        _batchInputLogisticsViewModels.IsScanning = false;
                        break;
                }
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            // Typed text is added in upper case, e.g. "rb1" becomes "RB1", and is marked handled
            // so it does not also appear in the focused control.
            if (_batchInputLogisticsViewModels.IsScanning && (e.Text != null))
            {
                _batchInputLogisticsViewModels.CurrentInput += e.Text.ToUpper();
                e.Handled = true;
            }
        }

        #endregion override methods

        private void SetShippingWay_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelected())
                return;
            // The menu item's CommandParameter carries the chosen shipping service, and its name
            // is copied to each selected row.
            var chinaPostAirMail = (sender as MenuItem).CommandParameter as WishShippingService;
            foreach (LogisticsInfo info in this.listView.SelectedItems)
            {
                info.ShippingType = chinaPostAirMail.ShippingServiceName;
            }
        }

        private void AutoBuildTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelected())
                return;
            // A true answer passes isFillAll as false, so only rows with an empty tracking number
            // are filled; a false answer refills every selected row; no value means nothing
            // changes.
            var canClear = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmWhetherToOverwriteTheFilled, this);
            if (canClear.HasValue)
            {
                // Looks up the service named "ChinaAirPost"; if none exists the result is null and
                // rows keep their shipping type.
                var chinaPostAirMail = ShippingTypeBLL.Instance.ShowDatas.FirstOrDefault(tmp => tmp.ShippingServiceName == "ChinaAirPost");

                AutoBuildTrackingNumber(!canClear.Value, chinaPostAirMail, this.listView.GetSelectedItems<LogisticsInfo>());
            }
        }

        static void AutoBuildTrackingNumber(bool isFillAll, WishShippingService chinaPostAirMail, LogisticsInfo[] logisticsList)
        {
            // A single Random is shared across the loop so each row draws the next value from the
            // same sequence.
            var random = new Random();
            foreach (LogisticsInfo item in logisticsList)
            {
                if (isFillAll || string.IsNullOrEmpty(item.TrackingNumber))
                {
                    // Next gives a value from 0 to 999999999, which is zero-padded to nine digits
                    // between the literal quoted parts, e.g. 42 gives "RB000000042CN".
                    item.TrackingNumber = random.Next(1000000000).ToString("'RB'000000000'CN'");
                    if (chinaPostAirMail != null)
                    {
                        item.ShippingType = chinaPostAirMail.ShippingServiceName;
                    }
                }
            }
        }
        private void AutoBuildTrackingNumberForUsed_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ClearTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckIsSelected())
                return;

            if (MessageBoxHelper.Confirm(Confirms.ClearTrackingNumberBySelectedItems))
            {
                foreach (LogisticsInfo item in this.listView.SelectedItems)
                {
                    // Cleared numbers become an empty string, which AutoBuildTrackingNumber treats
                    // as unfilled.
                    item.TrackingNumber = string.Empty;
                }
            }
        }

        private void BatchWeight_Click(object sender, RoutedEventArgs e)
        {
            double d = 0;
            if (!CheckIsSelected())
                return;
            // The weight is applied only when ShowInputDialog returns true; otherwise the rows are
            // left as they were.
            if (InputDialog.ShowInputDialog(lang.BatchLogisticsWeightTitle, ref d))
            {
                foreach (LogisticsInfo item in this.listView.SelectedItems)
                {
                    item.GrossWeight = (double?)d;
                }
            }
        }

        private void BatchLogisticsRemark_Click(object sender, RoutedEventArgs e)
        {
            string remark = string.Empty;
            if (!CheckIsSelected())
                return;
            if (InputDialog.ShowInputDialog(lang.BatchLogisticsRemarkTitle, true, ref remark))
            {
                foreach (LogisticsInfo item in this.listView.SelectedItems)
                {
                    item.ShippingRemark = remark;
                }
            }
        }

        private void ToggleIsScanning()
        {
            _batchInputLogisticsViewModels.IsScanning = !_batchInputLogisticsViewModels.IsScanning;
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // In scan mode, keeps the view model's selected row visible, e.g. after a scan selects
            // a different row.
            if (_batchInputLogisticsViewModels.IsScanning)
            {
                if (_batchInputLogisticsViewModels.SelectedItem != null)
                    this.listView.ScrollIntoView(_batchInputLogisticsViewModels.SelectedItem);
            }
        }

        private void ManualAdd_Click(object sender, RoutedEventArgs e)
        {
            // Scan mode is switched off first so typing reaches the new row's editors and is not
            // captured into the scan buffer.
            if (_batchInputLogisticsViewModels.IsScanning)
                ToggleIsScanning();
            _batchInputLogisticsViewModels.New();
        }

        private void ToggleIsScanning_Click(object sender, RoutedEventArgs e)
        {
            ToggleIsScanning();
        }

        private void RemoveInvalid_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveInvalidItem))
            {
                // ToArray takes a snapshot first, because removing from Items while a live Where
                // query is enumerating it would throw; rows whose state is Error or NoLoad are
                // removed.
                foreach (var item in _batchInputLogisticsViewModels.Items.Where(i => i.DataLoadState == LoadState.Error || i.DataLoadState == LoadState.NoLoad).ToArray())
                {
                    _batchInputLogisticsViewModels.Items.Remove(item);
                }
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saving stops at the first incomplete new record or the first row with a non-empty
            // Error; that row is selected, scrolled into view and its message shown, and nothing
            // is saved.
            if (!_batchInputLogisticsViewModels.CheckNewRecordIsComplete())
                return;

            foreach (var item in _batchInputLogisticsViewModels.Items)
            {
                var errorMessage = item.Error;
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    ScrollIntoView(item);
                    MessageBoxHelper.ShowMessage(errorMessage);
                    return;
                }
            }
            _batchInputLogisticsViewModels.SaveLogistics();
        }

        private void ScrollIntoView(LogisticsInfo item)
        {
            // Setting SelectedItem through the view model keeps the bound selection in step, and
            // Focus moves the keyboard to the list.
            _batchInputLogisticsViewModels.SelectedItem = item;
            this.listView.ScrollIntoView(item);
            this.listView.Focus();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting false closes the dialog without saving.
            this.DialogResult = false;
        }
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // Each row's delete button carries its own row as the CommandParameter; anything that
            // is not a LogisticsInfo is ignored.
            var logisticsInfo = (sender as ImageButton).CommandParameter as LogisticsInfo;
            if (logisticsInfo != null)
            {
                _batchInputLogisticsViewModels.RemoveItem(logisticsInfo);
            }
        }
        private void RefreshShippingTypeList_Click(object sender, RoutedEventArgs e)
        {
            // The dialog lists shipping services for the current shop, and only the items picked
            // there are added, and only when it returns true.
            var window = new SelectShippingType(this._orderBLL.CurrentShop);
            if (window.ShowDialog() == true)
            {
                this._orderBLL.AddShippingDetails(window.ShippingList.SelectedItems.Cast<WishShippingService>().ToList());
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            bool? flag = ((CheckBox)sender).IsChecked;
            const bool flag2 = true;
            // Only a checked box selects all rows; unchecked or indeterminate (null) clears the
            // selection.
            if (flag.GetValueOrDefault() == flag2 & flag.HasValue)
            {
                this.listView.SelectAll();
                return;
            }
            this.listView.UnselectAll();
        }

        private void BatchShipCost_Click(object sender, RoutedEventArgs e)
        {
            double d = 0;
            if (!CheckIsSelected())
                return;
            if (InputDialog.ShowInputDialog(lang.BatchLogisticsCostTitle, ref d))
            {
                foreach (LogisticsInfo item in this.listView.SelectedItems)
                {
                    // Unlike the weight, the cost goes into a plain double field, so it is
                    // assigned without a cast.
                    item.Shipping = d;
                }
            }
        }

        private void BatchLocalRemark_Click(object sender, RoutedEventArgs e)
        {
            string remark = string.Empty;
            if (!CheckIsSelected())
                return;
            if (InputDialog.ShowInputDialog(lang.BatchLocalRemarkTitle, true, ref remark))
            {
                foreach (LogisticsInfo item in this.listView.SelectedItems)
                {
                    // The same remark text replaces the local remark on every selected row,
                    // including an empty remark if that is what was entered.
                    item.LocalRemark = remark;
                }
            }
        }
    }
}
