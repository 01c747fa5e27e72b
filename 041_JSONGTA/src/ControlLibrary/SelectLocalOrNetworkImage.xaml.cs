/*
 * Dialog where the user lists image locations, one per line, either typed into the text box or
 * added from a local file picker. Any change to the text marks the dialog as edited. Closing an
 * edited dialog any way other than OK asks for confirmation. After OK the caller reads the lines
 * through Value.
 */
using JSON.GTA.ControlLibrary;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SelectLocalOrNetworkImage.xaml 的交互逻辑
    /// </summary>
    public partial class SelectLocalOrNetworkImage : BaseWindow
    {

        public SelectLocalOrNetworkImage()
        {
            IsChanged = false;
            InitializeComponent();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        protected bool IsChanged { get; private set; }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (IsChanged)
            {
                // A No answer cancels the close. OK sets DialogResult to true before closing, so
                // the prompt is skipped.
                if (this.DialogResult != true && !MessageBoxHelper.ConfirmYesNo("确定关闭当前窗口？", Window.GetWindow(this)))
                {
                    e.Cancel = true;
                }
            }
            base.OnClosing(e);
        }

        public string[] Value
        {
            // Splits on any of the three line-break forms and drops empty entries, so blank lines
            // never produce values.
            get { return value.Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries); }
        }

        private void value_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsChanged = true;
        }

        private void BtnAddLocalImg_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "图像文件(*.jpg;*.jpg;*.jpeg;*.gif;*.png)|*.jpg;*.jpeg;*.gif;*.png";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.ReadOnlyChecked = true;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                var files = openFileDialog.FileNames;
                // Collapses a trailing run of line breaks into one before appending, so
                // "a.jpg\r\n\r\n" becomes "a.jpg\r\n" and the new files follow without a blank
                // line. Each chosen file then gets its own line, and a final break is added. The
                // caret is moved to the end.
                Regex r = new Regex(@"(\r\n)+$", RegexOptions.Multiline | RegexOptions.Singleline);
                value.Text = r.Replace(value.Text, "\r\n");
                value.Text += string.Join("\r\n", files);
                value.Text += "\r\n";
                value.SelectionStart = value.Text.Length;
            }
        }
    }
}
