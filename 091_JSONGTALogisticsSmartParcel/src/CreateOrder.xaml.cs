/*
 * Code-behind for a dialog where the user reviews, bulk-edits and submits a batch of parcel
 * orders. The constructor wraps the incoming orders in a ViewModels instance; that instance is the
 * data context, and every handler edits it through its Orders collection. Row buttons carry their
 * order in Tag, and menu handlers apply one value, an arithmetic change or a find-and-replace to
 * every order or every product line. Submission goes through ThreadProxy.Execute, and its callback
 * offers to drop the submitted orders. Once the list is empty the dialog closes with a true
 * result, which the static ShowDialog passes back to its caller.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.SmartParcel
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// The one view model for this window; it is also the DataContext, so edits made here show
        /// up in the bindings.
        /// </summary>
        private ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            // Assigning the same instance to both the field and DataContext keeps the handlers and
            // the XAML bindings working on one shared Orders collection.
            DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        /// <summary>
        /// Returns true only when the dialog ends with DialogResult true, which happens when every
        /// order has been removed. Closing the window any other way gives null, which compares as
        /// false.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                return new CreateOrder(datas, type).ShowDialog() == true;
            }
            // Off the UI thread, the call is re-dispatched to this same method through
            // Dispatcher.Invoke so the window is built on the UI thread. The boxed bool it returns
            // is then unboxed.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), new object[] { datas, type });
        }

        /// <summary>
        /// Per-row submit: the user must pass Helper.ValidationLogin and then confirm before
        /// anything is sent.
        /// </summary>
        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin())
            {
                if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
                {
                    // The row's button carries its SmartParcelOrders item in Tag, so the clicked
                    // order is read from the sender rather than from the selection.
                    var data = (SmartParcelOrders)((Button)sender).Tag;
                    // Hands the view model's Submit and the single order to ThreadProxy.Execute,
                    // with DefaultCallback as the completion handler.
                    ThreadProxy.Execute(_viewModels.Submit, data, DefaultCallback, null);
                }
            }
        }

        /// <summary>
        /// Completion handler shared by single and bulk submit; obj.Result is treated as the bool
        /// returned by Submit.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if ((bool)(object)obj.Result)
            {
                // Only a true result leads to the prompt for removing submitted orders.
                RemoveSubmit();
            }
        }

        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray takes a snapshot first, because removing items from Orders while
                // enumerating it directly would throw InvalidOperationException.
                var submitteds = _viewModels.Orders.Where(o => o.IsSubmitted).ToArray();
                foreach (var submitted in submitteds)
                {
                    _viewModels.Orders.Remove(submitted);
                }
                // When nothing is left, setting DialogResult closes the modal window and makes the
                // static ShowDialog return true.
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
                var data = (SmartParcelOrders)((Button)sender).Tag;
                // Reset is applied to the one order carried in the button's Tag; the other rows
                // are untouched.
                data.Reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var data = (SmartParcelOrders)((Button)sender).Tag;
                _viewModels.Orders.Remove(data);
                // Removing the last row ends the dialog with a true result, the same as clearing
                // it by submission.
                if (_viewModels.Orders.Count == 0)
                {
                    DialogResult = true;
                }
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // Opens the login window so credentials can be set before Helper.ValidationLogin is
            // checked on submit.
            LoginWindow.ShowWindow();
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

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (Helper.ValidationLogin())
            {
                if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
                {
                    // Passes a snapshot array of all orders, so later changes to Orders do not
                    // alter what is submitted.
                    ThreadProxy.Execute(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback, null);
                }
            }
        }


        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Applies the packing option whose Value equals the menu item's Tag to every order. First
        /// throws if no option matches the tag.
        /// </summary>
        private void BatterPackings_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var value = item.Tag as string;
            foreach (var order in _viewModels.Orders)
            {
                order.BatterPacking = _viewModels.BatterPackings.Where(p => p.Value == value).Select(s => s).First();
            }
        }

        /// <summary>
        /// Same pattern as packing: one battery-type option, chosen by the menu item's Tag, is
        /// assigned to all orders.
        /// </summary>
        private void BatteryTypes_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var value = item.Tag as string;
            foreach (var order in _viewModels.Orders)
            {
                order.BatteryType = _viewModels.BatteryTypes.Where(p => p.Value == value).Select(s => s).First();
            }
        }

        /// <summary>
        /// Sets the invoice currency on all orders to the entry in IncoiceCurrencies whose Value
        /// equals the clicked item's Tag.
        /// </summary>
        private void IncoiceCurrencies_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var value = item.Tag as string;
            foreach (var order in _viewModels.Orders)
            {
                order.InvoiceCurrency = _viewModels.IncoiceCurrencies.Where(p => p.Value == value).Select(s => s).First();
            }
        }

        private void DangerousGoods_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var value = item.Tag as string;
            foreach (var order in _viewModels.Orders)
            {
                // The matching entry's Value string is parsed with bool.Parse, so it must read
                // "True" or "False" (case-insensitive); otherwise FormatException is thrown.
                order.DangerousGoods = bool.Parse(_viewModels.DangerousGoods.Where(p => p.Value == value).Select(s => s).First().Value);
            }
        }

        private void FacilitySetAs_Click(object sender, RoutedEventArgs e)
        {
            // Reads Tag from OriginalSource, the item that actually raised the click, so one
            // handler can serve several sub-items. "Replace" overwrites the value; any other tag
            // opens find-and-replace.
            var tag = ((MenuItem)e.OriginalSource).Tag;
            if (tag.ToString() == "Replace")
            {
                var value = string.Empty;
                // The prompt starts from an empty string. If it is cancelled nothing changes; if
                // it is accepted, every order gets the same facility, even an empty one.
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareFacilitySetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        order.Facility = value;
                    }
                }
            }
            else
            {
                var win = new FindAndReplace { Owner = this };
                if (win.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        // win.Executed maps each order's current facility to its replaced text;
                        // the mapping is applied order by order.
                        order.Facility = win.Executed(order.Facility);
                    }
                }
                
            }
        }

        private void InstructionSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Same Replace / find-and-replace split as the facility handler, but applied to each
            // order's Instruction.
            var tag = ((MenuItem)e.OriginalSource).Tag;
            if (tag.ToString() == "Replace")
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareInstructionSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        order.Instruction = value;
                    }
                }
            }
            else
            {
                var win = new FindAndReplace { Owner = this };
                if (win.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        order.Instruction = win.Executed(order.Instruction);
                    }
                }
            }
        }

        /// <summary>
        /// Works at product level: every line of every order gets the new or replaced InvoiceTitle.
        /// </summary>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            var tag = ((MenuItem)e.OriginalSource).Tag;
            if (tag.ToString() == "Replace")
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.OrderProduct)
                        {
                            product.InvoiceTitle = value;
                        }
                    }
                }
            }
            else
            {
                var win = new FindAndReplace() { Owner = this };
                if (win.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.OrderProduct)
                        {
                            product.InvoiceTitle = win.Executed(product.InvoiceTitle);
                        }
                    }
                }
              
            }
        }

        /// <summary>
        /// Uses the same prompt title as the declared-name handler but writes to each product's Sku
        /// instead of InvoiceTitle.
        /// </summary>
        private void DeclareNameCNSetAs_Click(object sender, RoutedEventArgs e)
        {
            var tag = ((MenuItem)e.OriginalSource).Tag;
            if (tag.ToString() == "Replace")
            {
                var value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.OrderProduct)
                        {
                            product.Sku = value;
                        }
                    }
                }
            }
            else
            {
                var win = new FindAndReplace { Owner = this };
                if (win.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach(var product in order.OrderProduct)
                        {
                            product.Sku = win.Executed(product.Sku);
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// The menu Tag names the operation (Add, Subtract, Multiply, Divide or Replace). Converter
        /// turns it into a label for the prompt, and Calc applies it to each product's declared
        /// amount.
        /// </summary>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = (((MenuItem)e.OriginalSource).Tag as string);
            var value = 0.0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.OrderProduct)
                    {
                        // Reads the current amount through .Value, so every product must already
                        // hold an amount for the change to apply.
                        product.InvoiceAmount = Calc(product.InvoiceAmount.Value, value, type);
                    }
                }
            }
        }
         
        /// <summary>
        /// Same flow as the price handler, applied to each product's InvoiceWeight.
        /// </summary>
        private void DeclareWeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = (((MenuItem)e.OriginalSource).Tag as string);
            var value = 0.0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclareWeightTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.OrderProduct)
                    {
                        product.InvoiceWeight = Calc(product.InvoiceWeight.Value, value, type);
                    }
                }
            }
        }

        /// <summary>
        /// Maps an operation tag to its display label for the prompt text. Unknown tags give null,
        /// which string.Format renders as empty.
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

        /// <summary>
        /// Applies the named operation and rounds to disits decimals, two by default. For example,
        /// 10 Divide 3 gives 3.333…, which rounds to 3.33, and 10 Multiply 1.5 gives 15.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add":
                    return System.Math.Round(source + value, disits);
                case "Subtract":
                    return System.Math.Round(source - value, disits);
                case "Multiply":
                    return System.Math.Round(source * value, disits);
                case "Divide":
                    // A zero divisor leaves the value unchanged (10 Divide 0 stays 10) rather than
                    // producing an infinity.
                    if (value == 0)
                    {
                        return source;
                    }
                    try
                    {
                        return System.Math.Round(source / value, disits);
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    // Replace returns the entered value as is, without rounding.
                    return value;
                default:
                    // An unrecognised tag leaves the value as it was.
                    return source;
            }
        }

        /// <summary>
        /// Integer version of Calc with no rounding; used for piece counts.
        /// </summary>
        private int CalcInt(int source, int value, string type)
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
                        // Integer division truncates, so 7 Divide 2 gives 3. Dividing by zero
                        // throws DivideByZeroException, which the catch turns into returning the
                        // original count.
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

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            // The bool result of ConfigAddress is not needed here; the dialog itself updates the
            // sender address.
            ConfigAddress();
        }

        /// <summary>
        /// Shows the sender settings dialog and then re-reads and checks the address. Together with
        /// GetAddress this repeats until the address is valid or the user declines.
        /// </summary>
        private bool ConfigAddress()
        {
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        private bool GetAddress()
        {
            // Reloads the sender address into the view model before its Error text is read.
            _viewModels.GetAddress();
            var error = _viewModels.SenderAddress.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                return true;
            }

            // Because && short-circuits, the settings dialog reopens only when the user answers
            // Yes. Answering No returns false while the address is still invalid.
            return MessageBoxHelper.ConfirmYesNo(string.Format("发件人信息有误{0}", error), this) && ConfigAddress();
        }

        /// <summary>
        /// Sets the same customs code on every product line of every order; a cancelled prompt
        /// changes nothing.
        /// </summary>
        private void HsCodeSetAs_Click(object sender, RoutedEventArgs e)
        {
            var value = string.Empty;
            if (InputDialog.ShowInputDialog("统一设置海关编码为:", ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.OrderProduct)
                    {
                        product.HsCode = value;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the entered merchant code into Sku_Code on every product line.
        /// </summary>
        private void StroeCodeSetAs_Click(object sender, RoutedEventArgs e)
        {
            var value = string.Empty;
            if (InputDialog.ShowInputDialog("统一设置商家编码为:", ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.OrderProduct)
                    {
                        product.Sku_Code = value;
                    }
                }
            }
        }

        /// <summary>
        /// The menu Tag picks the operation, and CalcInt applies it to each product's InvoicePcs.
        /// </summary>
        private void DeclareNumSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = (((MenuItem)e.OriginalSource).Tag as string);
            var value = 0;
            if (InputDialog.ShowInputDialog(string.Format("统一设置数量为：", Converter(type)), ref value))
            {
                foreach (var order in _viewModels.Orders)
                {
                    foreach (var product in order.OrderProduct)
                    {
                        product.InvoicePcs = CalcInt(product.InvoicePcs, value, type);
                    }
                }
            }
        }

        /// <summary>
        /// The clicked item's Tag selects which GST field to fill: vendorid, gstexemptioncode or
        /// abnnumber. Any other tag does nothing.
        /// </summary>
        private void AustraliaGST_Click(object sender, RoutedEventArgs e)
        {
            var value = string.Empty;
            var MyItems = (MenuItem)e.OriginalSource;
            if (MyItems.Tag.ToString()=="vendorid")
            {
                
                if (InputDialog.ShowInputDialog("统一设置澳洲GST供应商ID:", ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        // The same supplier ID is written onto every order.
                        order.Vendorid = value;
                    }
                }
            }

            else if(MyItems.Tag.ToString() == "gstexemptioncode")
            {
                if (InputDialog.ShowInputDialog("统一设置澳洲GST免税码为:", ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        // The exemption code is applied to all orders at once.
                        order.Gstexemptioncode = value;
                    }
                }
            }

            else if(MyItems.Tag.ToString()== "abnnumber")
            {
                if (InputDialog.ShowInputDialog("统一设置澳洲GST澳洲生意注册号码为:", ref value))
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        // The business registration number entered once is copied to every order.
                        order.Abnnumber = value;
                    }
                }
            }

        }
    }
}
