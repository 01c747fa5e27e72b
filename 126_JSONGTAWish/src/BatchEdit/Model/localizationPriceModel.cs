/*
 * Maps the Variants array as the edited value for localized price and offers the shared number
 * processors with two decimals, the same set and order used by MsrpModel and PriceModel.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    internal class localizationPriceModel : ModelBase<WishProductVariants[], double>
    {
        public override string Title
        {
            get { return "本地化价格"; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return NumberModelBase.CreateNumberProecssors(2);
        }

        protected override WishProductVariants[] Process(WishProductVariants[] value, IProcessor processor, object argument)
        {
            return value;
        }

        /// <summary>
        /// Returns the product's own array, so the caller sees changes to its elements without a
        /// copy.
        /// </summary>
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
