/*
 * A user control for showing invoice details, with two bindable dependency properties: OrderBLL,
 * which carries business-logic access for the markup, and Value, the invoice being shown. Changing
 * Value switches the whole control's IsEnabled so it can't be edited without an invoice.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.ViewModels;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// InvoiceInfo.xaml 的交互逻辑
    /// </summary>
    public partial class InvoiceInfo : UserControl
    {
        public InvoiceInfo()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty OrderBLLProperty = DependencyProperty.Register("OrderBLL", typeof(OrderBLL), typeof(InvoiceInfo), new PropertyMetadata(null));
        public OrderBLL OrderBLL
        {
            get
            {
                return (OrderBLL)GetValue(OrderBLLProperty);
            }
            set
            {
                SetValue(OrderBLLProperty, value);
            }
        }
        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(WishInvoice), typeof(InvoiceInfo), new PropertyMetadata(null, new PropertyChangedCallback(OnValueChanged)));

        public WishInvoice Value
        {
            get
            {
                return (WishInvoice)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
        /// <summary>
        /// A null value disables the control. Because Value is typed WishInvoice, any non-null
        /// value passes the type test and enables it. The callback does not run for the null
        /// default, so a new control stays enabled until a value is first set.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                ((InvoiceInfo)d).IsEnabled = false;
            }
            else
            {
                ((InvoiceInfo)d).IsEnabled = e.NewValue is WishInvoice;
            }
        }
    }
}
