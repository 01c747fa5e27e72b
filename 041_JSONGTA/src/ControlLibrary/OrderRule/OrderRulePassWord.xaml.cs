/*
 * Dialog that either creates a share code for a set of rules or imports rules from a code, for
 * order rules or, when isLogistics is set, shipping-channel rules. In create mode the request
 * starts in the constructor and its callback fills the code box for copying; in import mode the
 * request starts when Import is clicked. Each request shows the progress bar, and its callback
 * hides it and shows the first line of any error message.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary.OrderRule
{
    /// <summary>
    /// OrderRulePassWord.xaml 的交互逻辑
    /// </summary>
    public partial class OrderRulePassWord : BaseWindow
    {
        /// <summary>
        /// Chooses which API client both the create and import requests use.
        /// </summary>
        bool IsLogistics;

        /// <summary>
        /// isCreate: share the rules with these ids (the server makes a share code for them);
        /// otherwise import the rules another member shared, by their code. isLogistics: the
        /// rules are shipping-channel rules rather than order rules.
        /// </summary>
        public OrderRulePassWord(bool isCreate, int[] ids = null, bool isLogistics = false)
        {
            InitializeComponent();
            IsLogistics = isLogistics;
            if (isCreate)
            {
                Title = "分享规则";
                _import.Visibility = Visibility.Collapsed;
                IsShowProgressBar = true;
                ProgressMessage = "正在生成分享口令……";
                // A null ids argument is sent as an empty array.
                var shareIds = ids ?? new int[0];
                if (IsLogistics)
                {
                    Utilities.ThreadProxy.Execute(() => ApiClient.GetLogisticsClient().CreateRuleSharePassword(shareIds), CreateCallbackMethod);
                }
                else
                {
                    Utilities.ThreadProxy.Execute(() => ApiClient.GetOrderFilterClient().CreateSharePassword(shareIds), CreateCallbackMethod);
                }
            }
            else
            {
                Title = "口令导入规则";
                _create.Visibility = Visibility.Collapsed;
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            // The code is trimmed; an empty code shows a prompt and sends no request.
            var password = _importPassWord.Text.Trim();
            if (password.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请输入分享口令");
                return;
            }
            IsShowProgressBar = true;
            ProgressMessage = "正在导入……";
            if (IsLogistics)
            {
                Utilities.ThreadProxy.Execute(() => ApiClient.GetLogisticsClient().ImportRulesBySharePassword(password), importCallbackMethod);
            }
            else
            {
                Utilities.ThreadProxy.Execute(() => ApiClient.GetOrderFilterClient().ImportBySharePassword(password), importCallbackMethod);
            }
        }

        /**
         * 创建回调方法
         * */
        private void CreateCallbackMethod(Utilities.ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            this.ProgressMessage = "";

            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(((string)obj.Error.Message).SplitExt("\r\n")[0]);
            }
            else
            {
                // The returned code is trimmed before it goes into the box that CopyPassWord_Click
                // copies from.
                _createPassWord.Text = obj.Result.ToString().Trim();
                MessageBoxHelper.ShowMessage("生成成功");
            }
        }
        /**
         * 复制密码
         * */
        private void CopyPassWord_Click(object sender, RoutedEventArgs e)
        {
            // Copies whatever text the box holds, trimmed.
            Utilities.ClipboardUtility.SetText(_createPassWord.Text.Trim());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        /**
         * 给其他系统数据回调函数
         * */
        private void importCallbackMethod(Utilities.ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            this.ProgressMessage = "";

            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(((string)obj.Error.Message).SplitExt("\r\n")[0]);
            }
            else
            {
                // The result's text must parse as a bool: true closes the dialog with DialogResult
                // true, false keeps it open after an error message, and other text makes
                // bool.Parse throw.
                if (bool.Parse(obj.Result.ToString()))
                {
                    MessageBoxHelper.ShowMessage("导入成功");
                    this.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("导入异常");
                }
            }
        }

    }
}
