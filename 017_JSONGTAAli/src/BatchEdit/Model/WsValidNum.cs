/*
 * Numeric model for the product's WsValidNum, an int field edited as a double.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class WsValidNum : NumberModelBase
    {
        public override string Category { get; set; } = "更多功能";

        public WsValidNum()
            : base(0)
        {
        }

        public override string Title
        {
            get { return lang.WsValidNum; }
        }

        protected override double GetValue(AliProduct product)
        {
            return product.WsValidNum;
        }

        protected override bool SetValue(ref AliProduct product, double value)
        {
            // The cast truncates toward zero, e.g. 7.9 stores 7; true is returned only when that
            // int differs from the old one.
            var result = product.WsValidNum == (int)value;
            product.WsValidNum = (int)value;
            return !result;
        }
    }
}
