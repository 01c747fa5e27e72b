/*
 * Models one shipping package of an AliOrder as a bindable object, holding its carrier choice,
 * tracking data, warehouse options, freight, insurance, address ids and the order products packed
 * in it. Most setters raise PropertyChanged only when the value really changes; Logistics,
 * TrackingNumber, PackageCode, Memo, SubmitSuccessOrders and ErrorMessage raise it on every
 * assignment. Many setters then call back into the owning ShipOrder so that order-level state
 * follows the package. Computed getters derive from PacketOrderProductList and ShipOrder a display
 * package code, per-order submit flags, carrier summaries, a prorated amount and a submit order
 * id. The warehouse options are saved to and restored from a JSON string by a matching pair of
 * methods.
 */
namespace JSON.GTA.Ali.Entity
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using JSON.GTA.API.Contract;
    using JSON.GTA.Entity.Warehouse;
    using JSON.GTA.Logistics;
    using JSON.GTA.Utilities;

    public class OrderPacketInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves ShipOrder null. Setters that check ShipOrder then skip their order callbacks, but
        /// members that read ShipOrder without a check need it assigned before they are used.
        /// </summary>
        public OrderPacketInfo()
        {
        }

        public long PackageID { get; set; }

        /// <summary>
        /// Only the owner is stored. Every other member keeps its field default until set,
        /// including IsRefund at ReduceAbandon and DomesticLogisticsCompanyId at -1.
        /// </summary>
        public OrderPacketInfo(AliOrder order)
        {
            ShipOrder = order;
        }

        private MemberAliLogisticsWay _logistics;

        /// <summary>
        /// The setter has no equality check, so assigning the same way again still notifies and
        /// reruns both order handlers.
        /// </summary>
        public MemberAliLogisticsWay Logistics
        {
            get { return _logistics; }
            set
            {
                // The field is assigned before the notification and the order calls, so anything
                // they read back from this package already holds the new value.
                _logistics = value;
                OnPropertyChanged("Logistics");
                if (ShipOrder != null)
                {
                    // HandLogisticsState runs before HandSellerLogisticsWays. Both run only when
                    // an owning order exists.
                    ShipOrder.HandLogisticsState();
                    ShipOrder.HandSellerLogisticsWays();
                }
            }
        }

        /// <summary>
        /// Reads ShipOrder.ID directly, so the package must have an owner before this is read.
        /// </summary>
        public long ShipOrderSeqId
        {
            get
            {
                return ShipOrder.ID;
            }
        }

        private string _trackingNumber;

        /// <summary>
        /// Every assignment, even of an unchanged number, notifies and asks the owning order to
        /// re-evaluate its logistics state through HandLogisticsState.
        /// </summary>
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set
            {
                _trackingNumber = value;
                OnPropertyChanged("TrackingNumber");
                if (ShipOrder != null)
                {
                    ShipOrder.HandLogisticsState();
                }
            }
        }

        private DateTime _trackingExpirationTime;

        public DateTime TrackingExpirationTime
        {
            get
            {
                return _trackingExpirationTime;
            }
            set
            {
                // A DateTime field defaults to DateTime.MinValue, so assigning MinValue to a fresh
                // package changes nothing and triggers no conversion on the order.
                if (_trackingExpirationTime != value)
                {
                    _trackingExpirationTime = value;
                    OnPropertyChanged("TrackingExpirationTime");
                    if (ShipOrder != null)
                    {
                        // Runs only after a real change and only when an owning order exists.
                        ShipOrder.TrackingExpirationTimeConvert();
                    }
                }
            }
        }

        private string _oldTrackingNumber;

        public string OldTrackingNumber
        {
            get { return _oldTrackingNumber; }
            set
            {
                if (_oldTrackingNumber != value)
                {
                    _oldTrackingNumber = value;
                    OnPropertyChanged("OldTrackingNumber");
                }
            }
        }

        public string TrackingWebsite { get; set; }


        private string _logisticsCarrier;

        public string LogisticsCarrier
        {
            get { return _logisticsCarrier; }
            set
            {
                if (_logisticsCarrier != value)
                {
                    _logisticsCarrier = value;
                    OnPropertyChanged("LogisticsCarrier");
                }
            }
        }

        private string _actualCarrier;

        public string ActualCarrier
        {
            get { return _actualCarrier; }
            set
            {
                if (_actualCarrier != value)
                {
                    _actualCarrier = value;
                    OnPropertyChanged("ActualCarrier");
                }
            }
        }

        public AliOrder ShipOrder { get; set; }



        private string _packageCode;

        /// <summary>
        /// The stored code is returned with a trailing "101" removed when it is longer than five
        /// characters and is not an order id of ShipOrder. Otherwise it is returned unchanged.
        /// </summary>
        public string PackageCode
        {
            get
            {
                // Requiring more than five characters means a stripped result keeps at least
                // three. Past this guard ShipOrder is read without a check, so it must be set.
                if (!string.IsNullOrWhiteSpace(_packageCode) && _packageCode.Length > 5)
                {
                    // Without child orders, the code is compared with the order's own OrderID.
                    // With child orders, each child's OrderID is searched instead.
                    if (ShipOrder.ChildOrders == null || ShipOrder.ChildOrders.Length == 0)
                    {
                        // Example: a stored "12345678101" on an order whose OrderID is 555 reads
                        // back as "12345678". If the stored code equals the OrderID, it is
                        // returned untouched even when it ends in "101".
                        if (ShipOrder.OrderID.ToString() != _packageCode && _packageCode.Substring(_packageCode.Length - 3) == "101")
                        {
                            return _packageCode.Substring(0, _packageCode.Length - 3);
                        }
                    }
                    else
                    {
                        // Stripping applies only when no child order's OrderID, as text, equals
                        // the stored code and the code ends in "101".
                        if (ShipOrder.ChildOrders.FirstOrDefault(s => s.OrderID.ToString() == _packageCode) == null && _packageCode.Substring(_packageCode.Length - 3) == "101")
                        {
                            return _packageCode.Substring(0, _packageCode.Length - 3);
                        }
                    }
                }
                return _packageCode;
            }
            // The raw value is kept as given, and the trimming above is reapplied on every read.
            set
            {
                _packageCode = value;
                OnPropertyChanged("PackageCode");
            }
        }

        public DateTime? GoodsSendTime { get; set; }

        public string ReceiveStatus { get; set; }

        public DateTime? GmtReceived { get; set; }

        private string _thirdpartyLogistics;

        /// <summary>
        /// 3rd物流商(物流方案)
        /// </summary>
        public string ThirdpartyLogistics
        {
            get { return _thirdpartyLogistics; }
            set
            {
                // The change is forwarded to ShipOrder.HandLogisticsCompany only after a real
                // change and only when an owner exists.
                if (_thirdpartyLogistics != value)
                {
                    _thirdpartyLogistics = value;
                    OnPropertyChanged("ThirdpartyLogistics");
                    if (ShipOrder != null)
                    {
                        ShipOrder.HandLogisticsCompany();
                    }
                }
            }
        }

        private LogisticsCompany _logisticsCompany;

        /// <summary>
        /// 物流公司对象
        /// </summary>
        public LogisticsCompany LogisticsCompany
        {
            get { return _logisticsCompany; }
            set
            {
                if (_logisticsCompany != value)
                {
                    _logisticsCompany = value;
                    OnPropertyChanged("LogisticsCompany");
                }
            }
        }

        private string _logisticsChannel;
        /// <summary>
        /// 订单物流渠道
        /// </summary>
        public string LogisticsChannel
        {
            get { return _logisticsChannel; }
            set
            {
                if (_logisticsChannel != value)
                {
                    _logisticsChannel = value;
                    OnPropertyChanged("LogisticsChannel");
                }
            }
        }

        private long _logisticsClientAccountId;

        /// <summary>
        /// 订单物流账号ID
        /// </summary>
        public long LogisticsClientAccountId
        {
            get { return _logisticsClientAccountId; }
            set
            {
                if (_logisticsClientAccountId != value)
                {
                    _logisticsClientAccountId = value;
                    OnPropertyChanged("LogisticsClientAccountId");
                }
            }
        }

        #region 仓库关联

        private string _preferredChannel;

        /// <summary>
        ///  优选物流渠道 WColumn 与 LogisticsCompanyCode 对应
        /// </summary>
        public string PreferredChannel
        {
            get { return _preferredChannel; }
            set
            {
                // ShipOrder.HandPreferredChannel is called without a null check, so a differing
                // value on an owner-less package throws after the field is stored and the
                // notification is raised.
                if (_preferredChannel != value)
                {
                    _preferredChannel = value;
                    OnPropertyChanged("PreferredChannel");
                    ShipOrder.HandPreferredChannel();
                }
            }
        }

        private int _preferredChannelId;

        public int PreferredChannelId
        {
            get { return _preferredChannelId; }
            set
            {
                if (_preferredChannelId != value)
                {
                    _preferredChannelId = value;
                    OnPropertyChanged("PreferredChannelId");
                }
            }
        }

        private string _logisticsChannelName;

        public string LogisticsChannelName
        {
            get { return _logisticsChannelName; }
            set
            {
                if (_logisticsChannelName != value)
                {
                    _logisticsChannelName = value;
                    OnPropertyChanged("LogisticsChannelName");
                }
            }
        }
        #endregion

        /// <summary>
        /// 是否包含该订单产品，已提交订单成功产品
        /// </summary>
        public Dictionary<long, bool> ContainOrders
        {
            // Returns a new dictionary on each read, keyed by each distinct OrderID among the
            // packed products. The value is true when that id, in bracketed form, appears in
            // SubmitSuccessOrders.
            get {
                var coList = new Dictionary<long, bool>();
                // The list getter never returns null, so this test always passes and an empty list
                // gives an empty dictionary.
                if (PacketOrderProductList != null)
                {
                    foreach (var packProd in PacketOrderProductList)
                    {
                        // Products sharing an OrderID are looked up once, on the first occurrence.
                        if (!coList.ContainsKey(packProd.OrderID))
                        {
                            // Example: with SubmitSuccessOrders "[11]@[22]" and products for
                            // orders 11, 33 and 11, the result is {11: true, 33: false}.
                            coList.Add(packProd.OrderID, SubmitSuccessOrders.IndexOf(GetFormatedSuccessOrder(packProd.OrderID)) == -1 ? false : true);
                        }
                    }
                }
                return coList;
            }
        }

        /// <summary>
        /// Example: 42 becomes "[42]". The brackets keep a substring search for order 12 from
        /// matching inside "[112]".
        /// </summary>
        public static string GetFormatedSuccessOrder(long orderId)
        {
            return string.Format("[{0}]", orderId);
        }

        /// <summary>
        /// 验证信息
        /// </summary>
        /// <returns></returns>
        public string VeryfyLogistics()
        {
            // The checks run in order and return the first failing message: no carrier (formatted
            // with PackageCode), empty service name, empty tracking number, then non-ASCII text.
            // Later checks dereference Logistics, so the null check must stay first.
            if (Logistics == null)
            {
                return string.Format(RSEntity.NoSetLogistics, PackageCode);
            }
            else if (string.IsNullOrEmpty(Logistics.ServiceName))
            {
                return RSEntity.Service_NameIsNull;
            }
            else if (string.IsNullOrEmpty(TrackingNumber))
            {
                return RSEntity.TrackingNumberIsEmpty;
            }
            else if (!System.Text.RegularExpressions.Regex.IsMatch(TrackingNumber, "^[\\x00-\\x7F]*$"))
            {
                // Reached when the tracking number holds any character outside the 0x00–0x7F
                // range. "AB123" passes, while a full-width digit fails.
                return "运单号填写错误";
            }
            // An empty string means every check passed. Callers tell success apart from a message
            // this way.
            return string.Empty;
        }

        /// <summary>
        /// 校验运单号格式；
        /// </summary>
        /// <returns></returns>
        public bool VerifyTrackingNumber()
        {
            // Delegates to the static overload using this package's carrier and tracking number.
            return VerifyTrackingNumber(Logistics, TrackingNumber);
        }

        /// <summary>
        /// Usable without an instance, so a candidate carrier and tracking number can be checked
        /// before either is assigned to a package.
        /// </summary>
        public static bool VerifyTrackingNumber(MemberAliLogisticsWay logistics, string trackingNumber)
        {
            // A missing carrier, or one with an empty TrackingNoRegex, accepts any number.
            if (logistics == null || string.IsNullOrEmpty(logistics.TrackingNoRegex))
            {
                return true;
            }
            // When the carrier has a TrackingNoRegex, the number must be one or more ASCII letters
            // or digits. "AB12" passes, while "AB-12" and an empty string fail.
            var rgxChinese = new System.Text.RegularExpressions.Regex("^[A-Za-z0-9]+$");
            return rgxChinese.IsMatch(trackingNumber);
        }
        /// <summary>
        /// 提交成功的订单，以@分割，加[]表示，
        /// </summary>
        private string submitSuccessOrders = string.Empty;
        /// <summary>
        /// 提交成功的订单，以@分割，加[]表示，
        /// </summary>
        public string SubmitSuccessOrders
        {
            get
            {
                return submitSuccessOrders;
            }
            set
            {
                // Raises ContainOrders because that dictionary is derived from this string. Bound
                // views re-read the per-order flags after each assignment, even of the same text.
                submitSuccessOrders = value;
                OnPropertyChanged("ContainOrders");

            }
        }

        private PacketOrderProduct[] _packetOrderProductList;

        /// <summary>
        /// Assigning a product array claims each item for this package and refreshes every value
        /// derived from the list.
        /// </summary>
        public PacketOrderProduct[] PacketOrderProductList
        {
            get
            {
                // Returns a new empty array when nothing is stored, so callers can enumerate
                // without a null check.
                if (_packetOrderProductList == null)
                {
                    return new PacketOrderProduct[0];
                }
                return _packetOrderProductList;
            }
            set
            {
                // The comparison is by reference, so reassigning the same array instance after
                // editing its items does nothing.
                if (_packetOrderProductList != value)
                {
                    foreach (var packet in value)
                    {
                        // Each item's OwnPacket is pointed at this package before the array is
                        // stored, so items moved from another package are re-owned here.
                        if (packet.OwnPacket != this)
                        {
                            packet.OwnPacket = this;
                        }
                    }
                    _packetOrderProductList = value;
                    OnPropertyChanged("PacketOrderProductList");
                    // LogisticsNames and ContainOrders are computed from this list, so they are
                    // announced as changed along with it.
                    OnPropertyChanged("LogisticsNames");
                    OnPropertyChanged("ContainOrders");
                    // Recomputes OutOfStock from the new items, which can in turn call
                    // ShipOrder.HandOutOfStock.
                    HandOutOfStockNum();
                }
            }
        }

        /// <summary>
        /// Builds a comma-separated list of the distinct carrier display texts of the packed
        /// products, skipping products with no carrier or an empty DisplayName.
        /// </summary>
        public string LogisticsNames
        {
            get
            {
                if (PacketOrderProductList != null && PacketOrderProductList.Length > 0)
                {
                    List<string> delivers = new List<string>();
                    foreach (var item in PacketOrderProductList)
                    {
                        if (item.Product != null && item.Product.Logistics != null && !string.IsNullOrEmpty(item.Product.Logistics.DisplayName))
                        {
                            // This sets each carrier's LogisticsShowType from the current shop's
                            // setting before ToString is called, so the text follows the shop's
                            // chosen display type. The cast needs the current shop's Setting to be
                            // an AliShopSetting.
                            item.Product.Logistics.LogisticsShowType = (JSON.GTA.AppContext.CurrentShop.Setting as AliShopSetting).LogisticsType;
                            // Duplicates are detected by the rendered text, so two carriers that
                            // render the same appear once.
                            if (!delivers.Contains(item.Product.Logistics.ToString()))
                            {
                                delivers.Add(item.Product.Logistics.ToString());
                            }
                        }
                    }

                    return string.Join(",", delivers);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Lists the distinct ServiceName values of the products' carriers in first-seen order. An
        /// empty list results when no product has a carrier.
        /// </summary>
        public List<string> BuyerSelectLogistics
        {
            get
            {
                var logistics = new List<string>();

                if (PacketOrderProductList != null && PacketOrderProductList.Length > 0)
                {
                    foreach (var item in PacketOrderProductList)
                    {
                        if (item.Product != null && item.Product.Logistics != null && !logistics.Contains(item.Product.Logistics.ServiceName))
                        {
                            logistics.Add(item.Product.Logistics.ServiceName);
                        }
                    }
                }
                return logistics;
            }
        }

        /// <summary>
        /// Joins the distinct carrier SeqId values with commas in first-seen order. For example,
        /// SeqIds 3, 5, 3 give "3,5", and no carriers give "".
        /// </summary>
        public string LogisticsCodes
        {
            get
            {
                if (PacketOrderProductList != null && PacketOrderProductList.Length > 0)
                {
                    List<int> delivers = new List<int>();
                    foreach (var item in PacketOrderProductList)
                    {
                        if (item.Product != null && item.Product.Logistics != null)
                        {
                            if (!delivers.Contains(item.Product.Logistics.SeqId))
                            {
                                delivers.Add(item.Product.Logistics.SeqId);
                            }
                        }
                    }

                    return string.Join(",", delivers);
                }
                return string.Empty;
            }
        }

        private DateTime? _logisticsOnlineDeliveryTime;
        /// <summary>
        /// 线上发货时间
        /// </summary>
        public DateTime? LogisticsOnlineDeliveryTime
        {
            get { return _logisticsOnlineDeliveryTime; }
            set
            {
                if (_logisticsOnlineDeliveryTime != value)
                {
                    _logisticsOnlineDeliveryTime = value;
                    OnPropertyChanged("LogisticsOnlineDeliveryTime");
                    if (ShipOrder != null)
                    {
                        // A change of the online delivery time is forwarded to the order's
                        // logistics-company handling, like ThirdpartyLogistics.
                        ShipOrder.HandLogisticsCompany();
                    }
                }
            }
        }

        private SendGoodsOperator _sendGoodsOperator;

        public SendGoodsOperator SendGoodsOperator
        {
            get { return _sendGoodsOperator; }
            set
            {
                if (_sendGoodsOperator != value)
                {
                    _sendGoodsOperator = value;
                    OnPropertyChanged("SendGoodsOperator");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies nothing and does no comparison. Callers decide whether a change is real before
        /// calling.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set
            {
                // Memo notifies on every assignment, including an unchanged value.
                _memo = value;
                OnPropertyChanged("Memo");
            }
        }

        private double? _weight;
        public double? Weight
        {
            get { return _weight; }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                    if (ShipOrder != null)
                    {
                        // The owning order recalculates its weight after every real change to this
                        // package's weight.
                        ShipOrder.CalcWeight();
                    }
                }
            }
        }
        /// <summary>
        ///  总运费
        /// </summary>
        private double? _freight;
        public double? Freight
        {
            get { return _freight; }
            set
            {
                if (_freight != value)
                {
                    _freight = value;
                    OnPropertyChanged("Freight");
                    // ShipOrder is used without a null check, so the package must have an owner
                    // before Freight is changed. The order is told that both its Freight and
                    // ActualProfit may have changed.
                    ShipOrder.OnPropertyChangedPub("Freight");
                    ShipOrder.OnPropertyChangedPub("ActualProfit");
                }
            }
        }

        private string _freightCurrency;
        /// <summary>
        /// 货币
        /// </summary>
        public string FreightCurrency
        {
            get { return _freightCurrency; }
            set
            {
                if (_freightCurrency != value)
                {
                    _freightCurrency = value;
                    OnPropertyChanged("FreightCurrency");
                }
            }
        }

        private double _estimateFreight;
        /// <summary>
        ///  预估运费
        /// </summary>
        public double EstimateFreight
        {
            get
            {
                return _estimateFreight;
            }
            set
            {
                if (_estimateFreight != value)
                {
                    _estimateFreight = value;
                    OnPropertyChanged("EstimateFreight");
                    // Like Freight, this needs an owning order and passes the change up under the
                    // same property name.
                    ShipOrder.OnPropertyChangedPub("EstimateFreight");
                }
            }
        }

        public double EstimateFreightEN
        {
            get
            {

                // Scales EstimateFreight by the fixed factor 0.1479 and rounds to two decimals,
                // with midpoint values rounded away from zero. For example, 100 gives 14.79, and
                // 10.05 gives 1.486395, which rounds to 1.49.
                return Math.Round(EstimateFreight * 0.1479, 2, MidpointRounding.AwayFromZero);
            }
        }

        private string _domesticTrackingNo;
        /// <summary>
        /// 国内段出仓物流单号
        /// </summary>
        public string DomesticTrackingNo
        {
            get { return _domesticTrackingNo; }
            set
            {
                if (_domesticTrackingNo != value)
                {
                    _domesticTrackingNo = value;
                    OnPropertyChanged("DomesticTrackingNo");
                }
            }
        }

        /// <summary>
        /// Starts at -1 rather than 0. The JSON round-trip saves and restores this value.
        /// </summary>
        private long _domesticLogisticsCompanyId = -1;
        /// <summary>
        /// 国内物流公司Id
        /// </summary>
        public long DomesticLogisticsCompanyId
        {
            get { return _domesticLogisticsCompanyId; }
            set
            {
                if (_domesticLogisticsCompanyId != value)
                {
                    _domesticLogisticsCompanyId = value;
                    OnPropertyChanged("DomesticLogisticsCompanyId");
                }
            }
        }

        private string _domesticLogisticsCompany;
        /// <summary>
        /// 国内物流公司
        /// </summary>
        public string DomesticLogisticsCompany
        {
            get { return _domesticLogisticsCompany; }
            set
            {
                if (_domesticLogisticsCompany != value)
                {
                    _domesticLogisticsCompany = value;
                    OnPropertyChanged("DomesticLogisticsCompany");
                }
            }
        }

        private UndeliverableDecision _isRefund = UndeliverableDecision.ReduceAbandon;
        /// <summary>
        /// 妥投是否滞留
        /// </summary>
        public UndeliverableDecision IsRefund
        {
            get { return _isRefund; }
            set
            {
                if (_isRefund != value)
                {
                    _isRefund = value;
                    OnPropertyChanged("IsRefund");
                }
            }
        }

        private bool _IsPickup;
        /// <summary>
        /// 是否取货
        /// </summary>
        public bool IsPickup
        {
            get { return _IsPickup; }
            set
            {
                if (_IsPickup != value)
                {
                    _IsPickup = value;
                    OnPropertyChanged("IsPickup");
                }
            }
        }
        private bool _IsContainsBattery;
        /// <summary>
        /// 是否包含电池
        /// </summary>
        public bool IsContainsBattery
        {
            get { return _IsContainsBattery; }
            set
            {
                if (_IsContainsBattery != value)
                {
                    _IsContainsBattery = value;
                    OnPropertyChanged("IsContainsBattery");
                }
            }
        }
        private bool _IsAneroidMarkup;
        /// <summary>
        /// 是否体积加大
        /// </summary>
        public bool IsAneroidMarkup
        {
            get { return _IsAneroidMarkup; }
            set
            {
                if (_IsAneroidMarkup != value)
                {
                    _IsAneroidMarkup = value;
                    OnPropertyChanged("IsAneroidMarkup");
                }
            }
        }
        private bool _IsOnlyBattery;
        /// <summary>
        /// 是否只有电池
        /// </summary>
        public bool IsOnlyBattery
        {
            get { return _IsOnlyBattery; }
            set
            {
                if (_IsOnlyBattery != value)
                {
                    _IsOnlyBattery = value;
                    OnPropertyChanged("IsOnlyBattery");
                }
            }
        }

        /// <summary>
        /// The property is named SenderAddress but stores an address id, and 0 is its starting
        /// value.
        /// </summary>
        private long _senderAddressId = 0;
        /// <summary>
        /// 发件人地址
        /// </summary>
        public long SenderAddress
        {
            get { return _senderAddressId; }
            set
            {
                if (_senderAddressId != value)
                {
                    _senderAddressId = value;
                    OnPropertyChanged("SenderAddress");
                }
            }
        }

        private long _PickUpAddressId = 0;
        /// <summary>
        /// 揽件地址
        /// </summary>
        public long PickUpAddress
        {
            get { return _PickUpAddressId; }
            set
            {
                if (_PickUpAddressId != value)
                {
                    _PickUpAddressId = value;
                    OnPropertyChanged("PickUpAddress");
                }
            }
        }
        private long _RefundAddress = 0;
        /// <summary>
        /// 退件地址
        /// </summary>
        public long RefundAddress
        {
            get { return _RefundAddress; }
            set
            {
                if (_RefundAddress != value)
                {
                    _RefundAddress = value;
                    OnPropertyChanged("RefundAddress");
                }
            }
        }

        private double _packetAmount;

        /// <summary>
        /// Returns this package's share of the order amount when an owner exists. The stored field
        /// is used only without an owner, or when the order has several packages but this one has
        /// no products.
        /// </summary>
        public double PacketAmount
        {
            get
            {
                if (ShipOrder != null)
                {
                    // For merged orders, the amount comes from the child orders. The largest child
                    // amount is used, where each child contributes NoTaxAmount when that is
                    // positive and PayAmount otherwise.
                    if (ShipOrder.MergeFlag)
                    {
                        if (ShipOrder.OrderPacketInfoList.Count() > 1)
                        {
                            if (PacketOrderProductList != null && PacketOrderProductList.Any())
                            {
                                // The share is this package's goods value (unit price × quantity)
                                // over the goods value of every child order, times the largest
                                // child amount. Example: 30 / 120 × 200 = 50.
                                var combinePackageAmount = ShipOrder.ChildOrders.Max(s => s.NoTaxAmount > 0 ? s.NoTaxAmount : s.PayAmount);
                                var allOrderProductAmount = ShipOrder.ChildOrders.Sum(s => s.OrderProducts.Sum(p => p.ProductUnitPrice * p.Quantity));
                                var packagePackets = PacketOrderProductList.Sum(s => s.Product.ProductUnitPrice * s.Quantity);
                                return packagePackets / allOrderProductAmount * combinePackageAmount;
                            }
                        }
                        else
                        {
                            // A merged order shipped as a single package takes the largest child
                            // amount, converted through RateHelper with the order's CurrencyCode.
                            return RateHelper.Current.GetRateConverPrice(ShipOrder.ChildOrders.Max(s => s.NoTaxAmount > 0 ? s.NoTaxAmount : s.PayAmount), ShipOrder.CurrencyCode);
                        }
                    }
                    else
                    {
                        if (ShipOrder.OrderPacketInfoList.Count() > 1)
                        {
                            if (PacketOrderProductList != null && PacketOrderProductList.Any())
                            {
                                // For an unmerged order split over several packages, the same
                                // proportion is applied to the order's own amount. Example: goods
                                // 40 out of 160 with NoTaxAmount 80 gives 20.
                                var orderAmount = ShipOrder.NoTaxAmount > 0 ? ShipOrder.NoTaxAmount : ShipOrder.PayAmount;
                                var allOrderProductAmount = ShipOrder.OrderProducts.Sum(p => p.ProductUnitPrice * p.Quantity);
                                var packagePackets = PacketOrderProductList.Sum(s => s.Product.ProductUnitPrice * s.Quantity);
                                return packagePackets / allOrderProductAmount * orderAmount;
                            }
                        }
                        else
                        {
                            // A single package of an unmerged order takes the whole amount,
                            // NoTaxAmount when positive and PayAmount otherwise, with no currency
                            // conversion.
                            return ShipOrder.NoTaxAmount > 0 ? ShipOrder.NoTaxAmount : ShipOrder.PayAmount;
                        }
                    }
                }
                return _packetAmount;
            }
            set
            {
                // The stored value is read back only on the fallback path described above, so
                // setting it on a package with an owner usually does not change what is read.
                if (_packetAmount != value)
                {
                    _packetAmount = value;
                    OnPropertyChanged("PacketAmount");
                }
            }
        }

        /// <summary>
        /// Picks the order id whose packed products carry the largest declared total. Returns 0
        /// when IsEmptyAndGreaterThanZero does not hold for the list or for the grouping.
        /// </summary>
        public long SubmitOrderId
        {
            get
            {
                if (PacketOrderProductList.IsEmptyAndGreaterThanZero())
                {
                    // Each OrderID is totalled as DeclaredValue × Product.Quantity over its items.
                    // Note that the product's own Quantity is used, not the packet line's
                    // Quantity.
                    var prodGroup = PacketOrderProductList.GroupBy(s => s.OrderID).ToDictionary(x => x.Key, x => x.Sum(p => p.Product.DeclaredValue * p.Product.Quantity));
                    if (prodGroup.IsEmptyAndGreaterThanZero())
                    {
                        var amount = prodGroup.Max(s => s.Value);
                        // Example: totals {11: 40, 22: 60} give 22. On a tie, the first matching
                        // entry in dictionary enumeration wins.
                        return prodGroup.FirstOrDefault(s => s.Value == amount).Key;
                    }
                }
                return 0;
            }
        }

        private bool _isInsure;
        /// <summary>
        /// 是否购买保险
        /// </summary>
        public bool IsInsure
        {
            get { return _isInsure; }
            set
            {
                if (_isInsure != value)
                {
                    _isInsure = value;
                    OnPropertyChanged("IsInsure");
                }
            }
        }

        private double _insuranceValue;
        /// <summary>
        /// 保险价值
        /// </summary>
        public double InsuranceValue
        {
            get { return _insuranceValue; }
            set
            {
                if (_insuranceValue != value)
                {
                    _insuranceValue = value;
                    OnPropertyChanged("InsuranceValue");
                }
            }
        }

        private decimal? _insurancelimit;
        /// <summary>
        ///保险上限
        /// </summary>
        public decimal? Insurancelimit
        {
            get { return _insurancelimit; }
            set
            {
                if (_insurancelimit != value)
                {
                    _insurancelimit = value;
                    OnPropertyChanged("Insurancelimit");
                }
            }
        }

        private bool _isBreakable;
        /// <summary>
        /// 是否易碎品
        /// </summary>
        public bool IsBreakable
        {
            get { return _isBreakable; }
            set
            {
                if (_isBreakable != value)
                {
                    _isBreakable = value;
                    OnPropertyChanged("IsBreakable");
                }
            }
        }

        private bool _containsSpecialGoods;
        /// <summary>
        /// 包含违禁品
        /// </summary>

        public bool ContainsSpecialGoods
        {
            get { return _containsSpecialGoods; }
            set
            {
                if (_containsSpecialGoods != value)
                {
                    _containsSpecialGoods = value;
                    OnPropertyChanged("ContainsSpecialGoods");
                }
            }
        }

        private string _postAccountId;
        public string PostAccountId
        {
            get { return _postAccountId; }
            set
            {
                if (_postAccountId != value)
                {
                    _postAccountId = value;
                    OnPropertyChanged("PostAccountId");
                }
            }
        }

        private string _postAccountName;
        public string PostAccountName
        {
            get { return _postAccountName; }
            set
            {
                if (_postAccountName != value)
                {
                    _postAccountName = value;
                    OnPropertyChanged("PostAccountName");
                }
            }
        }

        private string _postAccountAddress;
        public string PostAccountAddress
        {
            get { return _postAccountAddress; }
            set
            {
                if (_postAccountAddress != value)
                {
                    _postAccountAddress = value;
                    OnPropertyChanged("PostAccountAddress");
                }
            }
        }

        private string _returnPostOffice;
        public string ReturnPostOffice
        {
            get { return _returnPostOffice; }
            set
            {
                if (_returnPostOffice != value)
                {
                    _returnPostOffice = value;
                    OnPropertyChanged("ReturnPostOffice");
                }
            }
        }

        private double _declareValue;
        /// <summary>
        /// 申报价值
        /// </summary>
        public double DeclareValue
        {
            get { return _declareValue; }
            set
            {
                if (_declareValue != value)
                {
                    _declareValue = value;
                    OnPropertyChanged("DeclareValue");
                }
            }
        }

        /// <summary>
        /// This is a public field, so writing it directly skips the trimming and notification of
        /// the property below. The getter still turns "" into null.
        /// </summary>
        public string _errorMessage;
        public string ErrorMessage
        {
            get
            {
                if (string.IsNullOrEmpty(_errorMessage))
                {
                    return null;
                }
                return _errorMessage;
            }
            set
            {
                // Blank or whitespace input is stored as null and other text is trimmed. For
                // example, "  timeout  " is stored as "timeout". Every assignment notifies.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _errorMessage = null;
                }
                else
                {
                    _errorMessage = value.Trim();
                }
                OnPropertyChanged("ErrorMessage");
            }
        }

        public bool IsSubmit { get; set; }

        public long WarehouseOrderId { get; set; }


        private int _deliveryCount = 0;
        public int DeliveryCount
        {
            get { return _deliveryCount; }
            set
            {
                if (_deliveryCount != value)
                {
                    _deliveryCount = value;
                    OnPropertyChanged("DeliveryCount");
                }
            }
        }

        private string _channelCode;
        /// <summary>
        /// 平台物流渠道编码
        /// </summary>
        public string ChannelCode
        {
            get
            {
                return _channelCode;
            }
            set
            {
                if (_channelCode != value)
                {
                    _channelCode = value;
                    OnPropertyChanged("ChannelCode");
                }
            }
        }

        /// <summary>
        /// 包裹的线上发货记录（按平台的物流订单生成：LP 号、渠道、申报商品），还没有时为空
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public AliOnlineDelivery OnlineDelivery { get; set; }

        private string _lPNumber;
        /// <summary>
        /// LP注册号
        /// </summary>
        public string LPNumber
        {
            get
            {
                return _lPNumber;
            }
            set
            {
                if (_lPNumber != value)
                {
                    _lPNumber = value;
                    OnPropertyChanged("LPNumber");
                }

            }
        }

        private string _drpError;
        /// <summary>
        ///快递100返回物流状态
        /// </summary>
        public string DRPErrorMessage
        {
            get
            {
                return _drpError;
            }
            set
            {
                if (_drpError != value)
                {
                    _drpError = value;
                    OnPropertyChanged("DRPErrorMessage");
                }
            }
        }

        /// <summary>
        /// Sets OutOfStock to true as soon as any packed product is out of stock, and to false when
        /// none is or the list is empty.
        /// </summary>
        internal void HandOutOfStockNum()
        {
            if (PacketOrderProductList != null)
            {
                foreach (var product in PacketOrderProductList)
                {
                    if (product.OutOfStock)
                    {
                        OutOfStock = true;
                        return;
                    }
                }
            }
            OutOfStock = false;
        }
        bool outOfStock;
        public bool OutOfStock
        {
            get
            {
                return outOfStock;
            }
            set
            {
                if (outOfStock != value)
                {
                    outOfStock = value;
                    OnPropertyChanged("OutOfStock");
                    // ShipOrder.HandOutOfStock is called without a null check, so a real change on
                    // an owner-less package throws after the notification.
                    ShipOrder.HandOutOfStock();
                }
            }
        }

        /// <summary>
        /// Makes a package for the same owner, copying only the members listed below. Every other
        /// member keeps its default, so warehouse options, freight and addresses are not carried
        /// over.
        /// </summary>
        public OrderPacketInfo Clone()
        {
            // The initializer runs in order. Logistics reruns the order's handlers, and the
            // product array is shared rather than rebuilt. Assigning it points each item's
            // OwnPacket at the clone and recomputes OutOfStock from the items, overriding the
            // value copied just above.
            return new OrderPacketInfo(ShipOrder)
            {
                ErrorMessage = ErrorMessage,
                GoodsSendTime = GoodsSendTime,
                IsSubmit = IsSubmit,
                Logistics = Logistics,
                Memo = Memo,
                OutOfStock = OutOfStock,
                PackageID = PackageID,
                PacketOrderProductList = PacketOrderProductList,
                ReceiveStatus = ReceiveStatus,
                TrackingNumber = TrackingNumber,
                SubmitSuccessOrders=SubmitSuccessOrders
            };
        }

        /// <summary>
        /// 预打印单号
        /// </summary>
        public string PrintNo { get; set; }

        /// <summary>
        /// 退件单号
        /// </summary>
        public string RefreshNo { get; set; }

        /// <summary>
        /// 大头笔
        /// </summary>
        public string LogisticsInnerNo { get; set; }


        /// <summary>
        /// 参考号
        /// </summary>
        public string MoreReferenceNo { get; set; }

        /// <summary>
        /// 线上物流发货方式
        /// </summary>
        public string SmtOnlineDeliverChannel { get; set; }


        /// <summary>
        /// 快递公司代码
        /// </summary>
        public string LogisticsCompanyCode { get; set; }

        /// <summary>
        /// 访问仓库使用的账号
        /// </summary>
        public int AccountId { get; set; }

        /// <summary>
        /// Serializes the warehouse and carrier options into a JSON object whose property names are
        /// the keys SetPackageForJsonString reads back. Freight, tracking and product data are not
        /// included.
        /// </summary>
        public string GetPackageLogisticsJsonString()
        {
            // The anonymous object fixes the JSON property names. Renaming any member here breaks
            // restoring that value from previously saved strings.
            dynamic packLogistics = new
            {

                PreferredChannel = PreferredChannel,
                PreferredChannelId = this.PreferredChannelId,
                EstimateFreight = this.EstimateFreight,
                DomesticTrackingNo = this.DomesticTrackingNo,
                DomesticLogisticsCompanyId = this.DomesticLogisticsCompanyId,
                DomesticLogisticsCompany = this.DomesticLogisticsCompany,
                IsRefund = this.IsRefund,
                IsPickup = this.IsPickup,
                IsContainsBattery = this.IsContainsBattery,
                IsBreakable = this.IsBreakable,
                ContainsSpecialGoods= this.ContainsSpecialGoods,
                IsAneroidMarkup = this.IsAneroidMarkup,
                IsOnlyBattery = this.IsOnlyBattery,
                IsInsure = this.IsInsure,
                SenderAddress = this.SenderAddress,
                PickUpAddress = this.PickUpAddress,
                RefundAddress = this.RefundAddress,
                Channels=Channels,
                
                //负责物流公司工具便捷操作使用也绑定在打印对象中
                PrintNo = PrintNo,
                RefreshNo = RefreshNo,
                LogisticsInnerNo = LogisticsInnerNo,
                MoreReferenceNo = MoreReferenceNo,
                SmtOnlineDeliverChannel = SmtOnlineDeliverChannel,
                LogisticsChannelName = LogisticsChannelName,                
                AccountId=AccountId
            };
            return Newtonsoft.Json.JsonConvert.SerializeObject(packLogistics);
        }

        /// <summary>
        /// Restores the options saved by GetPackageLogisticsJsonString. Blank input leaves the
        /// package unchanged.
        /// </summary>
        public void SetPackageForJsonString(string str)
        {
            if (!string.IsNullOrWhiteSpace(str))
            {
                // Any exception ends the restore silently. Values assigned before the failure
                // stay, and the rest keep their current values.
                try
                {
                    var pack = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(str);
                    // JObject's indexer returns null for a missing key, so keys read through
                    // ToString without ?. must be present, or the restore stops here. Assigning
                    // PreferredChannel also calls ShipOrder.HandPreferredChannel when the value
                    // differs.
                    this.PreferredChannel = pack["PreferredChannel"].ToString();
                    this.PreferredChannelId = pack["PreferredChannelId"].ToInt32(0);
                    this.EstimateFreight = pack["EstimateFreight"].ToDouble(0);
                    this.DomesticTrackingNo = pack["DomesticTrackingNo"].ToString();
                    this.DomesticLogisticsCompanyId = pack["DomesticLogisticsCompanyId"].ToInt64(0);
                    this.DomesticLogisticsCompany = pack["DomesticLogisticsCompany"].ToString();
                    var refund = pack["IsRefund"].ToString();
                    // Enum.Parse accepts either the member name or its numeric text, so both forms
                    // of IsRefund in saved JSON restore the same value. Unknown text throws and
                    // ends the restore.
                    this.IsRefund = (UndeliverableDecision)Enum.Parse(typeof(UndeliverableDecision), refund);
                    this.IsPickup = pack["IsPickup"].ToBoolean(false);
                    this.IsContainsBattery = pack["IsContainsBattery"].ToBoolean(false);
                    this.IsBreakable = pack["IsBreakable"].ToBoolean(false);
                    this.ContainsSpecialGoods = pack["ContainsSpecialGoods"].ToBoolean(false);
                    this.IsAneroidMarkup = pack["IsAneroidMarkup"].ToBoolean(false);
                    this.IsOnlyBattery = pack["IsOnlyBattery"].ToBoolean(false);
                    this.IsInsure = pack["IsInsure"].ToBoolean(false);
                    this.SenderAddress = pack["SenderAddress"].ToInt64(0);
                    this.PickUpAddress = pack["PickUpAddress"].ToInt64(0);
                    this.RefundAddress = pack["RefundAddress"].ToInt64(0);
                    // These keys use ?. and tolerate being absent, leaving the property null.
                    PrintNo = pack["PrintNo"]?.ToString();
                    RefreshNo = pack["RefreshNo"]?.ToString();
                    LogisticsInnerNo = pack["LogisticsInnerNo"]?.ToString();
                    MoreReferenceNo = pack["MoreReferenceNo"]?.ToString();
                    SmtOnlineDeliverChannel = pack["SmtOnlineDeliverChannel"]?.ToString();
                    LogisticsChannelName = pack["LogisticsChannelName"]?.ToString();               
                    AccountId = pack["AccountId"].ToInt32(0);    
                    // Channels are restored only when the token has non-blank text. Otherwise the
                    // current list is kept rather than cleared.
                    if (!string.IsNullOrWhiteSpace(pack["Channels"]?.ToString()))
                    {
                        Channels = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LogisticsChannels>>(pack["Channels"]?.ToString());
                    }

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Notifies only on a real change. The backing field is declared after the property.
        /// </summary>
        public bool IsReceipt
        {
            get
            {
                return _isReceipt;
            }
            set
            {
                if (_isReceipt != value)
                {
                    _isReceipt = value;
                    OnPropertyChanged("IsReceipt");
                }
            }
        }
        private bool _isReceipt;

        public List<AliSubmitRecord> AliSubmitRecords
        {
            get
            {
                return _aliSubmitRecords;
            }
            set
            {
                // The comparison is by reference, so editing the existing list in place and
                // reassigning it raises no notification. The same holds for Channels.
                if (_aliSubmitRecords != value)
                {
                    _aliSubmitRecords = value;
                    OnPropertyChanged("AliSubmitRecords");
                }
            }
        }

        private List<AliSubmitRecord> _aliSubmitRecords;

        public List<LogisticsChannels>  Channels
        {
            get
            {
                return _channels;
            }
            set
            {
                if (_channels != value)
                {
                    _channels = value;
                    OnPropertyChanged("Channels");
                }
            }
        }

        private List<LogisticsChannels> _channels;

    }
}
