/*
 * Window that shows a batch of logistics orders as editable SunyouOrder rows for submission to the
 * carrier. Button handlers confirm with the user, then either call into the view model or change
 * rows in place. Submissions run on a background thread through ThreadProxy, and when the call
 * reports success the user can drop the submitted rows. Menu commands apply one arithmetic change,
 * or a replacement, to the weight, declared value, product name or piece count of every order.
 * Whenever the list becomes empty, the window closes with a true dialog result.
 */
namespace JSON.GTA.Logistics.Sunyou
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Logistics.Sunyou.Properties;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 生成物流单
    /// see:http://api.sunyou.hk/v2
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// View model bound as the DataContext; every handler reads and changes its Orders
        /// collection.
        /// </summary>
        private ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        /// <summary>
        /// As in LoginWindow.ShowWindow, calls from other threads are marshalled to the UI thread
        /// through the dispatcher and wait for the dialog's result.
        /// </summary>
        internal static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread()) return new CreateOrder(datas, type).ShowDialog() == true;
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        /// <summary>
        /// The clicked button's Tag carries its SunyouOrder row. The account check runs before the
        /// confirmation, so nothing is submitted if no key is stored and the login dialog is
        /// cancelled.
        /// </summary>
        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                var item = (SunyouOrder)((Button)sender).Tag;
                ThreadProxy.Execute(_viewModels.Submit, item, DefaultCallback);
            }
        }

        /// <summary>
        /// The background result is cast to bool, so Submit must return a boolean; only true offers
        /// to remove the submitted rows.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result)
            {
                RemoveSubmit();
            }
        }

        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first, because removing items from the collection while
                // enumerating it directly would throw.
                foreach (var order in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(order);
                }
                // Closing with a true result here makes ShowDialog return true to the caller.
                if (_viewModels.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                var item = (SunyouOrder)((Button)sender).Tag;
                // Only this row reverts to its source order; other rows keep their edits.
                item.reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var item = (SunyouOrder)((Button)sender).Tag;
                _viewModels.Orders.Remove(item);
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

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (var item in _viewModels.Orders)
                {
                    item.reset();
                }
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                // Passes a snapshot array of all rows, so later changes to the list do not change
                // which orders this submit sends.
                ThreadProxy.Execute(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag names the operation: Add, Subtract, Multiply, Divide or Replace.
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            var weight = 0d;
            // Nothing changes if the input dialog is cancelled. With Add and an input of 0.5, a
            // weight of 1.25 becomes 1.75.
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclareWeightTitleFormat, Converter(type)), ref weight))
            {
                foreach (var order in _viewModels.Orders)
                {
                    order.Weight = Calc(order.Weight, weight, type);
                }
            }
        }

        /// <summary>
        /// Maps an operation name to its localized title for the dialog prompt; an unknown name
        /// gives null.
        /// </summary>
        private string Converter(string type)
        {
            switch (type)
            {
                case "Add": return Properties.Resources.AddTitle;
                case "Subtract": return Properties.Resources.SubtractTitle;
                case "Multiply": return Properties.Resources.MultiplyTitle;
                case "Divide": return Properties.Resources.DivideTitle;
                case "Replace": return Properties.Resources.ReplaceTitle;
            }
            return null;
        }

        /// <summary>
        /// Applies the operation to a double and rounds to disits decimal places; for example,
        /// Divide with 10 by 3 gives 3.33. Division by zero and any unknown type keep the source
        /// value, and Replace returns the input without rounding.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add": return Math.Round(source + value, disits);
                case "Subtract": return Math.Round(source - value, disits);
                case "Multiply": return Math.Round(source * value, disits);
                case "Divide":
                    if (value == 0) return source;
                    try
                    {
                        return Math.Round(source / value, disits);
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace": return value;
            }
            return source;
        }

        /// <summary>
        /// Integer form used for piece counts. Divide truncates toward zero, so 7 by 2 gives 3, and
        /// dividing by zero is caught and keeps the source.
        /// </summary>
        private int Calc(int source, int value, string type)
        {
            switch (type)
            {
                case "Add": return source + value;
                case "Subtract": return source - value;
                case "Multiply": return source * value;
                case "Divide":
                    try
                    {
                        return source / value;
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace": return value;
            }
            return source;
        }

        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            var price = 0d;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter((type))), ref price))
            {
                foreach (var order in _viewModels.Orders)
                {
                    order.DecValue = Calc(order.DecValue, price, type);
                }
            }
        }

        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Replace sets every product name of every order to one entered string. Any other Tag
            // opens the find-and-replace dialog and passes each name through its Executed result.
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                var name = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref name))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.Name = name;
                        }
                    }
                }
            }
            else
            {
                var fr = new FindAndReplace() { Owner = this };
                if (fr.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.Name = fr.Executed(product.Name);
                        }
                    }
                }
            }
        }

        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            var pieces = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter((type))), ref pieces))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProduct)
                    {
                        var count = Calc(product.Count, pieces, type);
                        // Counts below 1 are raised to 1, so a product always keeps at least one
                        // piece; subtracting 5 from 3 gives -2, which is stored as 1.
                        if (count < 1) product.Count = 1;
                        else product.Count = count;
                    }
                }
            }
        }
    }
}
