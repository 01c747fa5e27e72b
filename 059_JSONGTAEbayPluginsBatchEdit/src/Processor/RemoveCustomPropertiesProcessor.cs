/*
 * Drops one custom item attribute, matched by name, from an attribute array.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.BatchEditBase;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    internal class RemoveCustomPropertiesProcessor : ProcessorBase<EbayItemAttr[], string>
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
            // Works on a copy list and removes only the first attribute whose Name equals the
            // argument, so later duplicates stay. With no match, a new array holding the same
            // items is returned.
            List<EbayItemAttr> propertyList = new List<EbayItemAttr>(value);
            EbayItemAttr attr = propertyList.FirstOrDefault(v => v.Name == argument);
            if (attr != null)
            {
                propertyList.Remove(attr);
            }
            return propertyList.ToArray();
        }
    }
}
