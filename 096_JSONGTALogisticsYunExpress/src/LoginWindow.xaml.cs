/*
 * Modal dialog that collects a customer code and an account key and saves them as the carrier's
 * credential pair. ShowWindow returns true only when OK passes validation and sets DialogResult;
 * Cancel or closing the window yields false. When IsUIThread reports false, the same method is
 * re-run on the UI dispatcher synchronously, so the caller blocks until the user answers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.YunExpress
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            CusIdAndToken ci = new CusIdAndToken();
            string[] cusidtoken = ci.CusIdToken;
            // Prefills only from a two-entry pair, then focuses the first blank box, customer code
            // before key.
            if (cusidtoken != null && cusidtoken.Length == 2)
            {
                this.txtCustomerCode.Text = cusidtoken[0];
                this.txtAccountKey.Text = cusidtoken[1];
            }
            if (string.IsNullOrWhiteSpace(this.txtCustomerCode.Text))
            {
                this.txtCustomerCode.Focus();
            }
            else if (string.IsNullOrWhiteSpace(this.txtAccountKey.Text))
            {
                this.txtAccountKey.Focus();
            }
   
        }

        internal static bool ShowWindow()
        {
            if (Application.Current.IsUIThread())
            {

                return new LoginWindow().ShowDialog() == true;
            }
            // Invoke blocks until the nested call returns on the UI thread; the boxed result is
            // then unboxed to bool.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(LoginWindow.ShowWindow));
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {

            if (string.IsNullOrWhiteSpace(this.txtCustomerCode.Text.ToString()))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserCodeNotNull);
                return;
            }

            if (string.IsNullOrWhiteSpace(this.txtAccountKey.Text.ToString()))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }

            // Save runs before DialogResult is set, so a true result is only returned after the
            // pair has been stored.
            LogisticsClientHelper.Save(LogisticsCompany.YunExpress, new string[] { this.txtCustomerCode.Text, this.txtAccountKey.Text });

            DialogResult = true;
        }


        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ProcessHelper.OpenUri("http://support.example:825/");
        }
    }
}
