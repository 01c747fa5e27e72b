/*
 * Removes given text from the front of HTML content, after passing both the content and the search
 * text through HtmlHelper.Format so they are compared in the same form.
 */
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class FrontRemoveHtmlProcessor : FrontRemoveTextProcessor
    {
        public FrontRemoveHtmlProcessor(bool isMultiline) : base(isMultiline)
        {
        }

        protected override string Process(string value, TextProcessorByIgnoreCase.Info argument)
        {
            // A null argument, a failed removal or any exception all return the original,
            // unformatted value.
            try
            {
                if (argument != null)
                {
                    var str = HtmlHelper.Format(value);
                    var argumentStr = HtmlHelper.Format(argument.Text);

                    if (this.TryFrontRemoveText(str, argumentStr, argument.IgnoreCase, out var newstr))
                    {
                       // On success the result is built from the formatted text, not from the
                       // original markup.
                       return newstr;

                    }
                }
            }
            catch (System.Exception)
            {
            }
            return value;
        }
    }

}
