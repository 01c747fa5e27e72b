/*
 * Text processor that puts the argument in front of the current value.
 */
using JSON.GTA.Ebay.BatchEdit.Model;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class FrontAddTextProcessor : JSON.GTA.BatchEditBase.TextProcessorByString
    {
        public FrontAddTextProcessor(bool isMultiline)
            : base(isMultiline)
        {
        }

        public override string Title
        {
            get
            {
                return lang.ProcessorFrontAddTextTitle;
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "FrontAddTextProcessor";
            }
        }

        protected override string Process(string value, string argument)
        {
            if (value == null)
            {
                // A null value yields the argument alone; otherwise "abc" with argument "xyz"
                // gives "xyzabc". A null argument concatenates as empty, so a non-null value comes
                // back unchanged.
                return argument;
            }
            return argument + value;
        }
    }
}
