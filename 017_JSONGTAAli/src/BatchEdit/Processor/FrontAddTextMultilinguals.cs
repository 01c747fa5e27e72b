/*
 * Behaves the same as FrontAddTextMultilingual: State decides whether the argument goes before or
 * after each selected locale entry, and also picks the Title and data template key.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class FrontAddTextMultilinguals : SubjectMultilingual<string>
    {
        public bool State { get; set; }

        public FrontAddTextMultilinguals(bool state)
        {
            this.State = state;
        }

        public override string Title
        {
            get
            {
                if (this.State)
                {
                    return "前面添加";
                }
                return "后面添加";
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                if (this.State)
                {
                    return "FrontAddTextProcessor";
                }
                return "BehindAddTextProcessor";
            }
        }

        protected override string GetArgumentDefault()
        {
            // With no argument text, the null default adds nothing, since string concatenation
            // treats null as empty.
            return null;
        }

        protected override KeyValuePair<ReadOnlyCollection<CommonModel>, string> Process(KeyValuePair<ReadOnlyCollection<CommonModel>, string> value, string argument)
        {
            return this.ConvertString(value, argument);
        }

        protected override string ConvertString(string value, string argument)
        {
            if (this.State)
            {//前面添加
                return argument + value;
            }
            // Appends: "abc" with argument "-XL" gives "abc-XL", and a null value yields just the
            // argument.
            return value + argument;
        }
    }
}
