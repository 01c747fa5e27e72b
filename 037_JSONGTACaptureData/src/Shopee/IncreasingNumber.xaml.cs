/*
 * Dialog that asks for a start value and a digit count, checks that both are whole numbers, and
 * stores them as a bracketed token in BuildFormat. The caller reads that token after the dialog
 * closes with a true result. The constructor's flag picks the bracket style.
 */
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.CaptureData.Shopee
{
    /// <summary>
    /// IncreasingNumber.xaml 的交互逻辑
    /// </summary>
    public partial class IncreasingNumber : BaseWindow
    {
        /// <summary>
        /// Set once by the constructor; when true, the token uses full-width 【】 brackets instead of
        /// ASCII [].
        /// </summary>
        private bool IsProduct = false;
        public IncreasingNumber(bool isProduct = false)
        {
            InitializeComponent();

            IsProduct = isProduct;
        }

        /// <summary>
        /// 构作格式
        /// </summary>
        public string BuildFormat { get; set; }


        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_textBox1.Text))
            {
                MessageBoxHelper.ShowMessage("起始值不能为空");
                return;
            }
            if (string.IsNullOrWhiteSpace(_textBox2.Text))
            {
                MessageBoxHelper.ShowMessage("编号位数不能为空");
                return;
            }

            int valueNumber;
            // Both parses write to the same variable only to test the text; the parsed numbers are
            // discarded and the typed text goes into the token as entered.
            if (!int.TryParse(_textBox1.Text, out valueNumber))
            {
                MessageBoxHelper.ShowMessage("起始值只能输入数字");
                return;
            }
            if (!int.TryParse(_textBox2.Text, out valueNumber))
            {
                MessageBoxHelper.ShowMessage("编号位数只能输入数字");
                return;
            }

            if (IsProduct)
            {
                // Example: a start value of 1 and a digit count of 4 give 【1,4】 here and [1,4] in
                // the other branch.
                this.BuildFormat = string.Format("【{0},{1}】",_textBox1.Text, _textBox2.Text);
            }
            else
            {
                this.BuildFormat = string.Format("[{0},{1}]", _textBox1.Text, _textBox2.Text);
            }
             

            // In WPF, setting DialogResult closes a window shown with ShowDialog and makes that
            // call return this value; BuildFormat is assigned only on this path.
            this.DialogResult = true;
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
