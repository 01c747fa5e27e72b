/*
 * Edits stock quantities of a whole product: GetValue passes the product through, Process applies
 * the chosen numeric processor to the quantity fields that apply to its listing type and casts
 * each result back to int, and SetValue assigns the product back. The processor set is the shared
 * numeric one with two decimal places.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑产品数量字段
    /// </summary>
    internal class ProductQuantity : ModelBase<EbayItemBusinessProduct,int>
    {
        #region IModel 成员

        /// <summary>
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.ProductQuantity; } }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected override IProcessor[] GenProcessors()
        {
            // Same processors and index order as the numeric fields.
            return NumberModelBase.CreateNumberProecssors(2);
        }

        /// <summary>
        /// 处理数据
        /// </summary>
        /// <param name="value">需要处理的值</param>
        /// <param name="processor">处理器</param>
        /// <param name="argument">处理器参数</param>
        /// <returns></returns>
        protected override EbayItemBusinessProduct Process(EbayItemBusinessProduct value, IProcessor processor, object argument)
        {
            // Only fixed-price listings have their product Quantity changed; auction listings and
            // other types are returned untouched.
            if (value.ListingType == EbayListingTypeCode.FixedPriceItem)
            {
                value.Quantity = (int)processor.Process(value.Quantity, argument);
            }
            else if (value.ListingType == EbayListingTypeCode.Variation)
            {
                // Variation listings change each variation's own quantity instead of the product
                // Quantity.
                foreach (var item in value.Variation)
                {
                    item.Quantity = (int)processor.Process(item.Quantity, argument);
                }
            }
            // The same instance is returned after being changed in place.
            return value;
        }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override EbayItemBusinessProduct GetValue(EbayItemBusinessProduct product)
        {
            return product;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, EbayItemBusinessProduct value)
        {
            // Assigns the product back through ref, which is the same object Process already
            // changed.
            product = value;
        }
        #endregion
    }
}
