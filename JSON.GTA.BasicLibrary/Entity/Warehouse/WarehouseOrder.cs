/*
 * Models one parcel being prepared for online shipment and checks it before submission. The
 * constructor fixes the parcel facts and sets defaults; the other properties are edited from
 * outside and raise change notices through Set, which stays silent when the value is unchanged.
 * Setting WarehouseAddress picks default send, pickup and refund addresses. The validation
 * attributes and the static Validation methods read the order's other fields, so a rule's result
 * depends on PickupType and IsRefund at the time of checking. Insurance questions go to
 * AliInsureConfiguration through IsCanInsure and IsInsureConvert.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Verification;

namespace JSON.GTA.Entity.Warehouse
{
    /// <summary>
    /// 线上发货（菜鸟仓）提交单：一个订单包裹，选定线上物流服务、国内段、发货/揽收/退货地址、收件人与申报商品后
    /// 提交为平台的线上物流订单。
    /// 与 027 第一次提交的 JSON.GTA.Ali.Entity.Warehouse.WarehouseOrder（上一代海外仓发货单）是同一个东西：
    /// 这一份是发货链用的，按那一份自动验证（VerifyObject 的 Error）并带它的验证规则。
    /// </summary>
    public class WarehouseOrder : VerifyObject<WarehouseOrder>
    {
        /// <param name="tradeOrderId">投保的那笔订单（合并订单取金额最高的一笔）</param>
        /// <param name="packageId">包裹的本地编号</param>
        /// <param name="shop">包裹所属店铺</param>
        /// <param name="packetLogisticsNames">包裹可选的物流服务名称</param>
        /// <param name="packetCode">包裹编号</param>
        /// <param name="packetAmount">包裹金额</param>
        /// <param name="riskRate">收货国家的风险等级（可空）</param>
        /// <param name="currencyCode">订单币种</param>
        /// <param name="buyerSelectLogistics">买家选择的物流服务</param>
        public WarehouseOrder(long tradeOrderId, long packageId, OnlineShop shop, string packetLogisticsNames, string packetCode,
            double packetAmount, LogisticsRiskRate riskRate, string currencyCode, List<string> buyerSelectLogistics)
        {
            this.TradeOrderId = tradeOrderId;
            this.PackageId = packageId;
            this.CurrentShop = shop;
            this.PacketLogisticsNames = packetLogisticsNames;
            this.PacketCode = packetCode;
            this.PacketAmount = packetAmount;
            this.RiskRate = riskRate;
            this.CurrencyCode = currencyCode;
            // A null list becomes an empty one, so BuyerSelectLogistics can be read without a null
            // check.
            this.BuyerSelectLogistics = buyerSelectLogistics ?? new List<string>();
            // Starts with an empty product collection, so both totals read 0 until products are
            // added.
            this.DeclareProducts = new ObservableCollection<DeclareProduct>();
            // Undeliverable parcels default to return, which makes RefundAddress required until it
            // is set or the decision changes.
            this.IsRefund = UndeliverableDecision.Return;
            // The insured amount starts equal to the parcel amount; IsInsure stays false until
            // IsInsureConvert or a caller sets it.
            this.Insurance = packetAmount;
        }

        #region 包裹
        public long TradeOrderId { get; private set; }

        public long PackageId { get; private set; }

        public OnlineShop CurrentShop { get; private set; }

        public string PacketLogisticsNames { get; private set; }

        public string PacketCode { get; private set; }

        public double PacketAmount { get; private set; }

        public LogisticsRiskRate RiskRate { get; private set; }

        public string CurrencyCode { get; private set; }

        public List<string> BuyerSelectLogistics { get; private set; }

        /// <summary>
        /// 本批中的序号
        /// </summary>
        public int Index { get { return _index; } set { Set(ref _index, value, "Index"); } }
        private int _index;

        private bool _isSelected;
        public bool IsSelected { get { return _isSelected; } set { Set(ref _isSelected, value, "IsSelected"); } }

        public string Hint { get; set; }

        public string Remark { get { return _remark; } set { Set(ref _remark, value, "Remark"); } }
        private string _remark;
        #endregion

        #region 线上物流服务与国内段
        private string _warehouseCarrierService;

        /// <summary>
        /// 选定的线上物流服务代码
        /// </summary>
        [Required(ErrorMessage = "请选择物流服务")]
        public string WarehouseCarrierService
        {
            get { return _warehouseCarrierService; }
            set { Set(ref _warehouseCarrierService, value, "WarehouseCarrierService"); }
        }

        private OnlineLogisticsService _selectWarehouseService;

        /// <summary>
        /// 选中的线上物流服务（WarehouseCarrierService 对应的服务；不在已知服务中时为空）
        /// </summary>
        public OnlineLogisticsService SelectWarehouseService
        {
            get { return _selectWarehouseService; }
            set
            {
                Set(ref _selectWarehouseService, value, "SelectWarehouseService");
                // IsCanInsure is computed from the chosen service, so its notice follows; it is
                // raised even when Set found the value unchanged.
                OnPropertyChanged("IsCanInsure");
            }
        }

        private PickupType _pickupType;

        /// <summary>
        /// 国内段的交货方式（自送、上门揽收 ...）
        /// </summary>
        public PickupType PickupType
        {
            get { return _pickupType; }
            // The pickup address, domestic company and domestic tracking number rules all read
            // this value when they run.
            set { Set(ref _pickupType, value, "PickupType"); }
        }

        /// <summary>
        /// 上门揽收（交货方式不是自送）
        /// </summary>
        public bool GetIsPickup()
        {
            // Every value other than DropOff counts, so PickUp and PickupByThirdPartyLogistics are
            // both pickups, while None, Send, No and Default equal DropOff.
            return this.PickupType != PickupType.DropOff;
        }

        private UndeliverableDecision _isRefund;

        /// <summary>
        /// 无法投递时的处理
        /// </summary>
        public UndeliverableDecision IsRefund
        {
            get { return _isRefund; }
            set { Set(ref _isRefund, value, "IsRefund"); }
        }

        /// <summary>
        /// Starts at -1, so for drop-off the company rule needs a typed name until a company id is
        /// set.
        /// </summary>
        private long _domesticLogisticsCompanyId = -1;

        /// <summary>
        /// 国内段物流公司；-1 时用 DomesticLogisticsCompany 的名字
        /// </summary>
        public long DomesticLogisticsCompanyId
        {
            get { return _domesticLogisticsCompanyId; }
            set { Set(ref _domesticLogisticsCompanyId, value, "DomesticLogisticsCompanyId"); }
        }

        private string _domesticLogisticsCompany;

        [CustomValidation(typeof(WarehouseOrder), "ValidationDomesticLogisticsCompany")]
        public string DomesticLogisticsCompany
        {
            get { return _domesticLogisticsCompany; }
            set { Set(ref _domesticLogisticsCompany, value, "DomesticLogisticsCompany"); }
        }

        private string _domesticTrackingNo;

        /// <summary>
        /// StringLength passes null and empty text, so the custom rule below is what demands a
        /// number for drop-off.
        /// </summary>
        [StringLength(32, ErrorMessage = "国内运单号长度应在1到32个字符之间")]
        [CustomValidation(typeof(WarehouseOrder), "ValidationDomesticTrackingNo")]
        public string DomesticTrackingNo
        {
            get { return _domesticTrackingNo; }
            set { Set(ref _domesticTrackingNo, value, "DomesticTrackingNo"); }
        }
        #endregion

        #region 地址
        private WarehouseAddressInfo _warehouseAddress;

        /// <summary>
        /// 店铺在平台登记的发货、揽收、退货地址；换店铺地址时默认地址随之选定
        /// </summary>
        public WarehouseAddressInfo WarehouseAddress
        {
            get { return _warehouseAddress; }
            set
            {
                Set(ref _warehouseAddress, value, "WarehouseAddress");
                // A null value keeps the addresses already chosen; otherwise all three are
                // replaced, each with null when its list is empty, and this runs even when Set saw
                // the same reference.
                if (value != null)
                {
                    this.SendAddress = Default(value.SenderAddreaa);
                    this.PickupAddress = Default(value.PickUpAddress);
                    this.RefundAddress = Default(value.RefundAddress);
                }
            }
        }

        private static Address Default(Address[] addresses)
        {
            if (addresses == null || addresses.Length == 0)
                return null;
            // Prefers the first address flagged IsDefault and otherwise takes the first entry;
            // flags false, true, true pick the second.
            return addresses.FirstOrDefault(a => a.IsDefault) ?? addresses[0];
        }

        private Address _sendAddress;
        [Required(ErrorMessage = "寄件地址不能为空")]
        public Address SendAddress { get { return _sendAddress; } set { Set(ref _sendAddress, value, "SendAddress"); } }

        private Address _pickupAddress;
        [CustomValidation(typeof(WarehouseOrder), "ValidationPickupAddress")]
        public Address PickupAddress { get { return _pickupAddress; } set { Set(ref _pickupAddress, value, "PickupAddress"); } }

        private Address _refundAddress;
        [CustomValidation(typeof(WarehouseOrder), "ValidationRefundAddress")]
        public Address RefundAddress { get { return _refundAddress; } set { Set(ref _refundAddress, value, "RefundAddress"); } }

        private Address _receiver;

        /// <summary>
        /// 收件人
        /// </summary>
        [Required(ErrorMessage = "收货人不能为空")]
        public Address Receiver
        {
            get { return _receiver; }
            set
            {
                Set(ref _receiver, value, "Receiver");
                // The receiver's Country feeds IsCanInsure, so its notice is raised after every
                // assignment.
                OnPropertyChanged("IsCanInsure");
            }
        }

        /// <summary>
        /// 收件人可以修改
        /// </summary>
        public bool IsEditorConsignee { get; set; }

        public string TaxId { get; set; }

        /// <summary>
        /// IOSS 税号
        /// </summary>
        public string IossTexed { get; set; }
        #endregion

        #region 申报
        private ObservableCollection<DeclareProduct> _declareProducts;

        [CollectionCountRange(1, 9999, ErrorMessage = "请至少申报一种商品")]
        public ObservableCollection<DeclareProduct> DeclareProducts
        {
            get { return _declareProducts; }
            set
            {
                // Both totals are computed on read, so only their notices are raised here.
                Set(ref _declareProducts, value, "DeclareProducts");
                OnPropertyChanged("DeclareTotalAmount");
                OnPropertyChanged("TotalWeight");
            }
        }

        /// <summary>
        /// 申报总金额（单价 × 数量之和）
        /// </summary>
        public double DeclareTotalAmount
        {
            // Sums unit price times quantity and rounds to cents; 2 × 12.5 plus 1 × 3.333 is
            // 28.333, giving 28.33.
            get { return DeclareProducts == null ? 0 : Math.Round(DeclareProducts.Sum(p => p.ProductDeclareAmount * p.ProductNum), 2); }
        }

        /// <summary>
        /// 申报总重量（单重 × 数量之和）
        /// </summary>
        public double TotalWeight
        {
            // The same sum for unit weight in kilograms, rounded to three places: 3 × 0.1234 gives
            // 0.3702, returned as 0.37.
            get { return DeclareProducts == null ? 0 : Math.Round(DeclareProducts.Sum(p => p.ProductWeight * p.ProductNum), 3); }
        }
        #endregion

        #region 提交
        private WarehouseSubmitStatus _submitStatus;

        public WarehouseSubmitStatus SubmitStatus
        {
            get { return _submitStatus; }
            set { Set(ref _submitStatus, value, "SubmitStatus"); }
        }

        private bool _submitted;

        /// <summary>
        /// 已提交（已有线上物流订单或运单号）
        /// </summary>
        public bool Submitted
        {
            get { return _submitted; }
            set
            {
                Set(ref _submitted, value, "Submitted");
                // CanSubmit depends on Submitted, so its notice is raised too.
                OnPropertyChanged("CanSubmit");
            }
        }

        /// <summary>
        /// Starts true so a new order can be submitted before anything has been sent.
        /// </summary>
        private bool _canSubmit = true;

        /// <summary>
        /// 可以提交（提交成功后为 false，失败后重新可提交）
        /// </summary>
        public bool CanSubmit
        {
            // Both flags must allow it: _canSubmit true with Submitted true still gives false.
            get { return _canSubmit && !this.Submitted; }
            set { Set(ref _canSubmit, value, "CanSubmit"); }
        }

        private string _message;

        /// <summary>
        /// 提交的结果说明（失败原因）
        /// </summary>
        public string Message { get { return _message; } set { Set(ref _message, value, "Message"); } }

        /// <summary>
        /// 平台的线上物流订单号
        /// </summary>
        public long WarehouseOrderId { get; set; }

        /// <summary>
        /// 包裹原有的运单号（订单已发货时）
        /// </summary>
        public string OldTrackNumber { get; set; }

        /// <summary>
        /// 平台线上物流订单的外部单号（LP 号）
        /// </summary>
        public string OutOrderId { get; set; }

        /// <summary>
        /// 选定的是专线物流服务（运单号格式不同）
        /// </summary>
        public bool IsExpressLogisticsService { get; set; }

        /// <summary>
        /// 选定的服务不是中国邮政（可选无法投递时的处理）
        /// </summary>
        public bool NoChinaPost { get; set; }
        #endregion

        #region 投保
        private double _insurance;

        /// <summary>
        /// 投保金额（默认为包裹金额；合并订单为金额最高的一笔订单的金额）
        /// </summary>
        public double Insurance { get { return _insurance; } set { Set(ref _insurance, value, "Insurance"); } }

        private bool _isInsure;

        /// <summary>
        /// 投保
        /// </summary>
        public bool IsInsure { get { return _isInsure; } set { Set(ref _isInsure, value, "IsInsure"); } }

        private bool _isEdit;

        /// <summary>
        /// 投保金额在编辑中（编辑完才能提交）
        /// </summary>
        public bool IsEdit { get { return _isEdit; } set { Set(ref _isEdit, value, "IsEdit"); } }

        /// <summary>
        /// 选定的物流渠道发往收货国家可以投保（投保配置 AliInsureConfiguration 里有这一渠道和国家）
        /// </summary>
        public bool IsCanInsure
        {
            get
            {
                // False when no service or receiver is chosen; otherwise the service name and the
                // receiver's Country are matched against the configuration's channel names and
                // country codes.
                return this.SelectWarehouseService != null && this.Receiver != null
                    && AliInsureConfiguration.GetInsure(this.SelectWarehouseService.LogisticsServiceName, this.Receiver.Country) != null;
            }
        }

        /// <summary>
        /// 投保金额改过之后：可以投保且金额不低于投保下限时投保，否则不投保
        /// </summary>
        public void IsInsureConvert()
        {
            // Insurable with Insurance 50 gives true, and 40 gives false below the 45 dollar
            // floor; the amount is compared directly with that constant, while IsInsureError is
            // where currency and per-insurance limits are checked.
            this.IsInsure = this.IsCanInsure && this.Insurance >= AliInsureConfiguration.MinInsureAmount;
        }
        #endregion

        /// <summary>
        /// 包裹可选的优选渠道
        /// </summary>
        public List<LogisticsChannels> Channels { get; set; }

        /// <summary>
        /// 无法投递时退回（要用退货地址）
        /// </summary>
        public bool IsSupportRefund
        {
            // Only Return and its aliases with value 0 count; Abandon and Re_shipment need no
            // refund address.
            get { return this.IsRefund == UndeliverableDecision.Return; }
        }

        /// <summary>
        /// 自送、快递交货时要填国内快递公司（选了公司或写了名字）
        /// </summary>
        public static ValidationResult ValidationDomesticLogisticsCompany(string value, ValidationContext context)
        {
            // The cast relies on the rule being attached to a WarehouseOrder property, as the
            // attributes above are.
            var order = (WarehouseOrder)context.ObjectInstance;
            // Fails only for drop-off with company id -1 and a blank typed name; any other id,
            // including the "other" id -10000, satisfies it.
            if (!order.GetIsPickup() && order.DomesticLogisticsCompanyId == -1 && string.IsNullOrWhiteSpace(value))
                return new ValidationResult("请选择国内快递公司");
            return ValidationResult.Success;
        }

        /// <summary>
        /// 上门揽收要有揽件地址（VerifyAddress 按这些错误补上配置的地址）
        /// </summary>
        public static ValidationResult ValidationPickupAddress(Address value, ValidationContext context)
        {
            var order = (WarehouseOrder)context.ObjectInstance;
            // Drop-off never needs a pickup address; every other pickup type needs one.
            if (order.GetIsPickup() && value == null)
                return new ValidationResult("揽件地址不能为空");
            return ValidationResult.Success;
        }

        /// <summary>
        /// 无法投递时退回要有退件地址
        /// </summary>
        public static ValidationResult ValidationRefundAddress(Address value, ValidationContext context)
        {
            var order = (WarehouseOrder)context.ObjectInstance;
            if (order.IsSupportRefund && value == null)
                return new ValidationResult("退件地址不能为空");
            return ValidationResult.Success;
        }

        /// <summary>
        /// 自送、快递交货时要填国内运单号
        /// </summary>
        public static ValidationResult ValidationDomesticTrackingNo(string value, ValidationContext context)
        {
            var order = (WarehouseOrder)context.ObjectInstance;
            // Pickup orders pass with a blank number; drop-off orders need non-blank text, and
            // StringLength caps it at 32 characters.
            if (!order.GetIsPickup() && string.IsNullOrWhiteSpace(value))
                return new ValidationResult("国内运单号不能为空");
            return ValidationResult.Success;
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            // An equal value leaves the field alone and raises no notice; types here without an
            // Equals override, such as Address, compare by reference, so a different instance with
            // the same contents still counts as a change.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
