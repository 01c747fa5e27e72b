using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 通用对话框：调用方把一个页面或控件设为 Content 后 ShowDialog，内容以 Window.GetWindow(this).DialogResult 关闭它
    /// </summary>
    public class CommonWindow : BaseWindow
    {
        public CommonWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
