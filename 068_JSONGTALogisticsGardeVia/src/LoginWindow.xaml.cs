/*
 * Edits the GardeVia account: the constructor prefills the boxes from the saved pair, ShowWindow
 * opens the dialog from any thread, and OK_Click saves and closes with a true result.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;

namespace JSON.GTA.Logistics.GardeVia
{
    /// <summary>
    /// GardeVia's user name and password, saved in Logistics/Config/GARDEVIA.config.
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            // Prefills only from a two-item array, name first and password second.
            var account = Helper.GetCusPas();
            if (account != null && account.Length == 2)
            {
                txtUserName.Text = account[0];
                txtPassword.Password = account[1];
            }
        }

        public static bool ShowWindow()
        {
            if (!ApplicationExt.IsUIThread(Application.Current))
            {
                // Off the UI thread, ShowWindow reruns itself through the dispatcher and waits for
                // its answer.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
            }
            return new LoginWindow().ShowDialog() == true;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtUserName.Text) || string.IsNullOrWhiteSpace(txtPassword.Password))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.AccountNotNull);
                return;
            }
            // Only the name is trimmed; the password is stored as typed.
            LogisticsClientHelper.Save(LogisticsCompany.GARDEVIA, txtUserName.Text.Trim(), txtPassword.Password);
            DialogResult = true;
        }
    }
}
