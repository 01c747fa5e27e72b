/*
 * User control whose only code is the SelectPacketInfo dependency property, null by default, so
 * the shown package can be set by binding as well as from code.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 一个包裹的物流追踪信息（DataContext 是它的 LogisticsResults：目的地、状态、全部物流事件）
    /// </summary>
    public partial class LogisticsInfoView : UserControl
    {
        public static readonly DependencyProperty SelectPacketInfoProperty =
            DependencyProperty.Register("SelectPacketInfo", typeof(OrderPacketInfo), typeof(LogisticsInfoView), new PropertyMetadata(null));

        public LogisticsInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 所显示的包裹
        /// </summary>
        public OrderPacketInfo SelectPacketInfo
        {
            get { return (OrderPacketInfo)GetValue(SelectPacketInfoProperty); }
            set { SetValue(SelectPacketInfoProperty, value); }
        }
    }
}
