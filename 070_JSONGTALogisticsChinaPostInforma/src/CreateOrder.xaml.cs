/*
 * Backs a dialog where the user reviews and bulk-edits a batch of postal orders before submitting
 * them. Every handler works on the one ViewModels instance in _viewModels, which is also the
 * window's DataContext. Bulk menu handlers take a MenuItem Tag or an InputDialog value and apply
 * it to each order, or to each order's ContainProduct entries; arithmetic menus go through Calc
 * and Converter. Submission checks the login, then the sender address, then asks for confirmation
 * before passing work to ThreadProxy with DefaultCallback. DefaultCallback offers to drop
 * submitted orders, and emptying the list closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;


namespace JSON.GTA.Logistics.ChinaPostInformation
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// Shared state for every handler below; it is created once in the constructor and never
        /// replaced.
        /// </summary>
        ViewModels _viewModels;
        public CreateOrder(System.Collections.ObjectModel.ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            this.InitializeComponent();
            // Binding and code-behind use the same object, so edits made here show up in the grid
            // and the reverse.
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        private void EditHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's CommandParameter must be a MyTypes value, or the cast throws.
            LoginWindow.ShowWindow((MyTypes)((Hyperlink)e.Source).CommandParameter, _viewModels);
        }

        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // When called from a worker thread, it re-invokes itself synchronously through the
            // dispatcher, so the window is always created on the UI thread and the caller still
            // gets the bool back.
            return Application.Current.IsUIThread() ? new CreateOrder(datas, type).ShowDialog() == true : (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // The && chain short-circuits: address checks and the confirmation run only once the
            // login passes, and nothing is submitted if any step fails.
            if (Helper.ValidationLogin(_viewModels) && GetAddress() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // Each row's button carries its Order in Tag, so one handler serves every row.
                var o = (Order)((Button)sender).Tag;
                ThreadProxy.Execute<Order, bool>(_viewModels.Submit, o, DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // Only a true result from Submit leads to the offer to clear submitted orders.
            if ((bool)obj.Result)
            {
                RemoveSubmit();
            }
        }

        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first so that Orders is not changed while it is being
                // enumerated.
                foreach (var o in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(o);
                }
                // Closing with DialogResult true is what makes ShowDialog, and so CreateOrders,
                // report success.
                if (_viewModels.Orders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                var o = (Order)((Button)sender).Tag;
                // Restores only the order from this button's Tag; the other orders are left as
                // they are.
                o.reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var o = (Order)((Button)sender).Tag;
                _viewModels.Orders.Remove(o);
                if (_viewModels.Orders.Count == 0)
                {
                    // Removing the last order ends the dialog with a true result, the same as
                    // after a full submission.
                    this.DialogResult = true;
                }
            }
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (var o in _viewModels.Orders)
                {
                    o.reset();
                }
            }
        }

        private void RemoveSubmited_Click(object sender, RoutedEventArgs e)
        {
            // Unlike DefaultCallback, this runs without any submission having just happened;
            // RemoveSubmit still asks before removing anything.
            RemoveSubmit();
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin(_viewModels) && GetAddress() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // Passes a snapshot array, so orders removed from the list during the callback
                // don't affect the batch being submitted.
                ThreadProxy.Execute<Order[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            ConfigAddress();
        }

        private bool ConfigAddress()
        {
            // After the setter closes, the address is checked again, so a still-invalid address
            // brings the prompt back.
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        private bool GetAddress()
        {
            // Reloads the sender address before reading Error, so the check sees what SenderSetter
            // saved last.
            _viewModels.RefreAddress();
            var error = _viewModels.address.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                return true;
            }
            // Mutual recursion with ConfigAddress: it repeats until the address has no error
            // (true) or the user answers No (false).
            return MessageBoxHelper.ConfirmYesNo(string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, error), this) && ConfigAddress();
        }

        private void Logistics_Click(object sender, RoutedEventArgs e)
        {
            MenuItem me = (MenuItem)sender;
            string tag = me.Tag.ToString();
            // Finds the channel entry whose Value matches the menu tag; its CountryCode holds
            // dash-separated country codes, for example "US-GB" splits into US and GB.
            var hasCountryCode = _viewModels.ChannelConfig.FirstOrDefault(t => t.Value == tag);
            var hasCountry = hasCountryCode?.CountryCode.Split('-');
            foreach (var item in _viewModels.Orders)
            {
                // "253_AU" applies only to orders whose Rcountry is AU; other orders keep their
                // current ship way.
                if (tag == "253_AU")
                {
                    if (item.Rcountry == "AU")
                    {
                        item.ShipWay = _viewModels.ShipWays.FirstOrDefault(l => l.Value == tag);
                    }
                }
                else if (tag == "253")
                {
                    // With codes US-GB, an order to GB gets 253 and an order to FR is skipped;
                    // with no matching config entry, hasCountry is null and no order changes.
                    if (hasCountry?.FirstOrDefault(d => d == item.Rcountry) != null)
                        item.ShipWay = _viewModels.ShipWays.FirstOrDefault(l => l.Value == tag);
                }
                else if (tag == "04")
                {
                    // The reverse test: orders outside the list get "04"; with no matching config
                    // entry the test is null == null, so every order gets it.
                    if (hasCountry?.FirstOrDefault(d => d == item.Rcountry) == null)
                        item.ShipWay = _viewModels.ShipWays.FirstOrDefault(l => l.Value == tag);
                }
                else
                {
                    // Any other tag is applied to all orders; if no ship way has that Value,
                    // ShipWay becomes null.
                    item.ShipWay = _viewModels.ShipWays.FirstOrDefault(l => l.Value == tag);
                }
            }
        }

        private void Channels_Click(object sender, RoutedEventArgs e)
        {
            string tag = ((MenuItem)sender).Tag.ToString();
            foreach (var item in _viewModels.Orders)
            {
                item.Channel = tag;
            }
        }

        private void HasBatterys_Click(object sender, RoutedEventArgs e)
        {
            MenuItem me = (MenuItem)sender;
            string tag = me.Tag.ToString();
            foreach (var item in _viewModels.Orders)
            {
                // Looks the tag up in Order's static option list; a tag with no match sets
                // HasBattery to null.
                item.HasBattery = Order.HasBatterys.FirstOrDefault(p => p.Value == tag);
            }
        }

        private void MainKinds_Click(object sender, RoutedEventArgs e)
        {
            MenuItem me = (MenuItem)sender;
            string tag = me.Tag.ToString();
            foreach (var item in _viewModels.Orders)
            {
                item.MailKind = Order.MailKinds.FirstOrDefault(p => p.Value == tag);
            }
        }

        private void FaceTypes_Click(object sender, RoutedEventArgs e)
        {
            MenuItem me = (MenuItem)sender;
            string tag = me.Tag.ToString();
            foreach (var item in _viewModels.Orders)
            {
                item.FaceType = Order.FaceTypes.FirstOrDefault(p => p.Value == tag);
            }
        }

        private void UndeliveryOptions_Click(object sender, RoutedEventArgs e)
        {
            MenuItem me = (MenuItem)sender;
            string tag = me.Tag.ToString();
            foreach (var item in _viewModels.Orders)
            {
                item.UndeliveryOption = Order.UndeliveryOptions.FirstOrDefault(p => p.Value == tag);
            }
        }

        private void LogisticsCompanys_Click(object sender, RoutedEventArgs e)
        {
            MenuItem me = (MenuItem)sender;
            string tag = me.Tag.ToString();
            foreach (var item in _viewModels.Orders)
            {
                // Unlike the option lists on Order, company choices come from the view model
                // instance.
                item.LogisticsCompany = _viewModels.LogisticsCompanys.FirstOrDefault(p => p.Value == tag);
            }
        }

        private void ProducingAreaSetAs_Click(object sender, RoutedEventArgs e)
        {
            string area = null;
            // The setting is written only when the user confirms the dialog; the value may still
            // be empty.
            if (InputDialog.ShowInputDialog(Properties.Resources.ProducingAreaSetAsTitle, ref area))
            {
                foreach (var item in _viewModels.Orders)
                {
                    foreach (var op in item.ContainProduct)
                    {
                        op.ProducingArea = area;
                    }
                }
            }
        }

        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            double value = 0;
            if (InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, ref value))
            {
                foreach (var item in _viewModels.Orders)
                {
                    foreach (var op in item.ContainProduct)
                    {
                        // Every product in every order gets the same weight, whatever its
                        // quantity.
                        op.ProductWeight = value;
                    }
                }
            }
        }

        private void WHouse_Click(object sender, RoutedEventArgs e)
        {
            string value = null;
            if (InputDialog.ShowInputDialog(Properties.Resources.WHouseAsTitle, ref value))
            {
                foreach (var item in _viewModels.Orders)
                {
                    item.WhCode = value;
                }
            }
        }

        private void InsureValue_Click(object sender, RoutedEventArgs e)
        {
            double value = 0;
            if (InputDialog.ShowInputDialog(Properties.Resources.InsureValueAsTitle, ref value))
            {
                foreach (var item in _viewModels.Orders)
                {
                    item.InsureValue = value;
                }
            }
        }

        private void InsuranceValue_Click(object sender, RoutedEventArgs e)
        {
            double value = 0;
            if (InputDialog.ShowInputDialog(Properties.Resources.InsuranceValueValueAsTitle, ref value))
            {
                foreach (var item in _viewModels.Orders)
                {
                    item.InsuranceValue = value;
                }
            }
        }

        private void DeclareNameSetAsCN_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)e.OriginalSource;
            // The Tag chooses the mode: Replace sets a typed name, SkuReplace copies each
            // product's SKU, and any other tag runs find-and-replace on the existing names.
            if (item.Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var op in order.ContainProduct)
                        {
                            op.ProductNameCN = value;
                        }
                    }
                }
            }
            else if (item.Tag.ToString() == "SkuReplace")
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var op in order.ContainProduct)
                    {
                        op.ProductNameCN = op.ProductSku;
                    }
                }
            }
            else
            {
                FindAndReplace dlg = new FindAndReplace();
                dlg.Owner = this;
                if ((bool)dlg.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var op in order.ContainProduct)
                        {
                            // Executed is applied to each current name in turn, so the result
                            // depends on each product's own text.
                            op.ProductNameCN = dlg.Executed(op.ProductNameCN);
                        }
                    }
                }
                dlg = null;
            }
        }

        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)e.OriginalSource;
            if (item.Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var op in order.ContainProduct)
                        {
                            op.ProductNameEN = value;
                        }
                    }
                }
            }
            else if (item.Tag.ToString() == "SkuReplace")
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var op in order.ContainProduct)
                    {
                        op.ProductNameEN = op.ProductSku;
                    }
                }
            }
            else
            {
                FindAndReplace dlg = new FindAndReplace();
                dlg.Owner = this;
                if ((bool)dlg.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var op in order.ContainProduct)
                        {
                            // Mirrors the Chinese-name handler, but works on ProductNameEN and
                            // uses the English title resource.
                            op.ProductNameEN = dlg.Executed(op.ProductNameEN);
                        }
                    }
                }
                dlg = null;
            }
        }

        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The Tag names the operation (Add, Subtract, Multiply, Divide, Replace), which
            // Converter turns into the dialog title and Calc carries out.
            var tag = (e.OriginalSource as MenuItem).Tag as string;
            int value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(tag)), ref value))
            {
                foreach (var item in _viewModels.Orders)
                {
                    foreach (var op in item.ContainProduct)
                    {
                        var v = Calc(op.ProductQantity, value, tag);
                        // Quantities are kept at 1 or more: quantity 3 with Subtract 5 gives -2,
                        // which is stored as 1.
                        if (v < 1) op.ProductQantity = 1; else op.ProductQantity = v;
                    }
                }
            }
        }

        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var tag = (e.OriginalSource as MenuItem).Tag as string;
            double value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(tag)), ref value))
            {
                foreach (var item in _viewModels.Orders)
                {
                    foreach (var op in item.ContainProduct)
                    {
                        // Prices are not held at a minimum, so a subtraction can leave a negative
                        // price.
                        op.ProductPrice = Calc(op.ProductPrice, value, tag);
                    }
                }
            }
        }

        /// <summary>
        /// Integer version used for quantities: Divide truncates (5 / 2 gives 2), and dividing by
        /// zero returns the source unchanged through the catch.
        /// </summary>
        private int Calc(int source, int value, string type)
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
                        return source / value;
                    }
                    catch { return source; }
                case "Replace":
                    return value;
                default:
                    // An unknown or null tag leaves the value unchanged.
                    return source;
            }
        }

        /// <summary>
        /// Double version used for prices: results are rounded to disits places, for example 19.99
        /// Multiply 1.1 gives 21.989, rounded to 21.99. Replace returns the typed value without
        /// rounding.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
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
                    catch { return source; }
                case "Replace":
                    return value;
                default:
                    return source;
            }
        }

        /// <summary>
        /// Gives the localized operation name for the prompt title; an unknown tag gives null,
        /// which string.Format renders as an empty string.
        /// </summary>
        private string Converter(string type)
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

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // Passing null where EditHyperlink_Click passes a MyTypes value opens the login window
            // without a preselected type.
            LoginWindow.ShowWindow(null, this._viewModels);
        }

        private void SetShipWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        private void CusAndkey_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes that only remove items, such as clearing the selection.
            if (e.AddedItems.Count > 0)
            {
                _viewModels.Account.IsDefault = true;
                var _accountItem = Helper.GetAccounts();
                var list = new List<string>();
                foreach (var item in _accountItem)
                {
                    // An account is marked "true" only when both Name and Value match the current
                    // account, so the saved list holds one default and every other account gets
                    // "false".
                    if (item.Name == _viewModels.Account.Name && item.Value == _viewModels.Account.Value)
                    {
                        list.Add(item.Name);
                        list.Add(item.Value);
                        list.Add("true");
                    }
                    else
                    {
                        list.Add(item.Name);
                        list.Add(item.Value);
                        list.Add("false");
                    }
                }
                // Saves the accounts as flat triples: name, value, default flag, repeated for each
                // account.
                Helper.Save(false, LogisticsCompany.ChinaPost, list.ToArray());
            }
        }

        private void Mobile_Click(object sender, RoutedEventArgs e)
        {
            string area = null;
            if (InputDialog.ShowInputDialog("将产品备注统一设置为:", ref area))
            {
                foreach (var item in _viewModels.Orders)
                {
                    foreach (var op in item.ContainProduct)
                    {
                        // The prompt text sets the value stored in each product's Mobile property,
                        // for all products in all orders.
                        op.Mobile = area;
                    }
                }
            }
        }

        private void Cargo_Serial_Click(object sender, RoutedEventArgs e)
        {
            string area = null;
            if (InputDialog.ShowInputDialog("将海关编码统一设置为:", ref area))
            {
                foreach (var item in _viewModels.Orders)
                {
                    foreach (var op in item.ContainProduct)
                    {
                        // Sets the same Cargo_Serial on every product of every order.
                        op.Cargo_Serial = area;
                    }
                }
            }
        }

        private void Unit_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Plone_Click(object sender, RoutedEventArgs e)
        {
            //处理空值
            foreach (var order in _viewModels.Orders)
            {
                // Fills whichever phone is blank from the other one. When both are filled they
                // stay as they are, and when both are blank Phone just receives the blank Rphone.
                if (string.IsNullOrWhiteSpace(order.Phone))
                {
                    order.Phone = order.Rphone;
                }
                else if (string.IsNullOrWhiteSpace(order.Rphone))
                {
                    order.Rphone = order.Phone;
                }
            }
        }
    }
}
