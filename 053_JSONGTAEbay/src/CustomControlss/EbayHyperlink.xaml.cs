/*
 * Code-behind for a hyperlink-style user control. Its text and an arbitrary payload are bound
 * through MyContent and MyTag, and its click is re-raised as the MyClick event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// EbayHyperlink.xaml 的交互逻辑
    /// </summary>
    public partial class EbayHyperlink : UserControl
    {
        public static readonly DependencyProperty MyContentProperty =
                DependencyProperty.Register("MyContent", typeof(string), typeof(EbayHyperlink));

        public static readonly DependencyProperty MyTagProperty =
                DependencyProperty.Register("MyTag", typeof(object), typeof(EbayHyperlink));

        public EbayHyperlink()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the delegate properties of the other controls here, this is an event, so several
        /// handlers can subscribe. The sender passed on is the inner element, not this control.
        /// </summary>
        public event EventHandler<System.Windows.RoutedEventArgs> MyClick;

        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            if (this.MyClick != null)
            {
                this.MyClick(sender, e);
            }
        }

        public string MyContent
        {
            get { return (string)GetValue(MyContentProperty); }
            set { SetValue(MyContentProperty, value); }
        }

        public object MyTag
        {
            get { return GetValue(MyTagProperty); }
            set { SetValue(MyTagProperty, value); }
        }
    }
}
