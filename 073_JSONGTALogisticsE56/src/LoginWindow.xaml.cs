/*
 * Lets the user enter the account key, prefilled from the stored token, and saves it back on OK.
 * ShowWindow runs the dialog on the UI thread and reports whether it was confirmed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;

namespace JSON.GTA.Logistics.E56
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();

            string[] appToken = LogisticsClientHelper.Read(LogisticsCompany.E56);
            if (appToken != null && (appToken.Length == 1 || appToken.Length == 2))
            {
                txtAccountKey.Text = appToken[0];
            }
            if (string.IsNullOrWhiteSpace(txtAccountKey.Text))
                txtAccountKey.Focus();
        }

        internal static bool ShowWindow()
        {
            // When called from another thread, it re-enters itself through the dispatcher so the
            // window is created on the UI thread. ShowDialog yields true only when OK has set
            // DialogResult.
            if (JSON.GTA.ApplicationExt.IsUIThread(System.Windows.Application.Current))
                return new LoginWindow().ShowDialog() == true;
            else
                return (bool)System.Windows.Application.Current.Dispatcher.Invoke(new Func<bool>(LoginWindow.ShowWindow));
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtAccountKey.Text.ToString()))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }
            string[] appToken = LogisticsClientHelper.Read(LogisticsCompany.E56);
            // A stored second entry is carried over so that saving the key does not drop it;
            // otherwise a one-element array is written.
            if (appToken != null && appToken.Length == 2)
            {
                LogisticsClientHelper.Save(LogisticsCompany.E56, new[] { txtAccountKey.Text, appToken[1] });
            }
            else
            {
                LogisticsClientHelper.Save(LogisticsCompany.E56, new[] { txtAccountKey.Text });
            }
            this.DialogResult = true;
        }

        /// <summary>取消</summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so ShowWindow
            // reports that no token was confirmed.
            this.Close();
        }
    }
}
