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
        private void CreateCallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Cleared before the error check so progress hides on both outcomes.
            IsShowProgressBar = false;
            ProgressMessage = "";
            if (obj.HasError)
            {
                // Only the first line of the error message is shown.
                MessageBoxHelper.ShowMessage(obj.Error.Message.SplitExt("\r\n")[0]);
                return;
            }
            this._createPassWord.Text = obj.Result.ToString().Trim();
            MessageBoxHelper.ShowMessage("生成成功");
        }

        private void CopyPassWord_Click(object sender, RoutedEventArgs e)
        {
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
            // Result must read as True or False; any other text makes bool.Parse throw here.
            if (bool.Parse(obj.Result.ToString()))
            {
                MessageBoxHelper.ShowMessage("导入成功");
                // Setting DialogResult closes the dialog, so only a successful import ends it and
                // failures leave it open.
                DialogResult = true;
            }
            else
                MessageBoxHelper.ShowMessage("导入异常");
        }
    }
}
