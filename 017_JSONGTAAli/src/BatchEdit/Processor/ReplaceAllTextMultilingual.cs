/*
 * Overwrites each selected locale entry of a multilingual subject with the argument text, whatever
 * it held before.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class ReplaceAllTextMultilingual : SubjectMultilingual<string>
    {
        public override string Title
        {
            get { return "全部替换"; }
        }

        public override string DataTemplateKey
        {
            get { return "ReplaceAllTextProcessor"; }
        }
        protected override string VerifyArgument(string argument)
        {
            // Accepts any argument, including an empty one, so an entry can be set to empty.
            return string.Empty;
        }
        protected override KeyValuePair<ReadOnlyCollection<CommonModel>, string> Process(KeyValuePair<ReadOnlyCollection<CommonModel>, string> value, string argument)
        {
            return this.ConvertString(value, argument);
        }

        protected override string ConvertString(string value, string argument)
        {
            // The current value is ignored: "old" with argument "new" gives "new".
            return argument;
        }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }
    }
}
