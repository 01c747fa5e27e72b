/*
 * Binds the product's Variants array as the edited value for the original price field and offers
 * the shared number processors with two decimals. Index 0 selects AddNumberProcessor and index 7
 * selects NumberKeepDigitProcessor.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 原始价格
    /// </summary>
    internal class MsrpModel : ModelBase<WishProductVariants[], double>
    {
        public override string Title
        {
            get { return WishLang.Msrp; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return NumberModelBase.CreateNumberProecssors(2);
        }

        protected override WishProductVariants[] Process(WishProductVariants[] value, IProcessor processor, object argument)
        {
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
