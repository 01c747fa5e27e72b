/*
 * A page that shows a row of marketplace icons taken from application resources. Open_Click opens
 * a fixed web order address through WebUtility.OpenUrl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// WebErpOrder.xaml 的交互逻辑
    /// </summary>
    public partial class WebErpOrder : Page
    {
        public WebErpOrder()
        {
            InitializeComponent();

            // Each icon is looked up by key in Application.Current.Resources. A missing key or a
            // value that is not an ImageSource puts null in the array rather than throwing, and
            // the array order sets the display order.
            this._itemsControl.ItemsSource = new ImageSource[]{
              System.Windows.Application.Current.Resources["Images_Iocn_AliExpress"] as ImageSource,
              System.Windows.Application.Current.Resources["Images_Iocn_Ebay"] as ImageSource,
              System.Windows.Application.Current.Resources["Images_Iocn_Wish"] as ImageSource,
              System.Windows.Application.Current.Resources["Images_Iocn_Lazada"] as ImageSource,
              System.Windows.Application.Current.Resources["Images_Iocn_Shopee"] as ImageSource,
              System.Windows.Application.Current.Resources["Images_Iocn_Shopyy"] as ImageSource,
              System.Windows.Application.Current.Resources["Images_Iocn_Shopify"] as ImageSource,
              System.Windows.Application.Current.Resources["Images_Iocn_Vova"] as ImageSource,
              System.Windows.Application.Current.Resources["Images_Iocn_Cdiscount"] as ImageSource
            };
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // The target is a fixed absolute URI whose fragment selects the pending tab, so
            // changing the order view means editing this literal.
            WebUtility.OpenUrl(new Uri("https://erp2.example/#/order/pendingw?tab=Pending"));
        }
    }
}
