using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// The multi-shop order BLL's state that its other pieces share (no piece of the first commit
    /// declares it): the shops it works on, their orders in memory, the order store and the
    /// gateway clients, and the wait message the order page shows.
    /// </summary>
    public partial class MSOrderBLL
    {
        private readonly IMSOrderDAL _orderDAL;
        private readonly IOrderApi _orderApi;
        private readonly ILogisticsApi _logisticsApi;
        private readonly OnlineDeliveryBLL onlindDeliveryBLL = new OnlineDeliveryBLL();
        private readonly IAliBuyerLevelDAL _levelDal = DALFactory.EnsureInstance.CreateBuyerLevelDAL();
        /// <summary>订单归档（.18 的下载跳过已归档的订单）</summary>
        internal readonly OrderArchiveBLL orderArchiveBLL = OrderArchiveBLL.Current;

        /// <summary>
        /// 速卖通线上发货的物流公司编号（066 LogisticsCompany.SmtOnlineDelivery）：.10 只为这家公司的
        /// 提交结果记下线上发货信息。
        /// </summary>
        private const long MaxPageCount = (long)JSON.GTA.Logistics.LogisticsCompany.SmtOnlineDelivery;

        /// <summary>
        /// 线上物流服务（按目的国）对应的系统物流方式；本地没有时按服务名新建一条（不加入列表），
        /// 服务或国家不认识时为 null。（017 的提交视图模型各有一份同样的方法。）
        /// </summary>
        private static MemberAliLogisticsWay GetLogisitcsWay(string logisticsService, string countryCode)
        {
            string serviceName = BasicDataBLL.GetServiceName(logisticsService, countryCode);
            if (string.IsNullOrWhiteSpace(serviceName))
                return null;
            return LogisticsBLL.EnsureInstance().AllLogisticses.FirstOrDefault(o => o.IsSystem && o.ServiceName == serviceName)
                ?? new MemberAliLogisticsWay { ServiceName = serviceName, IsSystem = true, DisplayName = serviceName };
        }
        private readonly OrderRulesBLL orderRule = OrderRulesBLL.Current;
        private readonly Func<List<AliOrder>, bool> _showOrderAddress;
        private AutoResetEvent autoResetEvent = new AutoResetEvent(true);
        private AutoResetEvent _synsAutoResetEvent = new AutoResetEvent(true);
        private GTATask selectedLogisticsTask;
        private ObservableCollection<AliOrder> _datas = new ObservableCollection<AliOrder>();
        private string _waitMessage;
        private bool _isWaiting;
        private ObservableCollection<ExcelTemplateInfo> _exportSheet;

        /// <summary>
        /// Orders merged in this session (the last merge's new orders).
        /// </summary>
        private readonly List<AliOrder> mergerRecord = new List<AliOrder>();

        /// <summary>
        /// IOSS tax numbers per shop, given to the logistics orders of EU buyers.
        /// </summary>
        public Dictionary<OnlineShop, string> IossTaxs = new Dictionary<OnlineShop, string>();

        private MSOrderBLL(OnlineShop shop, Func<List<AliOrder>, bool> showOrderAddress)
        {
            // With a shop, the BLL works on that shop alone; without, on every associated
            // AliExpress shop.
            Shops = shop != null
                ? new[] { shop }
                : AppContext.AssociatedShops.Where(s => s.ShopType == ShopType.Ali).ToArray();
            CurrentShop = shop ?? Shops.FirstOrDefault();
            ShopSetting = (CurrentShop == null ? null : CurrentShop.Setting as AliShopSetting) ?? new AliShopSetting();
            _showOrderAddress = showOrderAddress ?? (orders => true);
            _orderDAL = DALFactory.EnsureInstance.CreateMSOrderDAL();
            _orderApi = OrderQmApi.Current;
            _logisticsApi = LogisticsQmApi.Current;
        }

        /// <summary>
        /// The shipment's tracking events at the platform (MSCaiNiaoTrackLogistics, TrackLogistics).
        /// </summary>
        public LogisticsTrackingResult[] QueryTrackingResult(OnlineShop shop, string serviceName, string trackingNumber, string countryCode, long orderId)
        {
            return _logisticsApi.QueryTrackingResult(shop, serviceName, trackingNumber, countryCode, orderId);
        }

        /// <summary>
        /// An order in the exception tab (it carries an exception mark).
        /// </summary>
        public static bool IsException(AliOrder order)
        {
            return order != null && order.IsMarksContaiException;
        }

        /// <summary>
        /// Over every associated AliExpress shop.
        /// </summary>
        public static MSOrderBLL CreateInstance()
        {
            return new MSOrderBLL(null, null);
        }

        public static MSOrderBLL CreateInstance(OnlineShop shop)
        {
            return new MSOrderBLL(shop, null);
        }

        public static MSOrderBLL CreateInstance(OnlineShop shop, Func<List<AliOrder>, bool> showOrderAddress)
        {
            return new MSOrderBLL(shop, showOrderAddress);
        }

        /// <summary>
        /// The shops whose orders this BLL holds.
        /// </summary>
        public OnlineShop[] Shops { get; private set; }

        /// <summary>
        /// The shop given when created (else the first of Shops).
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// The settings of CurrentShop (defaults when there is none).
        /// </summary>
        public AliShopSetting ShopSetting { get; private set; }

        /// <summary>
        /// The orders of all shops in memory.
        /// </summary>
        public ObservableCollection<AliOrder> Datas
        {
            get { return _datas; }
            private set
            {
                _datas = value;
                OnPropertyChanged("Datas");
            }
        }

        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                _waitMessage = value;
                OnPropertyChanged("WaitMessage");
            }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                _isWaiting = value;
                OnPropertyChanged("IsWaiting");
            }
        }

        /// <summary>
        /// Whether the preferred-logistics task is running.
        /// </summary>
        public bool IsSelectedLogistics { get; private set; }

        public bool IsLicense => VerifyHelper.VerifyAli(Modules.AliOrder, false, true);

        /// <summary>
        /// The shop's IOSS tax number (the user's setting).
        /// </summary>
        public string GetTax(OnlineShop shop)
        {
            return SettingBLL.CreateInstance().GetTax(shop.ShopId);
        }

        /// <summary>
        /// The marks an order gets by itself once it is stored, merged or split: those the shop's
        /// settings turn on (postal code, name, address), then received and the Brazilian CPF.
        /// </summary>
        private void AutoMarkTags(AliOrder order)
        {
            var setting = (AliShopSetting)order.CurrentShop.Setting;
            if (setting.IsZipAbnormalMark)
                MarkZipError(order);
            if (setting.IsAbnormalNameMark)
                AbnormalAddressTag(order);
            if (setting.IsAddressMark)
                AutoAddressMark(order);
            AutoMarkDelievered(order);
            AutoMarkNotDutyCpf(new[] { order });
        }

        /// <summary>
        /// Adds the mark to the orders, or takes it off them.
        /// </summary>
        public bool OrderAddOrRemoveMark(bool isAdd, List<AliOrder> orders, MemberMark mark)
        {
            return isAdd ? AddMark(orders.ToArray(), mark) : RemoveMark(orders.ToArray(), mark);
        }
            /// <summary>
        /// An order by its platform number, in any of the shops (FindNotMergeOrder with no shop).
        /// </summary>
        private AliOrder FindNotMergeOrder(long orderId)
        {
            return FindNotMergeOrder(orderId, null);
        }

        /// <summary>
        /// An order by its platform number: from memory, else from the order stores of the shops;
        /// a child of a merged order in memory gives its merged order.
        /// </summary>
        public AliOrder GetOrderForLocal(long orderId)
        {
            AliOrder order = Datas == null ? null : Datas.FirstOrDefaultForThread(f => f.OrderID == orderId);
            if (order == null)
            {
                var marks = MarkBLL.Instance.Items.ToArray();
                var logisticses = LogisticsBLL.EnsureInstance().AllLogisticses.ToArray();
                foreach (var shop in Shops)
                {
                    order = _orderDAL.GetOrder(shop, marks, logisticses, orderId);
                    if (order != null)
                        break;
                }
            }
            if (order != null && order.OwnOrder != null && Datas != null)
            {
                AliOrder ownerOrder = Datas.FirstOrDefaultForThread(o => o.ID == order.OwnOrder.ID && o.CurrentShop.ShopId == order.CurrentShop.ShopId);
                if (ownerOrder != null)
                    order = ownerOrder;
            }
            return order;
        }

        /// <summary>
        /// The local state after a sync: the old state stays when the platform reports a finished
        /// order that is already finished or waiting, or a cancelled one that is finished or waiting;
        /// otherwise the new state wins.
        /// </summary>
        private static AliOrderLocalState CheckIsUpdateLocalStatus(AliOrderLocalState oldLocalStatus, AliOrderLocalState newLocalStatus, AliOrderState newOrderStatus)
        {
            if (newLocalStatus == oldLocalStatus)
                return oldLocalStatus;
            bool oldIsKept = oldLocalStatus == AliOrderLocalState.Finish || oldLocalStatus == AliOrderLocalState.WaitSend;
            if ((newLocalStatus == AliOrderLocalState.Finish && oldIsKept) || (newOrderStatus == AliOrderState.IN_CANCEL && oldIsKept))
                return oldLocalStatus;
            return newLocalStatus;
        }
    
        /// <summary>
        /// Saves the online deliveries fetched per shop and logs, per delivery, that its tracking
        /// number was got (the shops' groups that finished before a failure are saved too).
        /// </summary>
        private void PackageInfoRecord(Dictionary<OnlineShop, List<AliOnlineDelivery>> deliveries)
        {
            foreach (var item in deliveries)
            {
                foreach (var delivery in item.Value)
                {
                    onlindDeliveryBLL.Save(item.Key, delivery);
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(item.Key,
                        new OperatingRecordClass(delivery.TradeOrderId.ToInt64(0), DateTime.Now, OperatingRecordEnum.CreateOnlineShipping,
                            string.Format("包裹号:{0},获取运单号成功,运单号:{1}", delivery.PacketCode, delivery.TrackingNumber)));
                }
            }
        }

        /// <summary>
        /// The packet's delivery record with the online logistics order's details: an existing
        /// record keeps its shipping way, warehouse and seller; a new one takes them from the
        /// logistics service and the shop's default address.
        /// </summary>
        private AliOnlineDelivery UpdatePackage(OrderPacketInfo packet, LogisticsInfo info)
        {
            AliOnlineDelivery delivery = onlindDeliveryBLL.Read(packet.ShipOrder.CurrentShop, packet.PackageID);
            if (delivery == null)
            {
                delivery = new AliOnlineDelivery(packet.PackageID);
                JSON.GTA.Entity.Warehouse.OnlineLogisticsService logistics = BasicDataBLL.OnlineLogistics.FirstOrDefault(s => s.LogisticsServiceId == info.LogisticsType);
                if (logistics != null)
                {
                    delivery.IntlShippingWayName = logistics.LogisticsServiceName;
                    delivery.IntlWarehouse = logistics.DeliveryAddress;
                }
                Addresser defaultAdress = AddresserBLL.EnsureInstance().GetShopDefaultAddress(packet.ShipOrder.CurrentShop);
                if (defaultAdress != null)
                {
                    delivery.Seller = defaultAdress.Name;
                    delivery.SellerPhone = string.IsNullOrEmpty(defaultAdress.Tel) ? defaultAdress.Mobile : defaultAdress.Tel;
                }
            }
            packet.ShipOrder.SmtIsUpdateSuccess = true;
            packet.ShipOrder.SmtLogisticsCode = info.LogisticsType;
            delivery.PacketCode = packet.PackageCode;
            delivery.TrackingNumber = info.TrackingNumber;
            delivery.WarehouseOrderId = info.Id;
            delivery.IntlTrackingNumber = info.TrackingNumber;
            delivery.IntlShippingWayId = info.LogisticsType;
            delivery.LPNumber = info.LPNumber;
            delivery.ChannelCode = info.ChannelCode;
            delivery.LogisticsFee = info.LogisticsFee;
            delivery.TradeOrderId = info.TradeOrderId;
            delivery.PresortingCode = info.PresortingCode;
            delivery.PrintPresorting = info.PrintPresorting;
            delivery.ZoningCode = info.ZoningCode;
            delivery.LogisticsFeeCurrency = info.LogistticsFeeCurrency;
            return delivery;
        }

        /// <summary>
        /// The buyer's plain receiver (name, street, phones) of an order that carries an OAID;
        /// a merged order is asked for by its first child order.
        /// </summary>
        public AliOrderReceiveInfo GetOaidAdderess(OnlineShop shop, string oaid, long orderId)
        {
            return _orderApi.GetOaidReceiveInfo(shop, oaid, orderId);
        }

        /// <summary>
        /// The default declaration of a downloaded order's products: the shop's Order fills it
        /// (OrderBLL.SetDeclare).
        /// </summary>
        private void setDeclare(bool isDowDeclare, OnlineShop shop, AliOrder item)
        {
            Order.EnsureInstance(shop).SetDeclare(isDowDeclare, item);
        }

        /// <summary>
        /// Refreshes the receiver of each order from the gateway's copy of the order (a merged
        /// order by its first child) and saves it, so a logistics order is built on the buyer's
        /// current address. Returns the orders whose address could not be got or has no country
        /// or street: they are to be synchronised again.
        /// </summary>
        public List<AliOrder> UpdateAddress(List<AliOrder> orders)
        {
            var fails = new List<AliOrder>();
            foreach (var order in orders)
            {
                try
                {
                    long orderId = order.MergeFlag && order.ChildOrderIds != null && order.ChildOrderIds.Length > 0 ? order.ChildOrderIds[0] : order.OrderID;
                    AliOrder online = _orderApi.GetOrderByOrderId(order.CurrentShop, orderId);
                    if (online == null || string.IsNullOrWhiteSpace(online.CountryCode) || string.IsNullOrWhiteSpace(online.DetailAddress))
                    {
                        fails.Add(order);
                        continue;
                    }
                    _orderDAL.UpdateContact(order.CurrentShop, order, online.ContactName, online.DetailAddress, online.DetailAddress1, online.City, online.Province,
                        online.Country, online.CountryCode, online.Mobile, online.PhoneCountry, online.PhoneArea, online.PhoneNumber, online.DutyCpf, online.ZIP, online.Oaid);
                }
                catch (Exception)
                {
                    fails.Add(order);
                }
            }
            return fails;
        }
}
}
