/*
 * Lets the user enter and store the ETS private key. The window prefills the stored key, OK saves
 * it and closes with a true result, and ShowWindow opens the window modally from any thread and
 * reports whether a key was confirmed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.EtsExpress
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            this.InitializeComponent();

            // The field is prefilled only when exactly one stored entry exists.
            var account = Helper.GetAccountPw();
            if (account != null && account.Length == 1)
            {
                this.key.Text = account[0];
            }
            if (string.IsNullOrWhiteSpace(key.Text))
            {
                this.key.Focus();
            }
        }
        //关闭
        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //确认按钮
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(key.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }
            else
            {
                // The key is saved as a one-element array, the shape that GetAccountPw and
                // ValidationLogin expect. Setting DialogResult also closes the modal window.
                LogisticsClientHelper.Save(LogisticsCompany.EtsLogistics, new string[]{this.key.Text});
      
                this.DialogResult = true;
            }
        }

        internal static bool ShowWindow()
        {
            // When called off the UI thread, the method re-invokes itself through the dispatcher
            // and blocks until the dialog closes.
            if (!ApplicationExt.IsUIThread(Application.Current))
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(LoginWindow.ShowWindow));

            var loginWindow = new LoginWindow();
            // Cancel or closing the window leaves DialogResult unset, so the method returns false.
            return loginWindow.ShowDialog() == true;
        }
    }
}
