/*
 * Dialog for the ywbb customer code and token. It is prefilled from the YWZJ entry, and the
 * keyboard focus goes to the code box when it is empty and to the token box otherwise. OK saves
 * both values once neither is blank, and ShowWindow returns true only when the dialog is
 * confirmed, which is what Helper.ValidationLogin relies on.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.ywbb.Properties;
using JSON.GTA.Utilities;
using System.Windows;

namespace JSON.GTA.Logistics.ywbb
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            string[] datas = LogisticsClientHelper.Read(LogisticsCompany.YWZJ);
            // Saved values are shown only when the entry has exactly two parts; otherwise both
            // boxes start as designed.
            if (datas != null && datas.Length == 2)
            {
                txtCustomerCode.Text = datas[0];
                txtAccountKey.Text = datas[1];
            }
            if (string.IsNullOrWhiteSpace(txtCustomerCode.Text))
            {
                txtCustomerCode.Focus();
            }
            else
            {
                txtAccountKey.Focus();
            }
        }

        internal static bool ShowWindow()
        {
            if (Application.Current.IsUIThread())
            {
                LoginWindow window = new LoginWindow();
                var result = window.ShowDialog();
                // Only a dialog result of true counts as success; null and false both give false.
                return result.GetValueOrDefault() && result.HasValue;
            }
            else
            {
                // Called from another thread, the method re-invokes itself on the UI thread
                // through the Dispatcher, so the window is always created there.
                return (bool)Application.Current.Dispatcher.Invoke(new System.Func<bool>(ShowWindow));
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtCustomerCode.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserCodeNotNull);
            }
            else if (string.IsNullOrWhiteSpace(txtAccountKey.Text.ToString()))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
            }
            else
            {
                // Values are saved exactly as typed, without trimming, even though the checks
                // above ignore surrounding whitespace.
                LogisticsClientHelper.Save(LogisticsCompany.YWZJ, new string[] { txtCustomerCode.Text, txtAccountKey.Text });
                DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The link opens the configured service address.
            WebUtility.OpenUrl(Helper.ServiceUri);
        }
    }
}
