/*
 * Exposes the IsEnable flag to batch edit through ProductEnabledProcessor, its one processor.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 产品 
    /// </summary>
    internal class ProductEnabledModel : SimpleModelBase<bool>
    {
        public override string Title
        {
            get { return WishLang.ProductEnabled; }
        }
        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
                {
                    new ProductEnabledProcessor()
                };
        }

        protected override bool GetValue(WishProduct product)
        {
            return product.IsEnable;
        }

        /// <summary>
        /// SimpleModelBase casts the processor result to bool, so the processor must return a boxed
        /// bool. A null result would throw on unboxing.
        /// </summary>
        protected override void SetValue(ref WishProduct product, bool value)
        {
            product.IsEnable = value;
        }
    }
}
