/*
 * Shows the details of one tracked package, taken from the ViewModelInfo dependency property, and
 * passes its actions to the host through the Download, Recall, RefreshOrderList and
 * RefreshProductProperty events. When ViewModelInfo is replaced, the control detaches from the old
 * view model, binds the grid to the new one and sets which of download and recall are visible from
 * the archive flag. It also shows the merge tab from MergeFlag and the packet tab from the local
 * state. It then listens to the view model's PropertyChanged so the packet tab follows later
 * changes of LocalState.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// 物流|订单详细信息
    /// </summary>
    public partial class MsTrackOrderInfoControl : UserControl
    {

        public MsTrackOrderInfoControl()
        {
            InitializeComponent();
            // The ProductCost event of orderBasicInfo is relayed as RefreshProductProperty with
            // its original sender and arguments.
            this.orderBasicInfo.ProductCost += OrderBasicInfo_ProductCost;
        }

        private void OrderBasicInfo_ProductCost(object sender, EventArgs e)
        {
            if (RefreshProductProperty != null)
            {
                RefreshProductProperty(sender, e);
            }
        }

        public event EventHandler RefreshProductProperty;

        /// <summary>
        /// 获取或设置视图对象
        /// </summary>
        public MultifuncTrackLogisticsViewModelInfo ViewModelInfo
        {
            get { return (MultifuncTrackLogisticsViewModelInfo)GetValue(ViewModelInfoProperty); }
            set { SetValue(ViewModelInfoProperty, value); }
        }
        public static readonly DependencyProperty ViewModelInfoProperty =
            DependencyProperty.Register("ViewModelInfo", typeof(MultifuncTrackLogisticsViewModelInfo), typeof(MsTrackOrderInfoControl),
         new PropertyMetadata(null, new PropertyChangedCallback(OnOrderChanged)));

        private static void OnOrderChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((MsTrackOrderInfoControl)o).OnDisplayValueChanged(
                e.NewValue as MultifuncTrackLogisticsViewModelInfo,
                e.OldValue as MultifuncTrackLogisticsViewModelInfo
            );
        }
        protected void OnDisplayValueChanged(MultifuncTrackLogisticsViewModelInfo newValue, MultifuncTrackLogisticsViewModelInfo oldValue)
        {
            if (oldValue != null)
            {
                // Detaching from the old view model keeps its later LocalState changes from
                // updating this control once it shows another package.
                oldValue.PropertyChanged -= Value_PropertyChanged;
            }
            if (newValue == null)
            {
                // A null view model disables the grid and clears its data, and the tab and button
                // visibility stay as they were.
                grid.IsEnabled = false;
                grid.DataContext = null;
                return;
            }
            else
            {
                this.grid.IsEnabled = true;
                this.grid.DataContext = newValue;
                if (newValue.PacketInfo.ShipOrder.IsArchive)
                {
                    this.download.Visibility = Visibility.Collapsed;
                    this.txtrecall.Visibility = Visibility.Visible;
                }
                else
                {
                    this.download.Visibility = Visibility.Visible;
                    this.txtrecall.Visibility = Visibility.Collapsed;
                }
                if (newValue.PacketInfo.ShipOrder.MergeFlag)
                {
                    mergeTabItem.Visibility = Visibility.Visible;
                }
                else
                {
                    // A selected tab is moved to index 0 before being collapsed, so the user is
                    // not left looking at a hidden tab.
                    if (mergeTabItem.IsSelected)
                    {
                        this.tabControl.SelectedIndex = 0;
                    }
                    mergeTabItem.Visibility = Visibility.Collapsed;
                }
                OnLocalStateChanged();
                // The handler is attached only after the first visibility update, so that update
                // runs once and later LocalState changes run it again.
                newValue.PropertyChanged += Value_PropertyChanged;

            } 
        }

        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LocalState")
            {
                //二次发货包裹状态与新包裹状态同步
                OnLocalStateChanged();
            }
        }

        private void OnLocalStateChanged()
        {
            // PropertyChanged may arrive off the UI thread; there CheckAccess returns false, and
            // Dispatcher.Invoke runs this method again on the UI thread and waits for it.
            if (this.CheckAccess())
            {

                // The current ViewModelInfo is read here, not the sender of the property change.
                var order = this.ViewModelInfo.PacketInfo.ShipOrder;

                //当本地物流状态是【面单下载成功】、【已处理】或【已下单】时，显示物流信息
                if (order.LocalState == AliOrderLocalState.PackDelivery
                    || order.LocalState == AliOrderLocalState.SendOff
                    || order.LocalState == AliOrderLocalState.Finish)
                {
                    packetTabItem.Visibility = Visibility.Visible;
                }
                else
                {
                    if (packetTabItem.IsSelected)
                    {
                        this.tabControl.SelectedIndex = 0;
                    }
                    packetTabItem.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(OnLocalStateChanged));
            }
        }

        /// <summary>
        /// 获取或设置订单处理业务逻辑主体程序
        /// </summary>
        public MSOrderBLL MsOrderBLL
        {
            get { return (MSOrderBLL)GetValue(MsOrderBLLProperty); }
            set { SetValue(MsOrderBLLProperty, value); }
        }
        public static readonly DependencyProperty MsOrderBLLProperty =
                        DependencyProperty.Register("MsOrderBLL", typeof(MSOrderBLL), typeof(MsTrackOrderInfoControl), new PropertyMetadata(null));


        
        #region 按钮

        #region 下载按钮

        public event EventHandler<RoutedEventArgs> Download;

        private void Download_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The archive message is shown both when the order is archived and when no handler is
            // attached to Download.
            if (!ViewModelInfo.PacketInfo.ShipOrder.IsArchive)
            {
                if (Download != null)
                {
                    Download.Invoke(sender, e);
                    return;
                }
            }
            MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
        }
        #endregion

        #region 召回订单

        public event EventHandler<RoutedEventArgs> Recall;

        private void Recall_Click(object sender, RoutedEventArgs e)
        {
            // Recall is raised without an archive check, and only when a handler is attached.
            if (Recall != null)
            {
                Recall.Invoke(sender, e);
            }
        }
        #endregion

        public event EventHandler RefreshOrderList;
        /// <summary>
        /// Passes the event to any RefreshOrderList handler, keeping the original sender and
        /// arguments.
        /// </summary>
        private void OrderProductList_RefreshOrderList(object sender, EventArgs e)
        {
            if (RefreshOrderList != null)
            {
                RefreshOrderList.Invoke(sender, e);
            }
        }

        #endregion
    }
}
