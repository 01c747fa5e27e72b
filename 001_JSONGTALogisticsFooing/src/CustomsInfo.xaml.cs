/*
 * Shows a list of customs products bound through the Datas dependency property and lets the user
 * delete entries from it, refusing to remove the last one.
 */
namespace JSON.GTA.Logistics.Fooing {
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Logistics.Fooing.Properties;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl {
        /// <summary>
        /// Defaults to null, and while it is null DeleteItem_Click does nothing.
        /// </summary>
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo), new PropertyMetadata(null));
        public CustomsInfo() {
            this.InitializeComponent();
        }
        public ObservableCollection<OrderProduct> Datas {
            get { return (ObservableCollection<OrderProduct>)this.GetValue(DatasProperty); }
            set { this.SetValue(DatasProperty, value); }
        }
        private void DeleteItem_Click(object sender, RoutedEventArgs e) {
            ImageButton button = sender as ImageButton;
            var datas = Datas;
            if(datas != null) {
                // Removal needs more than one entry, so this button cannot empty the list; with
                // one entry left a message is shown instead.
                if(datas.Count > 1) {
                    if(MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts)) {
                        // The button's Tag carries the product to remove.
                        OrderProduct currentOrder = button.Tag as OrderProduct;
                        datas.Remove(currentOrder);
                    }
                } else {
                    MessageBoxHelper.ShowMessage(Properties.Resources.ProductContainsAtLeastOneCustoms);
                }
            }
        }
    }
}
