/*
 * Batch-edits the SKUs of a product's variants: it reads product.Variants, runs the chosen text
 * processor over each qualifying variant's SKU in place, and writes the array back to the product.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Model;
using JSON.GTA.Wish.Entity;
using System;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    class VariantsSkuModel : ModelBase<WishProductVariants[], String>
    {
        public override string Title { get { return WishLang.VariantsSku; } }
        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors() { return TextModelBaseSku.ProcessorsForSingle; }
        protected override WishProductVariants[] Process(WishProductVariants[] value, JSON.GTA.BatchEditBase.IProcessor processor, object argument)
        {
            foreach (WishProductVariants p in value)
            {
                // Only variants with a null, empty or whitespace VariantsID are changed, so
                // variants that already have an ID keep their SKU.
                if (string.IsNullOrWhiteSpace(p.VariantsID))
                {
                    p.SKU = (string)processor.Process(p.SKU, argument);
                }
            }
            // This is the same array that was passed in, because its elements were edited in
            // place.
            return value;
        }
        protected override WishProductVariants[] GetValue(WishProduct product)
        {
            return product.Variants;
        }
        protected override void SetValue(ref WishProduct product, WishProductVariants[] value)
        {
            product.Variants = value;
        }
    }
}
