/*
 * Matches each shipping package with a warehouse logistics record and writes mismatched ones back
 * to the order system. The constructor gives every DataInfo a distinct logistics record from its
 * candidates, and setting DataInfo.Logistics recomputes whether the package already agrees with
 * that record. SaveAll walks a chosen set of rows, reports progress through Message, and calls
 * SavePackage for each inconsistent one. SavePackage updates the package and then creates or
 * refreshes its online delivery record. Property setters raise PropertyChanged only when the value
 * actually changes.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Language;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace JSON.GTA.Ali.ViewModels
{
    public class OnlineLogisticsInfoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These business-logic instances are obtained per shop through EnsureInstance in the
        /// constructor and used for all later saves.
        /// </summary>
        readonly Order _orderBLL;
        readonly LogisticsBLL _logisticsBLL;
        readonly ONLINE_SHOP _currentShop;

        /// <summary>
        /// Marked NonSerialized so that event subscribers are left out if the object is serialized.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;

        ObservableCollection<DataInfo> _datas;
        string _message;
        bool _isWaiting;

        public OnlineLogisticsInfoViewModel(ONLINE_SHOP currentShop, IList<DataInfo> datas)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }

            // An empty list is rejected the same way as null, with ArgumentNullException.
            if (datas == null || datas.Count == 0)
            {
                throw new ArgumentNullException("datas");
            }
            _currentShop = currentShop;
            _orderBLL = Order.EnsureInstance(_currentShop);
            _logisticsBLL = LogisticsBLL.EnsureInstance(_currentShop);

            // Assignment is greedy and follows list order: each item takes its first candidate
            // whose Id no earlier item has taken. For example, item A with candidates [5, 7] and
            // item B with [5, 9] get 5 and 9. If every candidate is already taken, Logistics stays
            // null and Status keeps its default, Consistent.
            var usedIds = new List<long>();
            foreach (var item in datas)
            {
                foreach (var logistics in item.RelatedLogisticses)
                {
                    if (!usedIds.Contains(logistics.Id))
                    {
                        usedIds.Add(logistics.Id);
                        // Going through the Logistics setter also sets the item's Status.
                        item.Logistics = logistics;
                        break;
                    }
                }
            }
            // The collection wraps the same DataInfo objects, so later changes to them show in
            // Datas.
            Datas = new ObservableCollection<DataInfo>(datas);
        }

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

        public bool IsWaiting
        {
            get { return _isWaiting; }
            private set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// Does nothing for an empty array; a null array throws on Length.
        /// </summary>
        public void SaveAll(DataInfo[] datas)
        {
            if (datas.Length > 0)
            {
                int doneCount = 0;
                IsWaiting = true;
                foreach (var item in datas)
                {
                    // The percentage is computed before the item is processed, so with 4 items the
                    // values passed are 0, 25, 50 and 75.
                    Message = string.Format(Lang.AliUpdateOrderShippingInfoProcess, (doneCount * 100.0 / datas.Length));
                    // Consistent rows are skipped; only rows whose package differs from the chosen
                    // logistics record are written.
                    if (item.Status == DataStatus.Inconformity)
                    {
                        SavePackage(_orderBLL, item.Packet, item.Logistics);
                    }
                    doneCount++;
                }
            }
        }

        /// <summary>
        /// Returns false without touching delivery data when UpdatePackageInfo fails; otherwise it
        /// saves the delivery record and returns true. The Order is passed explicitly so the method
        /// can be called without a view-model instance.
        /// </summary>
        internal static bool SavePackage(Order orderBLL, OrderPacketInfo packet, LogisticsInfo info)
        {
            if (orderBLL.UpdatePackageInfo(packet, info.TrackingNumber, "线上发货", WarehouseOrderViewModel.GetLogisitcsWay(orderBLL.CurrentShop, info.LogisticsType), packet.Memo, packet.TrackingWebsite, null, null, packet.DeclareValue, null, null, null, null))
            {
                var deliveryBLL = new OnlineDeliveryBLL(orderBLL.CurrentShop);
                var delivery = deliveryBLL.Read(packet.PackageID);
                // A delivery record is created only once per PackageID, so the service, warehouse
                // and seller details below are filled only at creation, not on later saves.
                if (delivery == null)
                {
                    delivery = new AliOnlineDelivery(packet.PackageID);
                    var s = orderBLL.GetOnlineLogisticsServiceListByOrderId(info.OrderId, 0.1, 1, 1, 1);
                    // Picks the service whose id equals the record's LogisticsType; if none
                    // matches, the service name and warehouse stay unset.
                    var serviceInfo = s.FirstOrDefault(o => o.LogisticsServiceId == info.LogisticsType);
                    if (serviceInfo != null)
                    {
                        delivery.IntlShippingWayName = serviceInfo.LogisticsServiceName;
                        delivery.IntlWarehouse = serviceInfo.DeliveryAddress;
                    }
                    var address = JSON.GTA.BLL.AddresserBLL.EnsureInstance().GetShopDefaultAddress(orderBLL.CurrentShop);
                    if (address != null)
                    {
                        delivery.Seller = address.Name;
                        // Prefers Tel and falls back to Mobile when Tel is null or empty.
                        if (string.IsNullOrEmpty(address.Tel))
                        {
                            delivery.SellerPhone = address.Mobile;
                        }
                        else
                        {
                            delivery.SellerPhone = address.Tel;
                        }
                    }
                }
                // These fields are overwritten on every save, whether the record is new or
                // existing.
                delivery.WarehouseOrderId = info.Id;
                delivery.IntlTrackingNumber = info.TrackingNumber;
                delivery.IntlShippingWayId = info.LogisticsType;
                delivery.LPNumber = info.LPNumber;
                delivery.ChannelCode = info.ChannelCode;

                deliveryBLL.Save(delivery);
                return true;
            }
            return false;
        }

        class LogisticsInfoItem
        {
            public bool IsUsed
            {
                get;
                set;
            }

            public LogisticsInfo Value
            {
                get;
                private set;
            }

            public LogisticsInfoItem(LogisticsInfo value)
            {
                Value = value;
                IsUsed = false;
            }

            /// <summary>
            /// Returns the records ordered by Id from highest to lowest, each starting with IsUsed
            /// false.
            /// </summary>
            public static LogisticsInfoItem[] CreateInstances(List<LogisticsInfo> sourceItems)
            {
                var list = new LogisticsInfoItem[sourceItems.Count];
                int index = 0;
                foreach (var item in sourceItems.OrderByDescending(o => o.Id))
                {
                    list[index++] = new LogisticsInfoItem(item);
                }
                return list;
            }
        }

        public class DataInfo : INotifyPropertyChanged
        {
            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;
            LogisticsInfo _logistics;
            DataStatus _status;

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

            public OrderPacketInfo Packet
            {
                get;
                private set;
            }

            public LogisticsInfo Logistics
            {
                get { return _logistics; }
                set
                {
                    if (_logistics != value)
                    {
                        _logistics = value;
                        OnPropertyChanged("Logistics");
                        // Status is Consistent only when the package already has logistics, its
                        // service name equals the name mapped from the new record's LogisticsType,
                        // and its tracking number matches. Anything else, including a package
                        // without logistics, is Inconformity.
                        if (Packet.Logistics != null
                        && Packet.Logistics.Service_Name == WarehouseOrderViewModel.GetServiceName(value.LogisticsType)
                        && Packet.TrackingNumber == value.TrackingNumber)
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

            public LogisticsInfo[] RelatedLogisticses
            {
                get;
                private set;
            }

            public int RelatedLogisticsCount
            {
                get { return RelatedLogisticses.Length; }
            }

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

            public DataInfo(OrderPacketInfo packet, LogisticsInfo[] logisticsInfoList)
            {
                if (packet == null)
                {
                    throw new ArgumentNullException("packet");
                }

                // Requires at least one candidate, so RelatedLogisticsCount is at least 1.
                if (logisticsInfoList == null || logisticsInfoList.Length == 0)
                {
                    throw new ArgumentNullException("logisticsInfoList");
                }

                Packet = packet;
                RelatedLogisticses = logisticsInfoList;
            }
        }

        /// <summary>
        /// Consistent is the first member and so the default value of a new DataInfo's Status.
        /// </summary>
        public enum DataStatus
        {
            [Display(Name = "一致")]
            Consistent,
            [Display(Name = "不一致")]
            Inconformity,
        }
    }
}
