using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// Price edit for the product and every SKU row; the processors are built with 2 as their
    /// argument, the same builder the stock model calls with 0.
    /// </summary>
    class ProductPrice : ModelBase<ProductPrice.Info, double>
    {
        public override string Category { get; set; } = "价格与库存";

        #region Title

        public override string Title
        {
            get { return lang.ProductPrice; }
        }

        #endregion

        #region GenProcessors

        protected override IProcessor[] GenProcessors()
        {
            return NumberModelBase.CreateNumberProecssors(2);
        }

        #endregion

        #region Process

        /// <summary>
        /// A null argument leaves both the product price and the SKU prices as read.
        /// </summary>
        protected override ProductPrice.Info Process(ProductPrice.Info value, IProcessor processor, object argument)
        {
            if (argument != null)
            {
                // Unlike stock, the product price is always edited, and SKU prices are edited as
                // well when rows exist, with the same processor and argument.
                value.ProductPrice = processor.Process(value.ProductPrice, argument);

                if (value.SkuPriceList != null && value.SkuPriceList.Count > 0)
                {
                    foreach (AliProductSkuPrice skuPrice in value.SkuPriceList)
                    {
                        skuPrice.SkuPrice = processor.Process(skuPrice.SkuPrice, argument);
                    }
                }
            }
            return value;
        }
        #endregion

        #region Get/Set Value

        protected override ProductPrice.Info GetValue(AliProduct product)
        {
            return new Info(product.ProductPrice, product.SkuPriceList);
        }

        /// <summary>
        /// The SKU row collection written back is the same one read, with its rows changed in
        /// place.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, ProductPrice.Info value)
        {
            product.ProductPrice = value.ProductPrice;
            product.SkuPriceList = value.SkuPriceList;
            return true;
        }

        #endregion

        public class Info
        {
            public double ProductPrice { get; set; }
            public ReadOnlyCollection<AliProductSkuPrice> SkuPriceList { get; private set; }

            public Info(double productPrice, ReadOnlyCollection<AliProductSkuPrice> skuPriceList)
            {
                this.ProductPrice = productPrice;
                this.SkuPriceList = skuPriceList;
            }
        }
    }
}
