/*
 * Runs a dialog that lists orders from the Items property and lets the user pick exactly one.
 * Select stores the chosen AliOrder in order and closes with DialogResult true, and otherwise
 * shows a message and stays open.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectViewOrder.xaml 的交互逻辑
    /// </summary>
    public partial class SelectViewOrder : BaseWindow
    {
        public SelectViewOrder()
        {
            InitializeComponent();
        }

        public IEnumerable Items
        {
            get { return (IEnumerable)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }
        /// <summary>
        /// Items is registered as a dependency property so XAML can bind to it. It defaults to
        /// null.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
          DependencyProperty.Register("Items", typeof(IEnumerable), typeof(SelectViewOrder), new PropertyMetadata(null));

        public AliOrder order { get; private set; }
        private void Select_Click(object sender, RoutedEventArgs e)
        {
            // Zero selections and several selections both get the same message.
            if (this.listView.SelectedItems.Count == 1)
            {
                order = this.listView.SelectedItem as AliOrder;
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择一项要显示的订单，不能多选！");
            }
        }
    }
}
