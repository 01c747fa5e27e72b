/*
 * Appends a whole number, given as digit text, to the end of each value. The number is first
 * checked to be digits only and to fit in a long.
 */
using System.Text.RegularExpressions;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 文本增加的处理器
    /// </summary>
    public class IncreaseAddTextProcessor : TextProcessorByInt
    {
        public IncreaseAddTextProcessor(bool isMultiline)
            : base(isMultiline)
        { 
        }

        public override string Title
        {
            get { return lang.ProcessorIncreaseAddTextTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "IncreaseAddTextProcessor"; }
        }

        protected override string VerifyArgument(string argument)
        {
            if (string.IsNullOrEmpty(argument))
            {
                return lang.InvalidNumberMessage;
            }

            // Any non-digit character fails, so signs, decimal points and spaces are rejected.
            Regex reg = new Regex(@"[^0-9]+");
            if (reg.IsMatch(argument))
            {
                return lang.InvalidNumberMessage;
            }

            long result;
            // Digit-only text that still fails to parse is too large for a long.
            if (!long.TryParse(argument, out result))
            {
                return "输入的数字太大无法转换";
            }
            return string.Empty;
        }

        protected override string Process(string value, string argument)
        {
            if (value == null) return argument;
            // The digits are joined as text, not added numerically: "A" with "12" gives "A12".
            return value + argument;
        }
    }
}
