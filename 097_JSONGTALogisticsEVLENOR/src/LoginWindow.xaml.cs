/*
 * Collects a customer id and password for the carrier account and prefills both from stored
 * credentials. On confirmation it saves them through LogisticsClientHelper under
 * LogisticsCompany.EVLENOR and closes with a true dialog result. ShowWindow is the entry point,
 * and it reports whether the user confirmed.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.EVLENOR.Properties;
using System.Diagnostics;

namespace JSON.GTA.Logistics.EVLENOR
{
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            // Stored values are used only when exactly two parts come back, id then password;
            // otherwise both fields start empty.
            var array = Helper.CusIdAndToken();
            if (array != null && array.Length == 2)
            {
                this.userId.Text = array[0];
                this.userPassword.Password = array[1];
            }
            // Focus goes to the first empty field; if both are filled, focus is left where it is.
            if (string.IsNullOrWhiteSpace(this.userId.Text))
            {
                userId.Focus();
            }
            else if (string.IsNullOrWhiteSpace(this.userPassword.Password))
            {
                this.userPassword.Focus();
            }
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(userId.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserIdNotNull);
                return;
            }

            if (string.IsNullOrWhiteSpace(userPassword.Password))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserPasswordNotNull);
                return;
            }
            // Saved in id-then-password order, the same two-element shape the constructor expects.
            LogisticsClientHelper.Save(LogisticsCompany.EVLENOR, new[] { this.userId.Text, this.userPassword.Password });
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            this.DialogResult = true;
        }

        internal static bool ShowWindow()
        {
            if (Application.Current.IsUIThread())
            {
                var window = new LoginWindow();
                return window.ShowDialog() == true;
            }
            else
            {
                // Off the UI thread the method calls itself again through the dispatcher and
                // blocks until the dialog closes, so the window is created on the UI thread.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.carrier.example/");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult leaves ShowDialog not true, so ShowWindow
            // returns false.
            this.Close();
        }
    }
}
