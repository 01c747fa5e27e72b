/*
 * Lists an invoice's orders with a select-all checkbox and splits the selected orders off their
 * invoice. The split runs on OrderBLL through ThreadProxy, and DefaultCallback reports only
 * failures. The invoice comes from the clicked button's Tag, not from the Invoice property.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Controls;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// Interaction logic for OrderInfoList.xaml
    /// </summary>
    public partial class OrderInfoList : UserControl
    {
        public static readonly DependencyProperty InvoiceProperty =
            DependencyProperty.Register("Invoice", typeof(WishInvoice), typeof(OrderInfoList), new PropertyMetadata(null));

        /// <summary>
        /// Created once per control, for the shop that is current when the control is constructed.
        /// </summary>
        private OrderBLL _bll;

        public OrderInfoList()
        {
            InitializeComponent();

            _bll = OrderBLL.CreateInstance(AppContext.CurrentShop);
        }

        public WishInvoice Invoice
        {
            get
            {
                return (WishInvoice)GetValue(InvoiceProperty);
            }
            set
            {
                SetValue(InvoiceProperty, value);
            }
        }

        private void chbOrderAll_Click(object sender, RoutedEventArgs e)
        {

            // IsChecked is a nullable bool, so only true selects everything; false or null clears
            // the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        private void BtnSplitOrder_Click(object sender, RoutedEventArgs e)
        {
            var invoice = ((Button)sender).Tag as WishInvoice;

            //列表中选择的所有Orders
            var selectedOrders = this.listView.SelectedItems.Cast<WishOrder>().ToArray();

            if (selectedOrders.Length == 0)
            {
                MessageBoxHelper.ShowMessage(
                   string.Format(lang.MustSelectedOrdersType, 1));

                return;
            }

            // A split must leave at least one order behind. With 3 orders in the invoice,
            // selecting 2 proceeds and selecting 3 shows the refusal message.
            if (selectedOrders.Length >= invoice.OrderList.Length)
            {
                MessageBoxHelper.ShowMessage(
                     lang.UnableExport);
                return;
            }


            // Passes SplitOrder, the invoice and the selected orders to ThreadProxy.Execute, with
            // DefaultCallback to handle the result.
            ThreadProxy.Execute(_bll.SplitOrder, invoice, selectedOrders, DefaultCallback);
        }

        void DefaultCallback(ThreadProxyCallbackResult result)
        {
            // Success needs no action here; only an error message is shown.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
    }
}
