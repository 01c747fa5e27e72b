/*
 * Empties the SKU price list and SKU property list of a product's SKU data during a batch edit,
 * and ignores its string argument.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using JSON.GTA.Ali.BatchEdit.Model;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class SkupropertyDeleteProcessor : ProcessorBase<SkuPropertyInfo, string>
    {
        public override string Title
        {
            get{return "清空价格属性";}
        }

        public override string DataTemplateKey
        {
            get { return "SkupropertyDeleteProcessor"; }
        }
        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }
        protected override SkuPropertyInfo Process(SkuPropertyInfo value, string argument)
        {
            // Both lists are set to null rather than emptied. This is done on the passed instance,
            // which therefore must not be null.
            value.SkuPriceList = null;
            value.SkuPropertyList = null;
            return value;
        }
    }
}
