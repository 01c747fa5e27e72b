/*
 * Batch-edit model for a product's return policy, tied to the shop given at construction. GetValue
 * bundles the site ID and return policy into a ReturnProductInfo. The only processor is an
 * AlterReturnProductProcessor built for that shop. SetValue copies just the policy back onto the
 * product.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class ReturnProduct : SimpleModelBase<ReturnProductInfo>
    {
        private ONLINE_SHOP _currentShop;

        public ReturnProduct(ONLINE_SHOP currentShop)
        {
            _currentShop = currentShop;
        }

        #region IModel 成员

        public override string Title
        {
            get { return lang.ReturnProduct; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[] { new AlterReturnProductProcessor(_currentShop) };
        }

        protected override ReturnProductInfo GetValue(EbayItemBusinessProduct product)
        {
            return new ReturnProductInfo(product.SiteID, product.ReturnPolicy);
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, ReturnProductInfo value)
        {
            // Only the policy is written back; SiteId travels with the value as context and is
            // never stored on the product.
            product.ReturnPolicy = value.ReturnProduct;
        }

        #endregion
    }

    class ReturnProductInfo
    {
        public ReturnProductInfo(int? siteId, EbayItemReturnPolicyDetails returnProduct)
        {
            this.SiteId = siteId;
            this.ReturnProduct = returnProduct;

        }

        public int? SiteId { get; private set; }

        public EbayItemReturnPolicyDetails ReturnProduct { get; private set; }
    }
}
