/*
 * Base for processors that transform text. It adds a read-only IsMultiline flag set at
 * construction and leaves the title, default argument and transformation to subclasses.
 */
namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 文本处理器
    /// </summary>
    public abstract class TextProcessorBase<Arg> : ProcessorBase<string, Arg>
    {
        public abstract override string Title { get; }
        protected abstract override Arg GetArgumentDefault();

        protected abstract override string Process(string value, Arg argument);
        /// <summary>
        /// 是否开放多行文本输入编辑 
        /// </summary>
        public TextProcessorBase(bool isMultiline)
        {
            IsMultiline = isMultiline;
        }

        public bool IsMultiline { get; private set; }
    }
}
