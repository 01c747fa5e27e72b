/*
 * Clears the custom name of every SKU property in a batch edit by setting CustomAttrValue to null
 * on each item of the list, in place. Its argument class carries no settings: it serializes an
 * empty object, ignores the data given to DeserializeObject, and only supplies a fixed description
 * through ToString.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 1,批量替换比率:清空商品编辑页 - 规格属性 - 自定义名称(wish)
    /// </summary>
    class SkupropertyCustomEmptyProcessor : ProcessorBase<System.Collections.Generic.List<AliProductSkuProperty>, skupropertyCustomEmptyProcessor>
    {
        public override string Title
        {
            get { return "清空"; }
        }
        public override string DataTemplateKey
        {
            get { return "NullDataTemplate"; }
        }
        protected override skupropertyCustomEmptyProcessor GetArgumentDefault()
        {
            return new skupropertyCustomEmptyProcessor();
        }

        protected override System.Collections.Generic.List<AliProductSkuProperty> Process(System.Collections.Generic.List<AliProductSkuProperty> value, skupropertyCustomEmptyProcessor argument)
        {
            // The list is changed only when it passes IsEmptyAndGreaterThanZero; the same instance
            // is returned either way.
            if (value.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in value)
                {
                    item.CustomAttrValue = null;
                }
            }
            return value;
        }
    }

    /// <summary>
    /// 批量处理器参数：清空规格属性自定义名称(wish)
    /// </summary>
    public class skupropertyCustomEmptyProcessor : ProcessorConvert
    {
        public override string ToString()
        {
            return "清空规格属性自定义名称";
        }
        public override string SerializeObject()
        {
            return base.SerializeObject(new
            {

            });
        }
        public override void DeserializeObject(string Data)
        {
           
        }
    }
}
