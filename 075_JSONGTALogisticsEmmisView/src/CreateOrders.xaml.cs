/*
 * Shows a modal window where a batch of logistics orders is reviewed, edited and submitted to a
 * carrier. The constructor builds a CreateOrdersViewModel from the orders and at once asks it to
 * read shipping ways; the callback then either maps them or closes the window. Per-row buttons
 * submit, remove or reset the order bound to the button's DataContext. Menu handlers apply one
 * value, or one arithmetic change, to every order in _viewModel.Orders. Submit callbacks may
 * remove submitted orders and set DialogResult to true once none are left, and OnClosing asks for
 * confirmation only when no DialogResult has been set.
 */
namespace JSON.GTA.Logistics.Emmis.View {

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Windows;
    using JSON.GTA.Utilities;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Logistics.Emmis.ViewModel;
    using JSON.GTA.Logistics.Emmis.Model;
    using Order = JSON.GTA.Logistics.Emmis.Model.Order;
    using JSON.GTA.API.Contract;
    using JSON.GTA.Logistics.Emmis.Properties;
    using System.Windows.Controls;

    /// <summary>
    /// CreateOrders.xaml 的交互逻辑
    /// </summary>
    internal partial class CreateOrders : BaseWindow {

        /// <summary>
        /// 视图模型
        /// </summary>
        private readonly CreateOrdersViewModel _viewModel;

        /// <summary>
        /// 初始化 <see cref="CreateOrders"/> 类的新实例
        /// </summary>
        public CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, LogisticsCompany company, EmmisLogistics client) {
            InitializeComponent();

            this.Title        = String.Format(Lang.CreateOrderTitleFormat, DisplayHelper.GetDisplayName(company));

            // The same instance is both the binding source and the field every handler works on,
            // so it has to exist before the shipping-way load below is started.
            this.DataContext  = _viewModel = new CreateOrdersViewModel(datas, type, company, client);

            
            // Shipping ways are loaded through ThreadProxy right after construction. Nothing else
            // in this window starts that load; MappingWays_Click only remaps what was read here.
            ThreadProxy.Execute(_viewModel.ReadShippingWays, ReadShippingWaysCallback);
        }

        private void ReadShippingWaysCallback(ThreadProxyCallbackResult result) {
            // 如果出现错误，提示并关闭窗口
            if (result.HasError) {
                // Setting DialogResult closes the dialog, and because it is no longer null,
                // OnClosing skips the close confirmation. The error message is shown after that.
                this.DialogResult = false;
                MessageBoxHelper.ShowDialogMessage(result.Error.Message);
                return;
            }
            // A null or empty list leaves the window open with a warning instead of closing it, so
            // the orders can still be edited.
            if (_viewModel.ShippingWays != null && _viewModel.ShippingWays.Length > 0)
                _viewModel.MappingShippingWay();
            else
                MessageBoxHelper.ShowDialogMessage("没有获取到任何物流渠道，请重试或联系客服");
        }

