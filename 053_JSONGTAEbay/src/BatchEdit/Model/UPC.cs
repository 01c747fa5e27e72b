/*
 * Batch-edit model for the product's UPC, built on TextModelBase: GetValue reads product.UPC and
 * SetValue stores the processed string back.
 */
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class UPC : TextModelBase
    {
        public override string Title
        {
            get { return lang.UPC; }
        }

        protected override string GetValue(EbayItemBusinessProduct product)
        {
            return product.UPC;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, string value)
        {
            product.UPC = value;
        }
    }
}
