/*
 * Batch-edits the SKUs of Ali products by treating the whole product as the edited value. GetValue
 * and SetValue pass the product through unchanged, so the single SKU-adding processor receives the
 * full object and its result replaces it. The shop and image-bank selector given to the
 * constructor are passed on to that processor.
 */
using System;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// SKU 批量修改
    /// </summary>
    class ProductSKUs : SimpleModelBase<AliProduct>
    {
        private readonly Func<string> _selectImageBank;
        private OnlineShop _currentShop;

        public ProductSKUs(OnlineShop currentShop, Func<string> selectImageBank)
        {
            // The selector is required, and a null one throws ArgumentNullException at
            // construction, while currentShop is stored without a check.
            if (selectImageBank == null)
            {
                throw new ArgumentNullException("selectImageBank");
            }
            _selectImageBank = selectImageBank;
            _currentShop = currentShop;
        }

        public override string Category { get; set; } = "属性";

        public override string Title
        {
            get { return lang.ProductSKUs; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
                {
                    new AddProductSKUProcessor(_currentShop, _selectImageBank)
                };
        }

        protected override AliProduct GetValue(AliProduct product)
        {
            return product;
        }

        protected override bool SetValue(ref AliProduct product, AliProduct value)
        {
            // Assigning through ref replaces the caller's product, and returning true reports the
            // edit as applied.
            product = value;
            return true;
        }
    }
}
