/*
 * Displays a package's products in a list bound through the ItemsSource dependency property, which
 * defaults to null. The code-behind adds no logic beyond that property.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace JSON.GTA.Ebay.CustomControlss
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

        public IEnumerable<EbayPackageProduct> ItemsSource
        {
            get { return (IEnumerable<EbayPackageProduct>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<EbayPackageProduct>), typeof(PackageProductList), new PropertyMetadata(null));
    }
}
