/*
 * Dialog that records the language choice. The release button copies the multilingual checkbox
 * into isMultilin, sets isRelease and closes the dialog by setting DialogResult, so callers read
 * both fields after ShowDialog returns.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 发布前选择发布的语言：多语言或仅英文（产品编辑、批量修改、营销模块同步时打开）
    /// </summary>
    public partial class ProductLanguagesSelect : BaseWindow
    {
        /// <summary>
        /// 是否按多语言发布
        /// </summary>
        public bool isMultilin;

        /// <summary>
        /// 是否点了“发布”（取消或关闭窗口为 false，调用方据此放弃发布）
        /// </summary>
        public bool isRelease;

        public ProductLanguagesSelect()
        {
            InitializeComponent();
        }

        private void Release_Click(object sender, RoutedEventArgs e)
        {
            isMultilin = multilingual.IsChecked == true;
            isRelease = true;
            DialogResult = true;
        }
    }
}
