using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.DHGate.CustomControls
{
    /// <summary>
    /// InvoiceInfo.xaml 的交互逻辑
    /// </summary>
    public partial class InvoiceInfo : UserControl
    {
        // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DHInvoice), typeof(InvoiceInfo), new PropertyMetadata(null, new PropertyChangedCallback(InvoiceInfo.OnValueChanged)));

        public DHInvoice Value
        {
            get { return (DHInvoice)this.GetValue(InvoiceInfo.ValueProperty); }
            set { this.SetValue(InvoiceInfo.ValueProperty, value); }
        }

        /// <summary>
        /// The control is enabled only while Value holds a DHInvoice; setting it to null disables
        /// it again.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InvoiceInfo)d).IsEnabled = e.NewValue is DHInvoice;
        }

        // Using a DependencyProperty as the backing store for OrderBLL.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OrderBLLProperty =
            DependencyProperty.Register("OrderBLL", typeof(OrderBLL), typeof(InvoiceInfo), new PropertyMetadata(null));

        public OrderBLL OrderBLL
        {
            get { return (OrderBLL)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }



        public InvoiceInfo()
        {
            InitializeComponent();

            //默认为false，当value被赋值时，再为true
            this.IsEnabled = false;
        }

    }
}
