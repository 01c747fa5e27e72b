/*
 * Appends the argument text to the end of each value.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 将添加的文本添加商品文本后面
    /// </summary>
    public class BehindAddTextProcessor : TextProcessorByString
    {
        public BehindAddTextProcessor(bool isMultiline)
            : base(isMultiline)
        { 
        }

        public override string Title
        {
            get { return lang.ProcessorBehindAddTextTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "BehindAddTextProcessor"; }
        }

        protected override string Process(string value, string argument)
        {
            // A null value counts as empty, so the result is the argument alone. For example,
            // "abc" with argument "-1" gives "abc-1".
            if (value == null) return argument;
            return value + argument;
        }
    }
}
