/*
 * Modal dialog that collects the login key, prefilled from the stored credentials, and saves it
 * trimmed as a one-element array. ShowWindow can be called from any thread and returns true only
 * when a key was saved.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace JSON.GTA.Logistics.Zalroria
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            var logisticsInfo = Helper.CusIdAndToken();
            if (logisticsInfo != null && logisticsInfo.Length >= 1)
            {
                this.userKey.Text = logisticsInfo[0];
            }
            // Focus goes to the key box only when nothing usable was prefilled.
            if (string.IsNullOrWhiteSpace(this.userKey.Text))
            {
                this.userKey.Focus();
            }
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.userKey.Text))
            {
                MessageBoxHelper.ShowMessage("请输入登陆密钥");
                return;
            }
            LogisticsClientHelper.Save(LogisticsCompany.Zalroria, new string[] { this.userKey.Text.Trim() });
            // Setting DialogResult closes the modal window. Cancel_Click closes without setting
            // it, so ShowDialog then returns false.
            this.DialogResult = true;
        }

        internal static bool ShowWindow()
        {
            if (JSON.GTA.ApplicationExt.IsUIThread(Application.Current))
            {
                return new LoginWindow().ShowDialog() == true;
            }
            else
            {
                // Off the UI thread, the method re-invokes itself synchronously through the
                // dispatcher, where the first branch then shows the dialog.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(LoginWindow.ShowWindow));
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.zalroria.cn/");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
