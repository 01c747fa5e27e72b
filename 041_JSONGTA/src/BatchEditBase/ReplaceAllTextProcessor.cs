/*
 * Replaces each value entirely with the argument text.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 替换全部文本处理器
    /// </summary>
    public class ReplaceAllTextProcessor : TextProcessorByString
    {
        public ReplaceAllTextProcessor(bool isMultiline)
            : base(isMultiline)
        { 
        }

        public override string Title
        {
            get { return lang.ProcessorReplaceAllTextTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "ReplaceAllTextProcessor"; }
        }

        protected override string Process(string value, string arguemnt)
        {
            // The current value is ignored.
            return arguemnt;
        }

        protected override string VerifyArgument(string argument)
        {
            // Accepts any argument, including empty, so a value can be cleared. The string base
            // would reject empty text.
            return string.Empty;
        }
    }
}
