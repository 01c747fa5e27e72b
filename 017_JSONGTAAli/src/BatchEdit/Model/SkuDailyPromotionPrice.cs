/*
 * Batch-edit model that changes SKU prices by SKU property for daily promotions, using one
 * processor built for the shop passed to the constructor. GetValue packs the product's category
 * ID, SKU price and property lists, SKU code, discount price and SKU stock into a SkuPropertyInfo.
 * SetValue writes back only the two lists and always reports a change.
 */
using System;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BatchEdit.Processor;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class SkuDailyPromotionPrice : SimpleModelBase<SkuPropertyInfo>
    {
        public override string Title
        { get { return "按规格属性调整日常促销价"; } }
        public override string Category { get; set; } = "价格与库存";
        private readonly OnlineShop _currentShop = null;

        public SkuDailyPromotionPrice(OnlineShop currentShop)
        {
            if (null == currentShop) { throw new ArgumentNullException("currentShop"); }
            _currentShop = currentShop;
        }

        protected override IProcessor[] GenProcessors()
        {
            var processors = new IProcessor[] { new SkupropertyPromotionPriceProcessor(_currentShop) };
            return processors;
        }

        protected override SkuPropertyInfo GetValue(AliProduct product)
        {
            // DiscountPrice, not ProductPrice, is the base price passed in here.
            return new SkuPropertyInfo(product.CategoryId,product.SkuPriceList,product.SkuPropertyList,product.SkuCode,product.DiscountPrice, product.IpmSkuStock);
        }

        protected override bool SetValue(ref AliProduct product, SkuPropertyInfo value)
        {
            product.SkuPriceList = value.SkuPriceList;
            product.SkuPropertyList = value.SkuPropertyList;
            return true;
        }

    }
}
