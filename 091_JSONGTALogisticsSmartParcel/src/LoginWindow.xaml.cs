/*
 * Edits and saves the API token and key. The form is pre-filled from the stored account when that
 * account has two entries. OK checks that both fields are non-blank and saves the trimmed values,
 * and ShowWindow reports true only after a save.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.SmartParcel
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑：输入UBI的API令牌与密钥，保存到 Logistics/Config/SmartParcel.config
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            var account = Helper.ApiTokenAndKey();
            if (account != null && account.Length == 2)
            {
                txtAccountId.Text = account[0];
                txtAccountKey.Text = account[1];
            }
        }

        internal static bool ShowWindow()
        {
            if (Application.Current.IsUIThread())
            {
                // Closing the window or pressing Cancel leaves DialogResult null, which counts as
                // false.
                return new LoginWindow().ShowDialog() ?? false;
            }
            // Off the UI thread the method re-invokes itself on the dispatcher, so the window is
            // always created on the UI thread.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtAccountId.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.ApiTokenNotNull);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtAccountKey.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.KeyNotNull);
                return;
            }
            // The blank checks above use the raw text, and only the saved values are trimmed.
            // Setting DialogResult closes the window.
            LogisticsClientHelper.Save(LogisticsCompany.SmartParcel, txtAccountId.Text.Trim(), txtAccountKey.Text.Trim());
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
