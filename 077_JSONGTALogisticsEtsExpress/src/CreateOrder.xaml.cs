/*
 * Runs a modal window for reviewing and submitting a batch of express orders for one shop type,
 * built over a ViewModels instance that holds the Orders collection and the option lists the view
 * binds to. Row buttons carry their order in Tag and submit, reset or remove it, while toolbar
 * menu items apply one value or arithmetic change to every order or every contained product.
 * Submission first needs a valid sender address and a passing login check, then hands work to
 * ThreadProxy, whose callback offers to drop submitted orders. Once Orders becomes empty the
 * window sets DialogResult to true, which closes it and makes ShowDialog return true.
 */
using JSON.GTA.Logistics.EtsExpress.Properties;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.EtsExpress
{
    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor and also used as the DataContext, so every handler reads
        /// and changes the bound orders through it.
        /// </summary>
        private ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            this.DataContext = _viewModels = new ViewModels(this, datas, type);
        }

        /// <summary>
        /// 显示窗口，必须通过此方法来显示
        /// </summary>
        /// <param name="datas">数据源</param>
        /// <returns>是否显示成功</returns>
        internal static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Windows must be created on the UI thread; from any other thread the call re-enters
            // this same method through Dispatcher.Invoke, which runs it on the UI thread and
            // blocks until the dialog closes, then unboxes the bool. Closing without DialogResult
            // true gives false.
            if (Application.Current.IsUIThread())
                return new CreateOrder(datas, type).ShowDialog() == true;
            else
                return (bool)Application.Current.Dispatcher.Invoke((Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>)ShowDialog, datas, type);
        }

        #region Single

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order and short-circuit: sender address first (possibly opening
            // the address editor), then login, then a confirmation; only when all pass is the
            // row's order submitted.
            if (GetAddress())
                if (Helper.ValidationLogin())
                    if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
                    {
                        var model = (EtsExpresOrder)((Button)sender).Tag;
                        ThreadProxy.Execute(_viewModels.Submit, model, DefaultCallback);
                    }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // Result is unboxed to bool, so the submit work must yield a bool; on true the user is
            // offered removal of submitted rows, on false nothing changes.
            if ((bool)obj.Result)
                RemoveSubmit();
        }

        private bool ConfigAddress()
        {
            // Opens the sender editor modally, then re-validates; since GetAddress can lead back
            // here, the prompt repeats until the address is valid or the user answers no.
            SenderSetter.ShowDialog(this);
            return GetAddress();
        }

        private bool GetAddress()
        {
            _viewModels.GetAddress();
            var error = _viewModels.Address.Error;
            // An empty or whitespace-only Error means the sender address is usable.
            if (string.IsNullOrWhiteSpace(error))
                return true;

            // Answering no returns false without opening the editor; answering yes returns
            // whatever the edited address validates to.
            return
                MessageBoxHelper.ConfirmYesNo(
                    string.Format(Properties.Resources.WarehouseOrderSenderInvalidIsConfig, error), this)
                && ConfigAddress()
            ;
        }

        private void RemoveSubmit()
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                // ToArray snapshots the submitted orders first so Remove does not change the
                // collection while the Where query is still enumerating it.
                foreach (var item in _viewModels.Orders.Where(o => o.IsSubmitted).ToArray())
                    _viewModels.Orders.Remove(item);

                // Setting DialogResult on the modal window closes it, since no order is left to
                // edit.
                if (_viewModels.Orders.Count == 0)
                    base.DialogResult = true;
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                // Each row button's Tag holds the EtsExpresOrder of its own row.
                var model = (EtsExpresOrder)((Button)sender).Tag;
                model.reset();
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                var model = (EtsExpresOrder)((Button)sender).Tag;
                _viewModels.Orders.Remove(model);

                // Removing the last row closes the dialog with a true result, as RemoveSubmit
                // does.
                if (_viewModels.Orders.Count == 0)
                    base.DialogResult = true;
            }
        }

        #endregion

        #region Other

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
                    item.reset();
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (GetAddress())
                if (Helper.ValidationLogin())
                    if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
                    {
                        // Same gate order as SubmitSingle_Click; a snapshot array of all orders,
                        // submitted or not, is passed along with the same callback.
                        ThreadProxy.Execute(_viewModels.Submit, _viewModels.Orders.ToArray(), DefaultCallback);
                    }
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Top

        private void SenderAddress_Click(object sender, RoutedEventArgs e)
        {
            // The validation result is ignored here; the editor is opened only so the user can
            // change the address.
            ConfigAddress();
        }

        /// <summary>
        /// 统一设置保价
        /// </summary>
        private void IsInsured_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            var value = menu.Tag as string;
            foreach (var item in _viewModels.Orders)
                item.IsInsure = bool.Parse(_viewModels.IsInsure.FirstOrDefault(s => s.Value == value).Value);
        }

        /// <summary>
        /// 统一设置保价类型
        /// </summary>
        private void InsurTypes_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            var value = menu.Tag as string;
            foreach (var item in _viewModels.Orders)
                item.InsurType = _viewModels.InsurTypes.FirstOrDefault(s => s.Value == value);
        }

        private void InsurValueSetAs_Click(object sender, RoutedEventArgs e)
        {
            double value = 0;
            // value starts at 0 and is filled by the dialog; on cancel no order changes.
            if (InputDialog.ShowInputDialog(Properties.Resources.InsurValueSetAsTitle, ref value))
                foreach (var item in _viewModels.Orders)
                    item.InsurValue = value;
        }

        /// <summary>
        /// 统一设置款项类型
        /// </summary>
        private void PaymentCodes_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            var value = menu.Tag as string;
            foreach (var item in _viewModels.Orders)
                item.PaymentCode = _viewModels.PaymentCodes.FirstOrDefault(s => s.Value == value);

        }

        /// <summary>
        /// 统一设置内件类型
        /// </summary>
        private void MctCodes_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            var value = menu.Tag as string;
            foreach (var item in _viewModels.Orders)
                item.MctCode = _viewModels.MctCodes.FirstOrDefault(s => s.Value == value);
        }

        /// <summary>
        /// 统一修改品名
        /// </summary>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource rather than sender is read, so the Tag comes from the menu item
            // actually clicked even when this handler sits on a parent menu.
            if ((((MenuItem)e.OriginalSource).Tag).ToString() == "Replace")
            {
                string value = string.Empty; ;
                // Replace mode writes the typed text into Name of every product in every order.
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                        foreach (var product in order.ContainProduct)
                            product.Name = value;
                }
            }
            else
            {

                FindAndReplace far = new FindAndReplace();
                far.Owner = this;
                if (far.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            // Executed maps each existing name through the find-and-replace
                            // settings chosen in the dialog.
                            product.Name = far.Executed(product.Name);
                        }
                    }
                }

                far = null;
            }
        }

        /// <summary>
        /// 统一修改品名CN
        /// </summary>
        private void DeclareCnNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors DeclareNameSetAs_Click but reads and writes CnName instead of Name.
            if ((((MenuItem)e.OriginalSource).Tag).ToString() == "Replace")
            {
                string value = string.Empty; ;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModels.Orders)
                        foreach (var product in order.ContainProduct)
                            product.CnName = value;
                }
            }
            else
            {
                FindAndReplace far = new FindAndReplace();
                far.Owner = this;
                if (far.ShowDialog() == true)
                {
                    foreach (var order in _viewModels.Orders)
                    {
                        foreach (var product in order.ContainProduct)
                        {
                            product.CnName = far.Executed(product.CnName);
                        }
                    }
                }
                far = null;
            }
        }

        /// <summary>
        /// 统一设置单位
        /// </summary>
        private void Units_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            var value = menu.Tag as string;
            foreach (var item in _viewModels.Orders)
                foreach (var product in item.ContainProduct)
                    product.Unit = OrderProduct.Units.FirstOrDefault(s => s.Value == value);
        }

        /// <summary>
        /// 统一设置件数
        /// </summary>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The Tag names the operation (Add, Subtract, Multiply, Divide or Replace); it also
            // picks the title text through Converter.
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            int value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(type)), ref value))
                foreach (var item in _viewModels.Orders)
                    foreach (var product in item.ContainProduct)
                    {
                        int num = Calc(product.Count, value, type);
                        // Subtracting 5 from a count of 3 gives -2, which is stored as 1; dividing
                        // by 0 leaves the count as it was.
                        if (num < 1)//至少为1件
                            product.Count = 1;
                        else
                            product.Count = num;
                    }


        }

        /// <summary>
        /// Integer arithmetic: Divide truncates, e.g. 7 divided by 2 gives 3; dividing by 0 throws
        /// DivideByZeroException, which is caught to return the source. Any type not listed also
        /// returns the source unchanged.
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

        /// <summary>
        /// Results are rounded to disits decimals, e.g. 10 divided by 3 gives 3.33, but Replace
        /// returns value unrounded. A zero divisor returns source before dividing, because double
        /// division by 0 gives infinity rather than throwing.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add": return Math.Round(source + value, disits);
                case "Subtract": return Math.Round(source - value, disits);
                case "Multiply": return Math.Round(source * value, disits);
                case "Divide":
                    if (value == 0)
                        return source;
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
        /// Returns the localized name of the operation for dialog titles; an unknown type yields
        /// null, which string.Format renders as empty text.
        /// </summary>
        private string Converter(string type)
        {
            switch (type)
            {
                case "Add": return global::JSON.GTA.Logistics.EtsExpress.Properties.Resources.AddTitle;
                case "Subtract": return global::JSON.GTA.Logistics.EtsExpress.Properties.Resources.SubtractTitle;
                case "Multiply": return global::JSON.GTA.Logistics.EtsExpress.Properties.Resources.MultiplyTitle;
                case "Divide": return global::JSON.GTA.Logistics.EtsExpress.Properties.Resources.DivideTitle;
                case "Replace": return global::JSON.GTA.Logistics.EtsExpress.Properties.Resources.ReplaceTitle;
                default: return null;
            }
        }

        /// <summary>
        /// 统一设置单价
        /// </summary>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            double value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref value))
                foreach (var item in _viewModels.Orders)
                    foreach (var product in item.ContainProduct)
                    {
                        // Amount is recomputed through the double overload with its default 2
                        // decimals; no minimum is enforced here, unlike the count.
                        product.Amount = Calc(product.Amount, value, type);
                    }

        }

        /// <summary>
        /// 统一设置是否要求签回单
        /// </summary>
        private void IsReturnSign_Click(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            var value = menu.Tag as string;
            foreach (var item in _viewModels.Orders)
                item.ReturnSign = bool.Parse(_viewModels.IsReturnSign.FirstOrDefault(s => s.Value == value).Value);
        }

        #endregion
    }
}
