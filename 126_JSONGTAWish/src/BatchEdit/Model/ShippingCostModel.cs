/*
 * Uses the whole product as the edited value for international shipping cost and offers the shared
 * number processors with two decimals. Process, GetValue and SetValue all pass WishProduct, while
 * the double type argument only names the number kind.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 国际运费
    /// </summary>
    internal class ShippingCostModel : ModelBase<WishProduct, double>
    {
        public override string Title
        {
            get { return WishLang.ShippingCost; }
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
        /// Through ref, the caller's product variable takes the returned reference.
        /// </summary>
        protected override void SetValue(ref WishProduct product, WishProduct value)
        {
            product = value;
        }
    }
}
