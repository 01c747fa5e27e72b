/*
 * Order-management page for one DHgate shop. It makes the shop current, binds to an OrderBLL and
 * loads invoices on a worker thread, passing them to EndInitialize on success. Merge, split and
 * delivery act on the invoices selected in the list and run on a worker through Run. Any error is
 * shown as a message.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.DHGate.Views
{
    /// <summary>
    /// 敦煌网店铺的订单管理页（订单管理菜单打开）：本地订单列表，下载、合并、拆分与发货都交给 OrderBLL。
    /// </summary>
    public partial class OrderManage : Page
    {
        private readonly OrderBLL _orderBLL;

        public OrderManage(OnlineShop currentShop)
        {
            InitializeComponent();
            AppContext.CurrentShop = currentShop;
            DataContext = _orderBLL = OrderBLL.CreateInstance(currentShop);
            // BeginInitialize runs off the UI thread. Its DHInvoice array reaches EndInitialize
            // only when no error occurred.
            ThreadProxy.Execute(_orderBLL.BeginInitialize, result =>
            {
                if (result.HasError)
                    ShowError(result);
                else
                    _orderBLL.EndInitialize((DHInvoice[])result.Result);
            });
        }

        private DHInvoice[] SelectedInvoices
        {
            get { return invoiceList.OwnerListView.SelectedItems.OfType<DHInvoice>().ToArray(); }
        }

        private static void ShowError(ThreadProxyCallbackResult result)
        {
            // ShowError is also the callback for the worker actions, so it checks HasError itself
            // and stays silent on success.
            if (result.HasError)
                MessageBoxHelper.ShowMessage(result.Error.Message);
        }

        private void Run(Action<DHInvoice[]> action)
        {
            var invoices = SelectedInvoices;
            // With nothing selected, the user is told and no work starts.
            if (invoices.Length == 0)
            {
                MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
                return;
            }
            ThreadProxy.Execute(action, invoices, ShowError);
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new DownloadOrder { Owner = Window.GetWindow(this) };
            if (dialog.ShowDialog() == true)
                ThreadProxy.Execute(_orderBLL.Download, dialog.StartDate, dialog.EndDate, dialog.Statuses, ShowError);
        }

        private void Merge_Click(object sender, RoutedEventArgs e)
        {
            Run(_orderBLL.MergerSelect);
        }

        private void Split_Click(object sender, RoutedEventArgs e)
        {
            Run(_orderBLL.Split);
        }

        private void Delivery_Click(object sender, RoutedEventArgs e)
        {
            // Delivery takes packages rather than invoices, so the selected invoices are flattened
            // into all their packages.
            Run(invoices => _orderBLL.Delivery(invoices.SelectMany(i => i.ContainPackages).ToArray()));
        }
    }
}
