using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Morego
{
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            var custp = LogisticsClientHelper.Read(LogisticsCompany.Morego);
            if (custp != null && custp.Length == 2)
            {
                this.txtCustomerCode.Text = custp[0];
                this.txtAccountKey.Text = custp[1];
            }
            if (string.IsNullOrWhiteSpace(this.txtCustomerCode.Text))
            {
                this.txtCustomerCode.Focus();
            }
            else
            {
                this.txtAccountKey.Focus();
            }
        }

        internal static bool ShowWindow()
        {
            if (JSON.GTA.ApplicationExt.IsUIThread(System.Windows.Application.Current))
            {
                var win = new LoginWindow();
                return (win.ShowDialog() ?? false);
            }
            else
            {
                return (bool)System.Windows.Application.Current.Dispatcher.Invoke(new Func<bool>(() => LoginWindow.ShowWindow()));
            }
        }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtCustomerCode.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserCodeNotNull);
                return;
            }
            if (string.IsNullOrWhiteSpace(this.txtAccountKey.Text.ToString()))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }

            LogisticsClientHelper.Save(LogisticsCompany.Morego, new string[] { this.txtCustomerCode.Text, this.txtAccountKey.Text });

            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WebUtility.OpenUrl(Helper.backLoginUri);
        }
    }
}
