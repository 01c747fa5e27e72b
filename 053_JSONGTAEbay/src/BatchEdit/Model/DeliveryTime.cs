/*
 * Numeric batch-edit model for a product's DispatchTimeMax, passing 0 to the NumberModelBase
 * constructor.
 */
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class DeliveryTime : NumberModelBase
    {
        public override string Title
        {
            get
            {
                return lang.DeliveryTime;
            }
        }

        protected override double GetValue(EbayItemBusinessProduct product)
        {
            return product.DispatchTimeMax.Value;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, double value)
        {
            // The int cast truncates, so 2.9 is stored as 2 and -0.5 as 0.
            product.DispatchTimeMax = (int)value;
        }

        public DeliveryTime()
            : base(0)
        {
        }
    }
}
