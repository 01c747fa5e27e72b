/*
 * A dialog for entering one value per line, optionally prefilled with the current values. On OK,
 * SplitLines turns the text into contentText, keeping each line at its position.
 */
using System;
using System.Linq;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 批量修改：每行输入一个值，确定后按行返回（contentText），第 i 行对应调用方的第 i 项。
    /// </summary>
    public partial class BatchModifying : BaseWindow
    {
        /// <summary>
        /// 输入的各行（末尾的空行不计）
        /// </summary>
        public string[] contentText;

        public BatchModifying()
        {
            InitializeComponent();
        }

        /// <summary>
        /// count：要修改的条数，提示在窗口上
        /// </summary>
        public BatchModifying(int count)
            : this()
        {
            hint.Text = string.Format("每行一个值，共 {0} 行", count);
        }

        /// <summary>
        /// text：当前的值（每行一个），isShowText 时填入输入框供修改
        /// </summary>
        public BatchModifying(int count, string text, bool isShowText)
            : this(count)
        {
            if (isShowText)
            {
                content.Text = text;
            }
        }

        /// <summary>
        /// 按行拆分输入；末尾的空行去掉，中间的空行保留位置
        /// </summary>
        public static string[] SplitLines(string text)
        {
            // "\r\n" is listed before "\n" so that Windows line ends split only once; the later
            // Trim removes any stray "\r".
            var lines = (text ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
            // For example, "a\r\n\r\n b \n\n" splits into "a", "", " b ", "", "". The trailing
            // blanks are removed, giving "a", "", "b" after trimming. Null or blank text gives an
            // empty array.
            while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines[lines.Count - 1]))
            {
                lines.RemoveAt(lines.Count - 1);
            }
            return lines.Select(l => l.Trim()).ToArray();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // contentText stays null if the window is closed any other way.
            contentText = SplitLines(content.Text);
            DialogResult = true;
        }
    }
}
