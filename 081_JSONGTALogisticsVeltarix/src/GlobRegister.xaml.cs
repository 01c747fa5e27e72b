/*
 * Registration window bound to a UserRegisterInfo, whose Error text is checked before registering.
 * The user must tick the agreement box and pass validation, after which the progress bar and a
 * message are shown. An annex image path can be picked with a file dialog.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Microsoft.Win32;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 大赛名用户注册
    /// </summary>
    public partial class GlobRegister
    {
        readonly UserRegisterInfo _info;

        public GlobRegister()
        {
            InitializeComponent();
            DataContext = _info = new UserRegisterInfo();
        }

        private void VerifyUserCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                // On failure, the window stays open with a message built by GlobContext; on
                // success, it closes with true.
                MessageBoxHelper.ShowMessage(GlobContext.Current.GetExceptionMessage(obj.Error));
            }
            else
            {
                DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            if (readme.IsChecked == true)
            {
                var error = _info.Error;
                if (string.IsNullOrEmpty(error))
                {
                    IsShowProgressBar = true;
                    ProgressMessage = "正在注册用户……";
                }
                else
                {
                    MessageBoxHelper.ShowMessage(error);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请阅读并同意用户注册协议");
            }
        }

        private void Path_Click(object sender, RoutedEventArgs e)
        {

            // Only a single jpeg, jpg or png file can be chosen, and a cancelled dialog leaves
            // AnnexPath unchanged.
            var dialog = new OpenFileDialog
            {
                Filter = "jpeg文件|*.jpeg|jpg文件|*.jpg|png文件|*.png",
                Multiselect = false
            };
            if (dialog.ShowDialog() == true)
            {

                _info.AnnexPath = dialog.FileName;

            }
        }
    }
}
