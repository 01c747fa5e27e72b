/*
 * A dialog window whose code-behind only loads its XAML layout on top of the shared base window.
 */
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.View
{
    /// <summary>
    /// 登录窗口的“忘记密码”：服务器的接口中没有重置密码，这里只请用户联系客服
    /// </summary>
    public partial class ResetPasswordDialog : BaseWindow
    {
        public ResetPasswordDialog()
        {
            InitializeComponent();
        }
    }
}
