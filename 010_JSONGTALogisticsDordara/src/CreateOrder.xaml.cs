/*
 * Runs a modal dialog where the user reviews, bulk-edits and submits a batch of orders held by a
 * view model. The static ShowDialog moves onto the UI thread if needed and returns the window's
 * dialog result. Click handlers either act on one order, taken from the clicked button's
 * DataContext, or loop over every order in _viewModels.Orders. Submits go through ThreadProxy and
 * report to DefaultCallback, which can prune submitted orders. The dialog closes with a true
 * result once the order list is empty. Numeric bulk edits share Converter for the prompt title and
 * Calc for the arithmetic, both keyed by the menu item's Tag string.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.Dordara.Properties;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace JSON.GTA.Logistics.Dordara
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// Built once in the constructor and shared by every handler; its Orders collection is the
        /// list the handlers read, edit and remove from.
        /// </summary>
        private ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            this.InitializeComponent();
            // The same instance becomes the DataContext for the XAML bindings and is kept in
            // _viewModels for the code-behind, so both always see the same orders.
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        /// <summary>
        /// Returns true only when the window closes with DialogResult true; closing it any other
        /// way gives null, which becomes false.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                var window = new CreateOrder(datas, type);
                return window.ShowDialog() ?? false;
            }
            else
            {
                // Off the UI thread this calls itself again through the dispatcher with the same
                // arguments, so the window is always built on the UI thread and the boolean result
                // is passed back to the caller.
                return (Boolean)Application.Current.Dispatcher.Invoke((Delegate)new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, Boolean>(CreateOrder.ShowDialog), datas, type);
            }
        }

        #region IClickEvent

        private void SubmitSingle_Click(Object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // The clicked row's order is the button's DataContext; it is submitted through
                // ThreadProxy, and DefaultCallback receives the outcome.
                ThreadProxy.Execute((DordaraOrder q) => _viewModels.Submit(q), (DordaraOrder)((Button)sender).DataContext, DefaultCallback, null);
            }
        }

        /// <summary>
        /// Expects the callback Result to be a boxed Boolean; only true leads on to the prompt for
        /// removing submitted orders.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj) { if ((Boolean)obj.Result) { RemoveSubmit(); } }

        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first, because removing items from Orders while
                // enumerating it directly would throw.
                var datas = _viewModels.Orders.Where(o => o.IsSubmitted).ToArray();
                foreach (var item in datas)
                {
                    _viewModels.Orders.Remove(item);
                }

                // Once nothing is left to work on, setting DialogResult closes the modal window
                // and makes ShowDialog return true.
                if (_viewModels.Orders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        private void ResetSingle_Click(Object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                var data = (DordaraOrder)((Button)sender).DataContext;
                data.Reset();
            }
        }

        private void RemoveSingle_Click(Object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                var data = (DordaraOrder)((Button)sender).DataContext;
                // Removes the order from the dialog's list only; as in RemoveSubmit, the window
                // closes with true when the list becomes empty.
                _viewModels.Orders.Remove(data);

                if (_viewModels.Orders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        private void SetAccount_Click(Object sender, RoutedEventArgs e) { InputClientAccount.ShowWindow(); }

        /// <summary>
        /// The mapping logic lives entirely in the view model.
        /// </summary>
        private void MappingWays_Click(Object sender, RoutedEventArgs e) { _viewModels.MappingWays(); }

        private void ResetAll_Click(Object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (var data in _viewModels.Orders)
                {
                    data.Reset();
                }
            }
        }

        private void SubmitAll_Click(Object sender, RoutedEventArgs e)
        {
            // Submitting all orders first requires a successful login check; otherwise the handler
            // does nothing.
            if (!Helper.ValidationLogin()) { return; }

            if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // Passes a snapshot array, so changes to Orders while the submit runs do not
                // affect which orders are sent.
                ThreadProxy.Execute((DordaraOrder[] q) => _viewModels.Submit(q), _viewModels.Orders.ToArray(), DefaultCallback, null);
            }
        }

        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)e.OriginalSource;
            // The menu item's Tag picks the mode: "Replace" sets one typed value on every product,
            // and any other tag opens a find-and-replace window whose Executed method rewrites
            // each existing value.
            if (menuItem.Tag.ToString() == "Replace")
            {
                var value = String.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (var itemOrder in _viewModels.Orders)
                    {
                        foreach (var itemProduct in itemOrder.ContainProduct)
                        {
                            itemProduct.CustomsTitleEn = value;
                        }
                    }
                }
            }
            else
            {
                var window = new JSON.GTA.ControlLibrary.FindAndReplace();
                window.Owner = this;
                if (window.ShowDialog() ?? false)
                {
                    foreach (var itemOrder in _viewModels.Orders)
                    {
                        foreach (var itemProduct in itemOrder.ContainProduct)
                        {
                            // Runs over every product of every order, so one find-and-replace
                            // edits the whole batch.
                            itemProduct.CustomsTitleEn = window.Executed(itemProduct.CustomsTitleEn);
                        }
                    }
                }
            }
        }

        private void DeclareNameSetAsCN_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)e.OriginalSource;
            if (menuItem.Tag.ToString() == "Replace")
            {
                var value = String.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref value))
                {
                    foreach (var itemOrder in _viewModels.Orders)
                    {
                        foreach (var itemProduct in itemOrder.ContainProduct)
                        {
                            itemProduct.CustomsTitleCn = value;
                        }
                    }
                }
            }
            else
            {
                var window = new JSON.GTA.ControlLibrary.FindAndReplace();
                window.Owner = this;
                if (window.ShowDialog() ?? false)
                {
                    foreach (var itemOrder in _viewModels.Orders)
                    {
                        foreach (var itemProduct in itemOrder.ContainProduct)
                        {
                            // Same as the English-name handler, but for the Chinese customs title.
                            itemProduct.CustomsTitleCn = window.Executed(itemProduct.CustomsTitleCn);
                        }
                    }
                }
            }
        }

        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as String;
            // The prompt starts at 0; the number the user enters is applied through Calc to each
            // product's DeclareValue.
            var value = Double.Parse("0");
            if (InputDialog.ShowInputDialog(String.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref value))
            {
                foreach (var itemOrder in _viewModels.Orders)
                {
                    foreach (var itemProduct in itemOrder.ContainProduct)
                    {
                        // For example, with Tag "Multiply", an entered 1.5 and a DeclareValue of
                        // 3.33, Calc rounds 4.995 to two digits.
                        itemProduct.DeclareValue = Calc(itemProduct.DeclareValue, value, type);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the operation tag into a localized word for the prompt title; an unknown tag gives
        /// null, which String.Format inserts as empty text.
        /// </summary>
        private string Converter(String type)
        {
            switch (type)
            {
                case "Add":         return Properties.Resources.AddTitle;
                case "Subtract":    return Properties.Resources.SubtractTitle;
                case "Multiply":    return Properties.Resources.MultiplyTitle;
                case "Divide":      return Properties.Resources.DivideTitle;
                case "Replace":     return Properties.Resources.ReplaceTitle;
                default: break;
            }
            return null;
        }

        /// <summary>
        /// Applies an operation to a value and rounds to disits decimals (default 2); for example
        /// Add with source 10.456 and value 2 gives 12.46. An unknown type leaves the source
        /// unchanged.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add": return Math.Round(source + value, disits);
                case "Subtract": return Math.Round(source - value, disits);
                case "Multiply": return Math.Round(source * value, disits);
                // Dividing by zero returns the source unchanged rather than producing infinity.
                case "Divide": if (value == 0) { return source; } try { return Math.Round(source / value, disits); } catch { return source; }
                // Replace returns the typed value without rounding.
                case "Replace": return value;
                default: break;
            }
            return source;
        }

        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as String;
            var value = Double.Parse("0");
            if (InputDialog.ShowInputDialog(String.Format(Properties.Resources.DeclareWeightTitleFormat, Converter(type)), ref value))
            {
                foreach (var itemOrder in _viewModels.Orders)
                {
                    // Unlike the price edit, this applies at order level to Wt, not to each
                    // product.
                    itemOrder.Wt = Calc(itemOrder.Wt, value, type);
                }
            }
        }

        private void DeclareRemarkSetAsCN_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)e.OriginalSource;
            if (menuItem.Tag.ToString() == "Replace")
            {
                var value = String.Empty;
                // Replace mode overwrites the Remark of every order; the other mode edits each
                // remark through find-and-replace.
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareRemarkTitle, ref value))
                {
                    foreach (var itemOrder in _viewModels.Orders)
                    {
                        itemOrder.Remark = value;
                    }
                }
            }
            else
            {
                var window = new JSON.GTA.ControlLibrary.FindAndReplace();
                window.Owner = this;
                if (window.ShowDialog() ?? false)
                {
                    foreach (var itemOrder in _viewModels.Orders)
                    {
                        itemOrder.Remark = window.Executed(itemOrder.Remark);
                    }
                }
            }
        }

        private void Eixt_Click(Object sender, RoutedEventArgs e) { this.Close(); }

        private void IsReturns_Click(Object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            var data = menu.Tag as String;
            foreach (var order in _viewModels.Orders)
            {
                // Matches the menu Tag against the view model's IsReturns values; if no value
                // matches, every order gets null.
                order.IsRetrun = _viewModels.IsReturns.FirstOrDefault(s => s.Value == data);
            }
        }
        #endregion 
    }
}
