/*
 * Strips a suffix from each value when the value ends with the argument text, comparing with or
 * without case as the argument says. Otherwise the value is returned unchanged.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 删除后置文本处理器
    /// </summary>
    public class BehindRemoveTextProcessor : TextProcessorByIgnoreCase
    {
        public BehindRemoveTextProcessor(bool isMultiline)
            : base(isMultiline)
        { 
        }

        public override string Title
        {
            get { return lang.ProcessorBehindRemoveTextTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "BehindRemoveTextProcessor"; }
        }

        protected override string Process(string value, Info argument)
        {
            string target;
            // A null argument, or a value that doesn't end with the text, leaves the value as it
            // is.
            if (argument != null && TryBehindRemoveText(value, argument.Text, argument.IgnoreCase, out target))
            {
                return target;
            }
            return value;

        }

        protected virtual bool TryBehindRemoveText(string source, string findText, bool ignoreCase, out string target)
        {
            // The value must be strictly longer than the suffix, so a value equal to it is kept
            // whole rather than emptied. For example, "file.TXT" minus ".txt" with case ignored
            // gives "file".
            if (source.Length > findText.Length && string.Compare(source.Substring(source.Length - findText.Length), findText, ignoreCase) == 0)
            {
                target = source.Substring(0, source.Length - findText.Length);
                return true;
            }
            target = string.Empty;
            return false;
        }
    }
}
