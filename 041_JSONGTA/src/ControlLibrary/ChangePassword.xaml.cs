/*
 * Validates a form with old, new and repeated passwords in a dialog window, then checks the old
 * password and submits the new one. OK_Click runs the field checks in order and stops at the first
 * failure, focusing the offending box. Only when all checks pass does it compare the MD5 hash of
 * the old password, case-insensitively, with AppContext.AccountPassword. On a match it shows the
 * progress bar and passes the hashed new password to AccountBLL.ChangePassword through
 * Utilities.ThreadProxy.Execute, whose result arrives in changePasswordCallback. The callback
 * hides the progress bar and closes the dialog with a true result only on success, while
 * Cancel_Click closes it with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Web.Security;
using JSON.GTA.BLL;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ChangePassword.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePassword : BaseWindow
    {
        public ChangePassword()
        {
            InitializeComponent();
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            //非空校验
            if (string.IsNullOrEmpty(oldPassword.Password))
            {
                MessageBoxHelper.ShowMessage("旧密码不能为空");
                oldPassword.SelectAll();
                oldPassword.Focus();
                return;
            }
            if (string.IsNullOrEmpty(newPassword.Password))
            {
                MessageBoxHelper.ShowMessage("新密码不能为空");
                newPassword.Focus();
                return;
            }
            if (string.IsNullOrEmpty(repeatNewPassword.Password))
            {
                MessageBoxHelper.ShowMessage("重复新密码不能为空");
                repeatNewPassword.Focus();
                return;
            }
            if (newPassword.Password != repeatNewPassword.Password)
            {
                MessageBoxHelper.ShowMessage("两次输入的密码不一致");
                newPassword.Focus();
                return;
            }
            // Lengths under 6 are rejected, so "abcde" (5) fails while "abcdef" (6) passes.
            if (newPassword.Password.Length < 6)
            {
                MessageBoxHelper.ShowMessage("新密码必须大于6位");
                newPassword.Focus();
                return;
            }
            // Compares the plain texts, before any hashing takes place.
            if (newPassword.Password == oldPassword.Password)
            {
                MessageBoxHelper.ShowMessage("新密码和旧密码不能一致");
                newPassword.Focus();
                return;
            }

            //校验旧密码
            if (string.Compare(FormsAuthentication.HashPasswordForStoringInConfigFile(oldPassword.Password, "MD5"), AppContext.AccountPassword, true) == 0)
            {
                //进入修改逻辑
                IsShowProgressBar = true;
                // The new password is hashed the same way as the old one before it is handed off.
                string password = FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword.Password, "MD5");
                Utilities.ThreadProxy.Execute<string, bool>(new AccountBLL().ChangePassword, password, changePasswordCallback, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage("旧密码输入有误");
                oldPassword.SelectAll();
                oldPassword.Focus();
            }
        }

        private void changePasswordCallback(Utilities.ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            // An error from the call is shown and the dialog stays open, so the user can try
            // again.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            if ((bool)obj.Result)
            {
                MessageBoxHelper.ShowDialogMessage("修改密码成功", this);
                // Setting DialogResult closes a window opened with ShowDialog and returns true to
                // its caller.
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("修改密码失败，请重启软件后重试");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
