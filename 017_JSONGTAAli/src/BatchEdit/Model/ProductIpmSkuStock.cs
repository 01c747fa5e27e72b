using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// Stock edit for a product and its SKU rows; the processors are built with 0 as their
    /// argument, so stock is handled as a whole number.
    /// </summary>
    class ProductIpmSkuStock : ModelBase<ProductIpmSkuStock.Info, Int64>
    {
        public override string Category { get; set; } = "价格与库存";

        #region Title

        public override string Title
        {
            get { return lang.ProductIpmSkuStock; }
        }

        #endregion

        #region GenProcessors

        protected override IProcessor[] GenProcessors()
        {
            return Model.NumberModelBase.CreateNumberProecssors(0);
        }

        #endregion

        #region Process

        protected override ProductIpmSkuStock.Info Process(ProductIpmSkuStock.Info value, IProcessor processor, object argument)
        {
            // A null argument means no edit was chosen, so the value is returned as read.
            if (argument != null)
            {
                // When the product has SKU rows, only each row's stock is edited and the
                // product-level stock is left as read; only without rows is the product value
                // edited.
                if (value.SkuPriceList != null && value.SkuPriceList.Count > 0)
                {
                    foreach (AliProductSkuPrice skuPrice in value.SkuPriceList)
                    {
                        // The processor result is cast to Int32 before it is stored on the SKU
                        // row.
                        skuPrice.IpmSkuStock = (Int32)processor.Process(skuPrice.IpmSkuStock, argument);
                    }
                }
                else
                {
                    value.IpmSkuStock = (Int32)processor.Process(value.IpmSkuStock, argument);
                }
            }
            return value;
        }

        #endregion

        #region Get/Set Value

        protected override ProductIpmSkuStock.Info GetValue(AliProduct product)
        {
            return new Info(product.IpmSkuStock, product.SkuPriceList);
        }

        /// <summary>
        /// Always reports a change, even when no stock value differed.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, ProductIpmSkuStock.Info value)
        {
            product.IpmSkuStock = value.IpmSkuStock;
            product.SkuPriceList = value.SkuPriceList;

            return true;
        }

        #endregion

        /// <summary>
        /// Carries product stock and the SKU rows; the rows are edited in place through the
        /// collection, which itself is never replaced.
        /// </summary>
        public class Info
        {
            public Int64 IpmSkuStock { get; set; }
            public ReadOnlyCollection<AliProductSkuPrice> SkuPriceList { get; private set; }

            public Info(Int64 ipmSkuStock, ReadOnlyCollection<AliProductSkuPrice> skuPriceList)
            {
                IpmSkuStock = ipmSkuStock;
                SkuPriceList = skuPriceList;
            }
        }
    }
}
