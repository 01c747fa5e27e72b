/*
 * Batch-edit model for the listing title, built on TextModelBase: GetValue reads product.Title and
 * SetValue writes the processed string back to it.
 */
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.BatchEdit.Model
{
    class Subject : TextModelBase
    {
        public override string Title
        {
            get { return lang.Subject; }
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
