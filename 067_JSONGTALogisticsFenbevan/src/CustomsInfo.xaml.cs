/*
 * Shows a bound collection of customs order products and lets the user delete one with a per-row
 * image button. The handler asks for confirmation and refuses to delete the last remaining
 * product.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Fenbevan.Properties;
namespace JSON.GTA.Logistics.Fenbevan
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        /// <summary>
        /// The default is null, so Datas stays null until a binding or caller sets it; the click
        /// handler checks for this.
        /// </summary>
        public static readonly DependencyProperty DatasProperty
            = DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo), new PropertyMetadata(null));
        public ObservableCollection<OrderProduct> Datas
        {
            get { return (ObservableCollection<OrderProduct>)this.GetValue(DatasProperty); }
            set { this.SetValue(DatasProperty, value); }
        }
        public CustomsInfo()
        {
            InitializeComponent();
        }
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // A direct cast, so a sender other than an ImageButton throws InvalidCastException.
            var btn = (ImageButton)sender;
            var obs = this.Datas;
            if (obs!=null)
            {
                // With one item left, a message is shown instead, so this handler cannot empty the
                // list.
                if (obs.Count>1)
                {
                    if (MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        // The product to remove is read from the clicked button's Tag.
                        var data = btn.Tag as OrderProduct;
                        obs.Remove(data);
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
