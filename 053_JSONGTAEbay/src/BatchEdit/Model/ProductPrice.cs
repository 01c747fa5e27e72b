/*
 * Edits the prices of a whole product rather than a single value: GetValue passes the product
 * through, Process applies the chosen numeric processor to the price fields that apply to its
 * listing type, and SetValue assigns the result back. The processors are the shared numeric set
 * with two decimal places.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑产品价格字段
    /// </summary>
    internal class ProductPrice : ModelBase<EbayItemBusinessProduct,double>
    {
        #region IModel 成员

        /// <summary>
        /// 获取字段标题
        /// </summary>
        public override string Title { get { return lang.ProductPrice; } }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected override IProcessor[] GenProcessors()
        {
            // Same processors and index order as the numeric fields, with two decimal places.
            return NumberModelBase.CreateNumberProecssors(2);
        }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected override EbayItemBusinessProduct GetValue(EbayItemBusinessProduct product)
        {
            // The whole product is handed on so Process can change several price fields on the
            // same object.
            return product;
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
            // Auction listings change start, reserve and Buy It Now prices together.
            if (value.ListingType == EbayListingTypeCode.Chinese)
            {
                value.StartPrice = (double)processor.Process(value.StartPrice, argument);
                value.ReservePrice = (double)processor.Process(value.ReservePrice, argument);
                value.BuyItNowPrice = (double)processor.Process(value.BuyItNowPrice, argument);
            }
            else if (value.ListingType == EbayListingTypeCode.FixedPriceItem)
            {
                value.StartPrice = (double)processor.Process(value.StartPrice, argument);
                // Best offer prices change only when positive, so an unset 0 stays 0 rather than
                // becoming 5 after adding 5.
                if (value.BestOfferAutoAcceptPrice > 0)
                    value.BestOfferAutoAcceptPrice = (double)processor.Process(value.BestOfferAutoAcceptPrice, argument);
                if (value.MinimumBestOfferPrice > 0)
                    value.MinimumBestOfferPrice = (double)processor.Process(value.MinimumBestOfferPrice, argument);
            }
            else if (value.ListingType == EbayListingTypeCode.Variation)
            {
                // Variation listings change each variation's start price and leave the
                // product-level StartPrice as it is; any other listing type passes through
                // unchanged.
                foreach (var item in value.Variation)
                {
                    item.StatrPrice = (double)processor.Process(item.StatrPrice, argument);
                }
            }
            // The same instance is returned after being changed in place.
            return value;
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected override void SetValue(ref EbayItemBusinessProduct product, EbayItemBusinessProduct value)
        {
            product = value;
        }
        #endregion
    }
}
