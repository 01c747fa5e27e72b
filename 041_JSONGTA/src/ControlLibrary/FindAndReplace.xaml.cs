/*
 * Dialog that collects a find text and a replace text; after it returns true, the caller passes
 * strings through Executed to apply the substitution.
 */
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 查找和替换
    /// </summary>
    public partial class FindAndReplace : BaseWindow
    {
        public FindAndReplace()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public string Executed(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            // Replaces every occurrence, case-sensitively. For example, find "ab" with replace "x"
            // turns "abcab" into "xcxc". A null or empty source comes back unchanged.
            return source.Replace(find.Text, replace.Text);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // An empty find text is rejected here because string.Replace throws on an empty old
            // value.
            if (find.Text == "")
            {
                MessageBoxHelper.ShowMessage(lang.FindContentEmptyMessage);
                find.Focus();
                return;
            }
            else
            {
                this.DialogResult = true;
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            find.Focus();
        }
    }
}
