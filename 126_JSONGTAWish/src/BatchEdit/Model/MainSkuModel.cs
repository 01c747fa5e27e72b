/*
 * Maps the ParentSku string to the SKU text processors, which add IncreaseAddTextProcessor to the
 * usual text edits.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 父SKU
    /// </summary>
    internal class MainSkuModel : TextModelBaseSku
    { 
        public override string Title
        {
            get { return WishLang.MainSku; }
        }

        protected override string GetValue(WishProduct product)
        {
            return product.ParentSku;
        }

        /// <summary>
        /// A ProductID that is null or whitespace marks a product as not yet published. For any
        /// other product the new value is dropped without notice.
        /// </summary>
        protected override void SetValue(ref WishProduct product, string value)
        {
            //已发布的不能修改
            if (string.IsNullOrWhiteSpace(product.ProductID))
            {
                product.ParentSku = value;
            }
        }
    }
}
