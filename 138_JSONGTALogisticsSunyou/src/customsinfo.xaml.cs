/*
 * User control that lists the customs products of one order, bound through the Datas dependency
 * property. It lets the user delete a product while keeping at least one in the list.
 */
namespace JSON.GTA.Logistics.Sunyou
{
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Logistics.Sunyou.Properties;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so the owning view can bind each order's product
        /// collection to it.
        /// </summary>
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo));

        public CustomsInfo()
        {
            InitializeComponent();
        }

        public ObservableCollection<OrderProduct> Datas
        {
            get { return (ObservableCollection<OrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        /// <summary>
        /// A list holding a single product refuses deletion and shows a message instead, and a null
        /// list is ignored. The row's product comes from the button's Tag.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            var target = (ImageButton)sender;
            var container = this.Datas;
            if (container != null)
            {
                if (container.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(JSON.GTA.Logistics.Sunyou.Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        var product = target.Tag as OrderProduct;
                        container.Remove(product);
                        return;
                    }
                }
                else { MessageBoxHelper.ShowMessage(JSON.GTA.Logistics.Sunyou.Properties.Resources.ProductContainsAtLeastOneCustoms); }
            }
        }
    }
}
