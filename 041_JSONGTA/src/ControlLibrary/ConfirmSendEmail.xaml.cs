/*
 * Shows an email's subject and HTML body in a modal window and reports whether the user confirmed
 * sending it. The static ShowDialog fills the subject box and the hosted browser, sets the owner,
 * and returns true only when the OK handler set DialogResult to true. Closing the window disposes
 * the Windows Forms host and its browser.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ConfirmSendEmail.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmSendEmail : BaseWindow
    {
        public ConfirmSendEmail()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The host is disposed before the browser, and both before the base close handling
            // runs.
            this.windowsFormsHost.Dispose();
            this.webBrowser.Dispose();
            base.OnClosed(e);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 邮件模板确认框
        /// </summary>
        /// <param name="subject">邮件主题</param>
        /// <param name="body">邮件正文</param>
        /// <returns></returns>
        public static bool ShowDialog(string subject, string body, Window owner)
        {
            ConfirmSendEmail confirmSendEmail = new ConfirmSendEmail();
            confirmSendEmail.subject.Text = subject;
            confirmSendEmail.webBrowser.DocumentText = body;
            // The encoding is set on the document produced by the body just assigned, so the HTML
            // is read as UTF-8.
            confirmSendEmail.webBrowser.Document.Encoding = Encoding.UTF8.BodyName;
            confirmSendEmail.Owner = owner;
            // Cancel, or closing by the title bar, leaves DialogResult false or null, and both
            // give false here.
            return confirmSendEmail.ShowDialog() == true;
        }
    }
}
