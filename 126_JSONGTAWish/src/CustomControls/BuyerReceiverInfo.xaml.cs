/*
 * A user control that exposes one WishInvoice through the Datas dependency property, so its markup
 * can bind to the invoice supplied by a parent.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// BuyerReceiverInfo.xaml 的交互逻辑
    /// </summary>
    public partial class BuyerReceiverInfo : UserControl
    {
        public BuyerReceiverInfo()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The default is null and no change callback is registered, so assigning a new invoice
        /// only updates bindings.
        /// </summary>
        public static readonly DependencyProperty DatasProperty =
          DependencyProperty.Register("Datas", typeof(WishInvoice), typeof(BuyerReceiverInfo), new PropertyMetadata(null));
        public WishInvoice Datas
        {
            get
            {
                return (WishInvoice)GetValue(DatasProperty);
            }
            set
            {
                this.SetValue(DatasProperty, value);
            }
        }
    }
}
