/*
 * Shows the order linked to a message-center conversation. Setting the MsgRelationResult
 * dependency property hands the value to a private view model, which resets its order list. The
 * control then asks the trade client for the orders between the current shop and the other login
 * and passes their ids back. Assigning the ids selects the first one, and a positive selection
 * marks the view model as waiting and loads that order through ThreadProxy, reusing any copy
 * already held in RelatedOrders. The completion callback clears the waiting state and publishes
 * the order as CurrentOrder, which the XAML inside mainGrid binds to.
 */
using System.Windows;
using JSON.GTA.Ali.Entity;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// MsgCenterInfo.xaml 的交互逻辑
    /// </summary>
    public partial class MsgCenterInfo : UserControl
    {
        /// <summary>
        /// Registered with a change callback so that each new value triggers the order lookup; the
        /// default is null, so nothing loads until a value is set.
        /// </summary>
        public static readonly DependencyProperty MsgRelationResultProperty =
            DependencyProperty.Register("MsgRelationResult", typeof(MsgRelationResult), typeof(MsgCenterInfo),
                new PropertyMetadata(null, new PropertyChangedCallback(OnMsgRelationResultChanged)));

        private static void OnMsgRelationResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MsgCenterInfo control = (MsgCenterInfo)d;
            // Assigning the view model property first empties OrderIds, which resets the selection
            // to 0 and clears CurrentOrder before the new list arrives.
            control._viewModel.MsgRelationResult = e.NewValue as MsgRelationResult;
            // A null value leaves the view model with an empty order list and no current order.
            if (control._viewModel.MsgRelationResult != null)
            {
                // Only the OrderId of each returned entry is kept; a full order is loaded one at a
                // time, when its id is selected.
                var orderList = ApiClient.GetTradeClient().GetOrderList2(control._viewModel.MsgRelationResult.CurrentShop.ShopId, control._viewModel.MsgRelationResult.OtherLoginId);
                var listId = new List<long>();
                foreach (var item in orderList)
                {
                    listId.Add(item.OrderId);
                }
                // For example, ids 101 and 205 become the array [101, 205], which selects 101 and
                // starts loading it.
                control._viewModel.OrderIds = listId.ToArray();
            }
        }

        public MsgRelationResult MsgRelationResult
        {
            get { return (MsgRelationResult)this.GetValue(MsgRelationResultProperty); }
            set { this.SetValue(MsgRelationResultProperty, value); }
        }

        private readonly MsgCenterInfoViewModel _viewModel;
        public MsgCenterInfo()
        {
            this.InitializeComponent();
            // The view model is the DataContext of mainGrid only, so bindings inside it read these
            // properties while the control's own DataContext stays as its parent set it.
            this.mainGrid.DataContext = this._viewModel = new MsgCenterInfoViewModel();
        }

        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes; computed
        /// properties such as HasOrder and IsMergeOrder are announced by the setter they depend on.
        /// </summary>
        private class MsgCenterInfoViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private bool _isWaiting;
            public bool IsWaiting
            {
                get { return _isWaiting; }
                private set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            private long[] _orderIds;
            public long[] OrderIds
            {
                get { return _orderIds; }
                set
                {
                    if (_orderIds != value)
                    {
                        _orderIds = value;
                        OnPropertyChanged("OrderIds");
                        // HasOrderIds is derived from OrderIds, so its change is announced here
                        // rather than through its own setter.
                        OnPropertyChanged("HasOrderIds");
                        // A non-empty list selects its first id; an empty one resets the selection
                        // to 0 and clears the order shown.
                        if (value.Any())
                        {
                            this.SelectOrderId = value.First();
                        }
                        else
                        {
                            this.SelectOrderId = 0;
                            this.CurrentOrder = null;
                        }
                    }
                }
            }

            private bool _hasOrderIds;
            public bool HasOrderIds
            {
                get
                {
                    var orderIds = this.OrderIds;
                    return orderIds != null && orderIds.Any();
                }
                set
                {
                    if (_hasOrderIds != value)
                    {
                        _hasOrderIds = value;
                        this.OnPropertyChanged("HasOrderIds");
                    }
                }
            }

            private long _selectOrderId;
            public long SelectOrderId
            {
                get { return _selectOrderId; }
                set
                {
                    if (_selectOrderId != value)
                    {
                        _selectOrderId = value;
                        this.OnPropertyChanged("SelectOrderId");
                        // Only a positive id starts a load, so the reset to 0 never issues a
                        // request; selecting the same id again is already skipped by the
                        // inequality check above.
                        if (value > 0 && _selectOrderId != 0)
                        {
                            this.IsWaiting = true;
                            this.WaitMessage = "正在获取当前订单信息，请稍后...";
                            // GetRelatedOrders produces the order for this id and
                            // GetRelatedOrdersCallback receives the outcome, which ends the
                            // waiting state.
                            ThreadProxy.Execute<long, AliOrder>(GetRelatedOrders, value, GetRelatedOrdersCallback, null);
                        }
                    }
                }
            }

            private MsgRelationResult _msgRelationResult;
            public MsgRelationResult MsgRelationResult
            {
                get { return _msgRelationResult; }
                set
                {
                    if (_msgRelationResult != value)
                    {
                        _msgRelationResult = value;
                        this.OnPropertyChanged("MsgRelationResult");
                        // Dropping the old ids here keeps an order from the previous conversation
                        // from staying on screen.
                        this.OrderIds = new long[0];
                    }
                }
            }

            private string _waitMessage;
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }

            private List<AliOrder> _relatedOrders;
            /// <summary>
            /// Looks up the order in the RelatedOrders cache by OrderID and fetches it only on a
            /// miss, then adds it to the cache. The first call creates the empty cache.
            /// </summary>
            private AliOrder GetRelatedOrders(long orderId)
            {
                AliOrder curOrder = null;
                if (this.RelatedOrders != null)
                {
                    curOrder = this.RelatedOrders.FirstOrDefault(s => s.OrderID == orderId);
                }
                else
                {
                    this.RelatedOrders = new List<AliOrder>();
                }

                if (curOrder == null)
                {
                    // The fetch depends on the shop model setting: Single builds the order BLL for
                    // the current shop, Muilt builds it with no shop, and OldOrder uses the Order
                    // BLL for the current shop; any other setting leaves the result null.
                    if (GTA.BLL.GTASetting.Current.AliShopModelValue == GTA.BLL.AliShopModelType.Single)
                    {
                        curOrder = BLL.MSOrderBLL.CreateInstance(this.MsgRelationResult.CurrentShop).GetOrderForLocalOrOnline(orderId, this.MsgRelationResult.CurrentShop);
                    }
                    else if (GTA.BLL.GTASetting.Current.AliShopModelValue == GTA.BLL.AliShopModelType.Muilt)
                    {
                        curOrder = BLL.MSOrderBLL.CreateInstance(null).GetOrderForLocalOrOnline(orderId, this.MsgRelationResult.CurrentShop);
                    }
                    else if (GTA.BLL.GTASetting.Current.AliShopModelValue == GTA.BLL.AliShopModelType.OldOrder)
                    {
                        curOrder = BLL.Order.EnsureInstance(this.MsgRelationResult.CurrentShop).GetOrderForLocalOrOnline(orderId);
                    }
                }

                // Adding only when the order is not already contained keeps one entry per order in
                // the cache.
                if (curOrder != null && !this.RelatedOrders.Contains(curOrder))
                {
                    this.RelatedOrders.Add(curOrder);
                }

                return curOrder;
            }

            private void GetRelatedOrdersCallback(ThreadProxyCallbackResult result)
            {
                // The waiting state is cleared before the error check so that a failed load does
                // not leave the wait message showing.
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    // On error the message is shown and CurrentOrder keeps its previous value.
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }

                // A null result, such as from a shop model with no fetch path, also leaves
                // CurrentOrder unchanged.
                if (result.Result != null)
                {
                    this.CurrentOrder = result.Result as AliOrder;
                }
            }

            public List<AliOrder> RelatedOrders
            {
                get { return _relatedOrders; }
                private set
                {
                    if (_relatedOrders != value)
                    {
                        _relatedOrders = value;
                        this.OnPropertyChanged("RelatedOrders");
                    }
                }
            }

            private AliOrder _currentOrder;
            public AliOrder CurrentOrder
            {
                get { return _currentOrder; }
                set
                {
                    if (_currentOrder != value)
                    {
                        _currentOrder = value;
                        // HasOrder and IsMergeOrder are computed from CurrentOrder, so their
                        // bindings are refreshed here as well.
                        this.OnPropertyChanged("CurrentOrder");
                        this.OnPropertyChanged("HasOrder");
                        this.OnPropertyChanged("IsMergeOrder");
                    }
                }
            }

            public bool HasOrder
            {
                get { return this.CurrentOrder != null; }
            }

            public bool IsMergeOrder
            {
                // True only when an order is loaded and its MergeFlag is set.
                get { return this.CurrentOrder != null && CurrentOrder.MergeFlag; }
            }
        }
    }
}
