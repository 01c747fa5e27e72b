/*
 * Reuses the whole VerifyPhoneDialog flow unchanged and only swaps the window title for changing
 * the phone number.
 */
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 修改绑定手机号：与绑定手机号相同的流程（新号码、验证码、绑定），成功后 AppContext.AccountPhone 为新号码
    /// </summary>
    public class ChangeVerifyPhoneDialog : VerifyPhoneDialog
    {
        public ChangeVerifyPhoneDialog()
        {
            this.Title = "修改绑定手机号";
        }
    }
}
