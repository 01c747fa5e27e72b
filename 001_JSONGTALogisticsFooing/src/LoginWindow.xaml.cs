/*
 * Dialog for entering and saving the Fooing customer number and key. The constructor fills both
 * boxes from the saved pair. ShowWindow returns true only when the user confirmed and the pair was
 * stored.
 */
namespace JSON.GTA.Logistics.Fooing {
    using JSON.GTA.ControlLibrary;
    using System;
    using System.Windows;

    /// <summary>
    /// LoginWindow.xaml 的交互逻辑：福英的客户编号与密钥，保存在 Logistics/Config/Fooing.config
    /// </summary>
    public partial class LoginWindow : BaseWindow {
        public LoginWindow() {
            InitializeComponent();
            var cusPas = Helper.GetCusPas();
            // The boxes are filled only when exactly two entries come back, taken as number then
            // key.
            if(cusPas != null && cusPas.Length == 2) {
                this.txtUserId.Text = cusPas[0];
                this.txtAppKey.Text = cusPas[1];
            }
        }

        public static bool ShowWindow() {
            if(!ApplicationExt.IsUIThread(Application.Current)) {
                // When called off the UI thread, the method runs itself again through the
                // dispatcher, so the window is always created and shown on the UI thread.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
            }
            return new LoginWindow().ShowDialog() == true;
        }

        private void OK_Click(object sender, RoutedEventArgs e) {
            if(string.IsNullOrWhiteSpace(this.txtUserId.Text) || string.IsNullOrWhiteSpace(this.txtAppKey.Text)) {
                MessageBoxHelper.ShowMessage(Properties.Resources.AccountNotNull);
                return;
            }
            // The trimmed values are saved before DialogResult is set, so a true result from
            // ShowWindow means a pair was written.
            LogisticsClientHelper.Save(LogisticsCompany.Fooing, this.txtUserId.Text.Trim(), this.txtAppKey.Text.Trim());
            this.DialogResult = true;
        }
    }
}
