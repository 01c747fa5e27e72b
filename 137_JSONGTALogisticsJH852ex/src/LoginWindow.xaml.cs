/*
 * Dialog that collects the customer code and account key for this provider, prefilled from the
 * stored pair, and saves them when the user confirms. ShowWindow opens it modally from any thread
 * and reports whether the user confirmed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
namespace JSON.GTA.Logistics.JH852ex
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            var cusPas = Helper.GetCusPas();
            // Stored values are used only when exactly two entries exist, in the order code then
            // key.
            if (cusPas != null && cusPas.Length == 2)
            {
                this.txtCustomerCode.Text = cusPas[0];
                this.txtAccountKey.Text = cusPas[1];
            }

            // Focus goes to the code field while it is blank, otherwise to the key field.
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
            // Callers may be on another thread, so the call is re-dispatched synchronously through
            // the Dispatcher to the UI thread, where the window can be created and shown.
            if (!ApplicationExt.IsUIThread(Application.Current))
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
            }
            return new LoginWindow().ShowDialog() == true;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            #region 用户名不能为空！
            if (string.IsNullOrWhiteSpace(this.txtCustomerCode.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }
            #endregion
            #region 密码不能为空！
            if (string.IsNullOrWhiteSpace(this.txtAccountKey.Text.ToString()))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserKeyNotNull);
                return;
            }
            #endregion

            // Values are saved before DialogResult is set, because setting it closes the dialog
            // and makes ShowDialog return true.
            LogisticsClientHelper.Save(LogisticsCompany.JH852ex, new string[] { this.txtCustomerCode.Text, this.txtAccountKey.Text });
            this.DialogResult = true;
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false, so ShowWindow
        /// reports false and Helper.ValidationLogin fails.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
