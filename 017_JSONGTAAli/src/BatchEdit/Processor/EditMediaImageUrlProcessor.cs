/*
 * Replaces a video cover image URL with the text the user enters; blank input leaves the original
 * value, and the default argument is null.
 */
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    internal class EditMediaImageUrlProcessor : ProcessorBase<string, string>
    {
        public override string DataTemplateKey
        {
            get
            {
                return "EditMediaImageUrlProcessor";
            }
        }

        public override string Title
        {
            get
            {
                return "修改视频封面图地址";
            }
        }

        protected override string GetArgumentDefault()
        {
            return null;
        }
        /// <summary>
        /// Any non-whitespace argument replaces the value completely; no URL format is checked.
        /// </summary>
        protected override string Process(string value, string argument)
        {
            if (!string.IsNullOrWhiteSpace(argument))
            {
                return argument;
            }
            return value;
        }

        /// <summary>
        /// A blank argument yields a prompt message, and any other input yields an empty string.
        /// </summary>
        protected override string VerifyArgument(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "请输入内容";
            }
            return "";
        }
    }
}
