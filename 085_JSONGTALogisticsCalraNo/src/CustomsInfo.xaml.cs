/*
 * Code-behind for an editor of customs product lines, whose rows are bound to the Datas dependency
 * property. Its only logic is row deletion, which keeps at least one product in the list and asks
 * for confirmation before removing.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.CalraNo.Properties;

using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo
    {
        /// <summary>
        /// Registered with a null default, so Datas stays null until the owner binds or sets a
        /// collection. Until then the delete handler does nothing.
        /// </summary>
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo), new PropertyMetadata(null));
        /// <summary>
        /// 获取或设置报关信息
        /// </summary>
        public ObservableCollection<OrderProduct> Datas
        {
            get { return (ObservableCollection<OrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        public CustomsInfo()
        {
            InitializeComponent();
        }

        #region 事件处理

        void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // Each delete button carries its row's OrderProduct in Tag, which identifies the item
            // to remove.
            var button = (ImageButton)sender;
            var datas = Datas;

            if (datas != null)
            {
                // A list with a single item is never emptied; the user gets a message instead.
                if (datas.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        var item = button.Tag as OrderProduct;
                        datas.Remove(item);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Properties.Resources.ProductContainsAtLeastOneCustoms);
                }
            }
        }

        #endregion
    }
}