        /// <summary>
        /// 显示供用户创建订单的窗口
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, LogisticsCompany company, EmmisLogistics client) {
            // Called off the UI thread, the method re-invokes itself through the dispatcher and
            // returns that call's bool, because a WPF window has to be created on the dispatcher's
            // thread.
            if (ApplicationExt.IsUIThread(Application.Current) == false)
                return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, LogisticsCompany, EmmisLogistics, bool>(ShowDialog), datas, type, company, client);

            var window = new CreateOrders(datas, type, company, client);
            // ShowDialog returns bool?, and only an explicit true counts as success. Closing
            // through OnClosing or with a false result both yield false.
            return window.ShowDialog() == true;
        }

        /// <summary>
        /// 保存单条订单
        /// </summary>
        private void SubmitSingle_Click(object sender, RoutedEventArgs e) {
            // The order is the clicked button's DataContext, which is the row the button sits in.
            // The cast fixes the delegate type so that ThreadProxy passes that order to Submit.
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
                ThreadProxy.Execute((Action<Order>)_viewModel.Submit, (Order)((Button)sender).DataContext, DefaultCallback);
        }

        /// <summary>
        /// This is the shared callback for single submits. It clears the view model's wait state
        /// first, so the error path and the success path both leave the window usable.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult obj) {
            _viewModel.Message = string.Empty;
            _viewModel.IsWaiting = false;
            if (obj.HasError) {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // Removal is optional. If it empties Orders, the dialog closes as successful; for
            // example, submitting the last remaining order and accepting removal makes ShowDialog
            // return true.
            if (MessageBoxHelper.ConfirmYesNo(Lang.IsRemoveSubmitted)) {
                _viewModel.RemoveSubmitted();
                if (_viewModel.Orders != null && _viewModel.Orders.Count == 0)
                    this.DialogResult = true;
            }
        }

        /// <summary>
        /// 删除单条订单
        /// </summary>
        private void RemoveSingle_Click(object sender, RoutedEventArgs e) {
            // The order to drop is the row bound to the clicked button, and it is only removed
            // after confirmation.
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
                _viewModel.Remove((Order)((Button)sender).DataContext);
        }

        /// <summary>
        /// 重置单条订单
        /// </summary>
        private void ResetSingle_Click(object sender, RoutedEventArgs e) {
            // Resets only the order bound to the clicked button's row, after confirmation.
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
                _viewModel.Reset((Order)((Button)sender).DataContext);
        }

        /// <summary>
        /// 做物流渠道匹配
        /// </summary>
        private void MappingWays_Click(object sender, RoutedEventArgs e) {
            _viewModel.MappingShippingWay();
        }

        /// <summary>
        /// 保存全部订单
        /// </summary>
        private void SubmitAll_Click(object sender, RoutedEventArgs e) {
            if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
                ThreadProxy.Execute(_viewModel.SubmitAll, result => {
                    // There are three outcomes. If some orders failed and some succeeded, the user
                    // is offered removal of the submitted ones. If none succeeded, total failure
                    // is reported. If none remain unsubmitted, which includes an empty list, the
                    // user is offered closing with true.
                    if (_viewModel.Orders.FirstOrDefault(o => o.IsSubmitted == false) != null) {
                        if (_viewModel.Orders.FirstOrDefault(o => o.IsSubmitted) != null) {
                            if (MessageBoxHelper.ConfirmYesNo(Lang.IsRemoveSubmitted))
                                _viewModel.RemoveSubmitted();
                        }
                        else {
                            MessageBoxHelper.ShowMessage(Lang.AllSubmitFail);
                        }
                    }
                    else {
                        if (MessageBoxHelper.ConfirmYesNo(Lang.AllSubmittedIsCloseWindow))
                            this.DialogResult = true;
                    }
                    
                });
        }

        /// <summary>
        /// 重置全部订单
        /// </summary>
        private void ResetAll_Click(object sender, RoutedEventArgs e) {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems)) {
                _viewModel.ResetAll();
            }
        }
        
        /// <summary>
        /// 修改授权码
        /// </summary>
        private void ModifyLicense_Click(object sender, RoutedEventArgs e) {
            _viewModel.License();
        }

        /// <summary>
        /// 退出窗口
        /// </summary>
        private void Eixt_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// 在窗口关闭之前发生
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);
            // 如果用户在对话框里点击了确定或取消，不显示提示消息
            if (this.DialogResult == null && MessageBoxHelper.Confirm(Confirms.CloseWindow) == false)
                e.Cancel = true;
        }

        /// <summary>
        /// 设置重量
        /// </summary>
        private void WeightSetAs_Click(object sender, RoutedEventArgs e) {
            // The input dialog fills v only when confirmed. The same weight is then written to
            // every order, replacing each earlier per-order weight.
            var v = 0d;
            if(InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, out v)) {
                foreach (var item in _viewModel.Orders) {
                    item.DeclareWeight = v;
                }
            }
        }

        #region 申报名称

        private void DeclareNameSetAsCN_Click(object sender, RoutedEventArgs e) {
            var item = (MenuItem)e.OriginalSource;
            // The clicked item's Tag picks the mode. "Replace" overwrites every Chinese declare
            // name with the typed text; any other tag opens find-and-replace and rewrites each
            // name through dialog.Executed.
            if (item.Tag.ToString() == "Replace") {
                var v = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, out v)) {
                    foreach (var ss in _viewModel.Orders) {
                        ss.DeclareNameCn = v;
                    }
                }
            }
            else {
                var dialog = new FindAndReplace();
                // Owner makes the find dialog modal over this window and keeps it centred relative
                // to it.
                dialog.Owner = this;
                if (dialog.ShowDialog() == true) {
                    foreach (var ss in _viewModel.Orders) {
                        ss.DeclareNameCn = dialog.Executed(ss.DeclareNameCn);
                    }
                }
            }
        }

        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e) {

            MenuItem item = (MenuItem)e.OriginalSource;
            // Same two modes as the Chinese variant above, applied to DeclareNameEn instead.
            if (item.Tag.ToString() == "Replace") {
                var v = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, out v)) {
                    foreach (var ss in _viewModel.Orders) {
                        ss.DeclareNameEn = v;
                    }
                }
            }
            else {
                var dialog = new FindAndReplace();
                dialog.Owner = this;
                if (dialog.ShowDialog() == true) {
                    foreach (var ss in _viewModel.Orders) {
                        ss.DeclareNameEn = dialog.Executed(ss.DeclareNameEn);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 设置数量
        /// </summary>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e) {
            // The MenuItem Tag serves twice: as the operation name for Calc and as the key for the
            // localized operation title in the prompt.
            var cmd = (e.OriginalSource as MenuItem).Tag as string;
            var v = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(cmd)), out v)) {
                foreach (var ss in _viewModel.Orders) {
                    var r = Calc(ss.DeclareQuantity, v, cmd);
                    // Quantities are kept at 1 or more. With a quantity of 3, Subtract 5 gives -2,
                    // which is stored as 1; Divide by 0 leaves 3, because Calc returns the source.
                    if (r < 1)
                        ss.DeclareQuantity = 1;
                    else {
                        ss.DeclareQuantity = r;
                    }
                }
            }
        }

        /// <summary>
        /// 设置单价
        /// </summary>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e) {
            var cmd = (e.OriginalSource as MenuItem).Tag as string;
            var v = 0d;
            if (InputDialog.ShowInputDialog(String.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(cmd)), out v)) {
                foreach (var ss in _viewModel.Orders) {
                    // This uses the double overload, so results are rounded to two places: 10
                    // Divide 3 stores 3.33, while Replace stores the typed value unrounded.
                    ss.DeclarePrice = Calc(ss.DeclarePrice, v, cmd);
                }
            }
        }

        /// <summary>
        /// Integer arithmetic for quantities. Divide truncates, so 7 Divide 2 gives 3, and an
        /// unknown operation name returns the source unchanged.
        /// </summary>
        private int Calc(int source, int value, string type) {
            switch (type) {
                case "Add":
                    return (source + value);
                case "Subtract":
                    return (source - value);
                case "Multiply":
                    return (source * value);
                case "Divide":
                    // Integer division by zero throws DivideByZeroException, so catching it makes
                    // a divide by 0 leave the value as it was.
                    try {
                        return (source / value);
                    }
                    catch {
                        return (source);
                    }
                case "Replace":
                    return (value);
                default:
                    return (source);
            }
        }

        /// <summary>
        /// Double arithmetic for prices, rounded to disits places (two by default) in every branch
        /// except Replace and the default case.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2) {
            switch (type) {
                case "Add":
                    return Math.Round((source + value), disits);
                case "Subtract":
                    return Math.Round((source - value), disits);
                case "Multiply":
                    return Math.Round((source * value), disits);
                case "Divide":
                    // Double division by zero does not throw; it yields infinity or NaN, so the
                    // zero case has to be caught here before dividing.
                    if (value == 0)
                        return (source);
                    try {
                        return Math.Round((source / value), disits);
                    }
                    catch {
                        return (source);
                    }
                case "Replace":
                    return (value);
                default:
                    return (source);
            }
        }

        /// <summary>
        /// Maps the operation tag to its localized title for the input prompts. An unknown tag
        /// gives null, which String.Format renders as empty text.
        /// </summary>
        private string Converter(string type) {
            switch (type) {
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
