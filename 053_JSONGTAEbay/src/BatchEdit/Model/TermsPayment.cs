/*
 * Batch-edit model for the payment terms of the shop given at construction. GetValue copies the
 * PayPal address and the payment-method list into a TermsPaymentInfo. The single
 * AlterTermsPaymentProcessor for that shop works on this value, and SetValue writes both fields
 * back onto the product.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class TermsPayment : SimpleModelBase<TermsPaymentInfo>
    {
        private ONLINE_SHOP _currentShop;

        public TermsPayment(ONLINE_SHOP currentShop)
        {
            _currentShop = currentShop;
        }

        public override string Title
        {
            get { return lang.TermsPaymentTitle; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[] { new AlterTermsPaymentProcessor(_currentShop) };
        }

        protected override TermsPaymentInfo GetValue(JSON.GTA.Ebay.Entity.EbayItemBusinessProduct product)
        {
            return new TermsPaymentInfo(product.PayPalEmailAddress, product.PaymentMethods);
        }

        protected override void SetValue(ref JSON.GTA.Ebay.Entity.EbayItemBusinessProduct product, TermsPaymentInfo value)
        {
            // Both fields are replaced together, so a null in either one clears that field on the
            // product.
            product.PayPalEmailAddress = value.PayPalEmailAddress;
            product.PaymentMethods = value.PaymentMethods;
        }
    }
}
