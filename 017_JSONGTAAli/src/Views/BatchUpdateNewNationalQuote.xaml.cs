/*
 * Dialog that collects a price as raw text. Update stores the text in price and closes with true,
 * Cancel closes with false, and typed input is filtered to digits, dots and minus signs.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    public partial class BatchUpdateNewNationalQuote : BaseWindow
    {
        /// <summary>
        /// The text is stored unparsed, and only when Update is clicked.
        /// </summary>
        public string price;

        public BatchUpdateNewNationalQuote()
        {
            InitializeComponent();
        }


        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            price = this._price.Text;
            DialogResult = true;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any character outside 0-9, '.' and '-' marks the input as handled, so typing "a" is
            // blocked while "3.5" gets through.
            Regex re = new Regex("[^0-9\\.-]+");   //调用Regex类
            e.Handled = re.IsMatch(e.Text);      //让regex检查匹配字符串
        }
    }
}
