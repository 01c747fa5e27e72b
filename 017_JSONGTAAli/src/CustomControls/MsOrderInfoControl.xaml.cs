/*
 * A WPF control that shows one AliOrder and passes its child controls' actions to the host as
 * events. Setting Order rebinds the inner grid and shows or hides the download button and the
 * merge, packet, logistics and note sections. These depend on the order's archive flag, merge
 * flag, shop and local state. The control then listens to the order's PropertyChanged, so later
 * LocalState changes re-check the packet tab. The IOSS tax number in the basic-info child is
 * recomputed when Order or MsOrderBLL changes, once both are set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Ali;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using System.ComponentModel;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// MsOrderInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class MsOrderInfoControl : UserControl
    {
        #region Constructors
        public MsOrderInfoControl()
        {
            InitializeComponent();
            // The child's ProductCost event is raised again to the host as RefreshProductProperty.
            OrderBasicInfo.ProductCost += OrderBasicInfo_ProductCost;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Holding Enter sends repeated key-downs. Marking the repeats handled in the tunneling
            // preview phase keeps them from reaching child controls, so only the first press acts.
            if (e.Key == Key.Return && e.IsRepeat)
            {
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        void OrderBasicInfo_ProductCost(object sender, EventArgs e)
        {
            // Forwards only when a handler is attached; with none the event is dropped.
            if (RefreshProductProperty != null)
            {
                RefreshProductProperty(sender, e);
            }
        }
        #endregion Constructors

        #region Events
        public event EventHandler RefreshProductProperty;
        #endregion Events

        #region Order依赖属性
        /// <summary>
        /// Defaults to null. The change callback passes both the old and new order to
        /// OnDisplayValueChanged.
        /// </summary>
        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register("Order", typeof(AliOrder),
            typeof(MsOrderInfoControl), new PropertyMetadata(null, OnOrderChanged));

        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        private static void OnOrderChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var controler = o as MsOrderInfoControl;
            controler.OnDisplayValueChanged(e.NewValue as AliOrder, e.OldValue as AliOrder);
        }

        /// <summary>
        /// Unsubscribes from the old order first, so a replaced order no longer drives this
        /// control's tabs. A null order disables and clears the grid. SetIoss runs in either case.
        /// </summary>
        protected void OnDisplayValueChanged(AliOrder newValue, AliOrder oldValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= Value_PropertyChanged;
            }

            if (newValue == null)
            {
                grid.IsEnabled = false;
                grid.DataContext = null;
            }
            else
            {
                grid.IsEnabled = true;
                grid.DataContext = newValue;

                // Archived orders hide the download button.
                if (newValue.IsArchive)
                {
                    this.download.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.download.Visibility = Visibility.Visible;
                }
                if (newValue.MergeFlag)
                {
                    mergeTabItem.Visibility = Visibility.Visible;
                }
                else
                {
                    // A selected tab that is about to collapse is swapped for the first tab, so
                    // the tab control is not left on hidden content.
                    if (mergeTabItem.IsSelected)
                    {
                        tabControl.SelectedIndex = 0;
                    }
                    mergeTabItem.Visibility = Visibility.Collapsed;
                }
                // This check runs after the archive check, so the download visibility set here is
                // the value that stays for both manual and non-manual shops.
                if (newValue.CurrentShop == StaticConfiguration.ManualOnlineShop)//手工单不显示操作记录和店铺备注
                {
                    tabControl.SelectedIndex = 0;
                    this._backgroundNote.Visibility = Visibility.Collapsed;
                    this.download.Visibility = Visibility.Collapsed;
                    this.trackLogisticsTabItem.Visibility = Visibility.Collapsed;
                    this.OrderBasicInfo.IsEnabled = false;
                }
                else
                {
                    this._backgroundNote.Visibility = Visibility.Visible;
                    this.download.Visibility = Visibility.Visible;
                    this.trackLogisticsTabItem.Visibility = Visibility.Visible;
                    this.OrderBasicInfo.IsEnabled = true;
                }
                // The packet tab is set for the current state before subscribing. After that, only
                // LocalState changes trigger it again.
                OnLocalStateChanged();
                newValue.PropertyChanged += Value_PropertyChanged;
            }
            SetIoss();
        }

        void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property change is ignored.
            if (e.PropertyName == "LocalState")
            {
                OnLocalStateChanged();
            }
        }

        private void OnLocalStateChanged()
        {
            // PropertyChanged can be raised off the UI thread. In that case the method re-enters
            // itself on the UI thread through a synchronous Dispatcher.Invoke.
            if (this.CheckAccess())
            {
                AliOrder parameter = Order;

                // The packet tab is visible only in the PackDelivery, SendOff, SendFail and Finish
                // states. Any other state collapses it and, if it was selected, moves to the first
                // tab.
                if (parameter.LocalState == AliOrderLocalState.PackDelivery
                    || parameter.LocalState == AliOrderLocalState.SendOff
                    || parameter.LocalState == AliOrderLocalState.SendFail
                    || parameter.LocalState == AliOrderLocalState.Finish)
                {
                    packetTabItem.Visibility = Visibility.Visible;
                }
                else
                {
                    if (packetTabItem.IsSelected)
                    {
                        tabControl.SelectedIndex = 0;
                    }
                    packetTabItem.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(OnLocalStateChanged));
            }
        }
        #endregion

        #region IsEnabledSellerRemark依赖属性
        /// <summary>
        /// Defaults to true. No change callback is registered.
        /// </summary>
        public static readonly DependencyProperty IsEnabledSellerRemarkProperty = DependencyProperty.Register("IsEnabledSellerRemark", typeof(bool),
            typeof(MsOrderInfoControl), new PropertyMetadata(true));

        public bool IsEnabledSellerRemark
        {
            get { return (bool)GetValue(IsEnabledSellerRemarkProperty); }
            set { SetValue(IsEnabledSellerRemarkProperty, value); }
        }
        #endregion

        /// <summary>
        /// Msorder业务对象
        /// </summary>
        public static readonly DependencyProperty MsOrderBLLProperty = DependencyProperty.Register("MsOrderBLL",
            typeof(MSOrderBLL), typeof(MsOrderInfoControl), new PropertyMetadata(null, onBLLChange));

        public MSOrderBLL MsOrderBLL
        {
            get { return (MSOrderBLL)GetValue(MsOrderBLLProperty); }
            set { SetValue(MsOrderBLLProperty, value); }
        }

        /// <summary>
        /// The IOSS value needs both the business object and the order, so it is recomputed when
        /// either one changes.
        /// </summary>
        private static void onBLLChange(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            (d as MsOrderInfoControl).SetIoss();
        }
        /// <summary>
        /// 设置IOSS税号
        /// </summary>
        private void SetIoss()
        {
            // If either value is missing, the current Ioss is left as it is.
            if (this.MsOrderBLL != null && this.Order != null)
            {
                // Cleared first, so an earlier order's number does not remain when no rule below
                // matches.
                this.OrderBasicInfo.Ioss = null;
                if (Order.Marks != null && Order.Marks.Any())
                {
                    // Applies only when at least one product is sent by the seller or from the
                    // Cainiao international warehouse.
                    if (Order.OrderProducts.Contains(s => s.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || s.SendGoodsOperator == SendGoodsOperator.cainiaoInternationalWarehouse))
                    {
                        if (this.MsOrderBLL.IossTaxs.Any())
                        {
                            // A mark with SeqId 268362 takes the number from IossTaxs, keyed by
                            // the shop. A mark with 268363 reads it from the settings by ShopId.
                            // If both marks are present, the second assignment runs later and
                            // wins.
                            if (Order.Marks.Contains(s => s.SeqId == 268362))
                            {
                                this.OrderBasicInfo.Ioss = MsOrderBLL.IossTaxs[Order.CurrentShop];
                            }
                        }

                        if (Order.Marks.Contains(s => s.SeqId == 268363))
                        {
                            this.OrderBasicInfo.Ioss = SettingBLL.CreateInstance().GetTax(Order.CurrentShop.ShopId);
                        }
                    }
                }
            }
        }

        #region Events

        #region SplitOrder_Click

        /// <summary>
        /// Raised from Button_Click with the selected child orders, as an AliOrder array, in place
        /// of the sender.
        /// </summary>
        public event EventHandler<RoutedEventArgs> SplitOrder_Click;

        #endregion

        #region BatchUpdateProductDeclareInfos

        public event EventHandler<EventArgs> BatchUpdateProductDeclareInfos;

        /// <summary>
        /// Forwards to BatchUpdateProductDeclareInfos when a handler is attached.
        /// </summary>
        private void BatchUpdateProductDeclareInfo(object sender, EventArgs e)
        {
            if (BatchUpdateProductDeclareInfos != null)
            {
                BatchUpdateProductDeclareInfos(sender, e);
            }
        }

        #endregion

        #region Download

        public event EventHandler<RoutedEventArgs> Download;

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            // Forwards only for non-archived orders with a handler attached. Otherwise the archive
            // message is shown.
            if (!Order.IsArchive && Download != null)
            {
                Download(sender, e);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
            }
        }

        #endregion

        #region RefreshOrderList
        /// <summary>
        /// 刷新订单列表
        /// </summary>
        public event EventHandler RefreshOrderList;

        /// <summary>
        /// Forwards to RefreshOrderList when a handler is attached.
        /// </summary>
        private void OrderProductList_RefreshOrderList(object sender, EventArgs e)
        {
            if (RefreshOrderList != null)
            {
                RefreshOrderList(sender, e);
            }
        }

        /// <summary>
        /// Flips the remind-visibility flag on the business object and saves it at once, so the
        /// choice is kept in the settings.
        /// </summary>
        private void Visibility_Click(object sender, MouseButtonEventArgs e)
        {
            if (MsOrderBLL.OrderRemindVisibility)
            {
                MsOrderBLL.OrderRemindVisibility = false;
            }
            else
            {
                MsOrderBLL.OrderRemindVisibility = true;
            }
            // The flag is saved as the bool's ToString text.
            SettingBLL.CreateInstance().SaveSetting(JSON.GTA.Entity.SettingKeys.OrderRemindVisibility, MsOrderBLL.OrderRemindVisibility.ToString());
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // OfType drops any selected item that is not an AliOrder. With nothing selected or no
            // handler attached, the user is asked to pick orders to split.
            if (_msChildOrderList.orderList.SelectedItems.Count > 0 && SplitOrder_Click != null)
            {
                this.SplitOrder_Click(_msChildOrderList.orderList.SelectedItems.OfType<AliOrder>().ToArray(), new RoutedEventArgs());
            }
            else
            {
                UserInterfaceFactory.Message.ShowMessage("请选择需要拆分的订单");
            }
        }

        #endregion
    }
}
