/*
 * Shows a dialog where a shop's logistics orders are edited in bulk and submitted to the carrier.
 * The window builds a view model from the orders and platform type. Its handlers either edit every
 * order through that view model or pass one or all orders to its Submit via ThreadProxy. Every
 * submit first checks login, then the sender address, then asks for confirmation; after a
 * successful submit, submitted orders can be removed, and the window closes with true once none
 * remain. Bulk numeric edits share Calc, which applies the operation named by the clicked menu
 * item's Tag.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.EVLENOR
{
    /// <summary>
    /// 创建订单
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        private ViewModels _viewModels;

        /// <summary>
        /// The view model also receives this window alongside the orders and the platform type.
        /// </summary>
        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        /// <summary>
        /// 展示窗口
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="type">当前售货平台类型</param>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Off the UI thread, the method re-invokes itself synchronously through the
            // dispatcher, so a caller on any thread still gets the dialog's result.
            if (Application.Current.IsUIThread())
            {
                CreateOrder window = new CreateOrder(datas, type);
                var result = window.ShowDialog();
                // A window closed without setting DialogResult yields null here, which reports
                // false.
                return result.HasValue && result.Value;
            }
            return (bool)Application.Current.Dispatcher.Invoke((Delegate)new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(CreateOrder.ShowDialog), datas, type);
        }

        /// <summary>
        /// 向物流公司提交当前行
        /// </summary>
        private void SubmitSingle_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The && chain runs in order and stops at the first failure: a missing login opens the
            // login window, an invalid sender address offers to configure it, and only then is the
            // user asked to confirm.
            if (Helper.ValidationLogin() && GetAddress() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                var button = (Button)sender;
                // The row's order object is carried in the button's Tag.
                var order = (EVLENOROrder)button.Tag;
                // DefaultCallback receives the bool that Submit returns.
                ThreadProxy.Execute<EVLENOROrder, bool>(_viewModels.Submit, order, DefaultCallback, null);
            }
        }

        /// <summary>
        /// 重置订单
        /// </summary>
        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                var button = (Button)sender;
                var order = (EVLENOROrder)button.Tag;
                // Reset acts on the order itself; the row stays in the list.
                order.Reset();
            }
        }

        /// <summary>
        /// 默认回调
        /// </summary>
        /// <param name="obj"></param>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // Only a true result from Submit leads to the removal prompt; false leaves the list as
            // it is.
            if ((bool)obj.Result)
            {
                RemoveSubmit();
            }
        }

        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // Snapshotting to an array keeps the removal loop from modifying the sequence it
                // is enumerating.
                var submits = _viewModels.Orders.Where(o => o.IsSubmitted).ToArray();
                foreach (var order in submits)
                {
                    _viewModels.Orders.Remove(order);
                }
                // Setting DialogResult closes the modal window, so ShowDialog returns true once
                // every order has been removed.
                if (_viewModels.Orders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// 移除当前行
        /// </summary>
        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var button = (Button)sender;
                var order = (EVLENOROrder)button.Tag;
                // Removing the last row closes the window with true, just as RemoveSubmit does.
                _viewModels.Orders.Remove(order);
                if (_viewModels.Orders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// 获取发件人地址
        /// </summary>
        private bool GetAddress()
        {
            // Reloads the sender address into the view model before reading its Error; a blank
            // error means the address is usable.
            _viewModels.GetAddress();
            var error = _viewModels.Address.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                return true;
            }
            // If the user agrees, ConfigAddress opens the sender setter and calls back into this
            // method, so the check repeats until the address is valid or the user answers no,
            // which returns false.
            return MessageBoxHelper.ConfirmYesNo(string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, error), this) && ConfigAddress();
        }

        private bool ConfigAddress()
        {
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // The login window's result is ignored here; the next submit checks login again.
            LoginWindow.ShowWindow();
        }

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            // Re-runs the address check after editing, so an address that is still invalid prompts
            // again.
            ConfigAddress();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }
        private void MatchCountry_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MatchCountry(true);
        }
        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (var order in _viewModels.Orders)
                {
                    order.Reset();
                }
            }
        }
        /// <summary>
        /// Closing without a DialogResult makes ShowDialog report false.
        /// </summary>
        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && GetAddress() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // Every order currently in the list goes to Submit as one array snapshot.
                ThreadProxy.Execute<EVLENOROrder[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback, null);
            }
        }
        private void PackageStyles_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            var tag = menu.Tag.ToString();
            foreach (var order in _viewModels.Orders)
            {
                // Assigns every order the first PackageStyles entry whose Value equals the menu
                // item's Tag text.
                order.PackageStyle = EVLENOROrder.PackageStyles.Where(s => s.Value == tag).First();
            }
        }
        private void BatteryFlags_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            var tag = menu.Tag.ToString();
            foreach (var order in _viewModels.Orders)
            {
                // Same lookup as for package styles, matched against BatteryFlags.
                order.BatteryFlag = EVLENOROrder.BatteryFlags.Where(s => s.Value == tag).First();
            }
        }
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the submenu item actually clicked; a Tag of Replace sets every
            // product Name to the entered text.
            var menu = (MenuItem)e.OriginalSource;
            if (menu.Tag.ToString() == "Replace")
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.Name = value;
                        }
                    }
                }
            }
            else
            {
                // Any other Tag opens FindAndReplace, whose Executed rewrites each existing name;
                // a cancelled dialog changes nothing.
                var window = new FindAndReplace() { Owner = this };
                var result = window.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.Name = window.Executed(product.Name);
                        }
                    }
                }
            }
        }
        private void DeclareCnNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Same two paths as the Name handler, applied to CnName.
            var menu = (MenuItem)e.OriginalSource;
            if (menu.Tag.ToString() == "Replace")
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.CnName = value;
                        }
                    }
                }
            }
            else
            {
                var window = new FindAndReplace() { Owner = this };
                var result = window.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.CnName = window.Executed(product.CnName);
                        }
                    }
                }
            }
        }
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)e.OriginalSource;
            // The Tag names the operation (Add, Subtract, Multiply, Divide or Replace) and also
            // picks the prompt title through Converter.
            var type = menu.Tag as string;
            var value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        // Uses the integer Calc; results below 1 are raised to 1, so a count of 3
                        // with Subtract 5 gives -2 and is stored as 1.
                        var piece = Calc(product.Count, value, type);
                        if (piece < 1)
                        {
                            product.Count = 1;
                        }
                        else
                        {
                            product.Count = piece;
                        }
                    }
                }
            }
        }
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)e.OriginalSource;
            var type = menu.Tag as string;
            var value = 0d;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclareWeightTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        // Weights go through the double Calc and are stored as computed, with no
                        // lower bound like the piece count's.
                        product.Weight = Calc(product.Weight, value, type);
                    }
                }
            }
        }
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)e.OriginalSource;
            var type = menu.Tag as string;
            var value = 0d;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        // Prices follow the same double Calc path as weights.
                        product.Amount = Calc(product.Amount, value, type);
                    }
                }
            }
        }
        /// <summary>
        /// Arithmetic results are rounded to disits decimal places, two by default; for example 10
        /// Divide 3 gives 3.33. Replace returns the entered value unrounded, and an unknown type
        /// leaves the source unchanged.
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
        /// Integer version for piece counts: Divide truncates, so 7 Divide 2 gives 3, and dividing
        /// by zero throws DivideByZeroException, which is caught so the count stays unchanged.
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
        /// Maps the operation tag to its localized title for the input prompt; an unknown tag gives
        /// null, which string.Format renders as empty.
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
    }
}
