/*
 * Batch-edit model for the product's subtitle, built on TextModelBase's text editing: GetValue
 * reads SubTitle and SetValue writes the processed string back.
 */
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class SubSubject : TextModelBase
    {
        public override string Title
        {
            get { return lang.SubSubject; }
        }

        protected override string GetValue(EbayItemBusinessProduct product)
        {
            return product.SubTitle;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, string value)
        {
            product.SubTitle = value;
        }
    }
}
