/*
 * Dialog for entering the carrier key and secret. It is prefilled from the stored account and
 * saves the trimmed values only when both are filled in.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.Expresssns
{
    /// <summary>
    /// 快递速递的 AppKey 与 AppSecret
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            // The fields are prefilled only when GetAccount finds a valid pair of values.
            var account = Helper.GetAccount();
            if (account != null)
            {
                txtAppKey.Text = account[0];
                txtAppSecret.Text = account[1];
            }
        }

        /// <summary>
        /// When called from a worker thread, this re-invokes itself on the UI thread through the
        /// Dispatcher. That lets Helper.ValidationLogin use it from any thread. It returns true
        /// only when the dialog is confirmed with OK.
        /// </summary>
        public static bool ShowWindow()
        {
            if (!Application.Current.IsUIThread())
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
            return new LoginWindow().ShowDialog() == true;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtAppKey.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserCodeNotNull);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtAppSecret.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }
            // Only the trimmed values are saved, and DialogResult = true closes the dialog.
            LogisticsClientHelper.Save(LogisticsCompany.Expresssns, txtAppKey.Text.Trim(), txtAppSecret.Text.Trim());
            DialogResult = true;
        }
    }
}
