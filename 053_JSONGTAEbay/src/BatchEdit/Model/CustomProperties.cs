/*
 * Batch-edit model over a product's ItemSpecifics array, with processors to alter, add and remove
 * entries; GetValue and SetValue pass the array through unchanged.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class CustomProperties : SimpleModelBase<EbayItemAttr[]>
    {
        public override string Title
        {
            get
            {
                return lang.CustomProperties;
            }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new AlterCustomPropertiesProcessor(), 
                new AddCustomPropertiesProcessor(),
                new RemoveCustomPropertiesProcessor()
            };
        }

        protected override EbayItemAttr[] GetValue(EbayItemBusinessProduct product)
        {
            // The array is handed over as is, with no copy; RemoveCustomPropertiesProcessor
            // returns a fresh array instead of changing this one.
            return product.ItemSpecifics;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, EbayItemAttr[] value)
        {
            product.ItemSpecifics = value;
        }
    }
}
