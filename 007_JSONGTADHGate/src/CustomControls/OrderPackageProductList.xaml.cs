/*
 * A display-only list of package products. The control has no handlers, and its only state is the
 * ItemsSource dependency property that callers bind a sequence of DHPackageProduct to.
 */
using JSON.GTA.DHGate.Entity;
using System.Collections.Generic;
using System.Windows;

using System.Windows.Controls;

namespace JSON.GTA.DHGate.CustomControls
{
	/// <summary>
	/// PackageProductList.xaml 的交互逻辑
	/// </summary>
	public partial class PackageProductList : UserControl
	{
		public PackageProductList()
		{
			this.InitializeComponent();
		}
		public IEnumerable<DHPackageProduct> ItemsSource
		{
			get { return (IEnumerable<DHPackageProduct>)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register("ItemsSource", typeof(IEnumerable<DHPackageProduct>), typeof(PackageProductList), new PropertyMetadata(null));


	}
}
