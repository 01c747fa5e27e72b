/*
 * Holds the compiler errors, the generated source and the template text from a failed compile.
 * Message is rebuilt from them on every read. The text lists each error, then the template, then
 * either the generated source or a note asking the reader to enable debug mode.
 */
namespace JSON.Libraries.ExcelTemplate.Engine
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// 表示模板编译过程中发生的异常。
    /// </summary>
    public class TemplateCompilationException : Exception
    {
        private readonly CompilerErrorCollection _errors;
        private readonly string _sourceCode;
        private readonly string _template;

        /// <summary>
        /// 创建模板编译异常类的实例。
        /// </summary>
        /// <param name="errors">模板编译过程中发生的错误。</param>
        /// <param name="sourceCode">编译使用的源码。</param>
        /// <param name="template">模板。</param>
        public TemplateCompilationException(CompilerErrorCollection errors, string sourceCode, string template)
        {
            _errors = errors;
            _sourceCode = sourceCode;
            _template = template;
        }

        /// <summary>
        /// 返回描述当前异常类型的信息。
        /// </summary>
        public override string Message
        {
            // Computed on each access from the stored fields, so Exception's default message text
            // is never shown.
            get { return GetErrorMessage(); }
        }

        /// <summary>
        /// 获取编译过程中发生的错误。
        /// </summary>
        public IEnumerable<CompilerError> Errors
        {
            // Cast adapts the non-generic CompilerErrorCollection to typed CompilerError values.
            // _errors must not be null, because both this property and Message enumerate it.
            get { return _errors.Cast<CompilerError>(); }
        }

        /// <summary>
        /// 获取编译使用的源码。
        /// </summary>
        public string SourceCode
        {
            get { return _sourceCode; }
        }

        /// <summary>
        /// 获取模板源码。
        /// </summary>
        public string Template
        {
            get { return _template; }
        }

        private string GetErrorMessage()
        {
            var sb = new StringBuilder();
            sb.AppendLine("错误发生在模板编译时：");
            sb.AppendLine();
            // Each error is followed by a blank line so that multi-error output stays readable.
            foreach (var err in Errors)
            {
                sb.AppendLine(err.ToString());
                sb.AppendLine();
            }
            sb.AppendLine("模板代码：");
            sb.AppendLine(this.Template);
            sb.AppendLine();
            sb.AppendLine("生成模板的源码：");
            // An empty source means none was captured; the message then tells the reader to turn
            // on Template.Debug to see it.
            if (string.IsNullOrEmpty(SourceCode))
            {
                sb.AppendLine("源码不可用。");
                sb.AppendLine("如要查看源码请打开调试模式。");
            }
            else
            {
                sb.AppendLine(SourceCode);
            }
            return sb.ToString();
        }
    }
}
