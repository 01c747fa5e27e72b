/*
 * Lists order products bound through ItemsSource and lets the user select all rows from a header
 * check box. The user can then copy the SKU codes of the selected rows to the clipboard, one per
 * line. The Selected property reports whether any row is selected, and that decides between
 * copying and showing a notice.
 */
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;

using System.Windows.Controls;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.DHGate.CustomControls
{
    /// <summary>
    /// OrderProductList.xaml 的交互逻辑
    /// </summary>
    public partial class OrderProductList : UserControl
    {
        private bool selected = false;

        public OrderProductList()
        {
            InitializeComponent();
        }
        public IEnumerable<DHOrderProduct> ItemsSource
        {
            get { return (IEnumerable<DHOrderProduct>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<DHOrderProduct>), typeof(OrderProductList), new PropertyMetadata(null));

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Only a true check state selects every row; false or null clears the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        public bool Selected { get { return this.listView.SelectedItems.Count > 0; } }
        private void CopySkuCode_Click(object sender, RoutedEventArgs e)
        {
            if (Selected)
            {
                List<string> list = new List<string>();
                // Each selected item is cast to DHOrderProduct, so the list must hold only that
                // type. The clipboard is rewritten as codes are added and ends with all of them;
                // for example, two rows A1 and B2 leave two lines.
                foreach (DHOrderProduct item in this.listView.SelectedItems)
                {
                    list.Add(item.SkuCode);
                    ClipboardUtility.SetText(string.Join(System.Environment.NewLine, list));
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
            }
        }

    }
}
