namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 选项
    /// </summary>
    public class OptionCollection
    {
        /// <summary>
        /// 选项
        /// </summary>
        public Option[] Options { get; private set; }
        /// <summary>
        /// 是否是多选
        /// </summary>
        public bool IsMulti { get; private set; }
        /// <summary>
        /// 构造数据ComboBox
        /// </summary>
        /// <param name="options">选项</param>
        /// <param name="isMulti">是否是多选</param>
        public OptionCollection(Option[] options, bool isMulti = true)
        {
            // The array is stored as given, so later changes to its elements show through Options.
            this.Options = options;
            // Defaults to true when the caller omits it.
            this.IsMulti = isMulti;
        }
    }
}
