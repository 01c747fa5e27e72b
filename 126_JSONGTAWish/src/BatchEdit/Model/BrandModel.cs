/*
 * Exposes the product's Brand string to batch edit with ModifyBrandProcessor as its only
 * processor, so index 0 is the only valid selection.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 品牌
    /// </summary>
    internal class BrandModel : SimpleModelBase<string>
    {


        public override string Title
        {
            get { return WishLang.Brand; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new ModifyBrandProcessor() 
            };
        }

        protected override string GetValue(WishProduct product)
        {
            return product.Brand;
        }

        /// <summary>
        /// Writes the processed value as is, so a null or empty result clears the brand.
        /// </summary>
        protected override void SetValue(ref WishProduct product, string value)
        {
            product.Brand = value;
        }
    }
}
