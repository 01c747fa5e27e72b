using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// Item code edit for the product and every SKU row, using the single-text processors.
    /// </summary>
    class SkuCode : ModelBase<SkuCode.Info, String>
    {
        public override string Category { get; set; } = "价格与库存";

        #region Title

        public override string Title
        {
            get { return "商品编码"; }
        }


        #endregion

        #region GenProcessors

        protected override IProcessor[] GenProcessors()
        {
            return TextModelBase.ProcessorsForSingle;
        }

        #endregion

        #region Process

        /// <summary>
        /// Unlike price and stock, there is no null-argument check; the processor is always called.
        /// </summary>
        protected override Info Process(Info value, IProcessor processor, object argument)
        {
            value.SkuCode = processor.Process(value.SkuCode, argument);

            // An empty row list is fine: the loop simply does not run.
            if (value.SkuPriceList != null)
            {
                foreach (AliProductSkuPrice skuPrice in value.SkuPriceList)
                {
                    skuPrice.SkuCode = processor.Process(skuPrice.SkuCode, argument);
                }
            }
            return value;
        }
        #endregion

        #region Get/Set Value

        protected override Info GetValue(AliProduct product)
        {
            return new Info(product.SkuCode, product.SkuPriceList);
        }

        /// <summary>
        /// Always reports a change.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, Info value)
        {
            product.SkuCode = value.SkuCode;
            product.SkuPriceList = value.SkuPriceList;
            return true;
        }
 
        #endregion

        /// <summary>
        /// Unlike the price and stock Info, SkuPriceList has a public setter.
        /// </summary>
        public class Info
        {
            public String SkuCode { get; set; }
            public ReadOnlyCollection<AliProductSkuPrice> SkuPriceList { get; set; }

            public Info(String skuCode, ReadOnlyCollection<AliProductSkuPrice> skuPriceList)
            {
                this.SkuCode = skuCode;
                this.SkuPriceList = skuPriceList;
            }
        }
    }
}
