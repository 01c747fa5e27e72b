/*
 * Dialog whose authorize button sets DialogResult to true, which also closes it; closing any other
 * way gives no true result.
 */
using System.Windows;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    /// <summary>
    /// 翻译与图片服务的授权确认：DialogResult 为 true 表示用户同意授权本机
    /// </summary>
    public partial class Authorization : BaseWindow
    {
        public Authorization()
        {
            InitializeComponent();
        }

        private void Authorize_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
