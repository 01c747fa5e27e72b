/*
 * Batch-edit model for the shipping settings of the shop given at construction. Its value is the
 * whole product rather than one field: GetValue hands the product itself to the
 * AlterShippingTemplateProcessor. SetValue then replaces the caller's reference with whatever
 * product comes back, so the processor may change any part of it.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class ShippingTemplate : SimpleModelBase<Ebay.Entity.EbayItemBusinessProduct>
    {
        public ShippingTemplate(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        public override string Title
        {
            get { return lang.ShippingTitle; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[] { new AlterShippingTemplateProcessor(CurrentShop) };
        }

        protected override JSON.GTA.Ebay.Entity.EbayItemBusinessProduct GetValue(JSON.GTA.Ebay.Entity.EbayItemBusinessProduct product)
        {
            return product;
        }

        protected override void SetValue(ref JSON.GTA.Ebay.Entity.EbayItemBusinessProduct product, JSON.GTA.Ebay.Entity.EbayItemBusinessProduct value)
        {
            product = value;
        }
    }
}
