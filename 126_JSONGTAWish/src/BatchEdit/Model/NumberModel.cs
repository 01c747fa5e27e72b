/*
 * Binds the Variants array for the quantity field and offers the shared number processors with
 * zero decimals, unlike the price models, which use two.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 数量
    /// </summary>
    internal class NumberModel : ModelBase<WishProductVariants[], double>
    {
        public override string Title
        {
            get { return WishLang.Number; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return NumberModelBase.CreateNumberProecssors(0);
        }

        protected override WishProductVariants[] Process(WishProductVariants[] value, IProcessor processor, object argument)
        {
           return  value;
        }

        /// <summary>
        /// Returns the product's own array rather than a copy, so changes to its elements show on
        /// the product at once.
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
