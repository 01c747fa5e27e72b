/*
 * Replaces a product's region quote configuration with one built from a chosen template and marks
 * the product as using the Old quote type. Process deserializes the template's TemContext into a
 * JObject and passes it, with the product, to NationalQuoteConfiguration.Create. When no template
 * is chosen, as by default, only the quote type changes.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BatchEditBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AlterMasterPlateLists : ProcessorBase<AliProduct, GtaTemplateInfo>
    {
        public AlterMasterPlateLists()
        {
            Category = "按国家区域定价";
        }

        public override string DataTemplateKey
        {
            get { return "AlterMasterPlateLists"; }
        }

        public override string Title
        {
            get { return "修改选中的产品"; }
        }

        protected override GtaTemplateInfo GetArgumentDefault()
        {
            return null;
        }

        protected override AliProduct Process(AliProduct value, GtaTemplateInfo argument)
        {
            if (argument != null)
            {
                var jobject = JsonConvert.DeserializeObject<JObject>(argument.TemContext);
                var n = NationalQuoteConfiguration.Create(jobject, value);
                value.NationalQuoteConfiguration = n;
            }

            value.SelectNationalQuoteType = NationalQuoteType.Old;

            return value;
        }
    }
}
