/*
 * Find and replace over HTML text: the value and the find text are formatted with
 * HtmlHelper.Format, then StringUtility.Replace swaps in the replacement as given, honouring
 * IgnoreCase.
 */
using System;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.BatchEdit.Model;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class FindAndReplaceHtmlProcessor : FindAndReplaceTextProcessor
    {
        public FindAndReplaceHtmlProcessor(bool isMultiline)
            : base(isMultiline)
        {
        }

        protected override string Process(string value, FindAndReplaceTextProcessor.Info argument)
        {
            try
            {
                // An empty value, a null argument, identical find and replace text, or any
                // exception leaves the value untouched.
                if (!string.IsNullOrEmpty(value) && argument != null && argument.FindText != argument.ReplaceText)
                {
                    string str = HtmlHelper.Format(value);
                    string findValue = HtmlHelper.Format(argument.FindText);
                    return StringUtility.Replace(str, findValue, argument.ReplaceText, argument.IgnoreCase);
                }
            }
            catch
            {
            }
            return value;
        }
    }
}
