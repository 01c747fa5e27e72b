/*
 * Code-behind that passes the inner remove control's click to the MyClick delegate, if assigned.
 * Because MyClick is a property, a new assignment replaces the previous handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// EbayDeleteShipping.xaml 的交互逻辑
    /// </summary>
    public partial class EbayDeleteShipping : UserControl
    {
        public EbayDeleteShipping()
        {
            InitializeComponent();
        }

        public EventHandler<RoutedEventArgs> MyClick { get; set; }

        private void Remove_ShippingService_Click(object sender, RoutedEventArgs e)
        {
            if (this.MyClick != null)
            {
                this.MyClick(sender, e);
            }
        }
    }
}
