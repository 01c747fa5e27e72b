/*
 * Code-behind for a WPF control that shows a bindable list of customs product rows. The user
 * deletes a row through an image button whose Tag carries that row. Deletion needs confirmation,
 * and the last remaining row is never removed. A unit list is read once and then cached.
 */
using JSON.GTA.ControlLibrary;
using System.Collections.ObjectModel;
using System.Windows;
using JSON.GTA.Logistics.EtsExpress.Properties;

namespace JSON.GTA.Logistics.EtsExpress
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo
    {
        /// <summary>
        /// Registered with empty metadata, so Datas is null until it is bound or set, and deletion
        /// then does nothing.
        /// </summary>
        public static readonly DependencyProperty DatasProperty
            = DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>),
                typeof(CustomsInfo), new PropertyMetadata());

        public CustomsInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 报关信息
        /// </summary>
        public ObservableCollection<OrderProduct> Datas
        {
            get
            {
                return (ObservableCollection<OrderProduct>)GetValue(DatasProperty);
            }
            set
            {
                SetValue(DatasProperty, value);
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            var imageButton = (ImageButton)sender;
            // The button's Tag must hold the row's OrderProduct for Remove to find it.
            var item = imageButton.Tag as OrderProduct;

            var ds = Datas;
            if (ds != null)
            {
                // At least one row must remain: with two rows, deletion asks for confirmation;
                // with one, only a message is shown.
                if (ds.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        ds.Remove(item);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Properties.Resources.ProductContainsAtLeastOneCustoms);
                }
            }
        }

        MyType[] units;
        public MyType[] Units
        {
            get
            {
                // Filled from OrderProduct.Units on first read; later reads return the cached
                // array.
                if (units == null)
                {
                    units = OrderProduct.Units;
                }
                return units;
            }
        }
    }
}
