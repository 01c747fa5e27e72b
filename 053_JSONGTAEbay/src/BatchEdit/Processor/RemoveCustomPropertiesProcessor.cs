/*
 * Removes the item specific whose Name equals the argument string.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BatchEdit.Model;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class RemoveCustomPropertiesProcessor : JSON.GTA.BatchEditBase.ProcessorBase<EbayItemAttr[], string>
    {
        public override string Title
        {
            get { return lang.RemoveCustomPropertiesProcessor; }
        }

        public override string DataTemplateKey
        {
            get { return "RemoveCustomPropertiesProcessor"; }
        }

        protected override string GetArgumentDefault()
        {
            return null;
        }

        protected override EbayItemAttr[] Process(EbayItemAttr[] value, string argument)
        {
            // The input array must not be null, because the List constructor throws on null.
            List<EbayItemAttr> list = new List<EbayItemAttr>(value);
            // Only the first match is removed, so later entries with the same name stay, and the
            // name comparison is exact and case-sensitive. A new array is returned even when
            // nothing matched.
            EbayItemAttr model = list.FirstOrDefault((v) => v.Name == argument);
            if (model != null)
            {
                list.Remove(model);
            }
            return list.ToArray();
        }
    }
}
