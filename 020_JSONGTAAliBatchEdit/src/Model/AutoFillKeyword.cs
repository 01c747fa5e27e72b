/*
 * Batch-edit model that reads a product's subject, keyword and two additional keyword fields into
 * one Info value for AutoFillKeywordProcessor, then writes all four fields back. GetValue and
 * SetValue are the only link between the product and that value.
 */
using JSON.GTA.Ali.Entity;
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
using JSON.GTA.Utilities;
using JSON.GTA.Commands;
using JSON.GTA.Ali.Converter;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 自动填充关键字
    /// </summary>
    class AutoFillKeyword : SimpleModelBase<AutoFillKeyword.Info>
    {
        #region 数值处理接口实现

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return lang.AutoFillKeyword; }
        }

        /// <summary>
        /// 产生数值处理器
        /// </summary>
        /// <returns>数值处理器</returns>
        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[] { new Processor.AutoFillKeywordProcessor() };
        }

        /// <summary>
        /// 取值
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <returns>取到的值</returns>
        protected override Info GetValue(AliProduct product)
        {
            // The four fields are captured together, so the processor receives subject and
            // keywords as one unit.
            return new Info(product.Subject, product.Keyword, product.ProductMoreKeywords1, product.ProductMoreKeywords2);
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <param name="value">面板确认后的值</param>
        protected override void SetValue(ref AliProduct product, Info value)
        {
            // All four fields are overwritten, so whatever the returned Info holds for a field,
            // including null, replaces the product's value.
            product.Subject = value.Subject;
            product.Keyword = value.Keyword;
            product.ProductMoreKeywords1 = value.MoreKeyword1;
            product.ProductMoreKeywords2 = value.MoreKeyword2;
        }

        #endregion 数值处理接口实现

        /// <summary>
        /// The setters are private, so an Info cannot be changed after construction; a different
        /// value needs a new Info built through the constructor.
        /// </summary>
        public class Info
        {
            public string Subject { get; private set; }
            public string Keyword { get; private set; }
            public string MoreKeyword1 { get; private set; }
            public string MoreKeyword2 { get; private set; }

            public Info(string subject, string keyword, string moreKeyword1, string moreKeyword2)
            {
                Subject = subject;
                Keyword = keyword;
                MoreKeyword1 = moreKeyword1;
                MoreKeyword2 = moreKeyword2;
            }
        }
    }
}
