/*
 * Base for batch-edit models whose value is a string. Derived models supply Title, GetValue and
 * SetValue, and may override IsMultiline. GenProcessors picks one of two static processor sets by
 * that flag: the multiline set is built with true and the single-line set with false. Models that
 * override GenProcessors do not use these sets.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Information;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 基于文本的编辑类
    /// </summary>
    abstract class TextModelBase : SimpleModelBase<string>
    {
        #region 属性

        /// <summary>
        /// 是否多行文本
        /// </summary>
        public virtual bool IsMultiline
        {
            get { return false; }
        }

        #endregion 属性

        #region 构造

        /// <summary>
        /// These arrays are static, so every text model with the same IsMultiline value gets the
        /// same processor instances rather than its own copies.
        /// </summary>
        public static readonly IProcessor[] ProcessorsForMultiline = new IProcessor[]{
                    new FrontAddTextProcessor(true),//前面添加文本自定义数值处理器
                    new BehindAddTextProcessor(true),//后面添加文本自定义数值处理器
                    new FrontRemoveTextProcessor(true),//前面去除文本自定义数值处理器
                    new BehindRemoveTextProcessor(true),//后面去除文本自定义数值处理器
                    new FindAndReplaceTextProcessor(true),//查找和替换
                    new ReplaceAllTextProcessor(true),//全部替换
                };

        public static readonly IProcessor[] ProcessorsForSingle = new IProcessor[]{
                    new FrontAddTextProcessor(false),//前面添加文本自定义数值处理器
                    new BehindAddTextProcessor(false),//后面添加文本自定义数值处理器
                    new FrontRemoveTextProcessor(false),//前面去除文本自定义数值处理器
                    new BehindRemoveTextProcessor(false),//后面去除文本自定义数值处理器
                    new FindAndReplaceTextProcessor(false),//查找和替换
                    new ReplaceAllTextProcessor(false),//全部替换
                };

        #endregion 构造

        #region 接口实现

        /// <summary>
        /// 标题
        /// </summary>
        public abstract override string Title { get; }

        /// <summary>
        /// 产生数值处理器
        /// </summary>
        /// <returns>数值处理器</returns>
        protected override IProcessor[] GenProcessors()
        {
            // IsMultiline is read on each call, so a derived model's override decides which set is
            // returned.
            if (IsMultiline)
            {
                return ProcessorsForMultiline;
            }
            return ProcessorsForSingle;
        }

        /// <summary>
        /// 取值
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <returns>取到的值</returns>
        protected abstract override string GetValue(AliProduct product);

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <param name="value">面板确认后的值</param>
        protected abstract override void SetValue(ref AliProduct product, string value);

        #endregion 接口实现
    }
}
