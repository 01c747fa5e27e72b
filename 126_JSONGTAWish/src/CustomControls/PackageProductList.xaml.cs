/*
 * A WPF user control that exposes a sequence of WishOrder items through an ItemsSource dependency
 * property for listing a package's products.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// PackageProductList.xaml 的交互逻辑
    /// </summary>
    public partial class PackageProductList : UserControl
    {
        public PackageProductList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with no metadata or change callback, so assigning it runs no code in this
        /// class.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<WishOrder>), typeof(PackageProductList));

        public IEnumerable<WishOrder> ItemsSource
        {
            get { return (IEnumerable<WishOrder>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
