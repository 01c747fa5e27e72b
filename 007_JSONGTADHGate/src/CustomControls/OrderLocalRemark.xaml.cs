/*
 * Hosts a local remark editor for one invoice and pushes each text change to the order logic. The
 * OrderBLL instance and the Invoice both come from outside through dependency properties. Nothing
 * is passed on until both are set.
 */
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.DHGate.CustomControls
{
    /// <summary>
    /// OrderLocalRemark.xaml 的交互逻辑
    /// </summary>
    public partial class OrderLocalRemark : UserControl
    {
        /// <summary>
        /// 获取或设置本地备注所属分销商
        /// </summary>
        public OrderBLL OrderBLL
        {
            get { return (OrderBLL)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }
        public static readonly DependencyProperty OrderBLLProperty =
            DependencyProperty.Register("OrderBLL", typeof(OrderBLL), typeof(OrderLocalRemark), new PropertyMetadata(null));


        /// <summary>
        /// 获取或设置本地备注所属配送单
        /// </summary>
        public DHInvoice Invoice
        {
            get { return (DHInvoice)GetValue(InvoiceProperty); }
            set { SetValue(InvoiceProperty, value); }
        }
        public static readonly DependencyProperty InvoiceProperty =
            DependencyProperty.Register("Invoice", typeof(DHInvoice), typeof(OrderLocalRemark), new PropertyMetadata(null));


        public OrderLocalRemark()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged fires on every edit, so SetRemark runs once per keystroke. Changes made
            // while either property is still null are skipped, not queued for later.
            if (OrderBLL != null && Invoice != null)
            {
                OrderBLL.SetRemark(Invoice);
            }
        }
    }
}
