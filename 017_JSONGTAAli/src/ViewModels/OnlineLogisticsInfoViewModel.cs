/*
 * Pairs each shipment packet with one of its candidate online logistics records, flags whether
 * that pairing agrees with the packet's current shipping data, and writes chosen pairings back to
 * orders. The constructor assigns records to DataInfo items, preferring an exact tracking-number
 * match and otherwise taking the first candidate no earlier packet has claimed. SaveAll then
 * matches each pairing against the supplied AliOrder list and calls SavePackage, which updates the
 * package and then creates or refreshes the stored online delivery record. Changes are raised
 * through INotifyPropertyChanged so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.ViewModels
{
    public class OnlineLogisticsInfoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null when the constructor receives no shop; SaveAll then resolves an Order
        /// instance from each packet's own shop instead.
        /// </summary>
        readonly JSON.GTA.Ali.BLL.Order _orderBLL;
        readonly LogisticsBLL _logisticsBLL;

        readonly OnlineShop _currentShop;
        /// <summary>
        /// A null or empty list both raise ArgumentNullException; a null shop is accepted and only
        /// leaves the business-layer fields unset.
        /// </summary>
        public OnlineLogisticsInfoViewModel(OnlineShop currentShop, IList<DataInfo> datas)
        {
            if (datas == null || datas.Count == 0)
            {
                throw new ArgumentNullException("datas");
            }

            if (currentShop != null)
            {
                _currentShop = currentShop;
                _orderBLL = JSON.GTA.Ali.BLL.Order.EnsureInstance(_currentShop);
                _logisticsBLL = LogisticsBLL.EnsureInstance();
            }

            // Ids of records already handed out, so no logistics record is assigned to two
            // packets. Example: packets A and B both list X (Id 1) and Y (Id 2) with no tracking
            // match; A gets X, B gets Y, and a third such packet gets nothing and keeps a null
            // Logistics.
            List<long> usedIds = new List<long>();

            foreach (var data in datas)
            {
                // An exact tracking-number match is tried first, before any first-free fallback.
                Entity.LogisticsInfo info = data.RelatedLogisticses.FirstOrDefault(m => m.TrackingNumber == data.Packet.TrackingNumber);
                if (info == null)
                {
                    foreach (Entity.LogisticsInfo info1 in data.RelatedLogisticses)
                    {
                        if (!usedIds.Contains(info1.Id))
                        {
                            usedIds.Add(info1.Id);
                            data.Logistics = info1;
                            break;
                        }
                    }
                }
                else
                {
                    // If the exactly matching record was already claimed, the packet is left
                    // unassigned; the first-free fallback is not tried in this branch.
                    if (!usedIds.Contains(info.Id))
                    {
                        usedIds.Add(info.Id);
                        data.Logistics = info;
                    }
                }
            }

            // Built after assignment, so each item's Status was already computed by its Logistics
            // setter.
            Datas = new ObservableCollection<DataInfo>(datas);
        }

        /// <summary>
        /// Backing field for the explicit event accessors below, excluded from serialization.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        ObservableCollection<DataInfo> _datas;
        public ObservableCollection<DataInfo> Datas
        {
            get { return _datas; }
            private set
            {
                if (_datas != value)
                {
                    _datas = value;

                    OnPropertyChanged("Datas");
                }
            }
        }

        string _message;
        public string Message
        {
            get { return _message; }
            private set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// Returns at once on an empty array. The progress value is count * 100 / datas.Length,
        /// taken before each save, so with 4 packets each matching one order it reads 0, 25, 50,
        /// 75. A packet that matches several orders is saved once per order and counted each time.
        /// </summary>
        public void SaveAll(DataInfo[] datas, AliOrder[] aliOrders)
        {
            if (datas.Length == 0)
                return;

            int count = 0;
            IsWaiting = true;
            foreach (var item in datas)
            {
                foreach (var aliOrder in aliOrders)
                {

                    // A pairing matches its own order id, or a child id of a merged order, so one
                    // merged order can receive several packets.
                    if (item.Logistics.OrderId == aliOrder.OrderID ||
                        (aliOrder.MergeFlag && aliOrder.ChildOrderIds.Contains(item.Logistics.OrderId)))//合并订单回传
                    {
                        Message = string.Format(Lang.AliUpdateOrderShippingInfoProcess, count * 100.0d / datas.Length);
                        // Uses the shop-bound instance when the constructor had a shop, otherwise
                        // one for the packet's shop.
                        SavePackage(_orderBLL ?? JSON.GTA.Ali.BLL.Order.EnsureInstance(item.Packet.ShipOrder.CurrentShop), item.Packet,item.Logistics, aliOrder);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and touches no delivery record when the package update fails. On success,
        /// an existing delivery record is reused as is; a new one is first filled with service
        /// name, warehouse and seller contact, and then the tracking fields are overwritten from
        /// info in both cases before saving.
        /// </summary>
        internal static bool SavePackage(JSON.GTA.Ali.BLL.Order orderBLL, OrderPacketInfo packet, Entity.LogisticsInfo info, AliOrder aliOrder)
        {
            if (orderBLL.UpdatePackageInfo(packet, info.TrackingNumber, "线上发货", MultifuncTrackLogisticsViewModelInfo.GetLogisitcsWay(info.LogisticsType, aliOrder.CountryCode), packet.Memo, packet.TrackingWebsite, logisticsFee: info.LogisticsFee, declareValue: packet.DeclareValue, logisticsZoneNumber: info.LPNumber, postAccountName: packet.PostAccountName))
            {
                var _onlineDeliveryBLL = new JSON.GTA.Ali.BLL.OnlineDeliveryBLL();
                var onlineDelivery = _onlineDeliveryBLL.Read(orderBLL.CurrentShop, packet.PackageID);

                if (onlineDelivery == null)
                {
                    onlineDelivery = new AliOnlineDelivery(packet.PackageID);

                    // Looks up the service whose id equals the record's LogisticsType; with no
                    // match, name and warehouse stay unset.
                    var logisticsService = JSON.GTA.BLL.BasicDataBLL.OnlineLogistics.FirstOrDefault(s => s.LogisticsServiceId == info.LogisticsType);

                    if (logisticsService != null)
                    {
                        onlineDelivery.IntlShippingWayName = logisticsService.LogisticsServiceName;
                        onlineDelivery.IntlWarehouse = logisticsService.DeliveryAddress;
                    }

                    var sellerInfo = JSON.GTA.BLL.AddresserBLL.EnsureInstance().GetShopDefaultAddress(orderBLL.CurrentShop);

                    if (sellerInfo != null)
                    {
                        onlineDelivery.Seller = sellerInfo.Name;
                        // The landline is preferred; the mobile number is used only when Tel is
                        // null or empty.
                        if (string.IsNullOrEmpty(sellerInfo.Tel))
                        {
                            onlineDelivery.SellerPhone = sellerInfo.Mobile;
                        }
                        else
                        {
                            onlineDelivery.SellerPhone = sellerInfo.Tel;
                        }
                    }
                }
                // Mutates the caller's AliOrder, so after SaveAll the passed array shows which
                // orders succeeded and with which logistics code.
                aliOrder.SmtIsUpdateSuccess = true;
                aliOrder.SmtLogisticsCode = info.LogisticsType;
                onlineDelivery.WarehouseOrderId = info.Id;
                onlineDelivery.IntlTrackingNumber = info.TrackingNumber;
                onlineDelivery.IntlShippingWayId = info.LogisticsType;
                onlineDelivery.LPNumber = info.LPNumber;
                onlineDelivery.ChannelCode = info.ChannelCode;
                onlineDelivery.LogisticsFee = info.LogisticsFee;
                onlineDelivery.TradeOrderId = info.TradeOrderId;
                onlineDelivery.PresortingCode = info.PresortingCode;
                onlineDelivery.PrintPresorting = info.PrintPresorting;
                onlineDelivery.ZoningCode = info.ZoningCode;
                onlineDelivery.LogisticsFeeCurrency = info.LogistticsFeeCurrency;
                _onlineDeliveryBLL.Save(orderBLL.CurrentShop, onlineDelivery);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Wraps a logistics record with a usage flag for claim tracking.
        /// </summary>
        class LogisticsInfoItem
        {
            public bool IsUsed { get; set; }
            public Entity.LogisticsInfo Value { get; private set; }

            public LogisticsInfoItem(Entity.LogisticsInfo value)
            {
                Value = value;
                IsUsed = false;
            }

            /// <summary>
            /// Produces wrappers in descending Id order, all unused; for Ids 3, 7, 5 the array
            /// holds 7, 5, 3. The array is sized to the source count, so every slot is filled.
            /// </summary>
            public static LogisticsInfoItem[] CreateInstances(List<Entity.LogisticsInfo> sourceItems)
            {
                var items = new LogisticsInfoItem[sourceItems.Count];

                int count = 0;
                foreach (var item in sourceItems.OrderByDescending(o => o.Id))
                {
                    items[count++] = new LogisticsInfoItem(item);
                }
                return items;
            }
        }

        /// <summary>
        /// One packet with its candidate logistics records and the record chosen for it.
        /// </summary>
        public class DataInfo : INotifyPropertyChanged
        {
            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public OrderPacketInfo Packet { get; private set; }
            public Entity.LogisticsInfo[] RelatedLogisticses { get; private set; }
            Entity.LogisticsInfo _logistics;
            public Entity.LogisticsInfo Logistics
            {
                get { return _logistics; }
                // Assigning the same reference does nothing. Status becomes Consistent only when
                // the packet already has logistics, its service name equals the name derived from
                // the new record's type and the ship order's country, and the tracking numbers are
                // equal; any other case is Inconformity.
                set
                {
                    if (_logistics != value)
                    {
                        _logistics = value;
                        OnPropertyChanged("Logistics");

                        if (Packet.Logistics != null && Packet.Logistics.ServiceName == JSON.GTA.BLL.BasicDataBLL.GetServiceName(value.LogisticsType,Packet.ShipOrder.CountryCode) && Packet.TrackingNumber == value.TrackingNumber)
                        {
                            Status = DataStatus.Consistent;
                        }
                        else
                        {
                            Status = DataStatus.Inconformity;
                        }
                    }

                }
            }

            /// <summary>
            /// Never zero, as the constructor rejects an empty candidate list.
            /// </summary>
            public int RelatedLogisticsCount { get { return RelatedLogisticses.Length; } }

            DataStatus _status;
            /// <summary>
            /// Defaults to Consistent, the enum's zero value, until a Logistics assignment
            /// recomputes it, so an item never given a record reports Consistent.
            /// </summary>
            public DataStatus Status
            {
                get { return _status; }
                set
                {
                    if (_status != value)
                    {
                        _status = value;

                        OnPropertyChanged("Status");
                    }
                }
            }

            /// <summary>
            /// The candidate list must be non-empty; an empty array raises ArgumentNullException
            /// like a null one.
            /// </summary>
            public DataInfo(OrderPacketInfo packet, Entity.LogisticsInfo[] logisticsInfoList)
            {
                if (packet == null)
                {
                    throw new ArgumentNullException("packet");
                }

                if (logisticsInfoList == null || logisticsInfoList.Length == 0)
                {
                    throw new ArgumentNullException("logisticsInfoList");
                }

                Packet = packet;
                RelatedLogisticses = logisticsInfoList;
            }
        }

        /// <summary>
        /// Display names supply the shown labels for each status.
        /// </summary>
        public enum DataStatus
        {
            [Display(Name = "一致")]
            Consistent,//出货通知和订单通知一致
            [Display(Name = "不一致")]
            Inconformity//出货通知和订单通知不一致
        }
    }

    /// <summary>
    /// Carries an operation state and an optional message, both fixed at construction.
    /// </summary>
    public class OperateResultEventArgs : EventArgs
    {
        public OperateResultEventArgs(OperateState state, string message = null)
        {
            this.OperateState = state;
            this.Message = message;
        }
        public OperateState OperateState { get; private set; }
        public string Message { get; private set; }
    }

}
