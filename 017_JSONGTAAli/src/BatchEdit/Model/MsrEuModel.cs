/*
 * Batch-edits the EU responsible-person fields of a product. The model needs the shop being
 * operated on and passes it to both processors it offers. The whole product flows through as the
 * value. SetValue copies back only MsrEuId and MsrEuName.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 欧盟责任人设置 model
    /// </summary>
    class MsrEuModel : SimpleModelBase<AliProduct>
    {
        private readonly JSON.GTA.Entity.OnlineShop _currentShop;

        /// <summary>
        /// 构造 Model
        /// </summary>
        /// <param name="currentShop">正在操作的店铺</param>
        public MsrEuModel(JSON.GTA.Entity.OnlineShop currentShop) {
            // Failing at construction means neither processor can be created with a null shop,
            // since _currentShop is set only here.
            if (currentShop == null) {
                throw new ArgumentNullException("currentShop");
            }

            this._currentShop = currentShop;
        }

        public override string Title
        {
            get { return "欧盟责任人"; }
        }

        public override string Category { get; set; } = "属性";


        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new AlterMsrEuProcessor(this._currentShop),
                new ReplaceMsrEuProcessor(this._currentShop)
            };
        }

        protected override AliProduct GetValue(AliProduct product)
        {
            // The product object itself is the value, not a copy of its fields.
            return product;
        }

        protected override bool SetValue(ref AliProduct product, AliProduct value)
        {
            // Only these two fields are taken from value. If a processor returns a different
            // AliProduct, its other fields are not transferred.
            product.MsrEuId = value.MsrEuId;
            product.MsrEuName = value.MsrEuName;
            return true;
        }
    }
}
