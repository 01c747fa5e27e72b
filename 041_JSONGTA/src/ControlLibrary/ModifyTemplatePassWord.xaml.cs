/*
 * Runs a dialog that either makes a share code for templates or imports templates from a code.
 * Each server call goes through ThreadProxy.Execute, and a callback receives the result. The
 * progress flag and message are set before the call and cleared first in the callback. Create mode
 * starts its request from the constructor, while import mode waits for the button.
 */
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ModifyTemplatePassWord.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyTemplatePassWord : BaseWindow
    {
        /// <summary>
        /// isCreate: share the templates with these ids (the server makes a share code for them);
        /// otherwise import the templates another member shared, by their code.
        /// </summary>
        public ModifyTemplatePassWord(bool isCreate, int[] ids)
        {
            InitializeComponent();
            if (isCreate)
            {
                Title = "分享模板";
                _import.Visibility = Visibility.Collapsed;
                IsShowProgressBar = true;
                ProgressMessage = "正在生成分享口令……";
                // A null ids array is sent as an empty array. The request starts as soon as the
                // window is built, and CreateCallbackMethod receives its outcome.
                ThreadProxy.Execute(() => ApiClient.GetBatchEditTempClient().CreateSharePassword(ids ?? new int[0]), CreateCallbackMethod);
            }
            else
            {
                Title = "口令导入模板";
                _create.Visibility = Visibility.Collapsed;
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            var password = _importPassWord.Text.Trim();
            // The text is trimmed first, so input of only spaces counts as empty and sends no
            // request.
            if (password.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请输入分享口令");
                return;
            }
            IsShowProgressBar = true;
            ProgressMessage = "正在导入……";
            ThreadProxy.Execute(() => ApiClient.GetBatchEditTempClient().ImportBySharePassword(password), importCallbackMethod);
        }

        private void CreateCallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            ProgressMessage = "";
            if (obj.HasError)
            {
                // Only the text before the first "\r\n" of the error message is shown.
                MessageBoxHelper.ShowMessage(obj.Error.Message.SplitExt("\r\n")[0]);
                return;
            }
            // The trimmed string form of the result becomes the share code that CopyPassWord_Click
            // later reads.
            this._createPassWord.Text = obj.Result.ToString().Trim();
            MessageBoxHelper.ShowMessage("生成成功");
        }

        private void CopyPassWord_Click(object sender, RoutedEventArgs e)
        {
            // The box is empty until CreateCallbackMethod fills it, so copying earlier copies
            // empty text.
            ClipboardUtility.SetText(this._createPassWord.Text.Trim());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        /// <summary>
        /// 执行回调方法
        /// </summary>
        /// <param name="obj"></param>
        private void importCallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            ProgressMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message.SplitExt("\r\n")[0]);
                return;
            }
            // The result's string must be "True" or "False", in any case; other text makes
            // bool.Parse throw. Only true sets DialogResult, which closes the dialog; on false it
            // stays open for another try.
            if (bool.Parse(obj.Result.ToString()))
            {
                MessageBoxHelper.ShowMessage("导入成功");
                DialogResult = true;
            }
            else
                MessageBoxHelper.ShowMessage("导入异常");
        }
    }
}
