/*
 * Batch-edits SKU codes on eBay products. Each product is wrapped in an Info holder, and the
 * processors that TextModelBase lists for single text run over either the product's own SKU or
 * each variation's SKU. Process changes the product held by Info in place, so SetValue only hands
 * that same reference back.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.BatchEditBase;
using System;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class SkuCode : ModelBase<SkuCode.Info, string>
    {
        public override string Title
        {
            get { return Entity.lang.SkuCode; }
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
            // Non-variation listings with a non-blank SKU edit the product SKU. Every other case
            // goes to the variation loop, including a non-variation listing whose SKU is blank.
            if (value.Product.ListingType != EbayListingTypeCode.Variation && !String.IsNullOrWhiteSpace(value.Product.SKU))
            {
                value.Product.SKU = (string)processor.Process(value.Product.SKU, argument);
            }
            else
            {
                foreach (var item in value.Product.Variation)
                {
                    item.SKU = (string)processor.Process(item.SKU, argument);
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
                Product = product;
            }
        }
    }
}
