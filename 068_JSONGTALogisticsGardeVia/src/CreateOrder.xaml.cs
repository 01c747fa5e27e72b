/*
 * Shows a dialog in which a batch of logistics orders is reviewed, bulk-edited and submitted, then
 * closes with a true result once every row has been removed. Each handler works on the shared
 * `_viewModels`, whose `Orders` collection backs the grid. Single and batch submissions run
 * through `ThreadProxy`, and `DefaultCallback` then offers to drop the submitted rows. Submitting
 * requires a valid login and a sender address that passes `GetAddress`. The `Calc` overloads apply
 * the menu-chosen arithmetic to price, piece count and weight across all rows.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.GardeVia.Properties;
using JSON.GTA.Utilities;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;

namespace JSON.GTA.Logistics.GardeVia
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// Set once in the constructor; every handler reads and edits its `Orders`, `Ctypes` and
        /// `Electrles`.
        /// </summary>
        ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            // The same instance serves as the binding source and the handlers' state, so edits
            // made in code show up in the bound rows.
            DataContext = _viewModels = new ViewModels(this, datas, type);
        }
        
        /// <summary>
        /// Returns true only when the window ends with `DialogResult` true, which the handlers set
        /// once `Orders` becomes empty; closing any other way returns false.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                var dialog = new CreateOrder(datas, type);
                return dialog.ShowDialog() == true;
            }
            else
            {
                // Off the UI thread, `Dispatcher.Invoke` reruns this same method synchronously on
                // the UI thread, so the caller blocks until the dialog closes; the boxed result is
                // cast back to bool.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
            }
        }


        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // Login and sender address are checked before the confirmation; `GetAddress` may open
            // the sender setup dialog, and a failure of either check ends the click.
            if (!Helper.ValidationLogin()||!GetAddress())return;
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // The button's `Tag` carries the order of the row it sits in.
                var data = (GardeViaOrder)((Button)sender).Tag;
                // Submits on a worker through `ThreadProxy`; the bool returned by
                // `_viewModels.Submit` reaches `DefaultCallback`.
                ThreadProxy.Execute<GardeViaOrder, bool>(_viewModels.Submit, data, DefaultCallback);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // Only a true result leads to the removal prompt; the cast requires `Result` to hold a
            // bool.
            if ((bool)obj.Result)
            {
                this.RemoveSubmit();
            }
        }
        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // `ToArray` snapshots the matches first, so the loop does not enumerate the
                // collection it is removing from.
                var orders = _viewModels.Orders.Where(o => o.IsSubmitted).ToArray();
                foreach (var order in orders)
                {
                    _viewModels.Orders.Remove(order);
                }
                // Once no rows remain, setting `DialogResult` closes the window and makes
                // `ShowDialog` return true.
                if (_viewModels.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Returns true when the view model's address has no error; otherwise it asks whether to
        /// configure the sender, and works with `ConfigAddress` in a loop of mutual calls.
        /// </summary>
        private bool GetAddress()
        {
            _viewModels.GetAddress();
            string error = _viewModels.Address.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                return true;
            }
            // The `&&` short-circuits: answering No returns false without opening the setter,
            // while Yes opens `SenderSetter` and rechecks. The prompt therefore repeats until the
            // address is valid or the user declines.
            return MessageBoxHelper.ConfirmYesNo(string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, error), this) && ConfigAddress();
        }
        private bool ConfigAddress()
        {
            // The setter dialog's outcome is not inspected; the recheck in `GetAddress` decides
            // the result.
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                var data = (GardeViaOrder)((Button)sender).Tag;
                data.Reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var data = (GardeViaOrder)((Button)sender).Tag;
                _viewModels.Orders.Remove(data);
                if (_viewModels.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow.ShowWindow();

        }

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            // The bool from `ConfigAddress` is discarded here; the click only gives the user a way
            // to edit the sender.
            ConfigAddress();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                // `Reset` restores only the fields it copies from the source order; other edits
                // such as price, weight or `Servercode` remain.
                foreach (var order in _viewModels.Orders)
                {
                    order.Reset();
                }
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            // The same login and address checks as a single submit.
            if (!Helper.ValidationLogin() || !GetAddress()) 
                return;
            if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // Passes an array copy of the current rows, so the worker does not hold the
                // collection itself.
                ThreadProxy.Execute<GardeViaOrder[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting `DialogResult` makes `ShowDialog` return false.
            Close();
        }

        private void Ctypes_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = (MenuItem)sender;
            // The menu item's `Tag` is matched against `MyTypes.Value`; a tag that matches nothing
            // sets `Ctype` to null on every order.
            string val = menu.Tag.ToString();
            foreach (var b in _viewModels.Orders)
            {
                b.Ctype = _viewModels.Ctypes.FirstOrDefault(p => p.Value == val);
            }
        }

        private void Electrles_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = (MenuItem)sender;
            string val = menu.Tag.ToString();
            foreach (var b in _viewModels.Orders)
            {
                // A tag without a match sets `Electrle` to null, which fails the order's
                // "Electrle" validation.
                b.Electrle = _viewModels.Electrles.FirstOrDefault(s => s.Value == val);
            }
        }

        #region 报关品名
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // `OriginalSource` is the item actually clicked, so its `Tag` is read even when the
            // handler sits on a parent menu.
            var item = (MenuItem)e.OriginalSource;
            string val;
            // "Replace" overwrites every order's declared name with the typed text; any other tag
            // opens find-and-replace instead.
            if (item.Tag.ToString() == "Replace")
            {
                val = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref val))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        order.Rcontent = val;
                    }
                }
            }
            else
            {
                var wind = new FindAndReplace();
                wind.Owner = this;
                bool? result = wind.ShowDialog();
                if (result == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        // The find-and-replace settings confirmed in the dialog are applied to
                        // each order's text in turn.
                        order.Rcontent = wind.Executed(order.Rcontent);
                    }
                }
            }
        }

        #endregion
        #region 报关单价
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The `Tag` names the operation; `Converter` turns it into the localized word inserted
            // into the prompt title.
            string item = (e.OriginalSource as MenuItem).Tag as string;
            double val = 0;
            // The orders change only when the input dialog returns true; `val` starts at 0.
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat,Converter(item)), ref val))
            {
                foreach (var order in _viewModels.Orders)
                {

                    // For example, `Ptvalue` 12.345 with Multiply and 2 gives 24.69, rounded to
                    // two decimals.
                    order.Ptvalue = this.Calc(order.Ptvalue, val, item);
                }
            }
        }

        /// <summary>
        /// Maps an operation tag to its localized title; an unknown tag yields null, which
        /// `string.Format` renders as empty text.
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
            }
            return null;
        }
        /// <summary>
        /// Applies the operation and rounds to `disits` decimals (default 2); for example, 10
        /// Divide 3 gives 3.33, and an unknown type returns `source` unchanged.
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
                    {
                        // Double division by zero yields infinity or NaN rather than throwing, so
                        // this check is what keeps the value unchanged.
                        if (value == 0) return source;
                        try
                        {
                            return Math.Round(source / value, disits);
                        }
                        catch
                        {
                            return source;
                        }
                    }
                case "Replace":
                    // Replace ignores `source`, and its result is not rounded.
                    return value;
            }
            return source;
        }

        /// <summary>
        /// Integer version used for piece counts. Division truncates, so 7 Divide 2 gives 3, and a
        /// zero divisor throws `DivideByZeroException`, which the catch turns into the unchanged
        /// `source`.
        /// </summary>
        int  Calc(int source, int value, string type)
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
                    {
                        try
                        {
                            return source / value;
                        }
                        catch
                        {
                            return source;
                        }
                    }
                case "Replace":
                    return  value;
            }
            return source;
        }
        #endregion
        #region 报关件数
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            string item = (e.OriginalSource as MenuItem).Tag as string;
            int val = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(item)), ref val))
            {
                foreach (var order in _viewModels.Orders)
                {
                    // Results below 1 are raised to 1; for example, 3 Subtract 5 gives -2, so 1 is
                    // stored, and Replace with 0 also stores 1.
                    var c = this.Calc(order.Pquantity, val, item);
                    if (c < 1) order.Pquantity = 1;
                    else order.Pquantity = c;
                }
            }
        }
        #endregion

        #region 报关重量
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            string item = (e.OriginalSource as MenuItem).Tag as string;
            double val = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclareWeightTitleFormat, Converter(item)), ref val))
            {
                foreach (var order in _viewModels.Orders)
                {
                    // Same scheme as price, rounded to two decimals; for example, 0.5 Add 0.125
                    // gives 0.625, stored as 0.62 under `Math.Round`'s default banker's rounding.
                    order.Totalweight = this.Calc(order.Totalweight, val, item);
                }
            }
        }
        #endregion
    }
}
