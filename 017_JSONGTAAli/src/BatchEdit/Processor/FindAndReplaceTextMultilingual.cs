/*
 * Find-and-replace processor for multilingual subject text. The shared base runs ConvertString on
 * each locale entry that the pair's Value selects, and each entry's text goes through
 * StringUtility.Replace with the find text, replace text, ignore-case and whole-word options held
 * in Info.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Info = JSON.GTA.BatchEditBase.FindAndReplaceTextProcessor.Info;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using System;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class FindAndReplaceTextMultilingual : SubjectMultilingual<Info>
    {
        public override string Title
        {
            get { return "查找替换"; }
        }

        public override string DataTemplateKey
        {
            get { return "FindAndReplaceTextProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override KeyValuePair<ReadOnlyCollection<CommonModel>, string> Process(KeyValuePair<ReadOnlyCollection<CommonModel>, string> value, Info argument)
        {
            return this.ConvertString(value, argument);
        }

        protected override string VerifyArgument(Info argument)
        {
            // A null argument gets a fixed message; otherwise Info supplies its own Error text.
            return argument != null ? argument.Error : "参数无效";
        }

        protected override string ConvertString(string value, Info argument)
        {
            // The value comes back untouched, with no replace call, when the text is null or
            // empty, the argument is null, or the find text equals the replace text (for example,
            // both empty).
            if (!string.IsNullOrEmpty(value) && argument != null && argument.FindText != argument.ReplaceText)
            {
                return StringUtility.Replace(value, argument.FindText, argument.ReplaceText, argument.IgnoreCase, argument.FullWord);
            }
            return value;
        }
    }
}
