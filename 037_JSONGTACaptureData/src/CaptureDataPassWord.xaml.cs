/*
 * A dialog that runs in one of two modes, chosen by the constructor flag: it either generates a
 * password for the given ids or imports data using a password the user types in. In create mode,
 * the constructor shows the progress bar and runs GeneratePassword on a background thread through
 * ThreadProxy. CreateCallbackMethod then hides the progress bar and puts the result in the text
 * box that CopyPassWord_Click copies. In import mode, Import_Click runs CopyByPassword with the
 * typed text, and importCallbackMethod sets DialogResult to true only when that call returns true.
 */
using GTA.Collect.Model.CollectBox;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Windows;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// CaptureDataPassWord.xaml 的交互逻辑
    /// </summary>
    public partial class CaptureDataPassWord : BaseWindow
    {
        public CaptureDataPassWord(bool isCreate,int[] ids)
        {
            InitializeComponent();
            if (isCreate)
            {
                this.Title = "生成口令";
                _create.Visibility = Visibility.Visible;
                base.IsShowProgressBar = true;
                base.ProgressMessage = "正在生成口令....";
                // The ids array is passed straight to GeneratePassword, and the progress bar stays
                // visible until CreateCallbackMethod clears it.
                ThreadProxy.Execute<int[], string>(new Func<int[], string>(CollectAPI.CreateInstance().GeneratePassword), ids, CreateCallbackMethod);
            }
            else
            {
                this.Title = "从口令导入";
                _import.Visibility = Visibility.Visible;

            }
        }
        /// <summary>
        /// The progress state is cleared before the error check, so it is removed on both the error
        /// path and the success path.
        /// </summary>
        private void CreateCallbackMethod(ThreadProxyCallbackResult obj)
        {
            base.IsShowProgressBar = false;
            base.ProgressMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
          this._createPassWord.Text= obj.Result.ToString();
            MessageBoxHelper.ShowMessage("生成成功");

        }
        private void CopyPassWord_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(_createPassWord.Text);
            MessageBoxHelper.ShowMessage("复制成功");
        }
        private void Import_Click(object sender, RoutedEventArgs e)
        {
            IsShowProgressBar = true;
            ProgressMessage = "正在导入....";
            ThreadProxy.Execute<string, bool>(new Func<string, bool>( CollectAPI.CreateInstance().CopyByPassword), _importPassWord.Text, importCallbackMethod);

        }

        private void importCallbackMethod(ThreadProxyCallbackResult obj)
        {
            base.IsShowProgressBar = false;
            base.ProgressMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // The boxed bool from CopyByPassword is read back through its string form. A false
            // result shows a message and leaves the dialog open, so the user can try another
            // password.
            if (bool.Parse(obj.Result.ToString()))
            {
                MessageBoxHelper.ShowMessage("导入成功");
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("导入异常");

            }
        }
    }
}
