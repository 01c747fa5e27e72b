/*
 * User control for editing an EbayInvoice's local remark. It stays disabled until Value holds an
 * EbayInvoice. When the remark TextBox loses focus with changed text, the invoice and the new text
 * are passed to OrderBLL.UpdateLocalRemark through ThreadProxy.Execute. Errors from that call are
 * shown in a message box. OrderBLL must be set before the user edits a remark, because the save
 * reads that property.
 */
using System.Windows.Controls;
using System.Windows;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using System.Windows.Media.Animation;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// Interaction logic for InvoiceInfo.xaml
    /// </summary>
    public partial class InvoiceInfo : UserControl
    {
        /// <summary>
        /// Every change of Value runs OnValueChanged, which keeps IsEnabled in step with it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(EbayInvoice), typeof(InvoiceInfo), new PropertyMetadata(null, new PropertyChangedCallback(OnValueChanged)));
        public static readonly DependencyProperty OrderBLLProperty = DependencyProperty.Register("OrderBLL", typeof(OrderBLL), typeof(InvoiceInfo), new PropertyMetadata(null));

        public InvoiceInfo()
        {
            this.InitializeComponent();
            // The control starts disabled because there is no invoice yet for an edit to be saved
            // against.
            this.IsEnabled = false;
        }

        /// <summary>
        /// 值
        /// </summary>
        public EbayInvoice Value
        {
            get { return (EbayInvoice)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InvoiceInfo adv = d as InvoiceInfo;
            // Setting Value to null, or to anything that is not an EbayInvoice, disables the
            // control again.
            adv.IsEnabled = e.NewValue is EbayInvoice;
        }
       
        /// <summary>
        /// 订单BLL
        /// </summary>
        public OrderBLL OrderBLL
        {
            get { return (OrderBLL)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }

        /// <summary>
        /// 订单本地备注改变，更新数据库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalRemark_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Value != null)
            {
                TextBox text = sender as TextBox;
                // The save is skipped when the text matches the stored remark, so simply tabbing
                // through the box starts no update.
                if (!CompareString(text.Text, Value.LocalRemark))
                {
                    //更新数据
                    ThreadProxy.Execute<EbayInvoice, string>(OrderBLL.UpdateLocalRemark, this.Value, text.Text, NoReturnValueCallback, null);
                }
            }
        }
        private bool CompareString(string val1, string val2)
        {
            // Null, empty and whitespace-only strings count as equal, so null against "  " gives
            // true.
            if (string.IsNullOrWhiteSpace(val1) && string.IsNullOrWhiteSpace(val2))
            {
                return true;
            }
            else
            {
                // Otherwise the comparison is exact and case-sensitive: "a" against "a " gives
                // false and triggers a save.
                return val1 == val2;
            }
        }
        /// <summary>
        /// 不需要返回值的回调
        /// </summary>
        /// <param name="result"></param>
        private void NoReturnValueCallback(ThreadProxyCallbackResult result)
        {
            // A successful update shows nothing, and only a failure reaches the user.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
    }
}
