/*
 * Shows an order's PayPal transaction details in a list bound through ItemsSource. The user can
 * copy the selected row's external transaction ID to the clipboard, or select and clear every row
 * with a header check box.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Formats = JSON.GTA.Ebay.BLL.Formats;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// OrderPayPalDetaisl.xaml 的交互逻辑
    /// </summary>
    public partial class OrderPayPalDetaisl : UserControl
    {
        public OrderPayPalDetaisl()
        {
            InitializeComponent();
        }

        public IEnumerable<EbayPayPalTransactionDetails> ItemsSource
        {
            get { return (IEnumerable<EbayPayPalTransactionDetails>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<EbayPayPalTransactionDetails>), typeof(OrderPayPalDetaisl), new PropertyMetadata(null));

        private void CopyPay_Click(object sender, RoutedEventArgs e)
        {
            // Only SelectedItem, the first selected row, is used. With no row selected, the user
            // is asked to select at least one.
            if (listView.SelectedItem != null)
            {
                // The success message appears only when ClipboardUtility.SetText returns true.
                if (ClipboardUtility.SetText(string.Join(Environment.NewLine, (listView.SelectedItem as EbayPayPalTransactionDetails).ExternalTransactionID)))
                {
                    MessageBoxHelper.ShowMessage(Lang.CopySucceed);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(string.Format(Formats.LeastSelectNItems, 1));
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state falls to the else
            // branch and clears the selection.
            if ((sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }
    }
}
