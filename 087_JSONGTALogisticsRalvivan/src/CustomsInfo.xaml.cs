/*
 * A WPF user control for editing customs declaration products, with Unit holding the unit options
 * and Datas the product rows, both as dependency properties the XAML can bind to. Its delete
 * button handler removes the clicked row from Datas after the user confirms, but never lets the
 * list drop below one row.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.Ralvivan.Properties;

namespace JSON.GTA.Logistics.Ralvivan
{
    /// <summary>
    /// 报关信息
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        /// <summary>
        /// 报关信息
        /// </summary>
        public CustomsInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 单位数据源
        /// </summary>
        public ReadOnlyCollection<BasicOption> Unit
        {
            get
            {
                return (ReadOnlyCollection<BasicOption>)this.GetValue(UnitProperty);
            }
            set
            {
                this.SetValue(UnitProperty, value);
            }
        }

        /// <summary>
        /// Registered with a null default, so Unit stays null until a caller or binding sets it.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register("Unit", typeof(ReadOnlyCollection<BasicOption>), typeof(CustomsInfo), new PropertyMetadata(null));

        /// <summary>
        /// 报关项数据源
        /// </summary>
        public ObservableCollection<RusOrderProduct> Datas
        {
            get
            {
                return (ObservableCollection<RusOrderProduct>)this.GetValue(DatasProperty);
            }
            set
            {
                this.SetValue(DatasProperty, value);
            }
        }

        /// <summary>
        /// Defaults to null, and the delete handler does nothing while it is unset; removing from
        /// this collection raises change notifications for bound lists.
        /// </summary>
        public static readonly DependencyProperty DatasProperty =
            DependencyProperty.Register("Datas", typeof(ObservableCollection<RusOrderProduct>), typeof(CustomsInfo), new PropertyMetadata(null));

        /// <summary>
        /// 删除一项
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            ImageButton imgBtn = (ImageButton)sender;
            ObservableCollection<RusOrderProduct> dataCollection = Datas;
            if (dataCollection != null)
            {
                // Keeps at least one row: with Count 2 a confirmed delete leaves 1, while with
                // Count 1 the user gets a message and nothing is removed.
                if (dataCollection.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        // The row to remove comes from the button's Tag; if Tag is not a
                        // RusOrderProduct, item is null and Remove leaves the collection
                        // unchanged.
                        RusOrderProduct item = imgBtn.Tag as RusOrderProduct;
                        dataCollection.Remove(item);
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
