/*
 * Describes one negotiated refund solution within a dispute: who proposed it, the refund money,
 * the shipping-fee bearer, timestamps and its stage. Three strings kept as received (SolutionType,
 * ReachedType, Status) each have a read-only enum view computed by a switch on every read, and the
 * string setters also announce that view's name so bindings to either refresh. Each instance keeps
 * a reference to the AliIssueInfo it belongs to, whose buyer, seller and platform solution arrays
 * hold objects of this type.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
	/// <summary>
	/// 订单介入后的纠纷协商处理阶段信息
	/// </summary>
	public class AliIssueProcessDTO : INotifyPropertyChanged
    {
        private long _id;
        private long _issueID;
        private DateTime _gmtCreate;
        private DateTime _gmtModified;
        private int _version;
        private long _buyerAliid;
        private long _sellerAliid;
        private long _orderId;
        private AliIssueMoney _refundMoney;
        private AliIssueMoney _refundMoneyPost;
        private bool _isDefault;
        private MenberType _solutionOwner;
        private string _content;
        private MenberType _logisticsFeeBearRole;
        private string _solutionType;
        private AliIssueSolutionType _onlyReadSolutionType;
        private DateTime? _reachedTime;
        private string _status;
        private string _reachedType;
        private AliIssueReachedType _onlyReadReachedType;
        private DateTime? _buyerAcceptTime;
        private DateTime? _sellerAcceptTime;
        private long _logisticsFeeAmount;
        private string _logisticsFeeAmountCurrency;
        private AliIssueDetailStatus _issueDetailStatu;


        /// <summary>
        /// Copies IssueID from the issue once, so later changes to issue.IssueID are not reflected
        /// here; a null issue throws NullReferenceException on the first line.
        /// </summary>
        public AliIssueProcessDTO(AliIssueInfo issue)
        {
            IssueID = issue.IssueID;
            ownerIssue = issue;
        }
		/// <summary>
		/// Get-only, so the owning issue cannot be swapped after construction; IssueID, however,
		/// has a public setter and can drift from ownerIssue.IssueID.
		/// </summary>
		public AliIssueInfo ownerIssue { get; }
		/// <summary>
		/// 纠纷处理方案对象ID
		/// </summary>
		public long Id
        {
            get { return _id; }
            set
            {
                // Every setter in this class follows the same rule: store and notify only when the
                // new value differs from the field, so assigning an equal value again is silent.
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }
		/// <summary>
		/// 纠纷编号
		/// </summary>
		public long IssueID
        {
            get { return _issueID; }
            set
            {
                if (_issueID != value)
                {
                    _issueID = value;
                    OnPropertyChanged(nameof(IssueID));
                }
            }
        }
		/// <summary>
		/// 纠纷处理 协议创建时间
		/// </summary>
		public DateTime GmtCreate
        {
            // Creation time of this solution; unrelated to the owning issue's GmtCreate, which is
            // what drives the issue's expiry.
            get { return _gmtCreate; }
            set
            {
                if (_gmtCreate != value)
                {
                    _gmtCreate = value;
                    OnPropertyChanged(nameof(GmtCreate));
                }
            }
        }
		/// <summary>
		/// 纠纷处理 协议修改时间
		/// </summary>
		public DateTime GmtModified
        {
            get { return _gmtModified; }
            set
            {
                if (_gmtModified != value)
                {
                    _gmtModified = value;
                    OnPropertyChanged(nameof(GmtModified));
                }
            }
        }
		/// <summary>
		/// 乐观锁版本  协议操作版本
		/// </summary>
		public int Version
        {
            get { return _version; }
            set
            {
                // Stored as given; nothing in this class increments or checks it.
                if (_version != value)
                {
                    _version = value;
                    OnPropertyChanged(nameof(Version));
                }
            }
        }
		/// <summary>
		/// 买家的阿里巴巴说用户ID
		/// </summary>
		public long BuyerAliid
        {
            get { return _buyerAliid; }
            set
            {
                if (_buyerAliid != value)
                {
                    _buyerAliid = value;
                    OnPropertyChanged(nameof(BuyerAliid));
                }
            }
        }
		/// <summary>
		/// 卖家的阿里巴巴说用户ID
		/// </summary>
		public long SellerAliid
        {
            get { return _sellerAliid; }
            set
            {
                if (_sellerAliid != value)
                {
                    _sellerAliid = value;
                    OnPropertyChanged(nameof(SellerAliid));
                }
            }
        }
		/// <summary>
		/// 纠纷关联的订单ID
		/// </summary>
		public long OrderId
        {
            get { return _orderId; }
            set
            {
                // Independent of ownerIssue.OrderID; the constructor does not copy it.
                if (_orderId != value)
                {
                    _orderId = value;
                    OnPropertyChanged(nameof(OrderId));
                }
            }
        }
		/// <summary>
		/// 退款金额
		/// </summary>
		public AliIssueMoney RefundMoney
        {
            get { return _refundMoney; }
            set
            {
                // AliIssueMoney has no equality override, so this compares references: a new
                // object with the same amount still notifies, and edits to the existing object
                // raise only that object's own PropertyChanged, not this one.
                if (_refundMoney != value)
                {
                    _refundMoney = value;
                    OnPropertyChanged(nameof(RefundMoney));
                }
            }
        }
		public AliIssueMoney RefundMoneyPost
        {
            get { return _refundMoneyPost; }
            set
            {
                // Same reference comparison as RefundMoney.
                if (_refundMoneyPost != value)
                {
                    _refundMoneyPost = value;
                    OnPropertyChanged(nameof(RefundMoneyPost));
                }
            }
        }
		/// <summary>
		/// 是否默认方案
		/// </summary>
		public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    OnPropertyChanged(nameof(IsDefault));
                }
            }
        }
		/// <summary>
		/// 退款解决方案的提出方
		/// </summary>
		public MenberType SolutionOwner
        {
            get { return _solutionOwner; }
            set
            {
                if (_solutionOwner != value)
                {
                    _solutionOwner = value;
                    OnPropertyChanged(nameof(SolutionOwner));
                }
            }
        }
		/// <summary>
		/// 解决方案说明
		/// </summary>
		public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged(nameof(Content));
                }
            }
        }
		/// <summary>
		/// 物流费用承担角色
		/// </summary>
		public MenberType LogisticsFeeBearRole
        {
            get { return _logisticsFeeBearRole; }
            set
            {
                // Same MenberType enum as SolutionOwner, but the two are stored independently and
                // may name different parties.
                if (_logisticsFeeBearRole != value)
                {
                    _logisticsFeeBearRole = value;
                    OnPropertyChanged(nameof(LogisticsFeeBearRole));
                }
            }
        }
		/// <summary>
		/// 解决方案类型
		/// </summary>
		public string SolutionType
        {
            get { return _solutionType; }
            set
            {
                if (_solutionType != value)
                {
                    _solutionType = value;
                    OnPropertyChanged(nameof(SolutionType));
                    // OnlyReadSolutionType has no setter and no field behind it, so bindings to it
                    // learn of changes only through this call.
                    OnPropertyChanged(nameof(OnlyReadSolutionType));
                }
            }
        }

        public AliIssueSolutionType OnlyReadSolutionType
        {
            get
            {
                // Case-sensitive match on the raw string: refund and return_and_refund map to
                // their enum members; null, other values or different casing such as Refund give
                // none.
                switch (SolutionType)
                {
                    case "refund":
                        return AliIssueSolutionType.refund;
                        case "return_and_refund":
                        return AliIssueSolutionType.return_and_refund;
                    default:
                        return AliIssueSolutionType.none;
                }
            }
        }
		/// <summary>
		/// 达成时间
		/// </summary>
		public DateTime? ReachedTime
        {
            get { return _reachedTime; }
            set
            {
                // Nullable comparison: null to a value or a value to null counts as a change.
                if (_reachedTime != value)
                {
                    _reachedTime = value;
                    OnPropertyChanged(nameof(ReachedTime));
                }
            }
        }
		/// <summary>
		/// 表示这个解决方案目前所处于的阶段
		/// wait_seller_accept: 等待卖家接受
		/// wait_buyer_accept: 等待买家接受
		/// wait_buyer_and_seller_accept: 双方都未接受对方条款
		/// seller_accept_and_buyer_refused: 卖家接受买家拒绝
		/// buyer_refused: 买家拒绝
		/// reached:协商达成方案
		/// reach_cancle:协商撤销方案
		/// perform:操作中
		/// </summary>
		public string Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(nameof(Status));
                    // AliIssueDetatilStatus is computed from Status, so its listeners are notified
                    // here too.
                    OnPropertyChanged(nameof(AliIssueDetatilStatus));
                }
            }
        }
		/// <summary>
		/// 达成方式
		/// </summary>
		public string ReachedType
        {
            get { return _reachedType; }
            set
            {
                if (_reachedType != value)
                {
                    _reachedType = value;
                    OnPropertyChanged(nameof(ReachedType));
                    // OnlyReadReachedType is computed from this string, so it is announced
                    // alongside.
                    OnPropertyChanged(nameof(OnlyReadReachedType));
                }
            }
        }

        public AliIssueReachedType OnlyReadReachedType
        {
            get
            {
                // Same exact, case-sensitive mapping as OnlyReadSolutionType;
                // seller_reponse_timeout must match as spelled, and anything unmatched, including
                // null, gives none.
                switch (ReachedType)
                {
                    case "negotiation_consensus":
                        return AliIssueReachedType.negotiation_consensus;
                    case "platform_arbitrate":
                        return AliIssueReachedType.platform_arbitrate;
                    case "seller_reponse_timeout":
                        return AliIssueReachedType.seller_reponse_timeout;
                    default:
                        return AliIssueReachedType.none;
                }
            }
        }
		/// <summary>
		/// 买家接受/确认时间
		/// </summary>
		public DateTime? BuyerAcceptTime
        {
            get { return _buyerAcceptTime; }
            set
            {
                // Both accept times and ReachedTime are stored independently of Status; nothing
                // here keeps them consistent with the stage string.
                if (_buyerAcceptTime != value)
                {
                    _buyerAcceptTime = value;
                    OnPropertyChanged(nameof(BuyerAcceptTime));
                }
            }
        }
		/// <summary>
		/// ;卖家接受/确认时间
		/// </summary>
		public DateTime? SellerAcceptTime
        {
            get { return _sellerAcceptTime; }
            set
            {
                if (_sellerAcceptTime != value)
                {
                    _sellerAcceptTime = value;
                    OnPropertyChanged(nameof(SellerAcceptTime));
                }
            }
        }
		/// <summary>
		/// 物流费用
		/// </summary>
		public long LogisticsFeeAmount
        {
            get { return _logisticsFeeAmount; }
            set
            {
                // Integer amount stored as received alongside a separate currency string; the two
                // are not checked against each other.
                if (_logisticsFeeAmount != value)
                {
                    _logisticsFeeAmount = value;
                    OnPropertyChanged(nameof(LogisticsFeeAmount));
                }
            }
        }
		/// <summary>
		/// 币种
		/// </summary>
		public string LogisticsFeeAmountCurrency
        {
            get { return _logisticsFeeAmountCurrency; }
            set
            {
                if (_logisticsFeeAmountCurrency != value)
                {
                    _logisticsFeeAmountCurrency = value;
                    OnPropertyChanged(nameof(LogisticsFeeAmountCurrency));
                }
            }
        }

        /// <summary>
        /// The Status setter announces this name as spelled, so renaming the property must change
        /// both places.
        /// </summary>
        public AliIssueDetailStatus AliIssueDetatilStatus
        {
            get
            {
                // Maps each of the eight stage strings to its enum member by exact, case-sensitive
                // match; null or an unlisted value, e.g. Reached, gives None, and reach_cancle
                // must be spelled as shown.
                switch (Status)
                {
                    case "buyer_refused":
                        return AliIssueDetailStatus.buyer_refused;
                        case "perform":
                        return AliIssueDetailStatus.perform;
                        case "reached":
                        return AliIssueDetailStatus.reached;
                        case "reach_cancle":
                        return AliIssueDetailStatus.reach_cancle;
                        case "seller_accept_and_buyer_refused":
                        return AliIssueDetailStatus.seller_accept_and_buyer_refused;
                        case "wait_buyer_accept":
                        return AliIssueDetailStatus.wait_buyer_accept;
                        case "wait_buyer_and_seller_accept":
                        return AliIssueDetailStatus.wait_buyer_and_seller_accept;
                        case "wait_seller_accept":
                        return AliIssueDetailStatus.wait_seller_accept;
                    default:
                        return AliIssueDetailStatus.None;
                }
            }
        }

        /// <summary>
        /// Handlers run synchronously inside the setter; with no subscribers the ?. call does
        /// nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
