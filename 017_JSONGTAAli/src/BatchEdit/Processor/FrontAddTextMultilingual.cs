/*
 * Adds the argument text before or after each selected locale entry of a multilingual subject. The
 * State flag from the constructor chooses the side, and also the Title and the data template key.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class FrontAddTextMultilingual : SubjectMultilingual<string>
    {
        public bool State { get; set; }

        public FrontAddTextMultilingual(bool state)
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
            // The default is null; C# string concatenation treats null as empty, so an unset
            // argument leaves every value unchanged.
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
                // Prepends: "abc" with argument "new " gives "new abc", and a null value yields
                // just the argument.
                return argument + value;
            }
            return value + argument;
        }
    }

}
