/*
 * Drives a WPF dialog that reviews a batch of Qy6 logistics orders, lets the user bulk-edit their
 * declaration data, and submits them through the view model. The constructor builds a ViewModels
 * instance over the incoming orders and sets it as DataContext, so every handler edits the same
 * Orders collection the grid shows. Submission is gated in a fixed order: a login check, then
 * sender-address validation, then a confirmation. It then runs on a worker via ThreadProxy, and
 * its callback prunes submitted orders. The dialog closes with DialogResult true once Orders
 * becomes empty. Several toggles persist their state through Helper, LogisticsClientHelper or the
 * view model's config.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Qy6.Properties;
using JSON.GTA.Utilities;
using System.Text.RegularExpressions;

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder
    {
        #region Named
        /// <summary>
        /// Shared by every handler; it is also the DataContext, so changes made here show up in the
        /// bound controls.
        /// </summary>
        private ViewModels _viewModels;
        /// <summary>
        /// Lazily filled by Untreads; stays null until that property is first read.
        /// </summary>
        private UntreadType[] _untreads;
        #endregion

        #region Constructors
        /// <summary>
        /// Besides building the view model, this restores persisted toggle states before the window
        /// is shown.
        /// </summary>
        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            Title = string.Format("提交给{0}", DisplayHelper.GetDisplayName(Helper.Company));
            DataContext = _viewModels = new ViewModels(this, datas, type);

            // The menu check mark mirrors the view model flag that IsMatchingCustomsCode_Click
            // later toggles and writes back.
            isValidationWeight.IsChecked = _viewModels.IsMatchingCustomsCode;
            // The merge toggle is stored as "1" or "0" in the first entry that
            // LogisticsClientHelper.Read returns; any other value shows as unchecked.
            Merge.IsChecked = LogisticsClientHelper.Read()[0] == "1" ? true : false;
            // The forecast flag is static on Helper, so it is cleared each time the dialog opens,
            // and the old value does not carry over from an earlier dialog.
            Helper.IsForecast = false;
            if (File.Exists(Helper.path))
            {
                // The first line of the file at Helper.path is parsed as "True" or "False", the
                // form IsUpload_Click writes; any other text makes bool.Parse throw.
                IsUpload.IsChecked = bool.Parse(Helper.GetReadLine());
            }
            // The push-ID option is shown only for the Qy6ShHk company setting and hidden for
            // every other company.
            if (Helper.Company == LogisticsCompanySettings.Qy6ShHk)
            {
                IsPushID.Visibility = Visibility.Visible;
            }
            else
            {
                IsPushID.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Rewrites the account config file so that exactly the chosen account is marked active,
        /// using the view model's current account or, if none is set, the item that was just
        /// deselected.
        /// </summary>
        private void CusAndkey_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each account is matched by name and password together, not by reference.
            ObservableCollection<SHType> configs = Helper.GetAccounts();
            SHType sh = null;
            if (_viewModels.Account != null)
            {
                sh = _viewModels.Account;
            }
            else
            {
                sh = e.RemovedItems[0] as SHType;
            }
            // The file holds six lines per account in a fixed order: name, password,
            // customer_userid, customer_id, an active flag, then Key. For three stored accounts it
            // gets 18 lines, and "true" appears only in the matched block.
            List<string> account = new List<string>();
            foreach (SHType config in configs)
            {
                if (config.AccountName == sh.AccountName && config.AccountPwd == sh.AccountPwd)
                {
                    account.Add(config.AccountName);
                    account.Add(config.AccountPwd);
                    account.Add(config.customer_userid);
                    account.Add(config.customer_id);
                    account.Add("true");
                    account.Add(config.Key);
                }
                else
                {
                    account.Add(config.AccountName);
                    account.Add(config.AccountPwd);
                    account.Add(config.customer_userid);
                    account.Add(config.customer_id);
                    account.Add("false");
                    account.Add(config.Key);
                }
            }
            File.WriteAllLines(Helper.GetConfigPath(Helper.Company), account);

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true only when the dialog ends with DialogResult true; GetValueOrDefault turns a
        /// plain close (null) into false.
        /// </summary>
        internal static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            var isUiThread = Application.Current.IsUIThread();
            if (isUiThread)
            {
                return (bool)new CreateOrder(datas, type).ShowDialog().GetValueOrDefault();
            }
            else
            {
                // Called off the UI thread, this re-invokes itself on the dispatcher; that nested
                // call then takes the UI-thread branch, so the window is always built on the UI
                // thread.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(CreateOrder.ShowDialog), datas, type);
            }
        }

        #endregion

        #region Private Methods
        void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // The && chain short-circuits, so the address check runs only after login passes and
            // the confirmation appears only after both pass.
            if (Helper.ValidationLogin(_viewModels) && VerifyPickup() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // Each row's submit button carries its order in Tag.
                var order = (Qy6Order)((Button)sender).Tag;
                ThreadProxy.Execute<Qy6Order, bool>(_viewModels.Submit, order, DefaultCallback);
            }
        }

        /// <summary>
        /// ThreadProxy passes the submit result back as an object; only a true result leads to the
        /// offer to remove submitted rows.
        /// </summary>
        void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result)
            {
                RemoveSubmit();
            }
        }
        void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                var order = (Qy6Order)((Button)sender).Tag;
                // Only the order in this button's Tag is reset.
                order.reset();
            }
        }

        void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var order = (Qy6Order)((Button)sender).Tag;
                _viewModels.Orders.Remove(order);
                if (_viewModels.Orders.Count == 0)
                {
                    // Setting DialogResult closes the modal window, so removing the last row ends
                    // the dialog with a true result.
                    DialogResult = true;
                }
            }
        }

        void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first, because removing from Orders while enumerating
                // it directly would throw.
                foreach (var item in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(item);
                }
                if (_viewModels.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // Passing null opens the login window with no account pre-filled; EditHyperlink_Click
            // passes an existing account instead.
            LoginWindow.ShowWindow(this._viewModels, null);
        }

        void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        /// <summary>
        /// All UntreadType values, computed once and cached in _untreads on first access.
        /// </summary>
        public UntreadType[] Untreads
        {
            get
            {
                if (_untreads == null)
                {
                    _untreads = Enum.GetValues(typeof(UntreadType)).Cast<UntreadType>().ToArray();
                }
                return _untreads;
            }
        }

        void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (var order in this._viewModels.Orders)
                {
                    order.reset();
                }
            }
        }

        void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin(_viewModels) && VerifyPickup() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // Orders.ToArray hands the worker a fixed snapshot, so later edits to the
                // collection do not change which orders are sent.
                ThreadProxy.Execute<Qy6Order[], bool>(_viewModels.Submit, this._viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        void Eixt_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The menu item's Tag picks the mode: "Replace" asks for one value for every product's
        /// InvoiceTitle; any other tag opens FindAndReplace and runs its Executed on each existing
        /// title.
        /// </summary>
        void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                var arg = string.Empty;
                // InputDialog fills arg by ref and returns false on cancel, in which case nothing
                // is changed.
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref arg))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.OrderProduct)
                        {
                            p.InvoiceTitle = arg;
                        }
                    }
                }
            }
            else
            {
                var setter = new FindAndReplace { Owner = this };
                if (setter.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.OrderProduct)
                        {
                            p.InvoiceTitle = setter.Executed(p.InvoiceTitle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same Replace or find-and-replace split as the name handlers, but applied to each
        /// product's Sku field.
        /// </summary>
        void DeclareNameCn_Click(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                var arg = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref arg))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.OrderProduct)
                        {
                            p.Sku = arg;
                        }
                    }
                }
            }
            else
            {
                var setter = new FindAndReplace { Owner = this };
                if (setter.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.OrderProduct)
                        {
                            p.Sku = setter.Executed(p.Sku);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a missing or too short number from the other field on the same order; a value of
        /// under four characters counts as missing.
        /// </summary>
        void Phone_Click(object sender, RoutedEventArgs e)
        {
            foreach (var order in _viewModels.Orders)
            {
                // The landline field is checked first. If it is "abc" (length 3), it takes the
                // mobile value and the order is skipped, so the second check runs only when the
                // landline is usable.
                if (string.IsNullOrWhiteSpace(order.BuyerTelePhone) || order.BuyerTelePhone?.Length < 4)
                {
                    order.BuyerTelePhone = order.BuyerPhone;
                    continue;
                }

                if (string.IsNullOrWhiteSpace(order.BuyerPhone) || order.BuyerPhone?.Length < 4)
                {
                    order.BuyerPhone = order.BuyerTelePhone;
                    continue;
                }
            }
        }

        /// <summary>
        /// Sets each product's SkuCode according to the menu Tag: "Replace" takes typed text, "Sku"
        /// copies Sku_Code, "Property" copies Property, and any other tag runs find-and-replace.
        /// </summary>
        void DeclarePeihuo_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)e.OriginalSource;
            if (menuItem.Tag.ToString() == "Replace")
            {
                var arg = string.Empty;
                if (InputDialog.ShowInputDialog("统一设置配货信息：", ref arg))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.OrderProduct)
                        {
                            p.SkuCode = arg;
                        }
                    }
                }
            }
            else if (menuItem.Tag.ToString() == "Sku")
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var p in order.OrderProduct)
                    {
                        p.SkuCode = p.Sku_Code;
                    }
                }
            }
            else if (menuItem.Tag.ToString() == "Property")
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var p in order.OrderProduct)
                    {
                        p.SkuCode = p.Property;
                    }
                }
            }
            else
            {
                var setter = new FindAndReplace { Owner = this };
                if (setter.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.OrderProduct)
                        {
                            p.SkuCode = setter.Executed(p.SkuCode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The menu Tag names the arithmetic operation, and the typed number is applied to every
        /// product's InvoiceAmount.
        /// </summary>
        void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            var arg = 0.00D;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref arg))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var p in order.OrderProduct)
                    {
                        // A missing amount is treated as 0 before the operation, so Add 5 on an
                        // empty amount yields 5.
                        if (!p.InvoiceAmount.HasValue)
                        {
                            p.InvoiceAmount = 0;
                        }
                        p.InvoiceAmount = Calc(p.InvoiceAmount.Value, arg, type);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the operation named by type and rounds to disits decimal places. For example,
        /// Divide with source 10 and value 3 gives 3.33. Unknown type strings return source
        /// unchanged.
        /// </summary>
        double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add":
                    return Math.Round(source + value, disits);
                case "Subtract":
                    return Math.Round(source - value, disits);
                case "Multiply":
                    return Math.Round(source * value, disits);
                case "Divide":
                    try
                    {
                        return Math.Round(source / value, disits);
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    return value;
                default:
                    return source;
            }
        }

        /// <summary>
        /// Integer counterpart of Calc, with no rounding; Divide truncates, so 7 / 2 gives 3.
        /// </summary>
        int Calc(int source, int value, string type)
        {
            switch (type)
            {
                case "Add":
                    return source + value;
                case "Subtract":
                    return source - value;
                case "Multiply":
                    return source * value;
                case "Divide":
                    try
                    {
                        // Integer division by zero throws DivideByZeroException, which the catch
                        // turns into returning source unchanged.
                        return source / value;
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    return value;
                default:
                    return source;
            }
        }

        /// <summary>
        /// Maps an operation tag to its display text for the input prompt; an unknown tag returns
        /// null, which string.Format renders as empty text.
        /// </summary>
        string Converter(string type)
        {
            switch (type)
            {
                case "Add":
                    return Properties.Resources.AddTitle;
                case "Subtract":
                    return Properties.Resources.SubtractTitle;
                case "Multiply":
                    return Properties.Resources.MultiplyTitle;
                case "Divide":
                    return Properties.Resources.DivideTitle;
                case "Replace":
                    return Properties.Resources.ReplaceTitle;
                default:
                    return null;
            }
        }

        void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            var arg = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(type)), ref arg))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var p in order.OrderProduct)
                    {
                        // Results below 1 are clamped to 1. For example, 2 pieces with Subtract 5
                        // gives -3, which is stored as 1.
                        var val = Calc(p.InvoicePcs, arg, type);
                        if (val < 1)
                        {
                            p.InvoicePcs = 1;
                        }
                        else { p.InvoicePcs = val; }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the chosen operation to each product's InvoiceWeight.
        /// </summary>
        void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            var arg = 0.00D;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclareWeightTitleFormat, Converter(type)), ref arg))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var p in order.OrderProduct)
                    {
                        // When no weight is set, the typed number is stored as is, whatever the
                        // operation; Multiply 2 on an empty weight stores 2.
                        if (p.InvoiceWeight.HasValue)
                            p.InvoiceWeight = Calc(p.InvoiceWeight.Value, arg, type);
                        else
                            p.InvoiceWeight = arg;
                    }
                }
            }
        }
        void IsUpload_Click(object sender, RoutedEventArgs e)
        {
            // Persists the checkbox state as its ToString text, which the constructor later reads
            // back with bool.Parse.
            Helper.Writes(IsUpload.IsChecked.ToString());
        }

        /// <summary>
        /// The insurance amount lives on the order, not on each product, so there is one value per
        /// order.
        /// </summary>
        void OrderInsurance_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            var arg = 0.00D;
            if (InputDialog.ShowInputDialog("统一设置保险金额", ref arg))
            {
                foreach (var order in _viewModels.Orders)
                {
                    // Replace is handled here directly and not passed through Calc; every other
                    // tag goes through the double overload of Calc, rounded to 2 places.
                    if (type != "Replace")
                        order.OrderInsurance = Calc(order.OrderInsurance, arg, type);
                    else
                        order.OrderInsurance = arg;
                }
            }
        }

        /// <summary>
        /// Sets every product of every order to the same typed customs code.
        /// </summary>
        void HsCode_Click(object sender, RoutedEventArgs e)
        {
            string hsCode = null;
            if (InputDialog.ShowInputDialog("将海关编码统一设置为:", ref hsCode))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var p in order.OrderProduct)
                        p.HsCode = hsCode;
                }
            }
        }

        /// <summary>
        /// Same behaviour as DeclareNameSetAs_Click: sets or find-and-replaces each product's
        /// InvoiceTitle.
        /// </summary>
        void DeclareNameEn_Click(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                var arg = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref arg))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.OrderProduct)
                        {
                            p.InvoiceTitle = arg;
                        }
                    }
                }
            }
            else
            {
                var setter = new FindAndReplace { Owner = this };
                if (setter.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var p in order.OrderProduct)
                        {
                            p.InvoiceTitle = setter.Executed(p.InvoiceTitle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The check mark is flipped by hand here, and the new state is saved as "1" or "0", the
        /// values the constructor reads.
        /// </summary>
        void Merge_Click(object sender, RoutedEventArgs e)
        {
            if (Merge.IsChecked)
            {
                Merge.IsChecked = false;
                LogisticsClientHelper.Save("0");
            }
            else
            {
                Merge.IsChecked = true;
                LogisticsClientHelper.Save("1");
            }
        }
        /// <summary>
        /// Sets one email address on every order, but only if the typed text passes the regex.
        /// </summary>
        void Mailbox_Click(object sender, RoutedEventArgs e)
        {
            string Mailbox = null;
            if (InputDialog.ShowInputDialog("将邮箱统一设置为:", ref Mailbox))
            {
                Regex regex = new Regex(@"[\w!#$%&'*+/=?^_`{|}~-]+(?:\.[\w!#$%&'*+/=?^_`{|}~-]+)*@(?:[\w](?:[\w-]*[\w])?\.)+[\w](?:[\w-]*[\w])?");
                // Regex.IsMatch looks for a match anywhere in the text, because the pattern has no
                // ^ or $ anchors.
                if (regex.IsMatch(Mailbox))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        order.Mailbox = Mailbox;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请输人正确的邮箱");
                }
            }
        }
        void IsForecast_Click(object sender, RoutedEventArgs e)
        {
            // Copies the checkbox state into the static Helper.IsForecast, which the constructor
            // resets to false on each open.
            Helper.IsForecast = bool.Parse(IsForecast.IsChecked.ToString());
        }

        /// <summary>
        /// The menu Tag "SendBack" sets every order to 退回; any other tag sets 不退回.
        /// </summary>
        void SendBack_Click(object sender, RoutedEventArgs e)
        {
            var Back = ((MenuItem)e.OriginalSource).Tag as string;
            foreach (var order in _viewModels.Orders)
            {
                if (Back == "SendBack")
                {
                    order.Untread = UntreadType.退回;
                }
                else
                {
                    order.Untread = UntreadType.不退回;
                }
            }
        }

        /// <summary>
        /// Opens a channel filter dialog over the current channel list and saves which channels
        /// should be hidden.
        /// </summary>
        void HiddenLogistics_Click(object sender, RoutedEventArgs e)
        {
            var showShipWays = _viewModels.Channels.ToList();
            // With no channels loaded, no dialog is shown and the user is told to reselect orders.
            if (showShipWays.Count() > 0)
            {
                var dialog = new WarehouseOrderFilterDialog(showShipWays, true, _viewModels.LogisticsService) { Owner = this };
                if (dialog.ShowDialog() == true)
                {
                    var hiddenIds = dialog.SelectedItems.ToList();
                    if (hiddenIds.Count > 0)
                    {
                        foreach (var s in showShipWays)
                        {
                            if (hiddenIds.Contains(s))
                            {
                                hiddenIds.Remove(s);
                            }
                            else
                            {
                                hiddenIds.Add(s);
                            }
                        }
                        // The hidden list saved is the Id of each channel the user did not select,
                        // matched by Id; nothing is saved when the selection is empty.
                        _viewModels.SaveShipWayHidden(showShipWays.Where(s => !dialog.SelectedItems.Select(a => a.Id).ToList().Contains(s.Id)).Select(d => d.Id).ToList());
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前列表没有数据，请重新选择订单后进行此操作");
            }
        }
        void EditHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The clicked hyperlink carries the account to edit as its CommandParameter, so the
            // login window opens pre-filled with it.
            SHType configs = (SHType)((Hyperlink)e.Source).CommandParameter;
            LoginWindow.ShowWindow(this._viewModels, configs);
        }

        void IsPushID_Click(object sender, RoutedEventArgs e)
        {
            // Stored as the string form of IsChecked, not as a bool.
            Helper.IsPushID = IsPushID.IsChecked.ToString();
        }

        void ShowChannels_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag holds a channel Id.
            MenuItem menuItem = (MenuItem)sender;
            var code = menuItem.Tag.ToString();
            foreach (var order in _viewModels.Orders)
            {
                // Every order gets the ShowChannels entry with that Id; if none matches,
                // FirstOrDefault sets each order's channel to null.
                order.Channel = _viewModels.ShowChannels.FirstOrDefault(s => s.Id == code);
            }
        }

        void ShipperAddess_Click(object sender, RoutedEventArgs e)
        {
            PickupSetter();
        }

        /// <summary>
        /// Returns true only when the sender-address dialog is confirmed.
        /// </summary>
        bool PickupSetter()
        {
            // The dialog works on _viewModels.Address. A confirm saves it; a cancel reloads it
            // through LoadPickupAddress.
            if (AddressInfo.ShowDialog(_viewModels.Address, this, "发件人地址信息配置") == true)
            {
                _viewModels.SavePickupAddress();
                return true;
            }
            else
            {
                _viewModels.LoadPickupAddress();
                return false;
            }
        }

        /// <summary>
        /// Returns true when the sender address has no validation error. Otherwise the user must
        /// agree to fix it and then confirm the address dialog; a No answer or a cancelled dialog
        /// returns false and stops the submit.
        /// </summary>
        bool VerifyPickup()
        {
            var error = _viewModels.Address.Error;
            // Because of short-circuiting, PickupSetter runs only after the user answers Yes.
            if (!string.IsNullOrWhiteSpace(error) &&
                (!MessageBoxHelper.ConfirmYesNo(
                    string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, error),
                    this) || !this.PickupSetter()))
            {
                return false;
            }
            return true;
        }

        void IsMatchingCustomsCode_Click(object sender, RoutedEventArgs e)
        {
            ((MenuItem)sender).IsChecked = !((MenuItem)sender).IsChecked;
            _viewModels.IsMatchingCustomsCode = ((MenuItem)sender).IsChecked;
            // Writes the new flag to the view model's config, which the constructor reads back
            // into isValidationWeight through the view model.
            _viewModels.WriteConfig(_viewModels.IsMatchingCustomsCode);
        }

        /// <summary>
        /// Sets every order's house number to the typed text, which may be empty.
        /// </summary>
        void HouseNumber_Click(object sender, RoutedEventArgs e)
        {
            string HouseNumber = null;
            if (InputDialog.ShowInputDialog("将门牌号统一设置为:", ref HouseNumber))
            {
                foreach (var order in _viewModels.Orders)
                {
                    order.HouseNumber = HouseNumber;
                }
            }
        }
        #endregion



    }
}
