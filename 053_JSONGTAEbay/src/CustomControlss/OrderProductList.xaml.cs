/*
 * Lists an order's products (EbayItem) and opens a modal edit dialog for one of them, passing the
 * invoice held in the Invoice property. The control enables itself only while Invoice holds an
 * EbayInvoice, so EditProduct_Click can read Invoice once the control is usable. A header check
 * box selects or clears every row.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Errors = JSON.GTA.Ebay.BLL.Errors;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// OrderProductList.xaml 的交互逻辑
    /// </summary>
    public partial class OrderProductList : UserControl
    {
        public OrderProductList()
        {
            InitializeComponent();            
        }

        public IEnumerable<EbayItem> ItemsSource
        {
            get { return (IEnumerable<EbayItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<EbayItem>), typeof(OrderProductList), new PropertyMetadata(null));

        public EbayInvoice Invoice
        {
            get { return (EbayInvoice)GetValue(InvoiceProperty); }
            set { SetValue(InvoiceProperty, value); }
        }

        public static readonly DependencyProperty InvoiceProperty =
            DependencyProperty.Register("Invoice", typeof(EbayInvoice), typeof(OrderProductList), new PropertyMetadata(null, OnInvoiceChanged));

        /// <summary>
        /// Setting Invoice to null or to a non-invoice disables the whole control, and any
        /// EbayInvoice enables it.
        /// </summary>
        private static void OnInvoiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OrderProductList).IsEnabled = e.NewValue is EbayInvoice;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void EditProduct_Click(object sender, RoutedEventArgs e)
        {
            // Editing is refused when the invoice's ContainPackage has more than one entry; with
            // one or none, the edit goes ahead.
            if (Invoice.ContainPackage.Count() > 1)
            {
                MessageBoxHelper.ShowMessage(Errors.PackageSpitNotEditOrderProduct);
                return;
            }
            // The button's Tag carries the row's EbayItem.
            EditProduct(((ImageButton)sender).Tag as EbayItem);
        }

        private void EditProduct(EbayItem item)
        {
            // The dialog is owned by the window hosting this control and gets the item, the order
            // it belongs to and the current invoice.
            new JSON.GTA.Ebay.Views.EditOrderProduct(item, item.OwnerOrder, Invoice) { Owner = Window.GetWindow(this) }.ShowDialog();
        }
    }
}
