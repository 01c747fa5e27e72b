/*
 * User control with actions on a PayPal email record. Edit opens an AddPaypalEmail dialog on a
 * copy, and delete and validate act on the PaypalEmail property. Each action calls a PayPalBLL
 * created for AppContext.CurrentShop when the control is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.DAL;

namespace JSON.GTA.Ebay.CustomControlss
{
    public partial class PaypalOperation : UserControl
    {
        public static readonly DependencyProperty PaypalEmailProperty = DependencyProperty.Register("PaypalEmail", typeof(PaypalEmailInfo), typeof(PaypalOperation), new PropertyMetadata(null));
        private PayPalBLL _paypalBll = null;

        public PaypalOperation()
        {
            _paypalBll = PayPalBLL.CreateInstance(AppContext.CurrentShop);
            this.InitializeComponent();
        }

        public PaypalEmailInfo PaypalEmail
        {
            get { return (PaypalEmailInfo)GetValue(PaypalEmailProperty); }
            set { SetValue(PaypalEmailProperty, value); }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // Edit uses the record in the clicked Hyperlink's Tag. The dialog gets a copy made by
            // PaypalEmailInfo.Copy, with UpdatePaypal assigned to texs as its save callback.
            new JSON.GTA.Ebay.Views.AddPaypalEmail(PaypalEmailInfo.Copy(((System.Windows.Documents.Hyperlink)sender).Tag as PaypalEmailInfo)) { texs = UpdatePaypal }.ShowDialog(); ;
        }

        private void UpdatePaypal(PaypalEmailInfo paypal)
        {
            this._paypalBll.UpdatePaypalEmail(paypal);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            this._paypalBll.DeletePaypalEmail(PaypalEmail);
        }

        private void Validation_Click(object sender, RoutedEventArgs e)
        {
            // Validation goes through ThreadProxy.Execute with both trailing arguments set to
            // null, so this control does nothing with the outcome.
            JSON.GTA.Utilities.ThreadProxy.Execute<PaypalEmailInfo>(_paypalBll.ValidationPaypal, this.PaypalEmail, null, null);
        }
    }
}
