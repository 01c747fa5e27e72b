/*
 * Prompts for a logistics company's account token, saves it when confirmed and hands it back to
 * the caller. The static ShowDialog moves itself onto the UI thread when needed and opens the
 * dialog with the current token filled in. It returns the trimmed text only when OK set
 * DialogResult to true.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.Ralvivan
{
    /// <summary>
    /// InputTokenDialog.xaml 的交互逻辑：输入并保存物流公司的账号Token
    /// </summary>
    public partial class InputTokenDialog : BaseWindow
    {
        private readonly LogisticsCompany _company;

        private InputTokenDialog(LogisticsCompany company, string token)
        {
            InitializeComponent();
            _company = company;
            Title = string.Format("{0} Token", company.GetDisplayName());
            txtToken.Text = token;
        }

        /// <summary>
        /// 返回输入的Token，取消时为null
        /// </summary>
        internal static string ShowDialog(LogisticsCompany company, string token)
        {
            if (!Application.Current.IsUIThread())
            {
                // Re-enters this same method through the dispatcher so the window is created on
                // the UI thread, then passes the string result back through Invoke.
                return (string)Application.Current.Dispatcher.Invoke(new Func<LogisticsCompany, string, string>(ShowDialog), company, token);
            }
            var dialog = new InputTokenDialog(company, token);
            return dialog.ShowDialog() == true ? dialog.txtToken.Text.Trim() : null;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only input keeps the dialog open, and DialogResult is set only
            // after Save returns, so OK closes the dialog only once the token has been saved.
            if (string.IsNullOrWhiteSpace(txtToken.Text))
            {
                MessageBoxHelper.ShowMessage("Token" + Properties.Resources.NotNull);
                return;
            }
            LogisticsClientHelper.Save(_company, txtToken.Text.Trim());
            DialogResult = true;
        }
    }
}
