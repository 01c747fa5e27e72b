/*
 * Dialog that collects the Flytexpress customer id and password, shows the stored id on opening,
 * and saves the entries through Common.Current.SetAccount.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Flytexpress
{
    public partial class Login : BaseWindow
    {
        public Login()
        {
            this.InitializeComponent();
            this.accountId.Text = Common.Current.AccountId;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.accountId.Text))
            {
                MessageBoxHelper.ShowMessage("客户Id不能为空");
                return;
            }
            if (string.IsNullOrWhiteSpace(this.password.Text))
            {
                MessageBoxHelper.ShowMessage("密码不能为空");
                return;
            }
    
            // The id is trimmed but the password is passed exactly as typed. The label token is
            // saved as an empty string, which replaces any stored token.
            Common.Current.SetAccount(this.accountId.Text.Trim(), this.password.Text, "");
            base.DialogResult = new bool?(true);
        }



        /// <summary>
        /// Off the UI thread, the method calls itself again through the application dispatcher so
        /// the window is created on that thread. It returns true only when the dialog's result is
        /// true; false or null gives false.
        /// </summary>
        public static bool ShowDialog(Window owner)
        {
            if (Application.Current.IsUIThread())
            {
                bool? nullable = new Login { Owner = owner }.ShowDialog();
                bool flag = true;
                return nullable.GetValueOrDefault() == flag;
            }
            return (bool)Application.Current.Dispatcher.Invoke(new Func<Window, bool>(Login.ShowDialog), new object[] { owner });
        }

        
    }
}
