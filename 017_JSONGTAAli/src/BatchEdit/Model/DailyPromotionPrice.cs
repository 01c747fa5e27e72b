/*
 * Batch-edits a product's daily promotion price. GetValue packs the product-level DiscountPrice
 * and the SKU price list into an Info. Process then runs the chosen numeric processor with one
 * argument over the product price and over each SKU's discount price. SetValue writes both back
 * onto the product. The processors come from NumberModelBase.CreateNumberProecssors(2).
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class DailyPromotionPrice : ModelBase<DailyPromotionPrice.Info, double>
    {
        public class Info
        {
            public double DiscountPrice { get; set; }
            public ReadOnlyCollection<AliProductSkuPrice> SkuPriceList { get; private set; }

            public Info(double discountPrice, ReadOnlyCollection<AliProductSkuPrice> skuPriceList)
            {
                this.DiscountPrice = discountPrice;
                this.SkuPriceList = skuPriceList;
            }
        }

        public override string Category { get; set; } = "常用功能";

        public override string Title
        {
            get { return "日常促销价"; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return NumberModelBase.CreateNumberProecssors(2);
        }

        protected override Info Process(Info value, IProcessor processor, dynamic argument)
        {
            Info productDisCountPrice = value;
            // The result is written into the passed Info, not into a copy, so productDisCountPrice
            // and value are the same object.
            productDisCountPrice.DiscountPrice = processor.Process(value.DiscountPrice, argument);
            // If the list is null or empty, only the product-level price changes.
            if (value.SkuPriceList != null && value.SkuPriceList.Count > 0)
            {
                foreach (var sku in value.SkuPriceList)
                {
                    // The SKU objects are shared with the product through GetValue, so their
                    // prices change here, before SetValue runs.
                    sku.SkuDiscountPrice = processor.Process(sku.SkuDiscountPrice, argument);
                }
            }
            return value;
        }

        protected override Info GetValue(AliProduct product)
        {
            return new Info(product.DiscountPrice, product.SkuPriceList);
        }

        protected override bool SetValue(ref AliProduct product, Info value)
        {
            product.DiscountPrice = value.DiscountPrice;
            product.SkuPriceList = value.SkuPriceList;
            return true;
        }
    }
}
