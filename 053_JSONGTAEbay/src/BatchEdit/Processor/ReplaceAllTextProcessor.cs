/*
 * Text processor that replaces the whole value with the argument.
 */
using JSON.GTA.Ebay.BatchEdit.Model;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class ReplaceAllTextProcessor : JSON.GTA.BatchEditBase.TextProcessorByString
    {
        public ReplaceAllTextProcessor(bool isMultiline)
            : base(isMultiline)
        {
        }

        public override string Title
        {
            get
            {
                return lang.ProcessorReplaceAllTextTitle;
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "ReplaceAllTextProcessor";
            }
        }

        protected override string Process(string value, string arguemnt)
        {
            // The current value is ignored, so "old" with argument "new" gives "new".
            return arguemnt;
        }

        protected override string VerifyArgument(string argument)
        {
            // Every argument gets an empty message, so any argument passes validation, including
            // empty or null, which can then blank the text.
            return string.Empty;
        }
    }
}
