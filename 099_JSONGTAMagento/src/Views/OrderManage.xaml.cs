/*
 * Order management page for one shop. The constructor records the shop in the shared
 * AppContext.CurrentShop, which controls such as ProductInfo read when building their business
 * objects. It then binds the page to an MgtOrderBll and loads it. Hold, unhold and cancel act on
 * every selected order through Run. Invoice and ship open a confirmation dialog for the first
 * selected order only, and reload the list only when that dialog returns true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Magento.BLL;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.Views
{
    /// <summary>
    /// Magento 店铺的订单管理页（订单管理菜单打开）：店铺的订单列表，暂停、取消暂停、取消、开发票与发货都交给 MgtOrderBll。
    /// </summary>
    public partial class OrderManage : Page
    {
        private readonly MgtOrderBll _bll;

        public OrderManage(OnlineShop currentShop)
        {
            InitializeComponent();
            AppContext.CurrentShop = currentShop;
            DataContext = _bll = MgtOrderBll.CreateInstance(currentShop);
            _bll.Load();
        }

        private MgtOrder[] SelectedOrders
        {
            get { return orders.SelectedItems.OfType<MgtOrder>().ToArray(); }
        }

        private void Run(Func<MgtOrder[], int> action)
        {
            var selected = SelectedOrders;
            // An empty selection stops here with a message, so the business methods never receive
            // an empty array.
            if (selected.Length == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectOrderMessage);
                return;
            }
            // The int returned by the action is not read here; the callback only shows
            // result.Error's message when HasError is set.
            ThreadProxy.Execute(action, selected, result =>
            {
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
            });
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _bll.Refresh();
        }

        private void Hold_Click(object sender, RoutedEventArgs e)
        {
            Run(_bll.Hold);
        }

        private void Unhold_Click(object sender, RoutedEventArgs e)
        {
            Run(_bll.UnHold);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Run(_bll.Cancel);
        }

        private void Invoice_Click(object sender, RoutedEventArgs e)
        {
            var order = SelectedOrders.FirstOrDefault();
            if (order != null && ConfirmInvoice.ShowDialog(order, Window.GetWindow(this)))
                _bll.Refresh();
        }

        private void Ship_Click(object sender, RoutedEventArgs e)
        {
            var order = SelectedOrders.FirstOrDefault();
            if (order != null && ConfirmShip.ShowDialog(order, Window.GetWindow(this)))
                _bll.Refresh();
        }
    }
}
