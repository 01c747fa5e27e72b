/*
 * User control that shows an editable list of customs declaration items bound through the Datas
 * dependency property. Each row's delete button removes the item that the button carries in its
 * Tag.
 */
using JSON.GTA.ControlLibrary;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JSON.GTA.Logistics.Yanwen
{
    /// <summary>
    /// CustomsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class CustomsInfo : UserControl
    {
        public CustomsInfo()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty DatasProperty =
             DependencyProperty.Register("Datas", typeof(ObservableCollection<YwOrderProduct>), typeof(CustomsInfo));
        public ObservableCollection<YwOrderProduct> Datas
        {
            get { return (ObservableCollection<YwOrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        /// <summary>
        /// Nothing happens when Datas is null. When only one item is left, the user is told to keep
        /// at least one, so this handler never empties the list. Otherwise, after the user
        /// confirms, the Tag object is removed; a Tag that is not in the list leaves the list
        /// unchanged.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            var btn = (ImageButton)sender;
            var datas = Datas;
            if (datas != null)
            {
                if (datas.Count > 1)
                {
                    if (MessageBoxHelper.Confirm("是否删除该项报关信息?"))
                    {
                        var obj = (btn as FrameworkElement).Tag as YwOrderProduct;
                        datas.Remove(obj);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("至少保留一项报关信息！");
                }
            }
        }
    }
}
