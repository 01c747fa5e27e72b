/*
 * Mirrors the maximum-time model for the minimum shipping time. The whole product is the edited
 * value, the number processors use zero decimals, and int only names the value kind.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    internal class ShippingMinTimeModel : ModelBase<WishProduct, int>
    {
        public override string Title
        {
            get { return WishLang.ShippingMinTime; }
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
        /// The ref parameter lets the returned product replace the caller's reference.
        /// </summary>
        protected override void SetValue(ref WishProduct product, WishProduct value)
        {
            product = value;
        }
    }
}
