/*
 * Uses the whole product as the edited value for the maximum shipping time and offers the shared
 * number processors with zero decimals. The int type argument marks the value kind, while Process,
 * GetValue and SetValue all pass WishProduct.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 配送时间
    /// </summary>
    internal class ShippingMaxTimeModel : ModelBase<WishProduct, int>
    {
        public override string Title
        {
            get { return WishLang.ShippingMaxTime; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return NumberModelBase.CreateNumberProecssors(0);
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
        /// Through ref, the caller's own product variable is set to the returned reference.
        /// </summary>
        protected override void SetValue(ref WishProduct product, WishProduct value)
        {
            product = value;
        }
    }
}
