/*
 * Brand processor with the "NullDataTemplate" key, so it takes no real input; both its argument
 * default and its Process result are freshly constructed, empty AliProductAttributeValue2 objects.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 品牌默认选择第一个
    /// </summary>
    internal class DefaultBrandFirstItemProcessor : ProcessorBase<AliProductAttributeValue2, AliProductAttributeValue2>
    {
        public override string Title
        {
            get
            {
                return "默认选择可用的第一项";
            }
        }

        public override string DataTemplateKey
        {
            get { return "NullDataTemplate"; }
        }

        protected override AliProductAttributeValue2 GetArgumentDefault()
        {
            return new AliProductAttributeValue2();
        }

        /// <summary>
        /// Neither the incoming value nor the argument is read; every call returns a new default
        /// instance.
        /// </summary>
        protected override AliProductAttributeValue2 Process(AliProductAttributeValue2 value, AliProductAttributeValue2 argument)
        {
            return new AliProductAttributeValue2();
        }
    }
}
