/*
 * Dialog that collects pasted text. OK closes it with DialogResult true only when the text box
 * holds a non-whitespace value; otherwise it shows a message and stays open. Callers read the text
 * from TextContent afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Caching;
using Newtonsoft.Json;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;


namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// StickyShowDialog.xaml 的交互逻辑
    /// </summary>
    public partial class StickyShowDialog : BaseWindow
    {
        public StickyShowDialog()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_text.Text))
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("导入数据不能为空");
            }
        }
        /// <summary>
        /// Reads the text box directly, so the value returned is whatever is in the text box when
        /// the property is read.
        /// </summary>
        public string TextContent
        {
            get { return _text.Text; }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
