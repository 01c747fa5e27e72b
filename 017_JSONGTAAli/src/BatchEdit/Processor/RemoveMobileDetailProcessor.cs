/*
 * Text processor that clears the mobile-end description, with a null data template and an empty
 * default argument because it takes no input.
 */
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 清空手机描述 
    /// </summary> 
    class RemoveMobileDetailProcessor : TextProcessorBase<string>
    {
        public RemoveMobileDetailProcessor(bool isMultiline)
            : base(isMultiline) { }
        
        public override string DataTemplateKey
        {
            get { return "NullDataTemplate"; }
        }

        public override string Title
        {
            get { return "清空手机端描述"; }
        }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        /// <summary>
        /// Both the current value and the argument are ignored, so every product ends up with an
        /// empty string.
        /// </summary>
        protected override string Process(string value, string argument)
        {
            return string.Empty;
        }
    }
}
