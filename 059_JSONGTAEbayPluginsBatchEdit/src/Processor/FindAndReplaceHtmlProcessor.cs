/*
 * Runs find-and-replace on HTML fields. HtmlHelper.Format normalises the value and the search
 * text, then StringUtility.Replace inserts the replacement text, honouring IgnoreCase.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Utilities;
using System;

using JSON.GTA.Ali.BatchEdit;
namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    internal class FindAndReplaceHtmlProcessor : FindAndReplaceTextProcessor
    {
        public FindAndReplaceHtmlProcessor(bool isMultiline)
            : base(isMultiline)
        {
        }

        protected override string Process(string value, FindAndReplaceTextProcessor.Info argument)
        {
            try
            {
                // An empty value, a missing argument, or identical find and replace text skips the
                // work. Those cases and any exception return the input unchanged, and the
                // replacement text itself is never formatted.
                if (!string.IsNullOrEmpty(value)
                    && argument != null
                    && argument.FindText != argument.ReplaceText)
                {
                    string result = HtmlHelper.Format(value);
                    string findContent = HtmlHelper.Format(argument.FindText);
                    return StringUtility.Replace(result, findContent, argument.ReplaceText, argument.IgnoreCase);
                }
            }
            catch { }
            return value;
        }
    }
}
