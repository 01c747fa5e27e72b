/*
 * Code-behind for the EMS order-creation dialog. It builds a CreateOrdersViewModel from the given
 * orders, reads the shipping ways through ThreadProxy and maps them once the read finishes, and
 * connects buttons and context-menu items to view-model actions. Every submit must first pass the
 * client's Error check and a confirmation, and its outcome is reported from a callback. The
 * context-menu handlers bulk-edit the declared weight, names, quantity and price of every product
 * in every order, and Calc applies the add, subtract, multiply, divide or replace operation named
 * by the menu item's Tag. Closing without a DialogResult asks the user to confirm.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using System.Web;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Ems
{
    /// <summary>
    /// “创建订单”窗口。
    /// </summary>
    public partial class CreateOrders : BaseWindow
    {
        #region 字段 - CreateOrdersViewModel _viewModel
        private readonly CreateOrdersViewModel _viewModel;
        #endregion
        #region 构造函数 - public CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, EmsLogistics client)
        /// <summary>
        /// 初始化一个新实例。
        /// </summary>
        public CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, EmsLogistics client)
        {
            this.InitializeComponent();
            this.Title = string.Format(Lang.CreateOrderTitleFormat, client.Company.GetDisplayName());
            // The view model is both stored and set as DataContext, so the bindings and the
            // handlers share one instance.
            this.DataContext = this._viewModel = new CreateOrdersViewModel(datas, type, client);
            // Shipping ways are read through ThreadProxy, and mapping happens only in the
            // callback, after the read has finished.
            ThreadProxy.Execute(this._viewModel.ReadShippingWays, this.ReadShippingWaysCallback);
        }
        /// <summary>
        /// 读取客户的交运方式之后执行的回调。
        /// </summary>
        private void ReadShippingWaysCallback(ThreadProxyCallbackResult result)
        {
            // A failed read sets DialogResult to false, which closes the dialog, and then shows
            // the error. Mapping is skipped because there are no ways to map onto.
            if (result.HasError)
            {
                this.DialogResult = false;
                MessageBoxHelper.ShowDialogMessage(result.Error.Message);
                return;
            }
            _viewModel.MappingShippingWay();
        }
        #endregion
        #region 方法 - public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, EmsLogistics client)
        /// <summary>
        /// 根据指定的客户、订单等处理信息打开“EMS 下单”窗口。如果已成功下单，则该方法返回 true；否则返回 false。
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, EmsLogistics client)
        {
            // Called off the UI thread, the method runs itself again through the dispatcher and
            // unboxes the returned bool. On the UI thread it shows the window modally.
            if (!ApplicationExt.IsUIThread(Application.Current))
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<
                    ReadOnlyCollection<LogisticsOrder2>, ShopType, EmsLogistics, bool>(ShowDialog),
                    datas, type, client);
            }
            // ShowDialog returns bool?, and only an explicit true counts as success; a close with
            // false or with no result gives false.
            return new CreateOrders(datas, type, client).ShowDialog() == true;
        }
        #endregion
        #region 方法 - private bool Verify()
        private bool Verify()
        {
            // The client's Error text decides validity: null or empty passes, and any other text
            // is shown to the user and blocks the submit.
            var result = this._viewModel.Client.Error;
            if (string.IsNullOrEmpty(result))
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(result);
            return false;
        }
        #endregion

        #region UI
        #region 方法 - private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        /// <summary>
        /// 当点击“提交”按钮时执行。
        /// </summary>
        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (!this.Verify())
            {
                return;
            }
            if (!MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                return;
            }
            // The clicked button's DataContext is the EmsOrder of its row. Any error from Submit
            // is shown by DefaultCallback.
            ThreadProxy.Execute(this._viewModel.Submit, (EmsOrder)((Button)sender).DataContext, this.DefaultCallback);
        }
        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (!this.Verify())
            {
                return;
            }
            if (!MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                return;
            }
            // This callback does not look at result.Error. It judges the outcome from the orders'
            // IsSubmitted flags instead.
            ThreadProxy.Execute(this._viewModel.SubmitAll, result =>
            {
                // If some orders are still unsubmitted and at least one order did go through, the
                // user may remove the submitted ones; if none went through, a failure message is
                // shown. If every order is submitted, the user may close the window with a true
                // result.
                var el = this._viewModel.Datas.FirstOrDefault(o => !o.IsSubmitted);
                if (el != null)
                {
                    var s = this._viewModel.Datas.FirstOrDefault(o => o.IsSubmitted);
                    if (s != null)
                    {
                        if (MessageBoxHelper.ConfirmYesNo(Lang.IsRemoveSubmitted))
                        {
                            this._viewModel.RemoveSubmitted();
                        }
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(Lang.AllSubmitFail);
                    }
                }
                else
                {
                    if (MessageBoxHelper.ConfirmYesNo(Lang.AllSubmittedIsCloseWindow))
                    {
                        // Setting DialogResult closes the dialog, and OnClosing then skips its
                        // confirmation because DialogResult has a value.
                        this.DialogResult = true;
                    }
                }
            });
        }
        /// <summary>
        /// 默认的错误处理操作。
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }
        #endregion
        #region 方法 - private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        /// <summary>
        /// 当点击“移除”按钮时执行。
        /// </summary>
        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                // Removes the row's order from Datas only; SourceDatas still holds it.
                this._viewModel.Remove((EmsOrder)((Button)sender).DataContext);
            }
        }
        #endregion
        #region 方法 - private void ResetSingle_Click(object sender, RoutedEventArgs e)
        /// <summary>
        /// 当点击“重置”按钮时执行。
        /// </summary>
        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                this._viewModel.Reset((EmsOrder)((Button)sender).DataContext);
            }
        }
        #endregion
        #region 方法 - private void MappingWays_Click(object sender, RoutedEventArgs e)
        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            // Runs the mapping again on demand, using whatever ShippingWays are currently loaded.
            this._viewModel.MappingShippingWay();
        }
        #endregion

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                this._viewModel.ResetAll();
            }
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The confirmation is asked only when DialogResult is unset, as with a manual close.
            // Declining it cancels the close.
            if (!this.DialogResult.HasValue && !MessageBoxHelper.Confirm(Confirms.CloseWindow))
            {
                e.Cancel = true;
            }
        }
        #endregion

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Client.CheckAndInputClientAccount(true);
        }
        #region 右键菜单
        /// <summary>
        /// 统一设置报关品重量
        /// </summary>
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Starts at 0.0 and is overwritten by the dialog through ref. On confirm the value is
            // written to every product of every order, replacing each weight rather than adjusting
            // it.
            var current = 0.0;
            if (InputDialog.ShowInputDialog(lang.WeightSetAsTitle, ref current))
            {
                foreach (var order in _viewModel.Datas)
                {
                    foreach (var product in order.ContainProducts)
                    {
                        product.DeclareWeight = current;
                    }
                }
            }
        }
        /// <summary>
        /// 统一设置报关品（中文）名称
        /// </summary>
        private void DeclareNameSetAsCN_Click(object sender, RoutedEventArgs e)
        {
            // A Tag of "Replace" sets every Chinese name to one entered value. Any other Tag opens
            // FindAndReplace and rewrites each name through its Executed method.
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                var current = string.Empty;
                if (InputDialog.ShowInputDialog(lang.DeclareCnNameSetAsTitle, ref current))
                {
                    foreach (var order in _viewModel.Datas)
                    {
                        foreach (var product in order.ContainProducts)
                        {
                            product.DeclareNameCn = current;
                        }
                    }
                }
            }
            else
            {
                var wnd = new FindAndReplace();
                wnd.Owner = this;
                if (wnd.ShowDialog() == true)
                {
                    foreach (var order in _viewModel.Datas)
                    {
                        foreach (var product in order.ContainProducts)
                        {
                            product.DeclareNameCn = wnd.Executed(product.DeclareNameCn);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 统一设置报关品（英文）名称
        /// </summary>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same two modes as the Chinese-name handler, applied to the English name.
            if (((MenuItem)e.OriginalSource).Tag.ToString() == "Replace")
            {
                var current = string.Empty; ;
                if (InputDialog.ShowInputDialog(lang.DeclareEnNameSetAsTitle, ref current))
                {
                    foreach (var order in _viewModel.Datas)
                    {
                        foreach (var product in order.ContainProducts)
                        {
                            product.DeclareNameEn = current;
                        }
                    }
                }
            }
            else
            {
                var wnd = new FindAndReplace();
                wnd.Owner = this;
                if (wnd.ShowDialog() == true)
                {
                    foreach (var order in _viewModel.Datas)
                    {
                        foreach (var product in order.ContainProducts)
                        {
                            product.DeclareNameEn = wnd.Executed(product.DeclareNameEn);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 统一设置报关品件数
        /// </summary>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag names the operation, and Converter turns it into the caption
            // that is inserted into the prompt.
            var type = (e.OriginalSource as MenuItem).Tag as string;
            var current = 0;
            if (InputDialog.ShowInputDialog(string.Format(lang.DeclarePiecesTitleFormat, Converter(type)), ref current))
            {
                foreach (var order in _viewModel.Datas)
                {
                    foreach (var product in order.ContainProducts)
                    {
                        var value = Calc(product.DeclareQuantity, current, type);
                        // Results below 1 are raised to 1. For example, quantity 2 with Subtract 5
                        // gives -3 and is stored as 1.
                        if (value < 1)
                        {
                            product.DeclareQuantity = 1;
                        }
                        else
                        {
                            product.DeclareQuantity = value;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 统一设置报关品总价
        /// </summary>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = (e.OriginalSource as MenuItem).Tag as string;
            var current = 0.0;
            if (InputDialog.ShowInputDialog(string.Format(lang.DeclarePriceTitleFormat, Converter(type)), ref current))
            {
                foreach (var order in _viewModel.Datas)
                {
                    foreach (var product in order.ContainProducts)
                    {
                        // The price goes through the double overload of Calc, so arithmetic
                        // results are rounded to two places (10 divided by 3 becomes 3.33). No
                        // lower bound is applied.
                        product.DeclarePrice = Calc(product.DeclarePrice, current, type);
                    }
                }
            }
        }
        /// <summary>
        /// 计算 int 类型
        /// </summary>
        private int Calc(int source, int value, string type)
        {
            // Applies the named operation to source and value. An unknown type returns source
            // unchanged.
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
                        // Integer division truncates, so 7 / 2 gives 3. A zero divisor throws
                        // DivideByZeroException, and the catch turns that into returning source.
                        return (int)(source / value);
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    return value;
                default:
                    break;
            }
            return source;
        }
        /// <summary>
        /// 计算 double 类型
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            // Each arithmetic result is rounded to disits decimal places. Replace returns value
            // exactly as entered, without rounding.
            switch (type)
            {
                case "Add":
                    return Math.Round(source + value, disits);
                case "Subtract":
                    return Math.Round(source - value, disits);
                case "Multiply":
                    return Math.Round(source * value, disits);
                case "Divide":
                    // A zero divisor returns source unchanged, because double division by zero
                    // gives infinity or NaN instead of throwing.
                    if (value == 0)
                    {
                        return source;
                    }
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
                    break;
            }
            return source;
        }

        /// <summary>
        /// Maps an operation name to its localized caption. An unknown or null type yields null.
        /// </summary>
        private string Converter(string type)
        {
            switch (type)
            {
                case "Add":
                    return lang.AddTitle;
                case "Subtract":
                    return lang.SubtractTitle;
                case "Multiply":
                    return lang.MultiplyTitle;
                case "Divide":
                    return lang.DivideTitle;
                case "Replace":
                    return lang.ReplaceTitle;
                default:
                    break;
            }
            return null;
        }
        #endregion
    }
}
