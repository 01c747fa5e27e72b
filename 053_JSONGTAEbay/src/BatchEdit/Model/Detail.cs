/*
 * Multiline text model over the product's Description. Its processors add text at the front or
 * end, remove HTML-formatted text at either end, find and replace, or replace the whole text.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class Detail : TextModelBase
    {
        private JSON.GTA.BatchEditBase.IProcessor[] processors = null;

        public override string Title
        {
            get
            {
                return lang.Detail;
            }
        }

        public override bool IsMultiline
        {
            get
            {
                return true;
            }
        }

        protected override string GetValue(EbayItemBusinessProduct product)
        {
            return product.Description;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, string value)
        {
            product.Description = value;
        }

        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors()
        {
            // The array is built on the first call and cached in processors, so later calls return
            // the same instances; DetailForImage overrides this method and builds a new array each
            // time instead.
            if (processors == null)
            {
                processors = new JSON.GTA.BatchEditBase.IProcessor[]
                {
                    new FrontAddTextProcessor(true),
                    new FrontRemoveHtmlProcessor(true),
                    new BehindAddTextProcessor(true),
                    new BehindRemoveHtmlProcessor(true),
                    new FindAndReplaceHtmlProcessor(true),
                    new ReplaceAllTextProcessor(true)
                };
            }
            return processors;
        }
    }
}
