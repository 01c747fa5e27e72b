/*
 * Takes an account name and an authorization code, exchanges them for tokens through
 * Helper.GetToken, and stores the result through Helper.WriteAccounts.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.WishMail
{
    /// <summary>
    /// wish邮授权：用户在wish邮授权页取得授权码后填入，换取access_token/refresh_token并保存为当前帐户
    /// </summary>
    public partial class WishAuthorization : BaseWindow
    {
        public WishAuthorization()
        {
            InitializeComponent();
        }

        internal static bool ShowWindow()
        {
            if (Application.Current.IsUIThread()) return new WishAuthorization().ShowDialog() == true;
            // Called from another thread, it re-runs itself on the UI thread via the dispatcher
            // and returns the dialog result.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(accountName.Text) || string.IsNullOrWhiteSpace(authorizationCode.Text))
            {
                MessageBoxHelper.ShowMessage("请输入帐户名称和授权码");
                return;
            }
            try
            {
                var token = Helper.GetToken(authorizationCode.Text.Trim(), accountName.Text.Trim());
                // The three values from GetToken are passed on in array order; an array shorter
                // than three throws, and the catch below reports it.
                Helper.WriteAccounts(LogisticsCompany.WishMail, true, token[0], token[1], token[2], "true");
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // Any failure is shown, and the window stays open so the user can correct the
                // input.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
