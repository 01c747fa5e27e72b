/*
 * Base for text processors whose argument is free text, defaulting to empty.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 文本处理器基于字符串
    /// </summary>
    public abstract class TextProcessorByString : TextProcessorBase<string>
    {
        public abstract override string Title { get; }

        protected abstract override string Process(string value, string argument);

        public TextProcessorByString(bool isMultiline)
            : base(isMultiline)
        { 
        }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected override string VerifyArgument(string argument)
        {
            // Null or empty text is refused but whitespace passes, so a single space is a valid
            // argument. ReplaceAllTextProcessor overrides this to accept empty text.
            if (string.IsNullOrEmpty(argument))
            {
                return lang.ProcessorArgumentEmptyValueMessage;
            }
            return string.Empty;
        }
    }
}
