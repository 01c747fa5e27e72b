/*
 * Exposes the product's Title as the single text that the text batch-edit processors read and
 * overwrite, shown under the localized Subject heading.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class Subject : TextModelBase
    {
        public override string Title
        {
            get { return Entity.lang.Subject; }
        }

        protected override string GetValue(EbayItemBusinessProduct product)
        {
            return product.Title;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, string value)
        {
            product.Title = value;
        }
    }
}
