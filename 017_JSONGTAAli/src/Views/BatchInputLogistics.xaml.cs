/*
 * Code-behind for a dialog that edits logistics details (tracking numbers, shipping way, weight,
 * declared value and postal account fields) for a list of LogisticsInfo rows bound to a
 * BatchInputLogisticsViewModel. Each constructor path ends in the first overload, which creates
 * the view model, makes it the DataContext and closes the dialog with DialogResult true once the
 * view model raises SaveFinish. While the view model's IsScanning flag is on, the window
 * intercepts keystrokes and builds CurrentInput itself, so a barcode scanner's input is submitted
 * on Return or Tab. Batch handlers check that rows are selected, prompt for a value and write it
 * into every selected row.
 */
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// BatchInputLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class BatchInputLogistics : BaseWindow
    {
        /// <summary>
        /// Static routed command, so XAML can refer to it without an instance of the window.
        /// </summary>
        public static RoutedUICommand SetShippingWay = new RoutedUICommand();
        /// <summary>
        /// Stays null in design mode, because the view model is only created at run time; every
        /// handler below dereferences it.
        /// </summary>
        private BatchInputLogisticsViewModel _viewModel;

        public BatchInputLogistics(BLL.Order orderBLL, IList<LogisticsInfo> logisticsInfoList = null)
        {
            InitializeComponent();

            // 判断是否在设计时
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // The same instance serves as both the binding source and the object the handlers
                // call, so bindings and code see one state.
                this.DataContext = _viewModel = new BatchInputLogisticsViewModel(orderBLL, logisticsInfoList);

                // Saving is started by Save_Click, but the dialog only closes when the view model
                // reports that the save has finished.
                _viewModel.SaveFinish += new System.EventHandler(_viewModel_SaveFinish);
            }
        }

        /// <summary>
        /// Builds the rows from orders before delegating, so this overload has the same design-mode
        /// guard and event wiring as the first.
        /// </summary>
        public BatchInputLogistics(BLL.Order orderBLL, IList<Entity.AliOrder> orders)
            : this(orderBLL, BatchInputLogisticsViewModel.CreateLogisticsInfoList(orderBLL, orders))
        {
        }

        /// <summary>
        /// Same as the order overload, but builds the rows from packet records.
        /// </summary>
        public BatchInputLogistics(BLL.Order orderBLL, IList<Entity.OrderPacketInfo> package)
            : this(orderBLL, BatchInputLogisticsViewModel.CreateLogisticsInfoList(orderBLL, package))
        {
        }

        private void _viewModel_SaveFinish(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            this.DialogResult = true;
        }

        /// <summary>
        /// Preview events tunnel from the window down, so these keys are seen here before the
        /// focused control gets them.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Outside scan mode the keys pass through untouched and ordinary editing works.
            if (_viewModel.IsScanning)
            {
                switch (e.Key)
                {
                    // Return and Tab end one scan: the buffer goes to ScanAndAddCode and is then
                    // emptied for the next code; marking the event handled keeps Tab from moving
                    // focus.
                    case Key.Return:
                    case Key.Tab:
                        e.Handled = true;
                        _viewModel.ScanAndAddCode(_viewModel.CurrentInput);
                        _viewModel.CurrentInput = "";
                        break;
                    // Escape only leaves scan mode; the partly typed buffer is kept.
                    case Key.Escape:
                        e.Handled = true;
                        _viewModel.IsScanning = false;
                        break;
                    // Backspace drops the last character, for example "RB12" becomes "RB1"; a
                    // null, empty or whitespace-only buffer is left as it is.
                    case Key.Back:
                        e.Handled = true;
                        if (!string.IsNullOrWhiteSpace(_viewModel.CurrentInput))
                        {
                            _viewModel.CurrentInput = _viewModel.CurrentInput.Remove(_viewModel.CurrentInput.Length - 1);
                        }
                        break;
                    // Delete discards the whole buffer.
                    case Key.Delete:
                        e.Handled = true;
                        _viewModel.CurrentInput = "";
                        break;
                    // Every other key, these two included, falls through without being handled.
                    case Key.LineFeed:
                    case Key.Clear:
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Typed characters reach this handler as text, separately from the key events above.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            // In scan mode the text is appended in upper case and marked handled, so no text box
            // receives it; for example "rb" then "1" gives "RB1".
            if (_viewModel.IsScanning && e.Text != null)
            {
                _viewModel.CurrentInput += e.Text.ToUpper();
                e.Handled = true;
            }
        }

        private void ToggleIsScanning_Click(object sender, RoutedEventArgs e)
        {
            ToggleIsScanning();
        }

        private void ToggleIsScanning()
        {
            // Flips scan mode; OnPreviewKeyDown and OnPreviewTextInput read this flag.
            _viewModel.IsScanning = !_viewModel.IsScanning;
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolls only in scan mode, so rows picked during scanning come into view, while
            // manual selection never moves the list.
            if (_viewModel.IsScanning && _viewModel.SelectedItem != null)
            {
                this.listView.ScrollIntoView(_viewModel.SelectedItem);
            }
        }

        private void ManualAdd_Click(object sender, RoutedEventArgs e)
        {
            // Scan mode is left first; otherwise typing into the new row would be captured by the
            // scan buffer.
            if (_viewModel.IsScanning)
            {
                ToggleIsScanning();
            }

            _viewModel.New();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is checked or saved unless the view model accepts the new record.
            if (_viewModel.CheckNewRecordIsComplete())
            {
                // Set once the first mismatch has been confirmed, so the user is asked at most
                // once per save.
                bool confriemLogisticsMattch = false;
                // Rows are checked in order, and the first one with an Error selects that row,
                // shows the message and cancels the save.
                foreach (var item in _viewModel.Items)
                {
                    var error = item.Error;
                    if (!string.IsNullOrEmpty(error))
                    {
                        ScrollIntoView(item);
                        MessageBoxHelper.ShowMessage(error);
                        return;
                    }

                    if (!confriemLogisticsMattch && item.BuyerLogistics != null && item.BuyerLogistics.Length > 0)
                    {
                        // A mismatch is either more than one buyer-chosen logistics entry, or a
                        // single one whose ServiceName differs from the row's chosen Logistics;
                        // for example two buyer entries count as a mismatch even if one of them
                        // matches.
                        if (item.BuyerLogistics.Length > 1 || item.BuyerLogistics[0].ServiceName != item.Logistics.ServiceName)
                        {
                            confriemLogisticsMattch = true;
                            // Answering no cancels the save and shows the row; answering yes skips
                            // further mismatch prompts, but later rows are still checked for
                            // errors.
                            if (!MessageBoxHelper.ConfirmYesNo(Lang.LogisticsIsNotConsistentConfirm, null))
                            {
                                ScrollIntoView(item);
                                return;
                            }
                        }
                    }
                }
                // Reached only when no row has an error and every prompt was confirmed.
                _viewModel.SaveAll();
            }
        }

        /// <summary>
        /// Selects the row through the view model, brings it into view and focuses the list so the
        /// user sees which row is meant.
        /// </summary>
        private void ScrollIntoView(LogisticsInfo item)
        {
            _viewModel.SelectedItem = item;
            this.listView.ScrollIntoView(item);
            this.listView.Focus();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RefreshLogisticses();
        }

        private void SetShippingWay_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // The menu item's CommandParameter carries the logistics way to apply.
                var logistics = ((MenuItem)sender).CommandParameter as MemberAliLogisticsWay;
                var trackingSite = string.Empty;
                // Only service names that begin with "other", in any letter case, ask for a
                // tracking website, prefilled with the way's own site; other ways get an empty
                // site, which replaces any site the row had.
                if (logistics.ServiceName.IndexOf("other", 0, System.StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    trackingSite = logistics.TrackingWebSite;
                    if (!InputDialog.ShowInputDialog("请输入追踪网址", ref trackingSite))
                    {
                        // Cancelling the prompt stores an empty site instead of the prefilled one.
                        trackingSite = string.Empty;
                    }
                }

                // Every selected row gets the same way ID and tracking site.
                foreach (LogisticsInfo item in this.listView.SelectedItems)
                {
                    item.LogisticsID = logistics.SeqId;
                    item.TrackingWebsite = trackingSite;
                }
            }
        }

        /// <summary>
        /// Shows a message and returns false when nothing is selected; the batch handlers use it as
        /// their guard.
        /// </summary>
        private bool CheckIsSelected()
        {
            if (this.listView.SelectedItems.Count == 0)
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


        private void AutoBuildTrackingNumberForUsed_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Yes, No or Cancel: null means cancel; false means overwrite every selected row;
                // true means fill only rows whose tracking number is empty.
                bool? isAll = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmWhetherToOverwriteTheFilled, this);

                if (isAll != null)
                {
                    // Reuses tracking numbers already stored on packets of the current shop's
                    // orders whose logistics service name is "CPAM".
                    var aliBLL = BLL.Order.EnsureInstance(AppContext.CurrentShop);
                    var chinaPostAirMailId = "CPAM";
                    // Looked up only to set LogisticsID; when it is missing, tracking numbers are
                    // still filled but the way is left unchanged.
                    var chinaPostAirMail = BLL.LogisticsBLL.EnsureInstance().Logisticses.FirstOrDefault(tmp => tmp.ServiceName == chinaPostAirMailId);
                    List<string> lst = new List<string>();

                    foreach (var order in aliBLL.Items)
                    {
                        foreach (var item in order.OrderPacketInfoList)
                        {
                            if (!string.IsNullOrWhiteSpace(item.TrackingNumber) && item.Logistics != null && item.Logistics.ServiceName == chinaPostAirMailId)
                            {
                                lst.Add(item.TrackingNumber);
                            }
                        }
                    }

                    if(lst.Count>0)
                    {
                        var index = 0;

                        foreach (LogisticsInfo item in this.listView.SelectedItems)
                        {
                            // Rows that are skipped do not advance the index.
                            if (isAll == false || string.IsNullOrEmpty(item.TrackingNumber))
                            {
                                item.TrackingNumber = lst[index];
                                if (chinaPostAirMail != null)
                                {
                                    item.LogisticsID = chinaPostAirMail.SeqId;
                                }
                                // Numbers are reused round-robin; for example, with two collected
                                // numbers and three rows to fill, the rows get the first, the
                                // second and then the first again.
                                index = (index + 1) % lst.Count;
                            }
                        }
                    }
                    else
                    {
                        // With no numbers to reuse, this falls back to random generation with the
                        // same overwrite choice.
                        AutoBuildTrackingNumber(isAll == false, chinaPostAirMail, this.listView.GetSelectedItems<LogisticsInfo>());
                    }
                }
            }
        }

        private void AutoBuildTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Same Yes/No/Cancel meaning as in AutoBuildTrackingNumberForUsed_Click, but this
                // handler always generates random numbers.
                bool? isAll = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmWhetherToOverwriteTheFilled, this);

                if (isAll != null)
                {
                    var chinaPostAirMailId = "CPAM";
                    var chinaPostAirMail = BLL.LogisticsBLL.EnsureInstance().Logisticses.FirstOrDefault(tmp => tmp.ServiceName == chinaPostAirMailId);

                    AutoBuildTrackingNumber(isAll == false, chinaPostAirMail, this.listView.GetSelectedItems<LogisticsInfo>());
                }
            }
        }

        /// <summary>
        /// 自动生成RB物流单号
        /// </summary>
        /// <param name="isFillAll"></param>
        /// <param name="logisticsList"></param>
        private static void AutoBuildTrackingNumber(bool isFillAll, MemberAliLogisticsWay chinaPostAirMail, LogisticsInfo[] logisticsList)
        {
            // One generator serves the whole batch, and each value is drawn independently.
            System.Random rm = new System.Random();

            foreach (var item in logisticsList)
            {
                if (isFillAll || string.IsNullOrEmpty(item.TrackingNumber))
                {
                    // Next returns 0 to 999999999; the custom format pads it to nine digits
                    // between the literals RB and CN, so 42 becomes "RB000000042CN".
                    item.TrackingNumber = rm.Next(1000000000).ToString("'RB'000000000'CN'");

                    if (chinaPostAirMail != null)
                    {
                        item.LogisticsID = chinaPostAirMail.SeqId;
                    }
                }
            }
        }

        private void BatchLogisticsRemark_Click(object sender, RoutedEventArgs e)
        {
            var memo = string.Empty;
            if (CheckIsSelected())
            {
                // The prompt starts empty; cancelling leaves every row as it was, while confirming
                // writes the same memo into all selected rows.
                if (InputDialog.ShowInputDialog(lang.BatchLogisticsRemarkTitle, true, ref memo))
                {
                    foreach (LogisticsInfo item in this.listView.SelectedItems)
                    {
                        item.Memo = memo;
                    }
                }
            }
        }

        private void BatchWeight_Click(object sender, RoutedEventArgs e)
        {
            double weight = 0;
            if (CheckIsSelected())
            {
                // The prompt starts at 0; when it is confirmed, that weight is written into every
                // selected row.
                if (InputDialog.ShowInputDialog(string.Format(lang.InputAdjustDeclareWeightTitle, "修改为："), ref weight))
                {
                    foreach (LogisticsInfo item in this.listView.SelectedItems)
                    {
                        item.Weight = weight;
                    }
                }
            }
        }

        private void BatchPostAccountId_Click(object sender, RoutedEventArgs e)
        {
            var postAccountId = string.Empty;
            if (CheckIsSelected())
            {
                // Confirming the prompt writes the same value into all selected rows, even if it
                // is empty.
                if (InputDialog.ShowInputDialog(lang.BatchPostAccountIdTitle, ref postAccountId))
                {
                    foreach (LogisticsInfo item in this.listView.SelectedItems)
                    {
                        item.PostAccountId = postAccountId;
                    }
                }
            }
        }

        private void BatchPostAccountName_Click(object sender, RoutedEventArgs e)
        {
            var postAccountName = string.Empty;
            if (CheckIsSelected())
            {
                // Same pattern as the post account ID: one value for all selected rows.
                if (InputDialog.ShowInputDialog(lang.BatchPostAccountNameTitle, ref postAccountName))
                {
                    foreach (LogisticsInfo item in this.listView.SelectedItems)
                    {
                        item.PostAccountName = postAccountName;
                    }
                }
            }
        }

        private void BatchPostAccountAddress_Click(object sender, RoutedEventArgs e)
        {
            var postAccountAddress = string.Empty;
            if (CheckIsSelected())
            {
                // Same pattern: one address for all selected rows.
                if (InputDialog.ShowInputDialog(lang.BatchPostAccountAddressTitle, ref postAccountAddress))
                {
                    foreach (LogisticsInfo item in this.listView.SelectedItems)
                    {
                        item.PostAccountAddress = postAccountAddress;
                    }
                }
            }
        }

        private void BatchReturnPostOffice_Click(object sender, RoutedEventArgs e)
        {
            var returnPostOffice = string.Empty;
            if (CheckIsSelected())
            {
                // Same pattern: one return post office for all selected rows.
                if (InputDialog.ShowInputDialog(lang.BatchReturnPostOfficeTitle, ref returnPostOffice))
                {
                    foreach (LogisticsInfo item in this.listView.SelectedItems)
                    {
                        item.ReturnPostOffice = returnPostOffice;
                    }
                }
            }
        }

        private void SelectAll_Click(System.Object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both false and the indeterminate state unselect all
            // rows.
            if (((CheckBox)sender).IsChecked == true)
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
            if (CheckIsSelected())
            {
                // Asks for confirmation before emptying the tracking numbers of all selected rows.
                if (MessageBoxHelper.Confirm(Confirms.ClearTrackingNumberBySelectedItems))
                {
                    foreach (LogisticsInfo item in this.listView.SelectedItems)
                    {
                        item.TrackingNumber = string.Empty;
                    }
                }
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // The row to delete comes from the clicked control's CommandParameter; anything that
            // is not a LogisticsInfo is ignored.
            var item = ((ICommandSource)sender).CommandParameter as LogisticsInfo;
            if (item != null)
            {
                _viewModel.RemoveItem(item);
            }
        }

        /// <summary>
        /// Acts on all rows, not only the selection.
        /// </summary>
        private void RemoveInvalid_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveInvalidItem))
            {
                // ToArray copies the matches (load state Error or NoLoad) first, because removing
                // from Items while the Where query still enumerates it would throw.
                foreach (var item in _viewModel.Items.Where(i => i.DataLoadState == LoadState.Error || i.DataLoadState == LoadState.NoLoad).ToArray())
                {
                    _viewModel.Items.Remove(item);
                }
            }
        }

        private void RemoveDelcarePrice_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // The parameter is read from OriginalSource, the element that was clicked inside
                // the menu, rather than from the element that owns the handler.
                var command = ((ICommandSource)e.OriginalSource).CommandParameter.ToString();
                // "Clear" sets the declared value to zero; any other parameter is treated as an
                // adjustment way for AdjustHelper.
                if (command == "Clear")
                {
                    if (MessageBoxHelper.Confirm("确定清空报关价值?"))
                    {
                        foreach (var logisticsInfo in this.listView.SelectedItems.OfType<LogisticsInfo>())
                        {
                            // Rows without Data are skipped in both branches.
                            if (logisticsInfo.Data != null)
                            {
                                logisticsInfo.Data.DeclareValue = 0;
                            }
                        }
                    }
                }
                else
                {
                    // Maps the parameter string to an adjustment type, which also supplies the
                    // title shown in the prompt.
                    var type = JSON.GTA.Utilities.AdjustHelper.GetAdjustWay(command);
                    double priceVariables = 0;
                    if (ControlLibrary.InputDialog.ShowInputDialog(string.Format("将报关价值{0}", JSON.GTA.Utilities.AdjustHelper.GetAdjustWayTitle(type)), ref priceVariables))
                    {
                        foreach (var logisticsInfo in this.listView.SelectedItems.OfType<LogisticsInfo>())
                        {
                            if (logisticsInfo.Data != null)
                            {
                                // Applies the adjustment to each row's current value, passing 3 as
                                // the last argument; a null result is stored as 0.
                                logisticsInfo.Data.DeclareValue = JSON.GTA.Utilities.AdjustHelper.Calc(logisticsInfo.Data.DeclareValue, type, priceVariables, 3) ?? 0;
                            }
                        }
                    }
                }
            }
        }
    }
}
