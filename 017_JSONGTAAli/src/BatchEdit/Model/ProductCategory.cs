/*
 * Batch-edits a product's category through a single shop-bound processor. The model is flagged as
 * unique and top. Changing the category discards the data tied to the old one.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class ProductCategory : SimpleModelBase<long>
    {
        readonly JSON.GTA.Entity.OnlineShop _currentShop;
        public override string Category { get; set; } = "属性";

        public ProductCategory(JSON.GTA.Entity.OnlineShop currentShop)
        {
            _currentShop = currentShop;
        }

        public override string Title
        {
            get { return "类目"; }
        }

        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors()
        {
            return new JSON.GTA.BatchEditBase.IProcessor[]
                       {
                           new AlterProductCategoryProcessor(_currentShop)
                       };
        }

        protected override long GetValue(AliProduct product)
        {
            return product.CategoryId;
        }
        protected override bool SetValue(ref AliProduct product, long value)
        {
            var changed = product.CategoryId == value;

            // Runs only on an actual change. It clears the category properties and SKU properties.
            // When SKU prices exist, the first SKU's price becomes the single product price before
            // the SKU price list is dropped; for example, SKU prices 9.9 and 12 leave ProductPrice
            // at 9.9.
            if (product.CategoryId != value)
            {
                product.PropertyList=null;
                if (product.SkuPriceList != null && product.SkuPriceList.Count > 0)
                {
                    product.ProductPrice = product.SkuPriceList[0].SkuPrice;
                    product.SkuPriceList = null;
                }
                product.SkuPropertyList = null;
            }

            product.CategoryId = value;
            // True only when the new category id differs from the old one.
            return !changed;
        }

        public override bool IsTop
        {
            get
            {
                return true;
            }
        }

        public override bool IsUnique
        {
            get
            {
                return true;
            }
        }
    }
}
