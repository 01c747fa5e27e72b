/*
 * Removes text from the end of an HTML description. Both the description and the search text are
 * first run through HtmlHelper.Format, so they are matched in the same form.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.BatchEdit.Model;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class BehindRemoveHtmlProcessor : BehindRemoveTextProcessor
    {
        public BehindRemoveHtmlProcessor(bool isMultiline)
            : base(isMultiline)
        {
        }

        protected override string Process(string value, JSON.GTA.BatchEditBase.TextProcessorByIgnoreCase.Info argument)
        {
            // A null argument, a failed TryBehindRemoveText or any exception returns the original
            // unformatted value; only a successful removal returns the formatted result.
            try
            {
                if (argument != null)
                {
                    string str1 = HtmlHelper.Format(value);
                    string str2 = HtmlHelper.Format(argument.Text);
                    string result;
                    if (TryBehindRemoveText(str1, str2, argument.IgnoreCase, out result))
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
