/*
 * A dialog where the user enters image sources, one per line, and can append local image files
 * picked with a file dialog. Value returns the non-blank lines. Any text edit marks the window as
 * changed, and closing a changed window without OK asks for confirmation. The local-file button
 * works only when the shop's ProductBLL has an ImgBLL, and otherwise it shows a notice.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// AddImage.xaml 的交互逻辑
    /// </summary>
    public partial class AddImage : BaseWindow
    {
        /// <summary>
        /// This is built from the shop in the constructor, and its ImgBLL decides whether local
        /// images can be added.
        /// </summary>
        ProductBLL _proBLL;

        public AddImage(ONLINE_SHOP currentShop)
        {
            IsChanged = false;
            _proBLL = ProductBLL.CreateInstances((OnlineShop)currentShop);
            InitializeComponent();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Focus returns to the text box every time the window is activated, not only the first
            // time.
            this.value.Focus();
        }

        void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog. Because it is then true, OnClosing skips the
            // confirmation.
            DialogResult = true;
        }

        protected bool IsChanged { get; private set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (IsChanged)
            {
                // If the user answers No, the close is cancelled and the window stays open.
                if (DialogResult != true && !MessageBoxHelper.ConfirmYesNo(lang.IsCloseWindow, this))
                    e.Cancel = true;
            }
            base.OnClosing(e);
        }

        public string[] Value
        {
            get
            {
                // The text is split on CRLF, CR or LF, and empty lines are dropped; for example
                // "a\r\n\r\nb" gives ["a", "b"].
                return this.value.Text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        private void value_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text added by the file button also raises this event, so appending files counts as a
            // change.
            IsChanged = true;
        }

        private void BtnAddLocalImg_Click(object sender, RoutedEventArgs e)
        {
            if (_proBLL.ImgBLL != null)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "图像文件(*.jpg;*.jpg;*.jpeg;*.gif;*.png)|*.jpg;*.jpeg;*.gif;*.png";
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.ReadOnlyChecked = true;
                // Multiselect lets several files be chosen at once, and each one is appended on
                // its own line.
                openFileDialog.Multiselect = true;
                if (openFileDialog.ShowDialog(Window.GetWindow(this)) == true)
                {
                    string[] fileNames = openFileDialog.FileNames;
                    Regex regx = new Regex(@"(\r\n)+$", RegexOptions.Multiline | RegexOptions.Singleline);
                    value.Text = regx.Replace(value.Text, "\r\n");//将尾行多余的空行替换成一行

                    // The chosen paths are joined with CRLF. The trailing CRLF added next leaves
                    // the text ready for further lines.
                    value.Text += String.Join("\r\n", fileNames);
                    value.Text += "\r\n";
                    //将滚动条切换到文本下方
                    value.SelectionStart = value.Text.Length;
                }
            }
            else
            {
                // Without ImgBLL, the reason is also put on the button's tooltip as well as shown
                // in a message box.
                this.btnAddLocalImg.ToolTip = lang.AssociatedAilShop;
                MessageBoxHelper.ShowMessage(lang.AssociatedAilShop);
            }
        }
    }
}
