/*
 * Single-line text model that reads and writes the product's ISBN string as is; anything not
 * overridden here comes from TextModelBase.
 */
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class ISBN : TextModelBase
    {
        public override string Title
        {
            get
            {
                return lang.ISBN;
            }
        }

        protected override string GetValue(EbayItemBusinessProduct product)
        {
            return product.ISBN;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, string value)
        {
            product.ISBN = value;
        }

        public ISBN() { }
    }
}
