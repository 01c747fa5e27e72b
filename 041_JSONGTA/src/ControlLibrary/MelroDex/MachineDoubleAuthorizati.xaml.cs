/*
 * Code-behind for a window that shows the online account name and lets the user grant
 * machine-translation authorization. Clicking the text block shows progress and calls
 * AuthMachineapi with the member id through ThreadProxy. The callback either shows the error and
 * keeps the window open, or marks AppContext as authorized and closes it with a true result.
 * Hyperlinks open one of three agreement pages, chosen by the link's Tag.
 */
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    /// <summary>
    /// 机器翻译二次授权
    /// </summary>
    public partial class MachineDoubleAuthorizati : BaseWindow
    {
        public MachineDoubleAuthorizati()
        {
            InitializeComponent();
            this.ShopName.Text = AppContext.OnlineAccount.Account;
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsShowProgressBar = true;
            ProgressMessage = "正在授权机翻.....";

            ThreadProxy.Execute<int, bool>(new BasicLibrary.MelroDex.MelroDexLoginApi().AuthMachineapi, AppContext.OnlineAccount.GetMemberId(), CallbackMethod);
        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            ProgressMessage = "";

            if (obj.HasError) { MessageBoxHelper.ShowMessage(obj.Error.Message); return; }

            // The flag is set before DialogResult closes the window, so a caller reading
            // AppContext after ShowDialog returns sees it.
            AppContext.IsHwAuthorization = true;
            this.DialogResult = true;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Tag must parse as an integer or int.Parse throws; values other than 1 to 3 leave the
            // URL empty, and it is still passed to OpenUrl.
            int type = int.Parse((sender as Hyperlink).Tag.ToString());
            string _url = string.Empty;

            switch (type)
            {
                case 1:
                    _url = "https://terms.alicdn.com/legal-agreement/terms/suit_bu1_b2b/suit_bu1_b2b201908281743_89754.html";
                    break;
                case 2:
                    _url = "https://terms.alicdn.com/legal-agreement/terms/suit_bu1_b2b/suit_bu1_b2b201908281742_93135.html";
                    break;
                case 3:
                    _url = "https://terms.alicdn.com/legal-agreement/terms/suit_bu1_b2b/suit_bu1_b2b201908282211_89314.html";
                    break;
                default:
                    break;
            }

            WebUtility.OpenUrl(_url);
        }
    }
}
