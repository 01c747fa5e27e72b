/*
 * Gives text fields a string pipeline where subclasses only map one product property to and from
 * string and may override IsMultiline. That flag chooses between two shared processor sets that
 * match in kind and order and differ only in the boolean passed to each processor.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑文字字段模型基类
    /// </summary>
    public abstract class TextModelBase : SimpleModelBase<string>
    {
        /// <summary>
        /// 获取字段标题
        /// </summary>
        public abstract override string Title { get; }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected abstract override string GetValue(EbayItemBusinessProduct product);

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected abstract override void SetValue(ref EbayItemBusinessProduct product, string value);

        /// <summary>
        /// 初始化 JSON.GTA.Ebay.BatchEdit.Model.TextModelBase 类的新实例.
        /// </summary>
        protected TextModelBase() : base() { }

        /// <summary>
        /// 获取是否多行处理
        /// </summary>
        public virtual bool IsMultiline { get { return false; } }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected override IProcessor[] GenProcessors()
        {
            // Runs lazily from Processors, so a subclass override of IsMultiline is in effect
            // here. The static arrays are returned directly, so every text model with the same
            // IsMultiline value holds the same processor instances, and index 0 to 5 selects the
            // same kind of processor in either set.
            return IsMultiline
                ? ProcessorsForMultiline
                : ProcessorsForSingle;
        }

        /// <summary>
        /// 多行内容处理器集合
        /// </summary>
        public static readonly IProcessor[] ProcessorsForMultiline =new IProcessor[]
        {
            new FrontAddTextProcessor(true),
            new BehindAddTextProcessor(true),
            new FrontRemoveTextProcessor(true),
            new BehindRemoveTextProcessor(true),
            new FindAndReplaceTextProcessor(true),
            new ReplaceAllTextProcessor(true),
        };

        /// <summary>
        /// 单行内容处理器集合
        /// </summary>
        public static readonly IProcessor[] ProcessorsForSingle = new IProcessor[]
        {
            new FrontAddTextProcessor(false),
            new BehindAddTextProcessor(false),
            new FrontRemoveTextProcessor(false),
            new BehindRemoveTextProcessor(false),
            new FindAndReplaceTextProcessor(false),
            new ReplaceAllTextProcessor(false),
        };
    }
}
