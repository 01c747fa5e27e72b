/*
 * Lets the user change the shipment declarations of already-shipped orders, with
 * ModifyShipmentsBLL as both data context and worker. Row hyperlinks and combo boxes carry their
 * AliOrderShipments in Tag, and their handlers pass it to the view model or to sub-dialogs.
 * Confirming runs Submit through ThreadProxy, then reloads each returned order with
 * MSOrderBLL.GetOnlineOrder.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Views.Warehouse
{
    /// <summary>
    /// 修改发货完单
    /// </summary>
    public partial class ModifyShipments : BaseWindow
    {
        private readonly ModifyShipmentsBLL _viewModel;
        private readonly JSON.GTA.Ali.BLL.MSOrderBLL mSOrderBLL;

        public ModifyShipments(JSON.GTA.Ali.BLL.MSOrderBLL orderBLL, AliOrder[] orders)
        {
            InitializeComponent();
            this.mSOrderBLL = orderBLL;
            this.DataContext = _viewModel = new ModifyShipmentsBLL(orders, orderBLL);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Only the first press of Return gets through; auto-repeated presses from a held key
            // are marked handled so they don't act again.
            if (e.Key == System.Windows.Input.Key.Return && e.IsRepeat)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在提交修改申明发货，请稍后...";
            // Submit is expected to return an AliOrder array of changed orders. A null result
            // skips the reload, and an error is shown by its message.
            ThreadProxy.Execute(() => _viewModel.Submit(), (result) =>
            {
                _viewModel.IsWaiting = false;
                _viewModel.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    if (result.Result != null)
                    {
                        var orders = result.Result as AliOrder[];
                        if (orders.Any())
                        {
                            // The orders are reloaded one at a time through a second ThreadProxy
                            // call that has no callback, so the window doesn't wait for the
                            // reload.
                            ThreadProxy.Execute(() =>
                            {
                                foreach (var order in orders)
                                {
                                    mSOrderBLL.GetOnlineOrder(order);
                                }
                            });
                        }
                    }
                }
            });
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var tracking = (((System.Windows.Documents.Hyperlink)sender).Tag) as AliOrderShipments;
            // The single row is wrapped in an array because Delete takes a batch.
            _viewModel.Delete(new AliOrderShipments[] { tracking });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window when it was opened with ShowDialog.
            this.DialogResult = false;
        }

        private void CreateTracking_Click(object sender, RoutedEventArgs e)
        {
            var tracking = (((System.Windows.Documents.Hyperlink)sender).Tag) as AliOrderShipments;
            var dialog = new ModifyShipmentsSelectLogistics(_viewModel, this.mSOrderBLL, tracking); ;
            dialog.ShowDialog();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tracking = (((System.Windows.Controls.ComboBox)sender).Tag) as AliOrderShipments;
            // The tracking number is read from the event's OriginalSource. With no selection,
            // NewTrackingNumber becomes null before the reuse check runs.
            var s = (System.Windows.Controls.ComboBox)e.OriginalSource;
            tracking.NewTrackingNumber = s?.SelectedValue?.ToString();
            _viewModel.VerifyTrackReuse(tracking);
        }

        private void BatchService_Click(object sender, RoutedEventArgs e)
        {
            // The batch service dialog opens only when there is at least one row to apply it to.
            if (_viewModel.Datas.Any())
            {
                var view = new ModifyShipmentsLogisticsService(_viewModel, this.mSOrderBLL);
                view.ShowDialog();
            }
        }
    }
}
