/*
 * Batch step that sets a product's brand attribute value to the chosen argument, discarding the
 * current value.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.API;
using JSON.GTA.BatchEditBase;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class PropertyListBrandProcessor : ProcessorBase<AliProductAttributeValue2, AliProductAttributeValue2>
    {
        public override string Title
        {
            get
            {
                return "修改产品品牌";
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "AlterListBrandProcessor";
            }
        }

        protected override AliProductAttributeValue2 GetArgumentDefault()
        {
            // No brand is preselected, so Process returns null until one is chosen.
            return null;
        }

        protected override AliProductAttributeValue2 Process(AliProductAttributeValue2 value, AliProductAttributeValue2 argument)
        {
            return argument;
        }
    }
}
