/*
 * Drives a dialog for entering logistics details (tracking numbers, shipping way, memo, weight,
 * postal account fields, declared value) for a batch of Ali orders or packets. Each constructor
 * turns its input into a list of MSScanningEditorLogistics rows that
 * MSBatchInputLogisticsViewModel holds as the DataContext. The window applies user actions to the
 * rows selected in listView. While the view model's IsScanning flag is on, the preview keyboard
 * handlers collect scanner input into CurrentInput and submit it on Enter or Tab. Saving checks
 * every row, asks once about shipping ways that differ from the buyer's choice, then calls
 * SaveAll, whose SaveFinish event closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Pairs an order id with its AliOrder for binding; both properties are set only by the
    /// constructor and raise PropertyChanged only when the new value differs by the != operator.
    /// </summary>
    public class OrderForOrderID : INotifyPropertyChanged
    {
        private string _orderId;
        private AliOrder _order;
        public OrderForOrderID(string orderId, AliOrder order)
        {
            this.OrderId = orderId;
            this.Order = order;
        }

        public string OrderId
        {
            get { return _orderId; }
            private set
            {
                if (this._orderId != value)
                {
                    this._orderId = value;
                    OnPropertyChanged("OrderId");
                }
            }
        }

        public AliOrder Order
        {
            get { return this._order; }
            private set
            {
                if (this._order != value)
                {
                    this._order = value;
                    OnPropertyChanged("Order");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// 批量输入物流的窗口
    /// </summary>
    public partial class MSBatchInputLogistics
    {
        /// <summary>
        /// Static command object that XAML can bind menu items to; it carries no handler logic of
        /// its own here.
        /// </summary>
        public static System.Windows.Input.RoutedUICommand SetShippingWay = new System.Windows.Input.RoutedUICommand();
        MSBatchInputLogisticsViewModel _viewModel;
        private MSOrderBLL _orderBLL;

        public MSBatchInputLogistics(MSOrderBLL msOrderBLL, IList<MSScanningEditorLogistics> logisticsInfoList = null)
        {
            InitializeComponent();
            // In the designer no view model is built, so _viewModel and _orderBLL stay null and
            // the handlers below assume a real runtime instance.
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                this.DataContext = _viewModel = new MSBatchInputLogisticsViewModel(msOrderBLL, logisticsInfoList);
                _orderBLL = msOrderBLL;
                // SaveAll in the view model raises SaveFinish, which is the only path here that
                // ends the dialog with a true result.
                _viewModel.SaveFinish += new EventHandler(_viewModel_SaveFinish);
            }
        }

        /// <summary>
        /// Converts whole orders to editor rows through the view model's factory before the main
        /// constructor runs.
        /// </summary>
        public MSBatchInputLogistics(MSOrderBLL msOrderBLL, IList<AliOrder> orders)
            : this(msOrderBLL, MSBatchInputLogisticsViewModel.CreateLogisticsInfoList(msOrderBLL, orders))
        {
        }

        /// <summary>
        /// Same as the order overload but builds the rows from individual packets.
        /// </summary>
        public MSBatchInputLogistics(MSOrderBLL msOrderBLL, IList<OrderPacketInfo> package)
            : this(msOrderBLL, MSBatchInputLogisticsViewModel.CreateLogisticsInfoList(msOrderBLL, package))
        {

        }

        void _viewModel_SaveFinish(object sender, EventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and returns true
            // to the caller.
            DialogResult = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            var _scanner = _viewModel;
            // Keys are intercepted only in scanning mode; otherwise they reach the focused control
            // unchanged.
            if (_scanner.IsScanning)
            {
                switch (e.Key)
                {
                    // LineFeed and Clear are left unhandled, so they still pass through to the
                    // controls.
                    case Key.LineFeed:
                    case Key.Clear:
                        break;
                    case Key.Enter:
                    case Key.Tab:
                        // Enter and Tab mark the end of one scanned code: it is submitted and the
                        // buffer reset so the next scan starts empty; handling the key also stops
                        // Tab from moving focus.
                        e.Handled = true;
                        _scanner.ScanAndAddCode(_scanner.CurrentInput);
                        _scanner.CurrentInput = "";
                        break;

                    case Key.Back:
                        e.Handled = true;
                        // A buffer that is empty or only whitespace is left as it is; otherwise
                        // one trailing character is dropped, e.g. "RB12" becomes "RB1".
                        if (string.IsNullOrWhiteSpace(_scanner.CurrentInput) == false)
                        {
                            _scanner.CurrentInput = _scanner.CurrentInput.Remove(_scanner.CurrentInput.Length - 1);
                        }
                        break;
                    case Key.Delete:
                        e.Handled = true;
                        _scanner.CurrentInput = "";
                        break;
                    case Key.Escape:
                        e.Handled = true;
                        // Escape leaves scanning mode, so later keys and text go to the controls
                        // again.
                        _scanner.IsScanning = false;
                        break;
                }
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            var _scanner = _viewModel;
            if (_scanner.IsScanning && e.Text != null)
            {
                // Typed characters are uppercased and appended to the buffer, e.g. input "rb1" is
                // stored as "RB1"; marking the event handled keeps the text out of any focused
                // text box.
                _scanner.CurrentInput += (e.Text.ToUpper());
                e.Handled = true;
            }
        }

        private void ToggleIsScanning_Click(object sender, RoutedEventArgs e)
        {
            this.ToggleIsScanning();
        }

        private void ToggleIsScanning()
        {
            this._viewModel.IsScanning = !this._viewModel.IsScanning;
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the row selected by a scan visible; manual selection changes outside scanning
            // mode do not scroll.
            if (this._viewModel.IsScanning && this._viewModel.SelectedItem != null)
            {
                this.listView.ScrollIntoView(this._viewModel.SelectedItem);
            }
        }

        private void ManualAdd_Click(object sender, RoutedEventArgs e)
        {
            // Scanning is switched off first so the preview handlers stop swallowing keystrokes
            // meant for the new row.
            if (this._viewModel.IsScanning)
            {
                ToggleIsScanning();
            }

            this._viewModel.New();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is checked or saved until the view model accepts the row being added.
            if (_viewModel.CheckNewRecordIsComplete())
            {
                bool isConfirmedNotConsistent = false;
                foreach (var logisticsInfo in _viewModel.Items)
                {
                    // The first row with a validation error stops the save, is selected and
                    // scrolled to, and its message is shown.
                    string error = logisticsInfo.Error;
                    if (string.IsNullOrEmpty(error) == false)
                    {
                        ScrollIntoView(logisticsInfo);
                        MessageBoxHelper.ShowMessage(error);
                        return;
                    }

                    if (!isConfirmedNotConsistent)
                    {
                        // A row counts as mismatched when the buyer picked more than one shipping
                        // way, or one whose ServiceName differs from the row's chosen way; an
                        // empty or null BuyerLogistics never counts.
                        if (logisticsInfo.BuyerLogistics != null
                            && logisticsInfo.BuyerLogistics.Length > 0
                            && (logisticsInfo.BuyerLogistics.Length > 1
                                || logisticsInfo.BuyerLogistics[0].ServiceName != logisticsInfo.Logistics.ServiceName)
                            )
                        {
                            // The flag is set before asking, so the user is asked at most once per
                            // save; after a Yes, later mismatched rows are only checked for
                            // errors.
                            isConfirmedNotConsistent = true;
                            if (MessageBoxHelper.ConfirmYesNo(Lang.LogisticsIsNotConsistentConfirm) == false)
                            {
                                ScrollIntoView(logisticsInfo);
                                return;
                            }
                        }
                    }
                }

                _viewModel.SaveAll();
            }
        }

        /// <summary>
        /// Selects the row, brings it into view and focuses the list so the user lands on the row a
        /// message refers to.
        /// </summary>
        void ScrollIntoView(MSScanningEditorLogistics item)
        {
            _viewModel.SelectedItem = item;
            listView.ScrollIntoView(item);
            listView.Focus();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RefreshLogisticses();
        }

        private void SetShippingWay_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
            {
                return;
            }
            var logistics = ((MenuItem)sender).CommandParameter as MemberAliLogisticsWay;
            string trackingWebsite = string.Empty;
            string logisticsCarrier = null;
            // Only service names that start with "other", ignoring case, ask for a tracking
            // website and copy the carrier; for any other way both fields on the rows are cleared.
            if (logistics.ServiceName.IndexOf("other", 0, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                trackingWebsite = logistics.TrackingWebSite;
                logisticsCarrier = logistics.LogisticsCarrier;
                if (InputDialog.ShowInputDialog("请输入追踪网址", ref trackingWebsite) == false)
                {
                    // Cancelling the prompt stores an empty website rather than the way's default.
                    trackingWebsite = string.Empty;
                }
            }
            // The chosen way, website and carrier go to every selected row, replacing earlier
            // values.
            foreach (MSScanningEditorLogistics record in listView.SelectedItems)
            {
                record.LogisticsID = logistics.SeqId;
                record.TrackingWebsite = trackingWebsite;
                record.LogisticsCarrier = logisticsCarrier;
            }
        }

        bool CheckIsSelected()
        {
            // Shared guard for the batch actions: with no selected rows it shows a message and
            // returns false.
            if (listView.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return false;
            }
            return true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 根据已存在的相同的物流商的单号来自动生成
        /// </summary>
        private void AutoBuildTrackingNumberForUsed_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
            {
                return;
            }
            bool? isOverwriteFilled = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmWhetherToOverwriteTheFilled, this);
            // A null answer means the user cancelled, so nothing is changed.
            if (isOverwriteFilled.HasValue == false)
            {
                return;
            }

            string chinaPostAirMailId = "CPAM";
            // Looks up the way whose ServiceName is "CPAM"; it may be null, and then the rows keep
            // their current LogisticsID.
            var chinaPostAirMail = LogisticsBLL.EnsureInstance().Logisticses.FirstOrDefault(tmp => tmp.ServiceName == chinaPostAirMailId);
            var existsTrackingNumberList = new List<string>();
            // Collects every non-blank tracking number already used by a "CPAM" packet across all
            // loaded orders; duplicates are kept.
            foreach (AliOrder order in _orderBLL.Datas)
            {
                foreach (OrderPacketInfo packetInfo in order.OrderPacketInfoList)
                {
                    if (String.IsNullOrWhiteSpace(packetInfo.TrackingNumber) == false
                        && packetInfo.Logistics != null
                        && packetInfo.Logistics.ServiceName == chinaPostAirMailId)
                    {
                        existsTrackingNumberList.Add(packetInfo.TrackingNumber);
                    }
                }

            }
            if (existsTrackingNumberList.Count > 0)
            {
                int index = 0;
                // Existing numbers are handed out in turn and wrap around: with two numbers A and
                // B and three rows to fill, the rows get A, B, A. Skipped rows do not advance the
                // index.
                foreach (MSScanningEditorLogistics record in listView.SelectedItems)
                {
                    // Here a Yes answer skips rows that already have a tracking number.
                    if (isOverwriteFilled == true && String.IsNullOrEmpty(record.TrackingNumber) == false)
                    {
                        continue;
                    }
                    record.TrackingNumber = existsTrackingNumberList[index];
                    if (chinaPostAirMail != null)
                    {
                        record.LogisticsID = chinaPostAirMail.SeqId;
                    }
                    index = (index + 1) % existsTrackingNumberList.Count;
                }
            }
            else
            {
                // With no "CPAM" numbers on record, this falls back to generating numbers, passing
                // true for "fill all" when the answer was No.
                var logistics = this.listView.GetSelectedItems<MSScanningEditorLogistics>();
                AutoBuildTrackingNumber(isOverwriteFilled == false, chinaPostAirMail, logistics);
            }
        }

        private void AutoBuildTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
            {
                return;
            }
            bool? isOverwriteFilled = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmWhetherToOverwriteTheFilled, this);
            if (isOverwriteFilled.HasValue == false)
            {
                return;
            }

            var chinaPostAirMail = LogisticsBLL.EnsureInstance().Logisticses.FirstOrDefault(tmp => tmp.ServiceName == "CPAM");
            var logistics = this.listView.GetSelectedItems<MSScanningEditorLogistics>();
            // Here a No answer means every selected row is overwritten, and Yes fills only rows
            // whose tracking number is empty.
            AutoBuildTrackingNumber(isOverwriteFilled == false, chinaPostAirMail, logistics);
        }

        private static void AutoBuildTrackingNumber(bool isFillAll, MemberAliLogisticsWay chinaPostAirMail, MSScanningEditorLogistics[] logisticsList)
        {
            // One Random instance serves the whole loop, so rows filled in a single call draw from
            // one sequence.
            var random = new Random();

            foreach (var record in logisticsList)
            {
                if (!isFillAll && !String.IsNullOrEmpty(record.TrackingNumber))
                {
                    continue;
                }
                // Draws 0 to 999,999,999 and pads it to nine digits between literal "RB" and "CN",
                // e.g. 42 gives "RB000000042CN"; different rows can get the same number.
                record.TrackingNumber = random.Next(1000000000).ToString("'RB'000000000'CN'");

                if (chinaPostAirMail != null)
                {
                    record.LogisticsID = chinaPostAirMail.SeqId;
                }
            }
        }

        private void BatchLogisticsRemark_Click(object sender, RoutedEventArgs e)
        {
            string input = string.Empty;
            if (CheckIsSelected() == false)
            {
                return;
            }
            // The memo is applied only when the dialog returns true, and the same text goes to
            // every selected row.
            if (InputDialog.ShowInputDialog(lang.BatchLogisticsRemarkTitle, true, ref input))
            {
                foreach (var record in this.listView.SelectedItems)
                {
                    ((MSScanningEditorLogistics)record).Memo = input;
                }
            }
        }

        private void BatchWeight_Click(object sender, RoutedEventArgs e)
        {
            double weight = 0;
            if (CheckIsSelected() == false)
            {
                return;
            }
            // The entered weight replaces the weight on all selected rows; a cancelled dialog
            // changes nothing.
            if (InputDialog.ShowInputDialog(lang.BatchLogisticsRemarkTitle, ref weight))
            {
                foreach (var record in this.listView.SelectedItems)
                {
                    ((MSScanningEditorLogistics)record).Weight = weight;
                }
            }
        }

        private void BatchPostAccountId_Click(object sender, RoutedEventArgs e)
        {
            string input = string.Empty;
            if (CheckIsSelected() == false)
            {
                return;
            }
            // The same account id is written to every selected row.
            if (InputDialog.ShowInputDialog(lang.BatchPostAccountIdTitle, ref input))
            {
                foreach (var record in this.listView.SelectedItems)
                {
                    ((MSScanningEditorLogistics)record).PostAccountId = input;
                }
            }
        }

        private void BatchPostAccountName_Click(object sender, RoutedEventArgs e)
        {
            string input = string.Empty;
            if (CheckIsSelected() == false)
            {
                return;
            }
            if (InputDialog.ShowInputDialog(lang.BatchPostAccountNameTitle, ref input))
            {
                foreach (var record in this.listView.SelectedItems)
                {
                    ((MSScanningEditorLogistics)record).PostAccountName = input;
                }
            }
        }

        private void BatchPostAccountAddress_Click(object sender, RoutedEventArgs e)
        {
            string input = string.Empty;
            if (CheckIsSelected() == false)
            {
                return;
            }
            if (InputDialog.ShowInputDialog(lang.BatchPostAccountAddressTitle, ref input))
            {
                foreach (var record in this.listView.SelectedItems)
                {
                    ((MSScanningEditorLogistics)record).PostAccountAddress = input;
                }
            }
        }

        private void BatchReturnPostOffice_Click(object sender, RoutedEventArgs e)
        {
            string input = string.Empty;
            if (CheckIsSelected() == false)
            {
                return;
            }
            if (InputDialog.ShowInputDialog(lang.BatchReturnPostOfficeTitle, ref input))
            {
                foreach (var record in this.listView.SelectedItems)
                {
                    ((MSScanningEditorLogistics)record).ReturnPostOffice = input;
                }
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) check state counts as unchecked and clears the selection.
            var isChecked = ((CheckBox)sender).IsChecked == true;
            if (isChecked)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        private void ClearTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
            {
                return;
            }
            // Only after confirmation, the tracking number of each selected row is set to an empty
            // string.
            if (MessageBoxHelper.Confirm(Confirms.ClearTrackingNumberBySelectedItems))
            {
                foreach (var record in this.listView.SelectedItems)
                {
                    ((MSScanningEditorLogistics)record).TrackingNumber = string.Empty;
                }
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // The row comes from the sender's CommandParameter; a parameter that is not a row is
            // ignored.
            var record = ((ICommandSource)sender).CommandParameter as MSScanningEditorLogistics;
            if (record != null)
            {
                _viewModel.RemoveItem(record);
            }
        }

        private void RemoveInvalid_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveInvalidItem))
            {
                // ToArray takes a snapshot first, because removing from Items while enumerating
                // the live query would fail; rows whose load failed or never ran are removed.
                foreach (var record in _viewModel.Items
                    .Where(i => i.DataLoadState == LoadState.Error || i.DataLoadState == LoadState.NoLoad).ToArray())
                {
                    _viewModel.Items.Remove(record);
                }
            }
        }

        private void RemoveDelcarePrice_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected() == false)
            {
                return;
            }
            // The button's CommandParameter selects the action: "Clear" zeroes the value, and any
            // other text is passed to AdjustHelper as an adjustment way.
            string commandParameter = ((ICommandSource)e.OriginalSource).CommandParameter.ToString();
            if (commandParameter == "Clear")
            {
                if (MessageBoxHelper.Confirm("确定清空报关价值?"))
                {
                    foreach (var item in listView.SelectedItems)
                    {
                        var record = (MSScanningEditorLogistics)item;
                        record.Data.DeclareValue = 0;
                    }
                }
            }
            else
            {
                AdjustWay way = AdjustHelper.GetAdjustWay(commandParameter);
                double amount = 0;
                string content = string.Format("将报关价值{0}", AdjustHelper.GetAdjustWayTitle(way));
                if (InputDialog.ShowInputDialog(content, ref amount))
                {
                    foreach (var item in listView.SelectedItems)
                    {
                        var record = (MSScanningEditorLogistics)item;
                        // Each selected row's declared value is adjusted by the entered amount
                        // with 3 passed as the last argument; a null result from Calc is stored as
                        // 0.
                        record.Data.DeclareValue = AdjustHelper.Calc(record.Data.DeclareValue, way, amount, 3) ?? 0;
                    }
                }
            }
        }

        private void LogisticsManager_Click(object sender, RoutedEventArgs e)
        {
            // Opens the logistics manager modally; rows already in this dialog are not refreshed
            // afterwards, the Refresh action does that.
            var logisticsManager = new Logistics();
            logisticsManager.ShowDialog();
        }
    }
}
