/*
 * A WPF user control that shows and edits one Wish invoice and sends it to the order logic.
 * Assigning Invoice fires InvoiceChange, which wraps it in the private one-element Invoices array.
 * Saving parses the form fields and passes them to UpdateInvoice2. Submitting and refreshing the
 * package code run OrderBLL-property methods through ThreadProxy, with DefaultCallback showing any
 * error. Three OrderBLL sources are in play: the _orderBLL field for shipping-type refresh, a
 * fresh instance in SaveInvoice, and the OrderBLL dependency property.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.CaptureData;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.CustomControls;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.Views;
using JSON.GTA.Utilities;
using JSON.GTA.Controls;
using GTA.Collect.Model;
using JSON.GTA.BLL;
using GenerateRemark = JSON.GTA.Wish.Views.GenerateRemark;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// PackageList.xaml 的交互逻辑
    /// </summary>
    public partial class PackageList : UserControl
    {
        /// <summary>
        /// Private wrapper array whose only writer in this class is InvoiceChange.
        /// </summary>
        public static readonly DependencyProperty InvoicesProperty =
           DependencyProperty.Register("Invoices", typeof(WishInvoice[]), typeof(PackageList));

        /// <summary>
        /// Registered with a change callback so every new Invoice value rebuilds Invoices.
        /// </summary>
        public static readonly DependencyProperty InvoiceProperty =
          DependencyProperty.Register("Invoice", typeof(WishInvoice), typeof(PackageList),
          new UIPropertyMetadata(new PropertyChangedCallback(InvoiceChange)));

        public static readonly DependencyProperty OrderBLLProperty =
            DependencyProperty.Register("OrderBLL", typeof(OrderBLL), typeof(PackageList));

        private OrderBLL _orderBLL;


        public PackageList()
        {
            InitializeComponent();
            // Built once for the shop current at construction; only the shipping-type refresh uses
            // it.
            _orderBLL = OrderBLL.CreateInstance(AppContext.CurrentShop);


            this.comboBox.ItemsSource = WishCountryInfo.EnsureInstance().Datas;
        }

        private WishInvoice[] Invoices
        {
            get { return (WishInvoice[])GetValue(InvoicesProperty); }
            set { SetValue(InvoicesProperty, value); }
        }

        public WishInvoice Invoice
        {
            get { return (WishInvoice)GetValue(InvoiceProperty); }
            set { SetValue(InvoiceProperty, value); }
        }

        public static void InvoiceChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var packageList = (PackageList)sender;

            // Setting Invoice to X gives Invoices = [X]; setting it to null gives an array holding
            // one null.
            packageList.Invoices = new WishInvoice[] { packageList.Invoice };
        }

        public OrderBLL OrderBLL
        {
            get { return (OrderBLL)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            SaveInvoice();
        }

        private void SaveInvoice()
        {
            if (this.Invoice != null)
            {
                // Passed as null when no shipping method is selected.
                var shippingMethod = logisticses.SelectedValue == null ? null : logisticses.SelectedValue.ToString();

                double weight = 0;
                // TryParse sets weight to 0 on text that is not a number, so "abc" saves 0.
                double.TryParse(txtWeight.Text, out weight);

                double shipping = 0;
                double.TryParse(txtShipping.Text, out shipping);

                // Uses a new OrderBLL for the current shop, not the OrderBLL dependency property.
                OrderBLL.CreateInstance(AppContext.CurrentShop).UpdateInvoice2(this.Invoice, txtLocalRemark.Text, txtTrackingNumber.Text, txtShipNote.Text, Convert.ToDouble(weight), Convert.ToDouble(shipping), shippingMethod);
            }
        }

        private void Generate_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new GenerateRemark();
            dialog.Owner = Window.GetWindow(this);

            // ShowDialog returns a nullable bool; only true replaces the remark, while cancel
            // keeps the old text.
            if (true == dialog.ShowDialog())
            {
                this.txtLocalRemark.Text = dialog.RemarkFormat(Invoice);
            }
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // Submission is allowed only in the AlreadyCheck local status; any other status just
            // shows a message.
            if (Invoice.LocalStatus == WishOrderLocalStatus.AlreadyCheck)
            {
                if (MessageBoxHelper.ConfirmYesNo(lang.SumbitSendWish))
                {
                    // Requires the OrderBLL dependency property to be set, since SubmitOnePackage
                    // is taken from it.
                    ThreadProxy.Execute<WishInvoice>(this.OrderBLL.SubmitOnePackage, this.Invoice, DefaultCallback);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(Errors.CheckedOperationStatus);
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // Successful results need no action; only errors are reported.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        private void RefreshShippingTypeList_Click(object sender, RoutedEventArgs e)
        {
            //刷新发货方式，让其重新加载运输方式
            SelectShippingType dialog = new SelectShippingType(_orderBLL.CurrentShop);
            if (dialog.ShowDialog() == true)
            {
                // The chosen services are stored through AddShippingDetails first, then shown as
                // the logistics options.
                _orderBLL.AddShippingDetails(dialog.ShippingList.SelectedItems.Cast<WishShippingService>().ToList());
                logisticses.ItemsSource = dialog.ShippingList.SelectedItems.Cast<WishShippingService>().ToArray();
            }

        }

        private void refreshPackageCode_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.ConfirmYesNo(lang.IsRefreshPackageCode))
            {
                // RefreshPackageCode takes an array, so the single invoice is wrapped in one.
                ThreadProxy.Execute<WishInvoice[]>(this.OrderBLL.RefreshPackageCode, new WishInvoice[] { this.Invoice }, DefaultCallback);
            }
        }
    }
}
