/*
 * Code-behind for a shipping-type picker. Its items and chosen EbayShippingTypeCode are exposed as
 * the ItemsSource and SelectedValue dependency properties for binding. The inner element's
 * mouse-down and selection changes are forwarded to the MyPreviewMouseDown and MySelectionChanged
 * delegates.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// EbayShippingTypeControls.xaml 的交互逻辑
    /// </summary>
    public partial class EbayShippingTypeControls : UserControl
    {
        /// <summary>
        /// Both properties are registered without metadata, so a change to either runs no code in
        /// this class.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
                DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(EbayShippingTypeControls));

        public static readonly DependencyProperty SelectedValueProperty =
                DependencyProperty.Register("SelectedValue", typeof(EbayShippingTypeCode), typeof(EbayShippingTypeControls));

        public EbayShippingTypeControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These are delegate properties rather than events: each assignment replaces the previous
        /// handler, and a null value makes the forwarding handler do nothing.
        /// </summary>
        public EventHandler<MouseButtonEventArgs> MyPreviewMouseDown { get; set; }
        private void internationalShipping_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.MyPreviewMouseDown != null)
            {
                this.MyPreviewMouseDown(sender, e);
            }
        }

        public EventHandler<SelectionChangedEventArgs> MySelectionChanged { get; set; }

        private void ShippingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.MySelectionChanged != null)
            {
                this.MySelectionChanged(sender, e);
            }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public EbayShippingTypeCode SelectedValue
        {
            get { return (EbayShippingTypeCode)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }
    }
}
