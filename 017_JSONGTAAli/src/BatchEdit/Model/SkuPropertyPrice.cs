/*
 * Batch-edit model for SKU prices by SKU property, with one processor bound to the shop given to
 * the constructor. GetValue bundles the category ID, SKU price and property lists, SKU code,
 * ProductPrice and SKU stock into a SkuPropertyInfo. SetValue copies back only the price and
 * property lists and returns true even when nothing changed.
 */
using System;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BatchEdit.Processor;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class SkuPropertyPrice : SimpleModelBase<SkuPropertyInfo>
    {
        public override string Title
        { get { return lang.BatchSkuAttrPrice; } }
        public override string Category { get; set; } = "价格与库存";
        private readonly OnlineShop _currentShop = null;

        public SkuPropertyPrice(OnlineShop currentShop)
        {
            // A null shop fails here, at construction, before GenProcessors can pass it to the
            // processor.
            if (null == currentShop) { throw new ArgumentNullException("currentShop"); }
            _currentShop = currentShop;
        }

        protected override IProcessor[] GenProcessors()
        {
            var processors = new IProcessor[] { new SkupropertyPriceProcessor(_currentShop) };
            return processors;
        }

        protected override SkuPropertyInfo GetValue(AliProduct product)
        {
            return new SkuPropertyInfo(product.CategoryId,product.SkuPriceList,product.SkuPropertyList,product.SkuCode,product.ProductPrice,product.IpmSkuStock);
        }

        protected override bool SetValue(ref AliProduct product, SkuPropertyInfo value)
        {
            product.SkuPriceList = value.SkuPriceList;
            product.SkuPropertyList = value.SkuPropertyList;
            return true;
        }

    }
}
