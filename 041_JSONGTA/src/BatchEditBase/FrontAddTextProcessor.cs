/*
 * Prepends the argument text to each value.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 将添加的文本添加商品文本前面
    /// </summary>
    public class FrontAddTextProcessor : TextProcessorByString
    {
        public FrontAddTextProcessor(bool isMultiline)
            : base(isMultiline)
        { 
        }

        public override string Title
        {
            get { return lang.ProcessorFrontAddTextTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "FrontAddTextProcessor"; }
        }

        protected override string Process(string value, string argument)
        {
          
            // A null value counts as empty, so the result is the argument alone.
            if (value == null) return argument;
            // For example, "ABC" with argument "X-" gives "X-ABC".
            return argument + value;
        }
    }
}
