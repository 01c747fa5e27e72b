/*
 * Replaces each text value outright with the argument string and ignores the old value.
 * VerifyArgument returns an empty string for any argument, the same result the other validators
 * here give for valid input. The multiline flag passes straight to the base.
 */
using System;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class ReplaceAllTextProcessor : JSON.GTA.BatchEditBase.TextProcessorByString
    {

        public ReplaceAllTextProcessor(bool isMultiline)
            : base(isMultiline)
        { }
        public override string Title
        {
            get { return Entity.lang.ProcessorReplaceAllTextTitle; }
        }

        public override string DataTemplateKey { get { return "ReplaceAllTextProcessor"; } }
        protected override string Process(string value, string arguemnt)
        {
            return arguemnt;
        }
        protected override string VerifyArgument(string argument)
        {
            return String.Empty;
        }
    }
}
