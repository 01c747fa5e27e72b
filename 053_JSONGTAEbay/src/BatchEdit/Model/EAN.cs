/*
 * Single-line text model that reads and writes the product's EAN string as is; anything not
 * overridden here comes from TextModelBase.
 */
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class EAN : TextModelBase
    {
        public override string Title
        {
            get
            {
                return lang.EAN;
            }
        }

        protected override string GetValue(EbayItemBusinessProduct product)
        {
            return product.EAN;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, string value)
        {
            product.EAN = value;
        }

        public EAN() { }
    }
}
