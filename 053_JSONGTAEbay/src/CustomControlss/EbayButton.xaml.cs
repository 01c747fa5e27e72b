/*
 * Code-behind for a button-like user control whose label is bound through MyContent and whose
 * inner click is passed to the MyClick delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// EbayButton.xaml 的交互逻辑
    /// </summary>
    public partial class EbayButton : UserControl
    {
        public static readonly DependencyProperty MyContentProperty =
                DependencyProperty.Register("MyContent", typeof(string), typeof(EbayButton));

        public EbayButton()
        {
            InitializeComponent();
        }

        public string MyContent
        {
            get { return (string)GetValue(MyContentProperty); }
            set { SetValue(MyContentProperty, value); }
        }

        /// <summary>
        /// This is a plain delegate property, not an event, so assigning it replaces any earlier
        /// handler. The sender passed on is the inner element.
        /// </summary>
        public EventHandler<RoutedEventArgs> MyClick { get; set; }

        private void Add_ShippingService_Click(object sender, RoutedEventArgs e)
        {
            if (this.MyClick != null)
            {
                this.MyClick(sender, e);
            }
        }
    }
}
