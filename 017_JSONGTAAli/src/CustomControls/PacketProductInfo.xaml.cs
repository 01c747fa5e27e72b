/*
 * A WPF user control that shows the packet order products given through ItemsSource and acts on
 * the rows selected in its list view. The copy handlers each check IsSelected, collect one value
 * per selected product (or one line per SKU attribute), join the values with newlines and pass the
 * text to ClipboardUtility. The stockout command opens a modal StockoutSetter dialog for the
 * product passed as the command parameter.
 */
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// Interaction logic for PacketProductInfo.xaml
    /// </summary>
    public partial class PacketProductInfo : UserControl
    {
        public static readonly RoutedUICommand SetStockout = new RoutedUICommand("SetStockout", "SetStockout", typeof(PacketProductInfo));
        /// <summary>
        /// Registered with a null default, so ItemsSource stays null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<PacketOrderProduct>),
            typeof(PacketProductInfo), new UIPropertyMetadata(null));
        public IEnumerable<PacketOrderProduct> ItemsSource
        {
            get
            {
                return (IEnumerable<PacketOrderProduct>)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }
        private bool isSelected = false;
        public PacketProductInfo()
        {
            this.InitializeComponent();
        }

        private void SetStockout_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is cast with as, so a parameter that is not a PacketOrderProduct
            // reaches the dialog as null.
            StockoutSetter w = new StockoutSetter(e.Parameter as PacketOrderProduct);
            // The dialog is owned by the window hosting this control, and ShowDialog blocks until
            // the dialog closes.
            w.Owner = Window.GetWindow(this);
            w.ShowDialog();
        }

        public bool IsSelected
        {
            get
            {
                // Reads the live selection of listView, so each copy handler does nothing while no
                // row is selected.
                return this.listView.SelectedItems.Count > 0;
            }
        }


        private void Copy_Title(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> m_list = new List<string>();
                foreach (var item in this.listView.GetSelectedItems<PacketOrderProduct>())
                {
                    m_list.Add(item.Product.ProductName);
                }
                // For example, two selected products named A and B give the text A, a newline,
                // then B.
                ClipboardUtility.SetText(string.Join(Environment.NewLine, m_list));
            }
        }

        private void Copy_Remark(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> m_list = new List<string>();
                foreach (var item in this.listView.GetSelectedItems<PacketOrderProduct>())
                {
                    m_list.Add(item.Product.Remark);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, m_list));
            }
        }
        private void Copy_Attribute(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> m_list = new List<string>();
                foreach (var item in this.listView.GetSelectedItems<PacketOrderProduct>())
                {
                    // Attributes are flattened: every PName:PValue pair becomes its own line, so
                    // two products with two attributes each give four lines, with no separator
                    // between products.
                    for (int i = 0; i < item.Product.AnalyzeSku.Length; i++)
                    {
                        string s = item.Product.AnalyzeSku[i].PName + ":" + item.Product.AnalyzeSku[i].PValue;
                        m_list.Add(s);
                    }
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, m_list));
            }
        }

        private void Copy_ProductID(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<long> m_list = new List<long>();
                foreach (var item in this.listView.GetSelectedItems<PacketOrderProduct>())
                {
                    m_list.Add(item.Product.ProductID);
                }
                // string.Join formats each long ID with its ToString before joining.
                ClipboardUtility.SetText(string.Join(Environment.NewLine, m_list));
            }
        }

        private void Copy_SKU(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> m_list = new List<string>();
                foreach (var item in this.listView.GetSelectedItems<PacketOrderProduct>())
                {
                    // The SKU copy uses the product's StoreCode, one line per selected row.
                    m_list.Add(item.Product.StoreCode);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, m_list));
            }
        }
    }
}
