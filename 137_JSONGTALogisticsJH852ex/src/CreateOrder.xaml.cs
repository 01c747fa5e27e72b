/*
 * Lets the user review and bulk-edit a batch of carrier orders before submitting them. The window
 * closes with a true result once every order has been submitted or removed. The constructor wraps
 * the incoming orders in a ViewModels instance, and every handler works on that instance's Orders
 * collection. Context-menu handlers read an operation tag from the clicked item, ask for a number,
 * and apply Calc to each order or product. Submission checks login first, then a valid sender
 * address, then asks for confirmation. It runs Submit through ThreadProxy, whose callback removes
 * the orders that were submitted.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.JH852ex.Properties;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.JH852ex
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// The same instance becomes the DataContext, so it is both the XAML binding source and the
        /// handlers' way to reach the orders without casting.
        /// </summary>
        private ViewModels _viewModels;

        /// <summary>
        /// 标准的构造函数
        /// </summary>
        /// <param name="datas">需要添加到物流帮手的快件数据</param>
        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            // The order list and ShopType are passed straight to ViewModels; this window does no
            // filtering of its own.
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        #region 事件处理

        #region ContextMenu

        /// <summary>
        /// Applies one arithmetic operation to the package weight of every order. The tag comes
        /// from e.OriginalSource, which is the item actually clicked, so one handler serves several
        /// submenu entries that differ only in their Tag. The prompt starts at 0.0, and cancelling
        /// the dialog changes nothing.
        /// </summary>
        private void DeclareSumWeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            var tag = ((MenuItem)e.OriginalSource).Tag as string;
            //Add,Subtract,Multiply,Divide,Replace
            var value = 0.0;
            // Converter turns the tag into a localized verb for the prompt title. An unknown tag
            // gives null, which String.Format renders as an empty string.
            if (InputDialog.ShowInputDialog(String.Format(Properties.Resources.DeclareSumWeightTitleFormat, Converter(tag)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    order.Package_weight = Calc(order.Package_weight, value, tag);
                }
            }
        }

        /// <summary>
        /// Double version. Each arithmetic result is rounded to disits decimal places: 1.234
        /// Multiply 2 gives 2.468, which rounds to 2.47. Replace returns the entered value
        /// unrounded, and an unrecognized tag leaves source unchanged.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add":
                    return Math.Round((source + value), disits);

                case "Subtract":
                    return Math.Round((source - value), disits);

                case "Multiply":
                    return Math.Round((source * value), disits);

                case "Divide":
                    // Dividing a double by zero yields infinity instead of throwing, so this check
                    // is what keeps the value unchanged when the user enters 0.
                    if (value == 0)
                    {
                        return source;
                    }
                    try
                    {
                        return Math.Round((source / value), disits);
                    }
                    catch
                    {
                        return source;
                    }

                case "Replace":
                    return value;
            }

            return source;
        }

        /// <summary>
        /// Maps an operation tag to its localized title for dialog prompts. The switch lists the
        /// same five tags that both Calc overloads handle.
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
            }

            return null;
        }

        /// <summary>
        /// Same pattern as the weight handler, but it works on each product's declared quantity and
        /// uses the integer prompt and the integer Calc overload.
        /// </summary>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            var tag = ((MenuItem)e.OriginalSource).Tag as string;//Add,Subtract,Multiply,Divide,Replace

            var value = 0;
            if (InputDialog.ShowInputDialog(String.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(tag)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProducts)
                    {
                        var count = Calc(product.DeclareQuantity, value, tag);
                        // Quantities are kept at 1 or more. 3 Subtract 5 gives -2, which is stored
                        // as 1, and 1 Divide 2 gives 0, which also becomes 1.
                        if (count < 1) product.DeclareQuantity = 1;
                        else product.DeclareQuantity = count;
                    }
                }
            }
        }

        /// <summary>
        /// Integer version, with no rounding. Divide truncates toward zero, so 5 / 2 gives 2.
        /// Unknown tags return source.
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
                    // Integer division by zero throws DivideByZeroException; the catch turns that
                    // into returning the quantity unchanged.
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
            }

            return source;
        }

        /// <summary>
        /// Applies the chosen operation to every product's declared weight; Calc rounds the result
        /// to two decimals.
        /// </summary>
        private void DeclareWeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            var tag = ((MenuItem)e.OriginalSource).Tag as string;//Add,Subtract,Multiply,Divide,Replace

            var value = 0.0;
            if (InputDialog.ShowInputDialog(String.Format(Properties.Resources.DeclareWeightTitleFormat, Converter(tag)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProducts)
                    {
                        product.DeclareWeight = Calc(product.DeclareWeight, value, tag);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the header of the menu item the handler is attached to as the unit text. Each
        /// product's own Units list is searched for it, so a header not found there sets Unit to
        /// null.
        /// </summary>
        private void Units_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            var unit = menuItem.Header.ToString();
            foreach (var order in _viewModels.Orders)
            {
                foreach (var product in order.ContainProducts)
                {
                    product.Unit = product.Units.FirstOrDefault(s => s == unit);
                }
            }
        }

        /// <summary>
        /// Applies the chosen operation to every product's declared price; Calc rounds the result
        /// to two decimals.
        /// </summary>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var tag = ((MenuItem)e.OriginalSource).Tag as string;//Add,Subtract,Multiply,Divide,Replace

            var value = 0.0;
            if (InputDialog.ShowInputDialog(String.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(tag)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.ContainProducts)
                    {
                        product.DeclarePrice = Calc(product.DeclarePrice, value, tag);
                    }
                }
            }
        }

        /// <summary>
        /// Only the English declared name is edited here. Replace overwrites it with one typed text
        /// for every product. Any other tag opens a find-and-replace dialog and passes each name
        /// through its Executed method.
        /// </summary>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            var tag = ((MenuItem)e.OriginalSource).Tag as string;//Add,Subtract,Multiply,Divide,Replace
            if (tag == "Replace")
            {
                var name = String.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref name))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProducts)
                        {
                            product.DeclareNameEn = name;
                        }
                    }
                }
            }
            else
            {
                var f = new FindAndReplace();
                // Setting Owner keeps the dialog above this window while it is shown.
                f.Owner = this;
                if (f.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProducts)
                        {
                            product.DeclareNameEn = f.Executed(product.DeclareNameEn);
                        }
                    }
                }
            }
        }

        #endregion ContextMenu

        #region TopMenu

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow.ShowWindow();
        }

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            // The return value of ConfigAddress is ignored here; the call only opens the sender
            // settings and rechecks them.
            ConfigAddress();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            // Reset reloads each order's fields from its source data, discarding edits made in
            // this window.
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                foreach (var order in _viewModels.Orders)
                {
                    order.Reset();
                }
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            // The && chain short-circuits: the address check runs only after login validation
            // passes, and the confirmation runs only after the address is valid. ToArray hands
            // Submit a snapshot, so orders removed later do not change what is being submitted.
            if (Helper.ValidationLogin() && GetAddress() && MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                ThreadProxy.Execute<JH852exOrder[], bool>(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
            }
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog report false.
            this.Close();
        }

        #endregion TopMenu

        #region OrderItem

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin() && GetAddress() && MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // Each row's button carries its order in Tag, which tells this handler which order
                // to submit.
                var order = (JH852exOrder)((Button)sender).Tag;
                ThreadProxy.Execute<JH852exOrder, bool>(_viewModels.Submit, order, DefaultCallback);
            }
        }

        /// <summary>
        /// Runs when Submit finishes. Result is cast to bool, so Submit must return a boolean. Only
        /// a true result offers to remove the submitted orders.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)obj.Result)
            {
                RemoveSubmit();
            }
        }

        /// <summary>
        /// 移除提交后的订单
        /// </summary>
        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first, because removing items from the collection while
                // enumerating a query over it would throw.
                foreach (var removeOrder in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                {
                    _viewModels.Orders.Remove(removeOrder);
                }
                if (_viewModels.Orders.Count == 0)
                {
                    // Setting DialogResult closes the modal window and makes ShowDialog return
                    // true once no orders remain.
                    this.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Loads the sender address through the view model and returns true if it has no validation
        /// error. Otherwise the user is asked whether to configure it: declining returns false, and
        /// accepting opens the settings and checks again. GetAddress and ConfigAddress call each
        /// other, so this repeats until the address is valid or the user says no.
        /// </summary>
        private bool GetAddress()
        {
            _viewModels.GetAddress();
            var error = _viewModels.Address.Error;
            if (String.IsNullOrWhiteSpace(error)) return true;
            return MessageBoxHelper.ConfirmYesNo(String.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, error), this) && ConfigAddress();
        }

        private bool ConfigAddress()
        {
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                var order = (JH852exOrder)((Button)sender).Tag;
                order.Reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var order = (JH852exOrder)((Button)sender).Tag;
                // Removing the last order this way also closes the window with a true result.
                _viewModels.Orders.Remove(order);
                if (_viewModels.Orders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }


        #endregion OrderItem

        #endregion 事件处理

        #region 外部调用

        /// <summary>
        /// 显示为模式窗口
        /// </summary>
        /// <param name="datas">需要匹配的快件</param>
        /// <returns>返回是否保存了匹配结果</returns>
        internal static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // WPF windows must be created on the UI thread. From any other thread,
            // Dispatcher.Invoke runs this same method on the UI thread and blocks until it
            // returns.
            if (Application.Current.IsUIThread())
            {
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            else
            {
                // Invoke returns object, hence the cast back to bool.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(CreateOrder.ShowDialog), datas, type);
            }
        }

        #endregion 外部调用
    }
}
