/*
 * Strips a prefix from each value when the value starts with the argument text, with case ignored
 * or not as the argument says. Otherwise the value is returned unchanged.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 删除前置文本处理器
    /// </summary>
    public class FrontRemoveTextProcessor : TextProcessorByIgnoreCase
    {
        public FrontRemoveTextProcessor(bool isMultiline)
            : base(isMultiline)
        { 
        }

        public override string Title
        {
            get { return lang.ProcessorFrontRemoveTextTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "FrontRemoveTextProcessor"; }
        }

        protected override string Process(string value, Info argument)
        {
            string target;
            // A null argument, or a value that doesn't start with the text, leaves the value as it
            // is.
            if (argument != null && TryFrontRemoveText(value, argument.Text, argument.IgnoreCase, out target))
            {
                return target;
            }
            return value;
        }
        protected virtual bool TryFrontRemoveText(string source, string findText, bool ignoreCase, out string target)
        {
            // The value must be strictly longer than the prefix, so a value equal to it is not
            // emptied. For example, "ABCdef" minus "abc" with case ignored gives "def".
            if (source.Length > findText.Length && string.Compare(source.Substring(0, findText.Length), findText, ignoreCase) == 0)
            {
                target = source.Substring(findText.Length);
                return true;
            }
            target = string.Empty;
            return false;
        }
    }
}
