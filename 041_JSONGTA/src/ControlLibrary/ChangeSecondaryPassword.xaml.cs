/*
 * Dialog that checks the old secondary password when one is stored, validates the new one twice,
 * hashes it with MD5 and passes the hash to AccountBLL on a background thread.
 * ChangePasswordCallback clears the progress bar, reports the outcome and sets DialogResult to
 * true only on success. AppContext.AccountSecondaryPassword holds the stored hash that the old
 * entry is compared against.
 */
using System.Windows;
using System.Web.Security;
using JSON.GTA.BLL;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 修改二次验证密码：已设置时须先输入旧密码；密码以 MD5 保存
    /// </summary>
    public partial class ChangeSecondaryPassword : BaseWindow
    {
        public ChangeSecondaryPassword()
        {
            InitializeComponent();
            // 未设置过二次验证密码时无需旧密码
            oldPassword.IsEnabled = !string.IsNullOrEmpty(AppContext.AccountSecondaryPassword);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The stored value is a hash, so the typed old password is hashed the same way and
            // compared ignoring case; an upper-case and a lower-case hex hash of the same password
            // both match.
            if (oldPassword.IsEnabled && string.Compare(FormsAuthentication.HashPasswordForStoringInConfigFile(oldPassword.Password, "MD5"), AppContext.AccountSecondaryPassword, true) != 0)
            {
                MessageBoxHelper.ShowMessage("旧密码输入有误");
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
            if (newPassword.Password != repeatNewPassword.Password)
            {
                MessageBoxHelper.ShowMessage("两次输入的密码不一致");
                newPassword.Focus();
                return;
            }
            // Every path through ChangePasswordCallback turns the progress bar off again.
            IsShowProgressBar = true;
            string password = FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword.Password, "MD5");
            // Only the hash leaves the dialog; the BLL call runs through ThreadProxy and its bool
            // result comes back to ChangePasswordCallback.
            Utilities.ThreadProxy.Execute<string, bool>(new AccountBLL().ChangeSecondaryPassword, password, ChangePasswordCallback, null);
        }

        private void ChangePasswordCallback(Utilities.ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // A result of false means the call ended without an error but did not change the
            // password, so the dialog stays open.
            if ((bool)obj.Result)
            {
                MessageBoxHelper.ShowDialogMessage("修改二次验证密码成功", this);
                // Setting DialogResult closes the modal dialog and tells the caller the change
                // went through.
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("修改二次验证密码失败，请重启软件后重试");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
