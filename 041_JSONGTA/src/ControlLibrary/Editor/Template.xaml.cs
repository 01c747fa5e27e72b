using System;
using System.Windows;

namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 富文本模板：在编辑器里写一段 HTML（可插入模块），确定后由 TemplateContent 取回
    /// </summary>
    public partial class Template : BaseWindow
    {
        public Template()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 插入模块（编辑器的“插入”按钮转给窗口的使用者）
        /// </summary>
        public event EventHandler<InsetHtmlEventArgs> InsertWedget;

        /// <summary>
        /// 插入本地模块
        /// </summary>
        public event EventHandler<InsetHtmlEventArgs> InsertLocalWedget;

        /// <summary>
        /// 编辑好的 HTML
        /// </summary>
        public string TemplateContent { get; private set; }

        private void editor_InsertWedget(object sender, InsetHtmlEventArgs e)
        {
            if (InsertWedget != null)
                InsertWedget(this, e);
            else
                e.IsCancel = true;
        }

        private void editor_InsertLocalWedget(object sender, InsetHtmlEventArgs e)
        {
            if (InsertLocalWedget != null)
                InsertLocalWedget(this, e);
            else
                e.IsCancel = true;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            TemplateContent = editor.Html;
            DialogResult = true;
        }
    }
}
