/*
 * Shows one AliOrder in a tabbed panel and passes user actions up to the host through events.
 * Setting Order does several things. It rebinds the grid's DataContext. It switches between the
 * download link and the recall text by archive state, and shows the merge tab only for merged
 * orders. It also listens to the new order's PropertyChanged, so LocalState changes keep the
 * packet tab in step. Download, Recall, RefreshOrderList and RefreshProductProperty are forwarded
 * from inner controls, and the host does the actual work. OrderBLL is stored for bindings and is
 * not read in this class.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// OrderInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class OrderInfoControl : UserControl
    {
        public OrderInfoControl()
        {
            InitializeComponent();

            // Product cost notifications from the basic-info child are re-raised as
            // RefreshProductProperty, so the host only needs to subscribe on this control.
            orderBasicInfo.ProductCost += this.OrderBasicInfo_ProductCost;
        }

        private void OrderBasicInfo_ProductCost(object sender, EventArgs e)
        {
            // Forwards with the original sender; nothing happens when no handler is attached.
            if (this.RefreshProductProperty != null)
                this.RefreshProductProperty(sender, e);
        }

        public event EventHandler RefreshProductProperty;

        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }
        public static readonly DependencyProperty OrderProperty =
           DependencyProperty.Register("Order", 
                                       typeof(AliOrder), 
                                       typeof(UserControl),
                                       new PropertyMetadata(null, OnOrderChanged));
        /// <summary>
        /// Property-changed callback for Order: passes the new and old values, either of which may
        /// be null, on to the instance method.
        /// </summary>
        private static void OnOrderChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((OrderInfoControl)o).OnDisplayValueChanged(e.NewValue as AliOrder, e.OldValue as AliOrder);
        }
        protected void OnDisplayValueChanged(AliOrder newValue, AliOrder oldValue)
        {
            // Detaching from the previous order stops its LocalState changes from updating the
            // tabs of an order that is no longer shown.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= Value_PropertyChanged;
            }

            // With no order the grid is emptied and disabled, so no field can be edited against a
            // stale context.
            if (newValue == null)
            {
                grid.IsEnabled = false;
                grid.DataContext = null;
            }
            else
            {
                grid.IsEnabled = true;

                grid.DataContext = newValue;

                if (newValue.IsArchive)
                {
                    download.Visibility = Visibility.Collapsed;
                    txtrecall.Visibility = Visibility.Visible;
                }
                else
                {
                    download.Visibility = Visibility.Visible;
                    txtrecall.Visibility = Visibility.Collapsed;
                }

                if (newValue.MergeFlag)
                {
                    mergeTabItem.Visibility = Visibility.Visible;
                }
                else {
                    // Switch to the first tab before hiding the merge tab, so a collapsed tab is
                    // not left as the selected one.
                    if (mergeTabItem.IsSelected)
                    {
                        tabControl.SelectedIndex = 0;
                    }

                    mergeTabItem.Visibility = Visibility.Collapsed;
                }
                // Tab state is set once for the new order before subscribing; later LocalState
                // changes arrive through Value_PropertyChanged.
                OnLocalStateChanged();
                newValue.PropertyChanged += Value_PropertyChanged;
            }
        }

        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only LocalState affects this control; other property notifications are ignored.
            if (e.PropertyName == "LocalState")
            {
                OnLocalStateChanged();
            }
        }
        private void OnLocalStateChanged()
        {
            // PropertyChanged may be raised off the UI thread. In that case the method re-invokes
            // itself synchronously through the Dispatcher, because reading Order and touching the
            // tab items need the UI thread.
            if (this.CheckAccess())
            {
                var order = Order;

                // The packet tab is shown only in the PackDelivery, SendOff and SendFail states;
                // for any other state it is hidden, after moving off it if it was selected.
                if (order.LocalState == AliOrderLocalState.PackDelivery ||
                    order.LocalState == AliOrderLocalState.SendOff ||
                    order.LocalState == AliOrderLocalState.SendFail)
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

        public Order OrderBLL
        {
            get { return (Order)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }
        public static readonly DependencyProperty OrderBLLProperty =
            DependencyProperty.Register("OrderBLL",
                                        typeof(Order),
                                        typeof(OrderInfoControl),
                                        new PropertyMetadata(null));


        public event EventHandler<RoutedEventArgs> Download;
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            // When the order is not archived and a handler is attached, the click is forwarded. In
            // every other case, including when no handler is attached, the archive message is
            // shown.
            if (!Order.IsArchive && Download != null)
            {
                Download(sender, e);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
            }
        }

        public event EventHandler<RoutedEventArgs> Recall;
        private void Recall_Click(object sender, RoutedEventArgs e)
        {
            // Unlike Download, recall is forwarded without an archive check; the recall text is
            // the element made visible for archived orders.
            if (Recall != null)
            {
                Recall(sender, e);
            }
        }

        public event EventHandler RefreshOrderList;
        private void OrderProductList_RefreshOrderList(object sender, EventArgs e)
        {
            // Re-raises the product list's refresh request to the host with the original sender.
            if (RefreshOrderList != null)
            {
                RefreshOrderList(sender, e);
            }
        }
    }
}
