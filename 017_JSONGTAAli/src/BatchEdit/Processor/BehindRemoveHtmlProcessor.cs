/*
 * Removes trailing text from an HTML value: both the value and the argument text go through
 * HtmlHelper.Format, and the inherited TryBehindRemoveText does the match on those formatted
 * strings.
 */
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 去除文本， 后面去掉html
    /// </summary>
    internal class BehindRemoveHtmlProcessor : BehindRemoveTextProcessor
    {
        public BehindRemoveHtmlProcessor(bool isMultiline):base(isMultiline)
        {
        }

        /// <summary>
        /// A null argument, a failed match or any exception thrown while formatting or matching all
        /// fall through to returning the original value unchanged; on success the result comes from
        /// the formatted value, not the raw one.
        /// </summary>
        protected override string Process(string value, TextProcessorByIgnoreCase.Info argument)
        {
            try
            {
                if (argument != null)
                {
                    var beh = HtmlHelper.Format(value);
                    var arg = HtmlHelper.Format(argument.Text);
                    if (TryBehindRemoveText(beh, arg, argument.IgnoreCase, out string result))
                    {
                        return result;
                    }
                }
            }
            catch 
            { 
            }

            return value;
        }
    }
}
