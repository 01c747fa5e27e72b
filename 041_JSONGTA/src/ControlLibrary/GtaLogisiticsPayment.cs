using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 物流账户充值（账户信息窗口的“充值”）。Stand-in: the payment service is not rebuilt here, so
    /// the window only tells that no payment can be made and records nothing.
    /// </summary>
    public class GtaLogisiticsPayment : BaseWindow
    {
        public GtaLogisiticsPayment()
        {
            this.Title = "物流账户充值";
            this.Width = 320;
            this.SizeToContent = SizeToContent.Height;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var close = new Button { Content = "关闭", Width = 80, Margin = new Thickness(10), HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (s, e) => this.Close();
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = "暂不支持在线充值。", Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(close);
            this.Content = panel;
        }
    }
}
