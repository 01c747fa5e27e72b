/*
 * Base for text processors whose argument is digit text. The argument defaults to empty and is
 * valid only when it is non-empty and made only of the digits 0 to 9.
 */
using System.Text.RegularExpressions;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 文本处理器基于Int
    /// </summary>
    public abstract class TextProcessorByInt:TextProcessorBase<string>
    {
        public abstract override string Title { get; }

        protected abstract override string Process(string value, string argument);

        public TextProcessorByInt(bool isMultiline) : base(isMultiline)
        { 
        }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected override string VerifyArgument(string argument)
        {
            if (string.IsNullOrEmpty(argument))
            {
                return lang.InvalidNumberMessage;
            }

            // Matches any non-digit character, so "-5", "1.5" and " 3" are rejected. Length is not
            // limited here.
            Regex reg = new Regex(@"[^0-9]+");
            if (reg.IsMatch(argument))
            {
                return lang.InvalidNumberMessage;
            }
            return string.Empty;
        }
    }
}
