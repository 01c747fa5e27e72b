/*
 * Window for reviewing Yanwen orders built from LogisticsOrder2 data and submitting them, with
 * bulk editors that overwrite one field on every order or on every product line. The static
 * ShowDialog moves onto the UI thread, then the constructor builds a ViewModel holding Orders,
 * Channels, the account and the customs-code flag, and makes it the DataContext. Submissions go
 * through ThreadProxy.Execute with SubmitCallback; when the window is still open and the result is
 * true, the callback offers to remove submitted orders and closes the dialog once none remain.
 * Closing without a DialogResult asks for confirmation first.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.Yanwen.Properties;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace JSON.GTA.Logistics.Yanwen
{
    public partial class CreateOrders : BaseWindow
    {
        /// <summary>
        /// Returns true only when the dialog ends with DialogResult true. Off the UI thread it
        /// calls itself again through Dispatcher.Invoke, which is synchronous, so the window is
        /// always created on the UI thread and the caller waits until it closes.
        /// </summary>
        static public Boolean ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // 更改当前的窗体显示在Current线程(UI线程)
            if (Application.Current.IsUIThread())
            {
                return new CreateOrders(datas, type).ShowDialog() == true;
            }
            else
            {
                return (Boolean)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, Boolean>(CreateOrders.ShowDialog), datas, type);
            }
        }

        private readonly ViewModel _viewModel;

        public CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            this.InitializeComponent();

            this.numberWays.ItemsSource = Enum.GetValues(typeof(NumberWays));
            // The ViewModel gets this window and becomes the binding source. After that, the
            // isValidationWeight menu check is set to match the ViewModel's customs-code setting.
            this.DataContext = this._viewModel = new ViewModel(this, datas, type);
            ((MenuItem)this.isValidationWeight).IsChecked = this._viewModel.IsMatchingCustomsCode;
        }

        private void SubmitSingle_Click(Object sender, RoutedEventArgs e)
        {
            // Submitting requires a verified login and a confirmation. The order comes from the
            // clicked button's Tag and is passed to ThreadProxy.Execute, with SubmitCallback as
            // the completion handler.
            if (Helper.VerifyLogin(this._viewModel))
            {
                if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
                {
                    Button button = (Button)sender;
                    YwOrder order = (YwOrder)button.Tag;

                    ThreadProxy.Execute(this._viewModel.Submit, order, this.SubmitCallback);
                }
            }
        }

        private void ResetSingle_Click(Object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                Button button = (Button)sender;
                YwOrder order = (YwOrder)button.Tag;
                order.Reset();
            }
        }

        private void RemoveSingle_Click(Object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                Button button = (Button)sender;
                YwOrder order = (YwOrder)button.Tag;
                // Removes only the clicked row's order, after confirmation; no submission state is
                // checked.
                this._viewModel.Orders.Remove(order);
            }
        }

        private void SetAccount_Click(Object sender, RoutedEventArgs e)
        {
            // Passes null instead of an account, unlike EditHyperlink_Click, which passes the
            // clicked YWType.
            LoginWindow.Login(this._viewModel, null);
        }

        private void MappingWays_Click(Object sender, RoutedEventArgs e)
        {
            this._viewModel.MappingWays();
        }

        private void ResetAll_Click(Object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                    order.Reset();
                }
                // MappingWays is called after every order has been reset, which is the same call
                // MappingWays_Click makes on demand.
                this._viewModel.MappingWays();
            }
        }

        private void RemoveSubmited_Click(Object sender, RoutedEventArgs e)
        {
            this.removeSubmited();
        }

        private void RemoveInputted_Click(Object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveInputted))
            {
                // Orders with a non-blank Epcode count as already entered. The matches are copied
                // into an array first, so removing them does not change the sequence being
                // enumerated.
                YwOrder[] items = this._viewModel.Orders.Where(o => !String.IsNullOrWhiteSpace(o.Epcode)).ToArray();

                foreach (YwOrder order in items)
                {
                    this._viewModel.Orders.Remove(order);
                }
            }
        }

        /// <summary>
        /// Shared by the menu command and SubmitCallback. After confirmation it removes orders
        /// whose IsSubmitted is true. If that empties the list, the window closes with DialogResult
        /// true, which also skips the prompt in OnClosing.
        /// </summary>
        private void removeSubmited()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // 删除已提交的
                YwOrder[] items = this._viewModel.Orders.Where(o => o.IsSubmitted).ToArray();

                foreach (YwOrder order in items)
                {
                    this._viewModel.Orders.Remove(order);
                }

                if (this._viewModel.Orders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        private void SubmitAll_Click(Object sender, RoutedEventArgs e)
        {
            if (Helper.VerifyLogin(this._viewModel))
            {
                if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
                {
                    // A snapshot array is submitted, so later removals from Orders do not change
                    // the batch.
                    YwOrder[] orders = this._viewModel.Orders.ToArray();
                    ThreadProxy.Execute(this._viewModel.Submit, orders, this.SubmitCallback);
                }
            }
        }

        private void SubmitCallback(ThreadProxyCallbackResult obj)
        {
            // IsOpen covers the window being closed while the submission ran. Result is unboxed as
            // Boolean, so the proxied Submit must return one.
            if (this.IsOpen() && (Boolean)obj.Result)
            {
                this.removeSubmited();
            }
        }

        private void Eixt_Click(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // DialogResult stays null when the user closes through the title bar or Eixt_Click.
            // Paths that set it true or false skip the prompt, and declining the prompt cancels
            // the close. base.OnClosing runs first, so Closing handlers see the event before the
            // prompt.
            if (this.DialogResult == null && !MessageBoxHelper.Confirm(Confirms.CloseWindow))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Every bulk setter here works the same way: the local's initial value is what InputDialog
        /// shows, and only when the dialog returns true is the value written to every product line
        /// of every order. Cancelling changes nothing.
        /// </summary>
        private void SetQuantity_Click(Object sender, RoutedEventArgs e)
        {
            // The quantity offered by default is 1.
            Int32 value = 1;

            if (InputDialog.ShowInputDialog(Properties.Resources.InputQuantity, ref value))
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                    foreach (YwOrderProduct detail in order.OrderProduct)
                    {
                        detail.ProductQuantity = value;
                    }
                }
            }
        }

        private void SetDeclareNameCn_Click(Object sender, RoutedEventArgs e)
        {
            String value = String.Empty;
            if (InputDialog.ShowInputDialog(Properties.Resources.InputDeclareNameCn, ref value))
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                    foreach (YwOrderProduct detail in order.OrderProduct)
                    {
                        detail.NameCn = value;
                    }
                }
            }
        }
        private void SetDeclareNameEn_Click(Object sender, RoutedEventArgs e)
        {
            String value = String.Empty;
            if (InputDialog.ShowInputDialog(Properties.Resources.InputDeclareNameEn, ref value))
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                    foreach (YwOrderProduct detail in order.OrderProduct)
                    {
                        detail.NameEn = value;
                    }
                }
            }
        }

        private void SetWeight_Click(Object sender, RoutedEventArgs e)
        {
            // The weight offered by default is 200; the entered whole number replaces Weight on
            // every product line.
            Int32 value = 200;

            if (InputDialog.ShowInputDialog(Properties.Resources.InputWeight, ref value))
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                    foreach (YwOrderProduct detail in order.OrderProduct)
                    {
                        detail.Weight = value;
                    }
                }
            }
        }

        private void ClearEmail_Click(Object sender, RoutedEventArgs e)
        {
            foreach (YwOrder order in this._viewModel.Orders)
            {
                // Sets Email to an empty string, not null, on every receiver, with no
                // confirmation.
                order.Receiver.Email = "";
            }
        }

        private void SetDeclareValue_Click(Object sender, RoutedEventArgs e)
        {
            // The declared value offered by default is 20.
            Double value = 20;

            if (InputDialog.ShowInputDialog(Properties.Resources.InputDeclaredValue, ref value))
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                    foreach (YwOrderProduct detail in order.OrderProduct)
                    {
                        detail.DeclaredValue = value;
                    }
                }
            }
        }

        private void SetHsCode_Click(Object sender, RoutedEventArgs e)
        {
            String value = String.Empty;
            if (InputDialog.ShowInputDialog(Properties.Resources.InputHsCode, ref value))
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                    foreach (YwOrderProduct detail in order.OrderProduct)
                    {
                        detail.HsCode = value;
                    }
                }
            }
        }

        private void SetDeclaredCurrency_Click(Object sender, RoutedEventArgs e)
        {
            // The currency is the DataContext of the sub-item actually clicked (OriginalSource). A
            // non-string DataContext gives null, and that null is what gets assigned.
            MenuItem itemControl = (MenuItem)e.OriginalSource;
            String value = itemControl.DataContext as String;

            // A yes/no confirmation takes the place of an input dialog, because the clicked item
            // already fixes the value.
            if (MessageBoxHelper.Confirm(Properties.Resources.InputDeclaredCurrency))
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                    order.DeclaredCurrency = value;
                }
            }
        }

        private void MatchCountry_Click(Object sender, RoutedEventArgs e)
        {
            this._viewModel.MatchCountry(true);
        }

        private void HiddenLogistics_Click(Object sender, RoutedEventArgs e)
        {
            // Channels are copied into a list for the filter dialog. If there are none, a message
            // asks the user to choose orders again.
            List<YwChannel> shipWays = this._viewModel.Channels.ToList();
            if (shipWays.Count() > 0)
            {
                WarehouseOrderFilterDialog dialog = new WarehouseOrderFilterDialog(shipWays, true, this._viewModel.LogisticsService);
                dialog.Owner = this;
                if (dialog.ShowDialog() == true)
                {
                    List<YwChannel> selectteItems = dialog.SelectedItems.ToList();

                    if (selectteItems.Count > 0)
                    {
                        foreach (var item in shipWays)
                        {
                            if (!selectteItems.Contains(item))
                                selectteItems.Add(item);
                            else
                                selectteItems.Remove(item);
                        }

                        // The ids saved as hidden are those of channels the user left unselected.
                        // For example, with channels A, B and C and only B selected, the ids of A
                        // and C are saved. Nothing is saved when the selection is empty.
                        this._viewModel.SaveShipWayHidden(shipWays.Where(s => !dialog.SelectedItems.Select(a => a.Id).ToList().Contains(s.Id)).Select(d => d.Id).ToList());
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前列表没有数据，请重新选择订单后进行此操作");
            }
        }

        private void UpdateTel_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in _viewModel.Orders)
            {
                // Phone is overwritten with Mobile only when Mobile is non-blank; otherwise Phone
                // is left as it is.
                if (String.IsNullOrWhiteSpace(item.Receiver.Mobile) == false)
                {
                    item.Receiver.Phone = item.Receiver.Mobile;
                }
            }
        }

        private void CusAndkey_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rewrites the Yanwen account config as three lines per account: the name, the
            // password, then "true" for the account that matches the current one by name and
            // password, or "false" otherwise. With two accounts where the second matches, the
            // lines are name1, pwd1, false, name2, pwd2, true. The current account is the
            // ViewModel's, or the item just deselected when the ViewModel has none.
            var accountCollection = Helper.GetAccounts();
            YWType theAccount = null;
            if (_viewModel.Account != null)
            {
                theAccount = _viewModel.Account;
            }
            else
            {
                theAccount = e.RemovedItems[0] as YWType;
            }
            List<string> accountListTxt = new List<string>();
            foreach (var account in accountCollection)
            {
                if (account.AccountName == theAccount.AccountName && account.AccountPwd == theAccount.AccountPwd)
                {
                    accountListTxt.Add(account.AccountName);
                    accountListTxt.Add(account.AccountPwd);
                    accountListTxt.Add("true");
                }
                else
                {
                    accountListTxt.Add(account.AccountName);
                    accountListTxt.Add(account.AccountPwd);
                    accountListTxt.Add("false");
                }
            }
            File.WriteAllLines(Helper.GetConfigPath(LogisticsCompany.YANWEN), accountListTxt);
        }

        private void EditHyperlink_Click(Object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = (Hyperlink)e.Source;
            // The account to edit is carried in the hyperlink's CommandParameter.
            YWType account = (YWType)hyperlink.CommandParameter;

            LoginWindow.Login(this._viewModel, account);
        }

        private void DeclareNameSetAsCN_Click(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                String value = String.Empty;
                if (InputDialog.ShowInputDialog("统一修改更多品名：", ref value))
                {
                    foreach (YwOrder order in this._viewModel.Orders)
                    {
                    }
                }
            }
            else
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                }
            }
        }

        private void RetailPrice_Click(object sender, RoutedEventArgs e)
        {
            String value = String.Empty;
            if (InputDialog.ShowInputDialog("统一设置零售价", ref value))
            {
                foreach (YwOrder order in this._viewModel.Orders)
                {
                    // The text is stored in each order's MRP exactly as typed, with no number
                    // check; confirming an empty input clears it.
                    order.MRP = value;
                }
            }
        }

        private void ExpiryDate_Click(object sender, RoutedEventArgs e)
        {
            DateTime? dateTime = null;
            if (InputDateTime.ShowInputDialog("统一设置到期日", ref dateTime))
            {
                // Confirming with no date chosen leaves every ExpiryDate unchanged.
                if (dateTime != null && dateTime.HasValue)
                {
                    foreach (YwOrder order in _viewModel.Orders)
                    {
                        order.ExpiryDate = Convert.ToDateTime(dateTime);
                    }
                }
            }
        }

        private void EliminatePhone_Click(object sender, RoutedEventArgs e)
        {
            foreach (var order in this._viewModel.Orders)
            {
                if (!String.IsNullOrEmpty(order.Receiver.Phone))
                {
                    // Removes whitespace and then plus signs; for example, "+86 138 0000" becomes
                    // "861380000". Null or empty numbers are skipped.
                    order.Receiver.Phone = System.Text.RegularExpressions.Regex.Replace(order.Receiver.Phone, @"\s", "");
                    order.Receiver.Phone = System.Text.RegularExpressions.Regex.Replace(order.Receiver.Phone, @"\+", "");
                }
                if (!String.IsNullOrEmpty(order.Receiver.Mobile))
                {
                    order.Receiver.Mobile = System.Text.RegularExpressions.Regex.Replace(order.Receiver.Mobile, @"\s", "");
                    order.Receiver.Mobile = System.Text.RegularExpressions.Regex.Replace(order.Receiver.Mobile, @"\+", "");
                }
            }
        }

        /// <summary>
        /// 匹配物品/海关编码
        /// </summary>
        private void IsMatchingCustomsCode_Click(object sender, RoutedEventArgs e)
        {
            ((MenuItem)sender).IsChecked = !((MenuItem)sender).IsChecked;
            // The handler flips IsChecked itself, then copies the new state into the ViewModel and
            // saves it through WriteConfig. The constructor reads that same flag to set the
            // initial check.
            _viewModel.IsMatchingCustomsCode = ((MenuItem)sender).IsChecked;
            this._viewModel.WriteConfig(this._viewModel.IsMatchingCustomsCode);
        }

        /// <summary>
        /// HsCodeData
        /// </summary>
        public List<HsCodeCommonModel> HsCodeData
        {
            get { return (List<HsCodeCommonModel>)GetValue(HsCodeDataProperty); }
            set { SetValue(HsCodeDataProperty, value); }
        }

        /// <summary>
        /// Holds the current HS code search results. One value is shared by every text box whose
        /// handler fills it.
        /// </summary>
        public static readonly DependencyProperty HsCodeDataProperty =
            DependencyProperty.Register("HsCodeData", typeof(List<HsCodeCommonModel>), typeof(CreateOrders), new PropertyMetadata());

        /// <summary>
        /// 海关编匹配
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            string SearchText = tb.Text;
            // Keeps the online HS code entries whose Name or Value contains the typed text, using
            // a case-sensitive ordinal match. When IsEmptyAndGreaterThanZero returns true the list
            // is published; otherwise HsCodeData becomes null. SetCurrentValue leaves any binding
            // on HsCodeData in place.
            var list = JSON.GTA.BLL.OnlineHsCodeBLL.OnlineHsCodeData.Where(o => o.Name.Contains(SearchText) || o.Value.Contains(SearchText)).ToList();
            if (list.IsEmptyAndGreaterThanZero() == true)
            {
                this.SetCurrentValue(HsCodeDataProperty, list);
            }
            else
            {
                this.SetCurrentValue(HsCodeDataProperty, null);
            }
        }

        private void _mult_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var multi = sender as MultiFonctionListView;
            var tb = multi.Tag as TextBox;
            // The picker's Tag holds the TextBox it serves. Selecting an entry writes that entry's
            // Value into the box.
            var selectedItem = multi.SelectedItem as HsCodeCommonModel;
            if (selectedItem != null)
            {
                tb.Text = selectedItem.Value;
            }
        }

        private void TextBox1_TextChanged(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            string SearchText = tb.Text;
            // Runs the same search as TextBox_TextChanged, for a handler wired with
            // RoutedEventArgs.
            var list = JSON.GTA.BLL.OnlineHsCodeBLL.OnlineHsCodeData.Where(o => o.Name.Contains(SearchText) || o.Value.Contains(SearchText)).ToList();
            if (list.IsEmptyAndGreaterThanZero() == true)
            {
                this.SetCurrentValue(HsCodeDataProperty, list);
            }
            else
            {
                this.SetCurrentValue(HsCodeDataProperty, null);
            }
        }
    }
}
