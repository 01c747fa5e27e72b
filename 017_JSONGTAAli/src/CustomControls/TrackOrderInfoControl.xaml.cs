/*
 * Displays one tracked shipment order and adapts its tabs and buttons to the order's state.
 * Setting ViewModelInfo rebinds the grid, swaps the download button for the recall text when the
 * order is archived, and shows the merge tab only for merged orders. It also listens to the view
 * model so that the packet tab follows later LocalState changes. Clicks and child-control events
 * are re-raised as this control's own events for the host to handle.
 */
using JSON.GTA.Ali.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// TrackOrderInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class TrackOrderInfoControl : UserControl
    {
        /// <summary>
        /// Changes run OnOrderChanged, which receives both the old and the new value so the handler
        /// subscription can move from one to the other.
        /// </summary>
        public static readonly DependencyProperty ViewModelInfoProperty =
            DependencyProperty.Register("ViewModelInfo", typeof(MultifuncTrackLogisticsViewModelInfo), typeof(TrackOrderInfoControl),
                new PropertyMetadata(null, new PropertyChangedCallback(OnOrderChanged)));

        /// <summary>
        /// Has no change callback, so setting Order does not alter the layout.
        /// </summary>
        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(Ali.BLL.Order), typeof(TrackOrderInfoControl),
                new PropertyMetadata(null));

        public event EventHandler RefreshProductProperty;

        public TrackOrderInfoControl()
        {
            this.InitializeComponent();
            // Forwards the basic-info control's ProductCost event as RefreshProductProperty,
            // keeping the original sender.
            this.orderBasicInfo.ProductCost += new EventHandler(OrderBasicInfo_ProductCost);
        }

        private void OrderBasicInfo_ProductCost(object sender, EventArgs e)
        {
            if (this.RefreshProductProperty != null)
            {
                this.RefreshProductProperty(sender, e);
            }
        }

        public MultifuncTrackLogisticsViewModelInfo ViewModelInfo
        {
            get { return (MultifuncTrackLogisticsViewModelInfo)GetValue(ViewModelInfoProperty); }
            set { SetValue(ViewModelInfoProperty, value); }
        }

        private static void OnOrderChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TrackOrderInfoControl control = o as TrackOrderInfoControl;
            control.OnDisplayValueChanged(e.NewValue as MultifuncTrackLogisticsViewModelInfo, e.OldValue as MultifuncTrackLogisticsViewModelInfo);
        }

        protected void OnDisplayValueChanged(MultifuncTrackLogisticsViewModelInfo newValue, MultifuncTrackLogisticsViewModelInfo oldValue)
        {
            // Detaching from the previous view model stops its LocalState changes from toggling
            // this control's tabs.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= Value_PropertyChanged;
            }

            if (newValue == null)
            {
                // With no view model the grid is disabled and unbound, and no subscription is
                // made.
                this.grid.IsEnabled = false;
                this.grid.DataContext = null;
                return;
            }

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
                this.mergeTabItem.Visibility = Visibility.Visible;
            }
            else
            {
                // Moving to the first tab before collapsing avoids leaving a hidden tab selected.
                if (this.mergeTabItem.IsSelected)
                {
                    this.tabControl.SelectedIndex = 0;
                }

                this.mergeTabItem.Visibility = Visibility.Collapsed;
            }

            // The packet tab is set once for the current state here; the subscription below keeps
            // it in step afterwards.
            this.OnLocalStateChanged();

            newValue.PropertyChanged += Value_PropertyChanged;
        }

        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LocalState")
            {
                this.OnLocalStateChanged();
            }
        }

        private void OnLocalStateChanged()
        {
            // When called off the UI thread, for example from a PropertyChanged raised elsewhere,
            // the method re-runs itself through Dispatcher.Invoke, which waits until the UI thread
            // has finished it.
            if (this.CheckAccess())
            {
                var order = ViewModelInfo.PacketInfo.ShipOrder;

                // The packet tab is visible only while the order is Waitting, PartialDiscard or
                // AllDiscard; otherwise the first tab is selected before it collapses.
                if (order.LocalState == Entity.AliOrderLocalState.Waitting || order.LocalState == Entity.AliOrderLocalState.PartialDiscard || order.LocalState == Entity.AliOrderLocalState.AllDiscard)
                {
                    this.packetTabItem.Visibility = Visibility.Visible;
                }
                else
                {
                    if (this.packetTabItem.IsSelected)
                    {
                        this.tabControl.SelectedIndex = 0;
                    }

                    this.packetTabItem.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(this.OnLocalStateChanged));
            }
        }

        public Ali.BLL.Order Order
        {
            get { return (Ali.BLL.Order)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        public event EventHandler<RoutedEventArgs> Download;
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            // The else branch shows the archive message both when the order is archived and when
            // no Download handler is attached.
            if (!this.ViewModelInfo.PacketInfo.ShipOrder.IsArchive && this.Download != null)
            {
                this.Download(sender, e);
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
            }
        }


        public event EventHandler<RoutedEventArgs> Recall;

        private void Recall_Click(object sender, RoutedEventArgs e)
        {
            // Recall is forwarded without checking the archive state.
            if (this.Recall != null)
            {
                this.Recall(sender, e);
            }
        }

        public event EventHandler RefreshOrderList;
        /// <summary>
        /// Re-raises the incoming refresh request as this control's RefreshOrderList, keeping the
        /// original sender and arguments.
        /// </summary>
        private void OrderProductList_RefreshOrderList(object sender, EventArgs e)
        {
            if (this.RefreshOrderList != null)
            {
                RefreshOrderList(sender, e);
            }
        }
    }
}
