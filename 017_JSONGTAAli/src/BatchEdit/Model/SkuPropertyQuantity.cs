/*
 * Batch-edit model for SKU stock by SKU property, built the same way as the price model. It has
 * one processor tied to the constructor's shop, GetValue takes a SkuPropertyInfo snapshot of the
 * SKU fields, and SetValue stores the price and property lists.
 */
using System;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BatchEdit.Processor;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class SkuPropertyQuantity : SimpleModelBase<SkuPropertyInfo>
    {
        public override string Title
        { get { return lang.BatchSkuAttrQuantity; } }
        public override string Category { get; set; } = "价格与库存";
        private readonly OnlineShop _currentShop = null;

        public SkuPropertyQuantity(OnlineShop currentShop)
        {
            if (null == currentShop) { throw new ArgumentNullException("currentShop"); }
            _currentShop = currentShop;
        }

        protected override IProcessor[] GenProcessors()
        {
            var processors = new IProcessor[] { new SkupropertyQuantityProcessor(_currentShop) };
            return processors;
        }

        protected override SkuPropertyInfo GetValue(AliProduct product)
        {
            return new SkuPropertyInfo(product.CategoryId,product.SkuPriceList,product.SkuPropertyList,product.SkuCode,product.ProductPrice,product.IpmSkuStock);
        }

        /// <summary>
        /// IpmSkuStock goes into the snapshot but is not written back, so a quantity change
        /// persists only if the processor records it in these two lists.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, SkuPropertyInfo value)
        {
            product.SkuPriceList = value.SkuPriceList;
            product.SkuPropertyList = value.SkuPropertyList;
            return true;
        }
    }
}
