/*
 * Shows the customs product entries bound to Datas and lets the user delete one row at a time.
 * Each delete button's Tag carries that row's OrderProduct, and the list is never allowed to drop
 * below one entry.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.ChinaPost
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
        
        public ObservableCollection<OrderProduct> Datas
        {
            get { return (ObservableCollection<OrderProduct>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }
        
        /// <summary>
        /// Registered with a null default, so Datas stays null until a binding or a caller supplies
        /// a collection; the delete handler then does nothing.
        /// </summary>
        public static readonly DependencyProperty DatasProperty =
            DependencyProperty.Register("Datas", typeof(ObservableCollection<OrderProduct>), typeof(CustomsInfo), new PropertyMetadata(null));

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            ImageButton btn = (ImageButton)sender;
            var items = Datas;
            if (items != null)
            {
                // With only one entry left, removal is refused with a message; with two or more
                // entries, the user must confirm first.
                if (items.Count > 1)
                {
                    if (MessageBoxHelper.Confirm(Properties.Resources.ConfirmTheRemovalTheCurrentCustomsProducts))
                    {
                        var m = btn.Tag as OrderProduct;
                        items.Remove(m);
                    }
                }
                else { MessageBoxHelper.ShowMessage(Properties.Resources.ProductContainsAtLeastOneCustoms); }
            }
        }
    }
}
