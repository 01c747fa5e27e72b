/*
 * A user control that lists eBay orders, bound through an ItemsSource typed as
 * IEnumerable<EbayOrder>. A header checkbox selects or clears all rows. Three handlers copy a
 * field of the selected order to the clipboard through ClipboardUtility: the sales record number,
 * the order ID or the buyer's checkout message. Each copy does nothing while no row is selected.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Utilities;
using System.Collections;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// OrderList.xaml 的交互逻辑
    /// </summary>
    public partial class OrderList : System.Windows.Controls.UserControl
    {
        public OrderList()
        {
            InitializeComponent();
        }

        public IEnumerable<EbayOrder> ItemsSource
        {
            get { return (IEnumerable<EbayOrder>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// Defaults to null.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ItemsSourceProperty = System.Windows.DependencyProperty.Register("ItemsSource", typeof(IEnumerable<EbayOrder>), typeof(OrderList), new System.Windows.PropertyMetadata(null));


        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // A null (indeterminate) checkbox state counts as unchecked and clears the selection.
            if ((sender as CheckBox).IsChecked == true)
                listView.SelectAll();
            else
                listView.UnselectAll();
        }

        /// <summary>
        /// True when at least one row is selected. The copy handlers read listView.SelectedItem,
        /// which is the first selected row when several are selected.
        /// </summary>
        public bool IsSelected { get { return listView.SelectedItems.Count > 0; } }

        private void CopySalesID_Click(object sender, RoutedEventArgs e)
        {
            // The cast assumes every row is an EbayOrder.
            if (IsSelected)
                ClipboardUtility.SetText(((EbayOrder)listView.SelectedItem).SellingManagerSalesRecordNumber.ToString());
        }

        private void CopyOrderID_Click(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
                ClipboardUtility.SetText(((EbayOrder)listView.SelectedItem).OrderID.ToString());
        }

        private void CopyBuyermessage_Click(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
                ClipboardUtility.SetText(((EbayOrder)listView.SelectedItem).BuyerCheckoutMessage.ToString());
        }

    }
}
