/*
 * Models one order as a bindable object. Plain properties hold the stored and downloaded fields.
 * Most summary values (street, phone, address, send and tracking state, weight, logistics names)
 * are computed on every read from the product and packet arrays. The OrderPacketInfoList setter
 * and the Hand* methods only raise change notifications so bound views read them again.
 * StoreCodes, SendGoodsOperators, IsAEPlus and OrderProductQuantity are stored values that
 * SetProductDetails refreshes whenever the product list is replaced. Copy moves every order-level
 * field but leaves products and packets to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Verification;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 速卖通订单（本地订单库 ALI_ORDER_INFO 的一行，及其商品、包裹、买家和留言）。
    /// 合并订单（MergeFlag）的商品是各子订单商品之和，子订单的 OwnOrder 指向它。
    /// </summary>
    public partial class AliOrder : VerifyObject<AliOrder>
    {
        /// <summary>
        /// 系统标记（MARK 表中系统标记的 ID）
        /// </summary>
        public enum SystemMark
        {
            /// <summary>
            /// Values 1 to 7 are the system mark IDs. The online label numbers in
            /// SellerSearchOrderLableType continue from 8.
            /// </summary>
            地址异常 = 1,
            缺货待发 = 2,
            买家留言不符 = 3,
            争议中 = 4,
            买家申请退货 = 5,
            冻结中 = 6,
            异常预警 = 7
        }

        /// <summary>
        /// Backing fields for properties whose setters raise change notifications. The
        /// auto-properties elsewhere in the class raise none when assigned.
        /// </summary>
        private AliOrderLocalState _localState;
        private AliOrderState _orderState;
        private string _localRemark;
        private string _memo;
        private MarkCollection _marks;
        private MarkCollection _systemMarks;
        /// <summary>
        /// Both lists start empty, and their setters turn null into an empty array, so reads that
        /// count or query them never start from null.
        /// </summary>
        private AliOrderProduct[] _orderProducts = new AliOrderProduct[0];
        private OrderPacketInfo[] _orderPacketInfoList = new OrderPacketInfo[0];
        private AliOrder[] _childOrders;
        private int _orderProductQuantity;
        private double _estimateFreight;
        private bool _isOutInventorySuccess;
        private string _outInventoryMessage;
        private int _msgCount;
        private int _msgReadCount;
        private string _preferredChannelName;

        /// <summary>
        /// Only the shop is set here. Everything else keeps its default until filled: for example,
        /// OrderBeginDate is DateTime.MinValue and both lists are empty.
        /// </summary>
        public AliOrder(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// 所属店铺
        /// </summary>
        public OnlineShop CurrentShop { get; set; }

        #region 订单号与合并
        /// <summary>
        /// 本地序号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public long OrderID { get; set; }

        /// <summary>
        /// 是否为合并订单
        /// </summary>
        public bool MergeFlag { get; set; }

        /// <summary>
        /// 所属的合并订单（子订单时）
        /// </summary>
        public AliOrder OwnOrder { get; set; }

        /// <summary>
        /// 子订单（合并订单时）
        /// </summary>
        public AliOrder[] ChildOrders
        {
            get { return this._childOrders; }
            set
            {
                // ChildOrderIds is derived from this array, so both names are raised on every
                // assignment, even the same array.
                this._childOrders = value;
                this.OnPropertyChanged("ChildOrders");
                this.OnPropertyChanged("ChildOrderIds");
            }
        }

        /// <summary>
        /// 子订单号（不是合并订单时为空）
        /// </summary>
        public long[] ChildOrderIds
        {
            // A new array is built on each read. When ChildOrders is null the result is empty,
            // never null.
            get { return this.ChildOrders == null ? new long[0] : this.ChildOrders.Select(o => o.OrderID).ToArray(); }
        }

        /// <summary>
        /// 是否已归档
        /// </summary>
        public bool IsArchive { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool IsDelete { get; set; }
        #endregion

        #region 状态
        /// <summary>
        /// 本地状态
        /// </summary>
        public AliOrderLocalState LocalState
        {
            get { return this._localState; }
            set
            {
                // LocalState is raised only on a real change. Assigning the same state again
                // notifies nothing.
                if (this._localState != value)
                {
                    this._localState = value;
                    this.OnPropertyChanged("LocalState");
                }
            }
        }

        /// <summary>
        /// 线上状态
        /// </summary>
        public AliOrderState OrderState
        {
            get { return this._orderState; }
            set
            {
                if (this._orderState != value)
                {
                    this._orderState = value;
                    this.OnPropertyChanged("OrderState");
                }
            }
        }

        /// <summary>
        /// 新版订单接口的状态（旧接口下载的订单为空）
        /// </summary>
        public AliOrderState? NewOrderOnlineState { get; set; }

        /// <summary>
        /// 异常信息
        /// </summary>
        public string ExceptionInfo { get; set; }

        /// <summary>
        /// 冻结状态
        /// </summary>
        public FrozenStatus FrozenStatus { get; set; }

        /// <summary>
        /// 纠纷状态
        /// </summary>
        public IssueStatus IssueStatus { get; set; }

        /// <summary>
        /// 资金状态
        /// </summary>
        public string FundStatus { get; set; }

        /// <summary>
        /// 放款状态
        /// </summary>
        public string LoanStatus { get; set; }

        /// <summary>
        /// 退款状态
        /// </summary>
        public string RefundStatus { get; set; }

        /// <summary>
        /// 物流状态（线上）
        /// </summary>
        public string AliLogisticsStatus { get; set; }

        /// <summary>
        /// 收货状态（received 等）
        /// </summary>
        public string OrderReceivedStatus { get; set; }

        /// <summary>
        /// 是否纠纷中
        /// </summary>
        public bool InIssue
        {
            get { return this.IssueStatus == IssueStatus.IN_ISSUE; }
        }

        /// <summary>
        /// 是否冻结中
        /// </summary>
        public bool InFrozen
        {
            get { return this.FrozenStatus == FrozenStatus.IN_FROZEN; }
        }

        /// <summary>
        /// 发货情况
        /// </summary>
        public SendType SendType
        {
            get
            {
                // Counts the packets that have a send time. No packets gives None, none sent gives
                // NoSend, all sent gives All, otherwise Part. For example, three packets with one
                // GoodsSendTime set give Part.
                if (this.OrderPacketInfoList == null || this.OrderPacketInfoList.Length == 0)
                    return SendType.None;
                int sent = this.OrderPacketInfoList.Count(p => p.GoodsSendTime.HasValue);
                if (sent == 0)
                    return SendType.NoSend;
                return sent == this.OrderPacketInfoList.Length ? SendType.All : SendType.Part;
            }
        }

        /// <summary>
        /// 是否货到付款
        /// </summary>
        public bool IsCod { get; set; }
        #endregion

        #region 金额
        /// <summary>
        /// 币种
        /// </summary>
        public string CurrencyCode { get; set; }

        public double ProductAmount { get; set; }

        /// <summary>
        /// 买家运费
        /// </summary>
        public double ShippingCost { get; set; }

        public double AdjustPrice { get; set; }

        public double OrderAmount { get; set; }

        public double InitOrderAmount { get; set; }

        /// <summary>
        /// 手续费
        /// </summary>
        public double EscrowFee { get; set; }

        /// <summary>
        /// 联盟佣金
        /// </summary>
        public double AfflicateFeeRatePrice { get; set; }

        /// <summary>
        /// 卖家实收
        /// </summary>
        public double PayToYou { get; set; }

        /// <summary>
        /// 买家实付
        /// </summary>
        public double PayAmount { get; set; }

        public double RefundAmount { get; set; }

        public double LoanAmount { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public double TaxAmount { get; set; }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public double NoTaxAmount { get; set; }

        public double EuVat { get; set; }

        /// <summary>
        /// 预估运费（各包裹之和）
        /// </summary>
        public double EstimateFreight
        {
            get { return this._estimateFreight; }
            set
            {
                // The exact comparison means any different double, however small the difference,
                // raises EstimateFreight.
                if (this._estimateFreight != value)
                {
                    this._estimateFreight = value;
                    this.OnPropertyChanged("EstimateFreight");
                }
            }
        }

        public string PaymentMethod { get; set; }

        public string IBAN { get; set; }
        #endregion

        #region 时间
        /// <summary>
        /// 下单时间
        /// </summary>
        public DateTime OrderBeginDate { get; set; }

        public DateTime? OrderPayTime { get; set; }

        /// <summary>
        /// 发货超时时间
        /// </summary>
        public DateTime? ExpiredDate { get; set; }

        public DateTime? RefundDate { get; set; }

        public DateTime? LoanTime { get; set; }

        public DateTime? SendGoodsTime { get; set; }

        public DateTime? OrderGmtReceived { get; set; }

        public DateTime? GmtTradeEnd { get; set; }

        public DateTime? GmtModified { get; set; }

        /// <summary>
        /// 本地更新时间
        /// </summary>
        public DateTime? UpdateTime { get; set; }

        public string RefundRemark { get; set; }
        #endregion

        #region 收货地址
        public string ContactName { get; set; }

        public string Country { get; set; }

        public string CountryCode { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string DetailAddress { get; set; }

        public string DetailAddress1 { get; set; }

        public string ZIP { get; set; }

        public string Mobile { get; set; }

        public string Fax { get; set; }

        public string PhoneCountry { get; set; }

        public string PhoneArea { get; set; }

        public string PhoneNumber { get; set; }

        /// <summary>
        /// 税号（CPF 等）
        /// </summary>
        public string DutyCpf { get; set; }

        /// <summary>
        /// 收件人隐私标识
        /// </summary>
        public string Oaid { get; set; }

        /// <summary>
        /// 街道（地址一与地址二）
        /// </summary>
        public string Street
        {
            // Blank parts are dropped and the rest are trimmed. For example, "  12 Main St " with
            // a null second line gives "12 Main St".
            get { return string.Join(" ", new[] { this.DetailAddress, this.DetailAddress1 }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim())); }
        }

        /// <summary>
        /// 电话（国家码-区号-号码）
        /// </summary>
        public string Tel
        {
            // For example, country "7", a blank area and number "9123" give "7-9123". Blank parts
            // leave no extra dash.
            get { return string.Join("-", new[] { this.PhoneCountry, this.PhoneArea, this.PhoneNumber }.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim())); }
        }

        /// <summary>
        /// 完整地址
        /// </summary>
        public string Address
        {
            // Street is already trimmed. City, Province and Country are joined as stored, skipping
            // only blank parts. For example, street "12 Main St", an empty city, "CA" and "US"
            // give "12 Main St, CA, US".
            get { return string.Join(", ", new[] { this.Street, this.City, this.Province, this.Country }.Where(s => !string.IsNullOrWhiteSpace(s))); }
        }
        #endregion

        #region 买家、备注与标记
        /// <summary>
        /// 买家
        /// </summary>
        public BuyerPersonInfo BuyerInfo { get; set; }

        /// <summary>
        /// 本地备注
        /// </summary>
        public string LocalRemark
        {
            get { return this._localRemark; }
            set
            {
                if (this._localRemark != value)
                {
                    this._localRemark = value;
                    this.OnPropertyChanged("LocalRemark");
                    // HasRemark depends on this value, so it is raised as well. The Memo setter
                    // does the same.
                    this.OnPropertyChanged("HasRemark");
                }
            }
        }

        /// <summary>
        /// 卖家备注（线上）
        /// </summary>
        public string Memo
        {
            get { return this._memo; }
            set
            {
                if (this._memo != value)
                {
                    this._memo = value;
                    this.OnPropertyChanged("Memo");
                    this.OnPropertyChanged("HasRemark");
                }
            }
        }

        /// <summary>
        /// 是否有备注（本地、卖家或商品备注）
        /// </summary>
        public bool HasRemark
        {
            get
            {
                // Product remarks are read live. After a product's Remark changes, UpdateHasRemark
                // must be called for bound views to see the new result.
                return !string.IsNullOrWhiteSpace(this.LocalRemark) || !string.IsNullOrWhiteSpace(this.Memo)
                    || (this.OrderProducts != null && this.OrderProducts.Any(p => !string.IsNullOrWhiteSpace(p.Remark)));
            }
        }

        /// <summary>
        /// 标记
        /// </summary>
        public MarkCollection Marks
        {
            get { return this._marks; }
            set
            {
                this._marks = value;
                // IsMarksContaiException is derived from Marks, so a new collection raises it too.
                this.OnPropertyChanged("Marks");
                this.OnPropertyChanged("IsMarksContaiException");
            }
        }

        /// <summary>
        /// 系统标记（线上标签）
        /// </summary>
        public MarkCollection SystemMarks
        {
            get { return this._systemMarks; }
            set
            {
                this._systemMarks = value;
                this.OnPropertyChanged("SystemMarks");
            }
        }

        /// <summary>
        /// 标记中是否有异常标记
        /// </summary>
        public bool IsMarksContaiException
        {
            get { return this.Marks != null && this.Marks.Any(m => m.MType == MarkType.Exception); }
        }

        /// <summary>
        /// 操作员
        /// </summary>
        public string SellerOperator { get; set; }

        public string SellerOperatorLoginId { get; set; }
        #endregion

        #region 留言
        /// <summary>
        /// 订单留言
        /// </summary>
        public AliMessageInfo[] MsgList { get; set; }

        public int MsgCount
        {
            get { return this._msgCount; }
            set
            {
                this._msgCount = value;
                this.OnPropertyChanged("MsgCount");
                // MsgUnreadCount depends on both counters, so either setter raises it.
                this.OnPropertyChanged("MsgUnreadCount");
            }
        }

        public int MsgReadCount
        {
            get { return this._msgReadCount; }
            set
            {
                this._msgReadCount = value;
                this.OnPropertyChanged("MsgReadCount");
                this.OnPropertyChanged("MsgUnreadCount");
            }
        }

        /// <summary>
        /// 未读留言数
        /// </summary>
        public int MsgUnreadCount
        {
            // Clamped at zero. For example, 3 messages with 5 read gives 0, not -2.
            get { return Math.Max(0, this.MsgCount - this.MsgReadCount); }
        }
        #endregion

        #region 商品
        /// <summary>
        /// 商品
        /// </summary>
        public AliOrderProduct[] OrderProducts
        {
            get { return this._orderProducts; }
            set
            {
                // Null becomes an empty array. SetProductDetails then recomputes quantity, store
                // codes, send methods, the AE Plus flag and HasRemark from the new list.
                this._orderProducts = value ?? new AliOrderProduct[0];
                this._orderProductQuantity = this._orderProducts.Sum(p => p.Quantity);
                this.OnPropertyChanged("OrderProducts");
                this.SetProductDetails();
            }
        }

        /// <summary>
        /// The first product's image (017 SelectViewOrder's 首图 column).
        /// </summary>
        public string FirestProductImage
        {
            // Returns null when there are no products. The first product's URL is returned even if
            // it is blank.
            get { return this._orderProducts == null ? null : this._orderProducts.Select(p => p.ProductImageUrl).FirstOrDefault(); }
        }

        /// <summary>
        /// 商品种数
        /// </summary>
        public int OrderProductCount
        {
            get { return this.OrderProducts == null ? 0 : this.OrderProducts.Length; }
        }

        /// <summary>
        /// 商品件数
        /// </summary>
        public int OrderProductQuantity
        {
            get { return this._orderProductQuantity; }
            set
            {
                // The notification is raised only when the quantity actually changes.
                if (this._orderProductQuantity != value)
                {
                    this._orderProductQuantity = value;
                    this.OnPropertyChanged("OrderProductQuantity");
                }
            }
        }

        /// <summary>
        /// 商品的仓库（发货地）编码
        /// </summary>
        public string[] StoreCodes { get; private set; }

        /// <summary>
        /// 商品的发货方式（逗号分隔的显示名）
        /// </summary>
        public string SendGoodsOperators { get; private set; }

        /// <summary>
        /// 是否为 AE Plus 订单（有商品来自 AE Plus）
        /// </summary>
        public bool IsAEPlus { get; private set; }

        /// <summary>
        /// 出库是否成功
        /// </summary>
        public bool IsOutInventorySuccess
        {
            get { return this._isOutInventorySuccess; }
            set
            {
                this._isOutInventorySuccess = value;
                this.OnPropertyChanged("IsOutInventorySuccess");
            }
        }

        /// <summary>
        /// 出库失败的原因
        /// </summary>
        public string OutInventoryMessage
        {
            get { return this._outInventoryMessage; }
            set
            {
                this._outInventoryMessage = value;
                this.OnPropertyChanged("OutInventoryMessage");
            }
        }
        #endregion

        #region 包裹与物流
        /// <summary>
        /// 包裹
        /// </summary>
        public OrderPacketInfo[] OrderPacketInfoList
        {
            get { return this._orderPacketInfoList; }
            set
            {
                // Null becomes an empty array. The calls that follow raise the packet-derived
                // properties (logistics state, names, company, preferred channel, out-of-stock and
                // weight), whose values are computed when read.
                this._orderPacketInfoList = value ?? new OrderPacketInfo[0];
                this.OnPropertyChanged("OrderPacketInfoList");
                this.HandLogisticsState();
                this.HandSellerLogisticsWays();
                this.HandLogisticsCompany();
                this.HandPreferredChannel();
                this.HandOutOfStock();
                this.CalcWeight();
            }
        }

        /// <summary>
        /// 买家选择的物流服务名
        /// </summary>
        public string LogisticsServerName { get; set; }

        /// <summary>
        /// 线上发货所用的物流渠道编码
        /// </summary>
        public string SmtLogisticsCode { get; set; }

        /// <summary>
        /// 线上运单号是否已更新
        /// </summary>
        public bool SmtIsUpdateSuccess { get; set; }

        /// <summary>
        /// 各包裹的物流名（买家选择）
        /// </summary>
        public string LogisticsNames
        {
            // Distinct non-blank names joined with "、". For example, two packets both naming the
            // same service show that name once.
            get { return string.Join("、", this.Packets.Select(p => p.LogisticsNames).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct()); }
        }

        /// <summary>
        /// 卖家实际发货的物流方式
        /// </summary>
        public string SellerLogisticsWays
        {
            // Packets without a Logistics object are skipped. Entries are compared by their
            // ToString text when removing duplicates.
            get { return string.Join("、", this.Packets.Where(p => p.Logistics != null).Select(p => p.Logistics.ToString()).Distinct()); }
        }

        /// <summary>
        /// 发货方式（线上发货、第三方物流或卖家物流）
        /// </summary>
        public string LogisticsCompany
        {
            get
            {
                // Online delivery takes priority: one packet with an online delivery time is
                // enough. Otherwise the first non-blank third-party name is used, or an empty
                // string.
                if (this.Packets.Any(p => p.LogisticsOnlineDeliveryTime.HasValue))
                    return "线上发货";
                string third = this.Packets.Select(p => p.ThirdpartyLogistics).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
                return third ?? string.Empty;
            }
        }

        /// <summary>
        /// 运单号填写情况
        /// </summary>
        public LogisticsState LogisticsState
        {
            get
            {
                // Checked in order: no tracking numbers gives NoInput. Any tracking number without
                // a Logistics object gives Error. Otherwise the result is All or PartInput. For
                // example, two packets where only one has a number with Logistics set give
                // PartInput.
                OrderPacketInfo[] packets = this.Packets.ToArray();
                int filled = packets.Count(p => !string.IsNullOrWhiteSpace(p.TrackingNumber));
                if (filled == 0)
                    return LogisticsState.NoInput;
                if (packets.Any(p => !string.IsNullOrWhiteSpace(p.TrackingNumber) && p.Logistics == null))
                    return LogisticsState.Error;
                return filled == packets.Length ? LogisticsState.All : LogisticsState.PartInput;
            }
        }

        /// <summary>
        /// 优选渠道（各包裹的优选渠道）
        /// </summary>
        public string PreferredChannel
        {
            // Distinct non-blank preferred channels of all packets, joined with "、". Empty when no
            // packet has one.
            get { return string.Join("、", this.Packets.Select(p => p.PreferredChannel).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct()); }
        }

        /// <summary>
        /// Set from outside and only stored here; nothing in this class computes it.
        /// </summary>
        private string _preferredMessage;

        /// <summary>
        /// 优选物流没有为订单找到渠道时的原因（找到时为空）
        /// </summary>
        public string PreferredMessage
        {
            get { return this._preferredMessage; }
            set
            {
                this._preferredMessage = value;
                this.OnPropertyChanged("PreferredMessage");
            }
        }

        /// <summary>
        /// 优选渠道名称
        /// </summary>
        public string PreferredChannelName
        {
            get { return this._preferredChannelName; }
            set
            {
                this._preferredChannelName = value;
                this.OnPropertyChanged("PreferredChannelName");
            }
        }

        /// <summary>
        /// 重量（各包裹之和，没有包裹称重时为空）
        /// </summary>
        public double? Weight
        {
            get
            {
                // Only weighed packets count. For example, 0.3, unweighed and 0.5 give 0.8; with
                // no weighed packets the result is null, not 0.
                double?[] weights = this.Packets.Where(p => p.Weight.HasValue).Select(p => p.Weight).ToArray();
                return weights.Length == 0 ? (double?)null : weights.Sum();
            }
        }

        /// <summary>
        /// 是否有包裹缺货
        /// </summary>
        public bool OutOfStock
        {
            // False when there are no packets.
            get { return this.Packets.Any(p => p.OutOfStock); }
        }

        /// <summary>
        /// 最早的运单有效期
        /// </summary>
        public DateTime? TrackingExpirationTime
        {
            get
            {
                // Only packets with a tracking number and a real expiration time count. The
                // earliest such time is returned, or null when none qualify.
                DateTime[] times = this.Packets.Where(p => !string.IsNullOrWhiteSpace(p.TrackingNumber) && p.TrackingExpirationTime > DateTime.MinValue)
                    .Select(p => p.TrackingExpirationTime).ToArray();
                return times.Length == 0 ? (DateTime?)null : times.Min();
            }
        }

        private IEnumerable<OrderPacketInfo> Packets
        {
            // Every packet-derived property reads through here, so null entries in the array are
            // skipped.
            get { return (this.OrderPacketInfoList ?? new OrderPacketInfo[0]).Where(p => p != null); }
        }
        #endregion

        #region 包裹与商品改动后重算
        /// <summary>
        /// 供商品、包裹通知订单的属性更改
        /// </summary>
        public void OnPropertyChangedPub(string propertyName)
        {
            // Lets products and packets raise a change notification on their order.
            this.OnPropertyChanged(propertyName);
        }

        public void HandLogisticsState()
        {
            // Like the other Hand* methods and CalcWeight, this only raises a notification. The
            // value itself is computed from the packets when read.
            this.OnPropertyChanged("LogisticsState");
        }

        public void HandSellerLogisticsWays()
        {
            this.OnPropertyChanged("SellerLogisticsWays");
            this.OnPropertyChanged("LogisticsNames");
        }

        public void HandLogisticsCompany()
        {
            this.OnPropertyChanged("LogisticsCompany");
        }

        public void HandPreferredChannel()
        {
            this.OnPropertyChanged("PreferredChannel");
        }

        public void HandOutOfStock()
        {
            this.OnPropertyChanged("OutOfStock");
        }

        public void CalcWeight()
        {
            this.OnPropertyChanged("Weight");
        }

        public void TrackingExpirationTimeConvert()
        {
            // This notification is not raised by the OrderPacketInfoList setter, so callers raise
            // it through this method.
            this.OnPropertyChanged("TrackingExpirationTime");
        }

        public void UpdateHasRemark()
        {
            this.OnPropertyChanged("HasRemark");
        }

        public void UpdateSellerOperator()
        {
            this.OnPropertyChanged("SellerOperator");
        }

        public void ChaneSendGoodsOperators()
        {
            // Distinct display names joined by commas. For example, send operators shown as A, A
            // and B give "A,B".
            this.SendGoodsOperators = string.Join(",", (this.OrderProducts ?? new AliOrderProduct[0]).Select(p => p.SendGoodsOperator.GetDisplayName()).Distinct());
            this.OnPropertyChanged("SendGoodsOperators");
        }

        public void UpdateStoreCodes()
        {
            // StoreCodes stays null until this runs, which happens first when OrderProducts is
            // assigned.
            this.StoreCodes = (this.OrderProducts ?? new AliOrderProduct[0]).Select(p => p.StoreCode).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToArray();
            this.OnPropertyChanged("StoreCodes");
        }

        /// <summary>
        /// 订单中有产品带 HBA_UP_EXPRESS 标签（发货时要告诉平台）
        /// </summary>
        public bool HBAUPEXPRESS()
        {
            // Matches by substring, so any tag that contains the text counts. Null tag arrays and
            // null tags are skipped.
            return (this.OrderProducts ?? new AliOrderProduct[0]).Any(p => p.Tags != null && p.Tags.Any(t => t != null && t.Contains("HBA_UP_EXPRESS")));
        }

        public void IsAEPlusConvert()
        {
            // True as soon as any product has a non-empty Tags array, whatever the tags say.
            this.IsAEPlus = (this.OrderProducts ?? new AliOrderProduct[0]).Any(p => p.Tags != null && p.Tags.Length > 0);
            this.OnPropertyChanged("IsAEPlus");
        }

        /// <summary>
        /// 商品改动后重算件数、仓库、发货方式和备注
        /// </summary>
        public void SetProductDetails()
        {
            // Goes through the OrderProductQuantity setter, so its notification fires only if the
            // quantity differs from the stored field.
            this.OrderProductQuantity = (this.OrderProducts ?? new AliOrderProduct[0]).Sum(p => p.Quantity);
            this.UpdateStoreCodes();
            this.ChaneSendGoodsOperators();
            this.IsAEPlusConvert();
            this.UpdateHasRemark();
        }
        #endregion

        /// <summary>
        /// 把 source 的订单数据复制到 target（不含商品与包裹）
        /// </summary>
        public static void Copy(AliOrder target, AliOrder source)
        {
            // Products, packets and the values derived from them are not copied. Because every
            // assignment goes through a setter, the target raises its own change notifications for
            // the notifying properties.
            target.CurrentShop = source.CurrentShop;
            target.ID = source.ID;
            target.OrderID = source.OrderID;
            target.MergeFlag = source.MergeFlag;
            target.OwnOrder = source.OwnOrder;
            // The arrays and objects here are assigned, not cloned, so target and source share the
            // same child orders, marks, buyer and message list.
            target.ChildOrders = source.ChildOrders;
            target.IsArchive = source.IsArchive;
            target.IsDelete = source.IsDelete;
            target.LocalState = source.LocalState;
            target.OrderState = source.OrderState;
            target.NewOrderOnlineState = source.NewOrderOnlineState;
            target.ExceptionInfo = source.ExceptionInfo;
            target.FrozenStatus = source.FrozenStatus;
            target.IssueStatus = source.IssueStatus;
            target.FundStatus = source.FundStatus;
            target.LoanStatus = source.LoanStatus;
            target.RefundStatus = source.RefundStatus;
            target.AliLogisticsStatus = source.AliLogisticsStatus;
            target.OrderReceivedStatus = source.OrderReceivedStatus;
            target.IsCod = source.IsCod;
            target.CurrencyCode = source.CurrencyCode;
            target.ProductAmount = source.ProductAmount;
            target.ShippingCost = source.ShippingCost;
            target.AdjustPrice = source.AdjustPrice;
            target.OrderAmount = source.OrderAmount;
            target.InitOrderAmount = source.InitOrderAmount;
            target.EscrowFee = source.EscrowFee;
            target.AfflicateFeeRatePrice = source.AfflicateFeeRatePrice;
            target.PayToYou = source.PayToYou;
            target.PayAmount = source.PayAmount;
            target.RefundAmount = source.RefundAmount;
            target.LoanAmount = source.LoanAmount;
            target.TaxAmount = source.TaxAmount;
            target.NoTaxAmount = source.NoTaxAmount;
            target.EuVat = source.EuVat;
            target.EstimateFreight = source.EstimateFreight;
            target.PaymentMethod = source.PaymentMethod;
            target.IBAN = source.IBAN;
            target.OrderBeginDate = source.OrderBeginDate;
            target.OrderPayTime = source.OrderPayTime;
            target.ExpiredDate = source.ExpiredDate;
            target.RefundDate = source.RefundDate;
            target.LoanTime = source.LoanTime;
            target.SendGoodsTime = source.SendGoodsTime;
            target.OrderGmtReceived = source.OrderGmtReceived;
            target.GmtTradeEnd = source.GmtTradeEnd;
            target.GmtModified = source.GmtModified;
            target.UpdateTime = source.UpdateTime;
            target.RefundRemark = source.RefundRemark;
            target.ContactName = source.ContactName;
            target.Country = source.Country;
            target.CountryCode = source.CountryCode;
            target.Province = source.Province;
            target.City = source.City;
            target.DetailAddress = source.DetailAddress;
            target.DetailAddress1 = source.DetailAddress1;
            target.ZIP = source.ZIP;
            target.Mobile = source.Mobile;
            target.Fax = source.Fax;
            target.PhoneCountry = source.PhoneCountry;
            target.PhoneArea = source.PhoneArea;
            target.PhoneNumber = source.PhoneNumber;
            target.DutyCpf = source.DutyCpf;
            target.Oaid = source.Oaid;
            target.BuyerInfo = source.BuyerInfo;
            target.LocalRemark = source.LocalRemark;
            target.Memo = source.Memo;
            target.Marks = source.Marks;
            target.SystemMarks = source.SystemMarks;
            target.SellerOperator = source.SellerOperator;
            target.SellerOperatorLoginId = source.SellerOperatorLoginId;
            target.MsgList = source.MsgList;
            target.MsgCount = source.MsgCount;
            target.MsgReadCount = source.MsgReadCount;
            target.LogisticsServerName = source.LogisticsServerName;
            target.SmtLogisticsCode = source.SmtLogisticsCode;
        }

        public override string ToString()
        {
            // Shows only the order number, such as in lists and logs.
            return this.OrderID.ToString();
        }
    }
}
