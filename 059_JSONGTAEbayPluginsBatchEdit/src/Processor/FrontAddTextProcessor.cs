/*
 * Prepends the user's string to a field value.
 */
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    internal class FrontAddTextProcessor : TextProcessorByString
    {
        public FrontAddTextProcessor(bool isMultiline)
            : base(isMultiline)
        {
        }

        public override string Title
        {
            get { return lang.ProcessorFrontAddTextTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "FrontAddTextProcessor"; }
        }

        protected override string Process(string value, string argument)
        {
            // A null value yields just the argument, otherwise argument + value, so "New " and
            // "Shoes" give "New Shoes".
            if (value == null)
            {
                return argument;
            }
            else
            {
                return argument + value;
            }
        }
    }
}
