/*
 * Edits the sale price of every variant of a product using the shared number processors with two
 * decimals.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 销售价格
    /// </summary>
    internal class PriceModel : ModelBase<WishProductVariants[], double>
    {
        public override string Title
        {
            get { return WishLang.Price; }
        }

        protected override IProcessor[] GenProcessors()
        {
           
            return NumberModelBase.CreateNumberProecssors(2);
        }

        /// <summary>
        /// Each Price is boxed as double? and passed to the processor, and the result is cast back,
        /// so a processor must return a double or null. Variants are changed in place and must not
        /// be null, and the same array is returned and then written back by SetValue.
        /// </summary>
        protected override WishProductVariants[] Process(WishProductVariants[] value, IProcessor processor, object argument)
        {
            foreach (var value_ in value)
            {
                value_.Price = (double?)processor.Process(value_.Price, argument);
            }
            return  value;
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
