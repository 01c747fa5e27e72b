/*
 * Shows an error notice for an exception. The constructor keeps the exception and fills the
 * message control with HTML: two fixed lines of text, then the output of `exception.ToDetail()`,
 * joined by newlines. From there the user can open an `ErrorView` for the same exception, pass the
 * HTML to `SetText`, or close the dialog with a true result. `IsRestart` is a dependency property
 * that defaults to true.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.View
{
    /// <summary>
    /// ErrorDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorDialog : BaseWindow
    {
        /// <summary>
        /// Kept so that `LookError_Click` can open the detailed view for the same exception later.
        /// </summary>
        private readonly Exception _exception;

        /// <summary>
        /// 是否重启程序
        /// </summary>
        public static readonly DependencyProperty IsRestartProperty =
            DependencyProperty.Register("IsRestart", typeof(bool), typeof(ErrorDialog), new PropertyMetadata(true));

     

        public ErrorDialog(Exception exception)
        {
            _exception = exception;

            // This must run before `message` is used, because `message` is created here.
            InitializeComponent();

            var html = exception.ToDetail();
            html = string.Join(Environment.NewLine, new string[] {
           
                "全球交易助手因为发生了错误，将自动关闭，这可能会导致刚才的部分工作不能完成。",
                "快速处理方式：请至官网重新下载安装(<B>www.trade-helper.example</B>)或联系客服（企业QQ：<B>800000000</B>；电话：<B>4000000000</B>)",
                html
            });
            message.Html = html;
        }

        public bool IsRestart
        {
            get
            {
                return (bool)GetValue(IsRestartProperty);
            }
            set
            {
                SetValue(IsRestartProperty, value);
            }
        }


        private void LookError_Click(object sender, RoutedEventArgs e)
        {
            // Setting `Owner = this` ties the detail window to this dialog, and `ShowDialog`
            // blocks until it closes.
            new ErrorView(_exception) { Owner = this }.ShowDialog();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // When the window is shown with `ShowDialog`, setting `DialogResult` closes it and
            // hands true to the caller.
            DialogResult = true;
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            message.Html.SetText();
        }
    }
}
