/*
 * Displays product sources from a bindable ItemsSource of any enumerable type. The property has no
 * change callback, so only the XAML bindings react to new values.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Controls
{
    public partial class ProductSourceView : UserControl
    {
        public ProductSourceView()
        {
            InitializeComponent();
        }

        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable), typeof(ProductSourceView), new PropertyMetadata((PropertyChangedCallback)null));
    }
}
