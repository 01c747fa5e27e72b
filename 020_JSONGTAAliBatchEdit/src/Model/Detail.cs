/*
 * Batch-edit model for a product's detail text, treated as multiline. It reads and writes
 * AliProduct.Detail and supplies its own processor list instead of the base class's. That list
 * uses this plugin's HTML-aware remove and find/replace processors and adds processors that add,
 * replace or remove detail modules.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Information;
using JSON.GTA.Charging;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Adorners;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Plugins.BatchEditBase;
using System.Windows;
using System.Windows.Controls;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;
using System.Security.Permissions;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class Detail : TextModelBase
    {
        #region 数值处理接口实现

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return lang.Detail; }
        }

        /// <summary>
        /// 多行
        /// </summary>
        public override bool IsMultiline
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 取值
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <returns>取到的值</returns>
        protected override string GetValue(AliProduct product)
        {
            return product.Detail;
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <param name="value">面板确认后的值</param>
        protected override void SetValue(ref AliProduct product, string value)
        {
            product.Detail = value;
        }

        /// <summary>
        /// Cached per instance: the array is built on the first GenProcessors call, and the same
        /// processors are returned after that.
        /// </summary>
        IProcessor[] processors;

        protected override IProcessor[] GenProcessors()
        {
            if (processors == null)
            {
                // Because GenProcessors is overridden here, TextModelBase's shared multiline
                // processors are not used by this model, even though IsMultiline is true.
                processors = new IProcessor[]{
                    new FrontAddTextProcessor(true),//前面添加文本自定义数值处理器
                    new Processor.FrontRemoveHtmlProcessor(true),//前面去除文本自定义数值处理器
                    new BehindAddTextProcessor(true),//后面添加文本自定义数值处理器
                    new Processor.BehindRemoveHtmlProcessor(true),//后面去除文本自定义数值处理器
                    new Processor.FindAndReplaceHtmlProcessor(true),//查找和替换
                    new ReplaceAllTextProcessor(true),//全部替换
                    new Processor.FrontAddProductDetailModuleProcessor(),//前面添加模块
                    new Processor.BehindAddProductDetailModuleProcessor(),//后面添加模块
                    new Processor.ReplaceProductDetailModuleProcessor(),//替换模块
                    new Processor.RemoveProductDetailModuleProcessor(),//移除模块
                };
            }
            return processors;
        }

        #endregion 数值处理接口实现
    }
}
