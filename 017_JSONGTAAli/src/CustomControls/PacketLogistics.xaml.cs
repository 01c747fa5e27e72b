/*
 * A user control that displays a list of package logistics entries. PacketLogisticsList is a
 * dependency property so the XAML can bind to it, and the control holds no logic beyond loading
 * its layout.
 */
namespace JSON.GTA.Ali.CustomControls
{
    using JSON.GTA.Ali.Entity;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// PacketLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class PacketLogistics : UserControl
    {
        #region 属性
        /// <summary>
        /// 包裹物流物流列表
        /// </summary>
        public IEnumerable<OrderPacketInfo> PacketLogisticsList
        {
            get { return (IEnumerable<OrderPacketInfo>)GetValue(PacketLogisticsListProperty); }
            set { SetValue(PacketLogisticsListProperty, value); }
        }

        /// <summary>
        /// No default value is given, so the list is null until a caller or binding sets it.
        /// </summary>
        public static readonly DependencyProperty PacketLogisticsListProperty =
            DependencyProperty.Register("PacketLogisticsList", typeof(IEnumerable<OrderPacketInfo>), typeof(PacketLogistics), new PropertyMetadata());

        #endregion

        public PacketLogistics()
            : base()
        {
            InitializeComponent();
        }
    }
}
