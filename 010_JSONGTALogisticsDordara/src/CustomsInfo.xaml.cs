/*
 * Hosts an editable list of customs products bound through the Datas dependency property, and lets
 * the user delete entries while always keeping at least one.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Dordara.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Dordara
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        public CustomsInfo()
        {
            this.InitializeComponent();
        }

        public ObservableCollection<OrderProduct> Datas
        {
            get { return (ObservableCollection<OrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default value is null until a binding or caller sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty DatasProperty =
             DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo));

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // The product to delete comes from the button's Tag, not its DataContext.
            var me = (ImageButton)sender;
            var datas = Datas;
            // When no collection is bound, the click does nothing.
            if (datas != null)
            {
                // The last remaining product cannot be deleted; the user gets a message instead.
                if (datas.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        var data = me.Tag as OrderProduct;
                        datas.Remove(data);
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
