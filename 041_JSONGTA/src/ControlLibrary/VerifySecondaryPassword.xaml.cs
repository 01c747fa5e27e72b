/*
 * Dialog that asks for the account's secondary password, plus a static Verify helper that decides
 * whether to show it. Verify either forces the check or reads a setting, and it only opens the
 * dialog when the account has a secondary password. The dialog closes with true only after a
 * matching entry. A link leads to password recovery, gated on phone verification.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 通用二次验证密码
    /// </summary>
    public partial class VerifySecondaryPassword : BaseWindow
    {
        public VerifySecondaryPassword()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.searchOK();
        }
        void searchOK()
        {
            // Empty input and a wrong password both fall through to select the text and refocus
            // the box for retyping; only a match returns early.
            if (string.IsNullOrEmpty(passwordBox.Password))
            {
                MessageBoxHelper.ShowMessage("请先输入密码");
            }
            else if (string.Compare(StringUtility.StringToMD5Hash(passwordBox.Password), AppContext.AccountSecondaryPassword, true) != 0)
            {
                // Reached when the hash from StringUtility.StringToMD5Hash, compared
                // case-insensitively with AppContext.AccountSecondaryPassword, does not match.
                MessageBoxHelper.ShowMessage("密码有误,请重新输入密码");
            }
            else
            {
                DialogResult = true;
                return;
            }
            passwordBox.SelectAll();
            passwordBox.Focus();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// 判断是否需要验证二次密码
        /// </summary>
        /// <returns>需要验证时返回验证是否通过;不需要验证时返回true;出错时返回false。</returns>
        public static bool Verify(DependencyObject owner, bool isVerify = false)
        {
            try
            {
                bool isTure = false;
                
                if (!isVerify)
                {
                    // A missing or unparsable setting leaves isTure false, which means no check
                    // and a true result.
                    bool.TryParse(SettingBLL.CreateInstance().GetSetting(SettingKeys.SecondaryPasswordVerify), out isTure);
                }
                else
                {
                    isTure = true;
                }

                if (isTure.ToBoolean().Value)
                {
                    if (!string.IsNullOrEmpty(AppContext.AccountSecondaryPassword))
                    {
                        // Opens modally over the window that contains owner; a closed or cancelled
                        // dialog gives false.
                        return new VerifySecondaryPassword() { Owner = Window.GetWindow(owner) }.ShowDialog().GetValueOrDefault() == true;
                    }
                    // Verification is required here, but no secondary password is set, so the
                    // caller is let through.
                    return true;
                }

                return true;
            }
            catch (System.Exception)
            {
                // Any exception, whether from settings or from the dialog, counts as failed
                // verification.
                return false;
            }
        }

        private void passwordBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits the same way as the OK button.
            if (e.Key == Key.Return)
            {
                this.searchOK();
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Recovery opens only when the phone is already verified or the user verifies it now
            // in VerifyPhoneDialog.
            if (AppContext.AccountIsVerifyPhone || this.VerifyPhone())
            {
                new FindSecondaryPassword() { Owner = this }.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请先绑定手机号在修改二次验证密码");
            }
        }

        #region 验证手机号

        bool VerifyPhone()
        {
            return new VerifyPhoneDialog() { Owner = this }.ShowDialog().Value;
        }


        #endregion
    }
}
