/*
 * Batch-edit model for SKU codes that reuses the shared single-text processors. The value is an
 * Info wrapping the product, so Process edits SKUs in place on that same product object and
 * SetValue hands it back through the reference.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.BatchEdit.Model
{
    class SkuCode : ModelBase<SkuCode.Info,string>
    {
        public override string Title
        {
            get { return lang.SkuCode; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return TextModelBase.ProcessorsForSingle;
        }

        protected override Info GetValue(EbayItemBusinessProduct product)
        {
            return new Info(product);
        }

        protected override Info Process(Info value, IProcessor processor, object argument)
        {
            // The item-level SKU is edited only for non-fixed-price listings whose SKU is
            // non-blank; otherwise each variation's SKU is processed. For example, a
            // FixedPriceItem always goes to its variations even when it has its own SKU.
            if (value.Product.ListingType != EbayListingTypeCode.FixedPriceItem && !string.IsNullOrWhiteSpace(value.Product.SKU))
            {
                value.Product.SKU = processor.Process(value.Product.SKU, argument);
            }
            else
            {
                foreach (var variation in value.Product.Variation)
                {
                    variation.SKU = processor.Process(variation.SKU, argument);
                }
            }
            return value;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, Info value)
        {
            product = value.Product;
        }

        public class Info
        {
            public EbayItemBusinessProduct Product { get; private set; }

            public Info(EbayItemBusinessProduct product)
            {
                this.Product = product;
            }
        }
    }
}
