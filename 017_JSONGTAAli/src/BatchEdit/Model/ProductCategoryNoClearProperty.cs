/*
 * Batch-edits a product's category like the clearing variant, but writes only CategoryId. Property
 * lists, SKU properties and SKU prices stay as they were even when the category changes. It uses
 * the same shop-bound processor and is also flagged unique and top.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    internal class ProductCategoryNoClearProperty : SimpleModelBase<long>
    {
         readonly JSON.GTA.Entity.OnlineShop _currentShop;
         public override string Category { get; set; } = "属性";

        public ProductCategoryNoClearProperty(JSON.GTA.Entity.OnlineShop currentShop)
        {
            _currentShop = currentShop;
        }

        public override string Title
        {
            get { return "类目(不清空系统属性及颜色价格)"; }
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
            // Holds equality, so the method returns true only when the new id differs.
            var changed = product.CategoryId == value;
           
            product.CategoryId = value;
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
