/*
 * Lists orders bound through ItemsSource and offers two actions on them. A header check box
 * selects or clears all rows, and a copy command puts the selected order ids on the clipboard, one
 * per line. CheckIsSelected guards the copy and tells the user when nothing is selected.
 */
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using System.Windows.Controls;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.DHGate.CustomControls
{
    /// <summary>
    /// OrderList.xaml 的交互逻辑
    /// </summary>
    public partial class OrderList : UserControl
    {
        public OrderList()
        {
            InitializeComponent();
        }
        public IEnumerable<DHOrder> ItemsSource
        {
            get { return (IEnumerable<DHOrder>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<DHOrder>), typeof(OrderList), new PropertyMetadata(null));


        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only a true state selects every row; false and the
            // indeterminate null both clear the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        //复制订单号
        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Joins ids with the platform line break; for example, orders 1001 and 1002 give
                // two lines. The success message appears only when the clipboard write returns
                // true.
                if (ClipboardUtility.SetText(string.Join(System.Environment.NewLine, listView.GetSelectedItems<DHOrder>().Select(p => p.OrderId))))
                    MessageBoxHelper.ShowMessage(Lang.CopySucceed);
            }
        }

        /// <summary>
        /// 验证MartipleFunctionListView中的项是否被选中，如果没有则显示提示信心
        /// </summary>
        /// <returns></returns>
        private bool CheckIsSelected()
        {
            if (this.listView.SelectedItems.Count > 0)
                return true;
            MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
            return false;
        }
    }
}
