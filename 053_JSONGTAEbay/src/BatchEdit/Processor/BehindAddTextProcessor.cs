/*
 * Text processor that appends the argument to the end of the current value.
 */
using JSON.GTA.Ebay.BatchEdit.Model;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class BehindAddTextProcessor : JSON.GTA.BatchEditBase.TextProcessorByString
    {
        public BehindAddTextProcessor(bool isMultiline)
            : base(isMultiline)
        {
        }

        public override string Title
        {
            get
            {
                return lang.ProcessorBehindAddTextTitle;
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "BehindAddTextProcessor";
            }
        }

        protected override string Process(string value, string argument)
        {
            // A null value yields the argument alone; otherwise "abc" and "xyz" give "abcxyz". A
            // null argument concatenates as empty, so a non-null value comes back unchanged.
            if (value == null)
            {
                return argument;
            }
            return value + argument;
        }
    }
}
