/*
 * Treats the whole product as the edited value and offers the shared number processors with two
 * decimals. The double type argument only states the number kind, since Process, GetValue and
 * SetValue all work on WishProduct.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 本地化国际运费
    /// </summary>
    internal class LocalizedShippingModel : ModelBase<WishProduct, double>
    {
        public override string Title
        {
            get { return "本地化默认运费价格"; }
        }



        protected override IProcessor[] GenProcessors()
        {
            return NumberModelBase.CreateNumberProecssors(2);
        }

        protected override WishProduct Process(WishProduct value, IProcessor processor, object argument)
        {
            return value;
        }

        protected override WishProduct GetValue(WishProduct product)
        {
            return product;
        }

        /// <summary>
        /// The ref parameter lets this replace the caller's product reference with the returned
        /// one.
        /// </summary>
        protected override void SetValue(ref WishProduct product, WishProduct value)
        {
            product = value;
        }
    }
}
