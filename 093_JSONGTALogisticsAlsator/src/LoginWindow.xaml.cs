/*
 * Collects the carrier user token. The constructor pre-fills it from the store. OK saves it as the
 * only entry and closes with DialogResult true. Cancel closes without saving, so ShowDialog yields
 * false.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Alsator.Properties;
using System;
using System.Windows;

namespace JSON.GTA.Logistics.Alsator
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : BaseWindow
    {
        public LoginWindow()
        {
            InitializeComponent();

            var user = LogisticsClientHelper.Read(LogisticsCompany.SZicelogistics);
            // 帐号存在
            if (user != null && user.Length == 1)
            {
                // The box is filled only from a single-entry store; otherwise key.Text is left as
                // initialized.
                key.Text = user[0];
            }
            // key 没有内容
            if (string.IsNullOrWhiteSpace(key.Text))
            {
                key.Focus();
            }
        }

        internal static bool ShowWindow()
        {
            // Callers may run off the UI thread. In that case the method re-invokes itself
            // synchronously through the dispatcher and returns the dialog's result.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                return new LoginWindow().ShowDialog() == true;
            }

            return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
        }

        /// <summary>
        /// 处理OK按钮的Click事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // 验证账户是否合法
            if (string.IsNullOrWhiteSpace(key.Text))
            {
                // Blank input keeps the window open and saves nothing.
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }

            // 保存账户
            LogisticsClientHelper.Save(LogisticsCompany.SZicelogistics, new string[] { key.Text });

            // Setting DialogResult closes the modal window, so ShowDialog returns true.
            DialogResult = true;
        }

        /// <summary>
        /// 处理取消按钮的Click事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            // 关闭设置界面
            this.Close();
        }
    }
}
