/*
 * Hands the whole product to ChildSkuModelProcessor, then copies only the resulting Variants back
 * onto the product and leaves its other fields as they were.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 子SKU
    /// </summary>
    internal class ChildSkuModel : SimpleModelBase<WishProduct>
    {
        public override string Title
        {
            get { return "子SKU"; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                //编辑子商品SKU
                new ChildSkuModelProcessor()
            };
        }

        protected override WishProduct GetValue(WishProduct product)
        {
            return product;
        }

        /// <summary>
        /// If the processor returns the same instance it was given, this assignment changes nothing
        /// beyond what the processor already did to that object.
        /// </summary>
        protected override void SetValue(ref WishProduct product, WishProduct value)
        {
            product.Variants = value.Variants;
        }
    }
}
