/*
 * Removes trailing text from an HTML field. HtmlHelper.Format normalises both the field value and
 * the search text before the inherited TryBehindRemoveText runs.
 */
using JSON.GTA.BatchEditBase;

using JSON.GTA.Ali.BatchEdit;
namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    internal class BehindRemoveHtmlProcessor : BehindRemoveTextProcessor
    {
        public BehindRemoveHtmlProcessor(bool isMultiline)
            : base(isMultiline)
        {
        }

        protected override string Process(string value, TextProcessorByIgnoreCase.Info argument)
        {
            try
            {
                if (argument != null)
                {
                    string currentValue = HtmlHelper.Format(value);
                    string findValue = HtmlHelper.Format(argument.Text);
                    string tempResultValue;
                    // If nothing is removed or an exception is swallowed, the original unformatted
                    // value is returned rather than the formatted one.
                    if (TryBehindRemoveText(currentValue, findValue, argument.IgnoreCase, out tempResultValue))
                    {
                        return tempResultValue;
                    }
                }
            }
            catch { }
            return value;
        }
    }
}
