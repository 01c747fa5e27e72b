/*
 * Shows an order's customs product lines, held in the Datas dependency property, and lets the user
 * remove one through a button whose Tag carries the product. Removal asks for confirmation first.
 * When only one product remains it is refused with a message, so this control cannot empty the
 * collection.
 */
using JSON.GTA.ControlLibrary;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
namespace JSON.GTA.Logistics.ChinaPostInformation
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        public static readonly DependencyProperty DatasProperty =
            DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo), new PropertyMetadata(null));

        public CustomsInfo()
        {
            InitializeComponent();
        }
        public ObservableCollection<OrderProduct> Datas
        {
            get { return (ObservableCollection<OrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as ImageButton;
            var source = this.Datas;
            if (source != null)
            {
                // Requiring Count > 1 keeps at least one product: with two items one may be
                // removed, but with one the user only sees the warning.
                if (source.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        var product = item.Tag as OrderProduct;
                        // Removing from the ObservableCollection raises change notifications, so
                        // any list bound to Datas updates without further code.
                        source.Remove(product);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Properties.Resources.ProductContainsAtLeastOneCustoms);
                }
            }
        }
    }
}
