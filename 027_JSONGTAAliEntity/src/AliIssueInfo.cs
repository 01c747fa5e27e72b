/*
 * Holds one order dispute for a given shop and raises PropertyChanged from change-checking setters
 * so listeners can react. Besides the raw values it keeps a derived local status: the setters for
 * IssueStatus, AfterSaleWarranty, BuyerReturnLogisticsLpNo and SellerSolutionList each rerun the
 * static SetIssueLocalStatus on the whole object and assign the result to IssueLocalStatus. That
 * setter in turn announces IssueExpiredDate, because the expiry is computed from the local status
 * and GmtCreate. The history and solution arrays hold AliIssueProcessInfo and AliIssueProcessDTO
 * objects, each of which keeps a reference back to this issue.
 */
using System;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System.ComponentModel;
using System.Linq;


namespace JSON.GTA.Ali.Entity
{
	/// <summary>
	/// 速卖通订单纠纷信息
	/// </summary>
	public class AliIssueInfo : INotifyPropertyChanged
	{
		/// <summary>
		/// Backing fields; each property setter compares against its field and raises
		/// PropertyChanged only when the value actually changes, so assigning an equal value again
		/// is silent.
		/// </summary>
		private AliIssueStatusEnum _issueStatus;
		private bool _afterSaleWarranty;
		private string _buyerReturnLogisticsCompany;
		private string _buyerReturnLogisticsLpNo;
		/// <summary>
		/// Starts at the enum's zero value and is recomputed only when one of the four triggering
		/// setters changes its value; changes to any other property leave it as it was.
		/// </summary>
		private AliIssueLocalStatusEnum _issueLocalStatus;
		private DateTime _gmtCreate;
		private DateTime? _issueExpiredDate;
		private DateTime _gmtModified;
		private double _limitRefundAmount;
		private double _actualRefundAmount;
		private int _limitRefundAmountCent;
		private double? _returnAmount;
		private string _limitRefundAmountCurrencyCode;
		private double _limitRefundLocalAmount;
		private string _buyerName;
		private string _buyerID;
		private string _country;
		private string _countryName;
		private string _receiptCountry;
		private long _productID;
		private string _productName;
		private string _productImageURI;
		private string _productURI;
		private double _productAmount;
		private int _productQuantity;
		private string _skuCode;
		private string _skuProperties;
		private string _jalbeLixlerOperator;
		private string _productUnit;
		private int _lotNum;
		/// <summary>
		/// Arrays are compared by reference in their setters, so editing elements in place raises
		/// no notification and, for SellerSolutionList, does not recompute the local status; assign
		/// a new array to get either.
		/// </summary>
		private AliIssueProcessInfo[] _issueProessInfos;
		private AliIssueProcessDTO[] _buyerSolutionList;
		private AliIssueProcessDTO[] _sellerSolutionList;
		private AliIssueProcessDTO[] _platformSolutionList;
		private string _reasonChinese;
		private string _reasonEnglish;
		private string _buyerPhone;
		private string _buyerMobile;
		private string _trackNumber;
		private string _logisticsType;
		private DateTime _sendGoodsTime;
		private DateTime? _expiredDate;
		private MarkCollection _marks;
		private string _localRemake;

		/// <summary>
		/// A null shop throws ArgumentNullException; because CurrentShop is get-only and set only
		/// here, ShopName can read CurrentShop.Nickname without its own null check.
		/// </summary>
		public AliIssueInfo(OnlineShop currentShop)
		{
			if (currentShop == null)
				throw new ArgumentNullException(nameof(currentShop));
			CurrentShop = currentShop;
		}
		/// <summary>
		/// 纠纷ID
		/// </summary>
		public long IssueID { get; set; }
		/// <summary>
		/// 店铺实体
		/// </summary>
		public OnlineShop CurrentShop { get; }
		/// <summary>
		/// 店铺名称
		/// </summary>
		public string ShopName => CurrentShop.Nickname;
		/// <summary>
		/// 订单ID
		/// </summary>
		public long OrderID { get; set; }
		/// <summary>
		/// 子订单ID
		/// </summary>
		public long ChildOrderID { get; set; }
		/// <summary>
		/// 纠纷状态
		/// </summary>
		public AliIssueStatusEnum IssueStatus
		{
			get { return _issueStatus; }
			set
			{
				if (_issueStatus != value)
				{
					_issueStatus = value;
					OnPropertyChanged(nameof(IssueStatus));
					// Runs after the new status is stored and announced, since SetIssueLocalStatus
					// reads IssueStatus back from this object; if the result differs, the
					// IssueLocalStatus setter raises its own change plus IssueExpiredDate.
					IssueLocalStatus = SetIssueLocalStatus(this);
				}
			}
		}

		/// <summary>
		/// 售后保修
		/// </summary>
		public bool AfterSaleWarranty
		{
			get { return _afterSaleWarranty; }
			set
			{
				if (_afterSaleWarranty != value)
				{
					_afterSaleWarranty = value;
					OnPropertyChanged(nameof(AfterSaleWarranty));
					// Warranty only affects the result while IssueStatus is PROCESSING and no
					// return tracking number is set, but the recompute runs on every change.
					IssueLocalStatus = SetIssueLocalStatus(this);
				}
			}
		}
		/// <summary>
		/// 买家退货物流公司名称 如果无退货则为空
		/// </summary>
		public string BuyerReturnLogisticsCompany
		{
			get { return _buyerReturnLogisticsCompany; }
			set
			{
				if (_buyerReturnLogisticsCompany != value)
				{
					// Unlike the tracking number, the company name does not feed into the local
					// status.
					_buyerReturnLogisticsCompany = value;
					OnPropertyChanged(nameof(BuyerReturnLogisticsCompany));
				}
			}
		}
		/// <summary>
		/// 买家退货物流单号 如果无退货则为空
		/// </summary>
		public string BuyerReturnLogisticsLpNo
		{
			get { return _buyerReturnLogisticsLpNo; }
			set
			{
				if (_buyerReturnLogisticsLpNo != value)
				{
					_buyerReturnLogisticsLpNo = value;
					OnPropertyChanged(nameof(BuyerReturnLogisticsLpNo));
					// A non-blank tracking number moves a PROCESSING issue to
					// WAIT_SELLER_RECEIVE_GOODS; null, empty or whitespace-only values count as no
					// tracking number.
					IssueLocalStatus = SetIssueLocalStatus(this);
				}
			}
		}
		/// <summary>
		/// 纠纷状态(本地)
		/// </summary>
		public AliIssueLocalStatusEnum IssueLocalStatus
		{
			get { return _issueLocalStatus; }
			set
			{
				if (_issueLocalStatus != value)
				{
					_issueLocalStatus = value;
					OnPropertyChanged(nameof(IssueLocalStatus));
					// IssueExpiredDate is computed from this status, so listeners are told to
					// reread it whenever the status changes.
					OnPropertyChanged(nameof(IssueExpiredDate));
				}
			}
		}
		/// <summary>
		/// 纠纷创建时间
		/// </summary>
		public DateTime GmtCreate
		{
			get { return _gmtCreate; }
			set
			{
				if (_gmtCreate != value)
				{
					_gmtCreate = value;
					OnPropertyChanged(nameof(GmtCreate));
					// Also announces IssueExpiredDate because the computed expiry is GmtCreate
					// plus five days.
					OnPropertyChanged(nameof(IssueExpiredDate));
				}
			}
		}
		/// <summary>
		/// 纠纷过期时间
		/// </summary>
		public DateTime? IssueExpiredDate
		{
			// Computed on every read from IssueLocalStatus and GmtCreate: only
			// WAIT_SELLER_CONFIRM_REFUND yields a date, e.g. a GmtCreate of day D at 10:00 gives
			// day D+5 at 10:00, then passed through UsTimeToCnTimeConverter; every other local
			// status yields null.
			get
			{
				//2018-3-11  速卖通改变了算法，如果不主动处理sanbox会在到期5天后强制全额退款 老算法无效了
				if (IssueLocalStatus == AliIssueLocalStatusEnum.WAIT_SELLER_CONFIRM_REFUND)
					return (GmtCreate.AddDays(5)).UsTimeToCnTimeConverter();
				else
					return null;
			}
			set
			{
				if (_issueExpiredDate != value)
				{
					_issueExpiredDate = value;
					OnPropertyChanged(nameof(IssueExpiredDate));
				}
			}
		}

		/// <summary>
		/// 纠纷修改时间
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
		/// 当前最大退款金额
		/// </summary>
		public double LimitRefundAmount
		{
			// Money values are stored as received: the setters do no rounding, currency conversion
			// or range checks, and the exact double comparison treats any tiny difference as a
			// change.
			get { return _limitRefundAmount; }
			set
			{
				if (_limitRefundAmount != value)
				{
					_limitRefundAmount = value;
					OnPropertyChanged(nameof(LimitRefundAmount));
				}
			}
		}
		/// <summary>
		/// 点击同意退款后，小于等于此值的金额才能达成协议
		/// </summary>
		public double ActualRefundAmount
		{
			get { return _actualRefundAmount; }
			set
			{
				if (_actualRefundAmount != value)
				{
					_actualRefundAmount = value;
					OnPropertyChanged(nameof(ActualRefundAmount));
				}
			}

		}

		/// <summary>
		/// Integer counterpart of the refund limit; nothing in this class keeps it in step with
		/// LimitRefundAmount.
		/// </summary>
		public int LimitRefundAmountCent
		{
			get { return _limitRefundAmountCent; }
			set
			{
				if (_limitRefundAmountCent != value)
				{
					_limitRefundAmountCent = value;
					OnPropertyChanged(nameof(LimitRefundAmountCent));
				}
			}
		}

		/// <summary>
		/// Nullable; null and a number compare as different, so switching between them always
		/// notifies.
		/// </summary>
		public double? ReturnAmount
		{
			get { return _returnAmount; }
			set
			{
				if (_returnAmount != value)
				{
					_returnAmount = value;
					OnPropertyChanged(nameof(ReturnAmount));
				}
			}
		}

		public string LimitRefundAmountCurrencyCode
		{
			get { return _limitRefundAmountCurrencyCode; }
			set
			{
				if (_limitRefundAmountCurrencyCode != value)
				{
					_limitRefundAmountCurrencyCode = value;
					OnPropertyChanged(nameof(LimitRefundAmountCurrencyCode));
				}
			}
		}
		/// <summary>
		/// 最大退款金额（USD）
		/// </summary>
		public double LimitRefundLocalAmount
		{
			get { return _limitRefundLocalAmount; }
			set
			{
				if (_limitRefundLocalAmount != value)
				{
					_limitRefundLocalAmount = value;
					OnPropertyChanged(nameof(LimitRefundLocalAmount));
				}
			}
		}
		/// <summary>
		/// 买家姓名
		/// </summary>
		public string BuyerName
		{
			get { return _buyerName; }
			set
			{
				if (_buyerName != value)
				{
					_buyerName = value;
					OnPropertyChanged(nameof(BuyerName));
				}
			}
		}
		/// <summary>
		/// 买家编码
		/// </summary>
		public string BuyerID
		{
			get { return _buyerID; }
			set
			{
				if (_buyerID != value)
				{
					_buyerID = value;
					OnPropertyChanged(nameof(BuyerID));
				}
			}
		}
		/// <summary>
		/// 国家代码
		/// </summary>
		public string Country
		{
			get { return _country; }
			set
			{
				if (_country != value)
				{
					_country = value;
					OnPropertyChanged(nameof(Country));
				}
			}
		}
		/// <summary>
		/// 国家名称
		/// </summary>
		public string CountryName
		{
			get { return _countryName; }
			set
			{
				if (_countryName != value)
				{
					_countryName = value;
					OnPropertyChanged(nameof(CountryName));
				}
			}
		}
		/// <summary>
		/// 收件国代码
		/// </summary>
		public string ReceiptCountry
		{
			get { return _receiptCountry; }
			set
			{
				if (_receiptCountry != value)
				{
					_receiptCountry = value;
					OnPropertyChanged(nameof(ReceiptCountry));
				}
			}
		}
		/// <summary>
		/// 产品ID
		/// </summary>
		public long ProductID
		{
			get { return _productID; }
			set
			{
				if (_productID != value)
				{
					_productID = value;
					OnPropertyChanged(nameof(ProductID));
				}
			}
		}
		/// <summary>
		/// 产品名称
		/// </summary>
		public string ProductName
		{
			get { return _productName; }
			set
			{
				if (_productName != value)
				{
					_productName = value;
					OnPropertyChanged(nameof(ProductName));
				}
			}
		}
		/// <summary>
		/// 产品图片URI
		/// </summary>
		public string ProductImageURI
		{
			get { return _productImageURI; }
			set
			{
				if (_productImageURI != value)
				{
					_productImageURI = value;
					OnPropertyChanged(nameof(ProductImageURI));
				}
			}
		}
		/// <summary>
		/// 产品URI
		/// </summary>
		public string ProductURI
		{
			get { return _productURI; }
			set
			{
				if (_productURI != value)
				{
					_productURI = value;
					OnPropertyChanged(nameof(ProductURI));
				}
			}
		}
		/// <summary>
		/// 产品金额
		/// </summary>
		public double ProductAmount
		{
			get { return _productAmount; }
			set
			{
				if (_productAmount != value)
				{
					_productAmount = value;
					OnPropertyChanged(nameof(ProductAmount));
				}
			}
		}
		/// <summary>
		/// 产品数量
		/// </summary>
		public int ProductQuantity
		{
			get { return _productQuantity; }
			set
			{
				if (_productQuantity != value)
				{
					_productQuantity = value;
					OnPropertyChanged(nameof(ProductQuantity));
				}
			}
		}
		/// <summary>
		/// SKU代码
		/// </summary>
		public string SkuCode
		{
			get { return _skuCode; }
			set
			{
				if (_skuCode != value)
				{
					_skuCode = value;
					OnPropertyChanged(nameof(SkuCode));
				}
			}
		}
		/// <summary>
		/// SKU属性
		/// </summary>
		public string SkuProperties
		{
			get { return _skuProperties; }
			set
			{
				if (_skuProperties != value)
				{
					_skuProperties = value;
					OnPropertyChanged(nameof(SkuProperties));
				}
			}
		}
		/// <summary>
		/// 产品SKU（SPU）
		/// </summary>
		public string JalbeLixlerOperator
		{
			get { return _jalbeLixlerOperator; }
			set
			{
				if (_jalbeLixlerOperator != value)
				{
					_jalbeLixlerOperator = value;
					OnPropertyChanged(nameof(JalbeLixlerOperator));
				}
			}
		}
		/// <summary>
		/// 产品单位
		/// </summary>
		public string ProductUnit
		{
			get { return _productUnit; }
			set
			{
				if (_productUnit != value)
				{
					_productUnit = value;
					OnPropertyChanged(nameof(ProductUnit));
				}
			}
		}
		/// <summary>
		/// 批量数值
		/// </summary>
		public int LotNum
		{
			get { return _lotNum; }
			set
			{
				if (_lotNum != value)
				{
					_lotNum = value;
					OnPropertyChanged(nameof(LotNum));
				}
			}
		}

		/// <summary>
		/// 纠纷操作历史列表
		/// </summary>
		public AliIssueProcessInfo[] IssueProcessInfos
		{
			get { return _issueProessInfos; }
			set
			{
				if (_issueProessInfos != value)
				{
					_issueProessInfos = value;
					OnPropertyChanged(nameof(IssueProcessInfos));
				}
			}
		}
		/// <summary>
		/// 买方解决方案
		/// </summary>
		public AliIssueProcessDTO[] BuyerSolutionList
		{
			get { return _buyerSolutionList; }
			set
			{
				if (_buyerSolutionList != value)
				{
					_buyerSolutionList = value;
					OnPropertyChanged(nameof(BuyerSolutionList));
				}
			}
		}
		/// <summary>
		/// 卖方解决方案
		/// </summary>
		public AliIssueProcessDTO[] SellerSolutionList
		{
			get { return _sellerSolutionList; }
			set
			{
				if (_sellerSolutionList != value)
				{
					_sellerSolutionList = value;
					OnPropertyChanged(nameof(SellerSolutionList));
					IssueLocalStatus = SetIssueLocalStatus(this);
				}
			}
		}
		/// <summary>
		/// 平台解决方案
		/// </summary>
		public AliIssueProcessDTO[] PlatformSolutionList
		{
			get { return _platformSolutionList; }
			set
			{
				if (_platformSolutionList != value)
				{
					_platformSolutionList = value;
					OnPropertyChanged(nameof(PlatformSolutionList));
				}
			}
		}
		/// <summary>
		/// 纠纷发起原因
		/// </summary>
		public string ReasonChinese
		{
			get { return _reasonChinese; }
			set
			{
				if (_reasonChinese != value)
				{
					_reasonChinese = value;
					OnPropertyChanged(nameof(ReasonChinese));
				}
			}
		}
		/// <summary>
		/// 纠纷发起原因
		/// </summary>
		public string ReasonEnglish
		{
			get { return _reasonEnglish; }
			set
			{
				if (_reasonEnglish != value)
				{
					_reasonEnglish = value;
					OnPropertyChanged(nameof(ReasonEnglish));
				}
			}
		}
		/// <summary>
		/// 买家电话
		/// </summary>
		public string BuyerPhone
		{
			get { return _buyerPhone; }
			set
			{
				if (_buyerPhone != value)
				{
					_buyerPhone = value;
					OnPropertyChanged(nameof(BuyerPhone));
				}
			}
		}
		/// <summary>
		/// 买家手机
		/// </summary>
		public string BuyerMobile
		{
			get { return _buyerMobile; }
			set
			{
				if (_buyerMobile != value)
				{
					_buyerMobile = value;
					OnPropertyChanged(nameof(BuyerMobile));
				}
			}
		}
		/// <summary>
		/// 物流单号
		/// </summary>
		public string TrackNumber
		{
			get { return _trackNumber; }
			set
			{
				if (_trackNumber != value)
				{
					_trackNumber = value;
					OnPropertyChanged(nameof(TrackNumber));
				}
			}
		}

		public string LogisticsType
		{
			get { return _logisticsType; }
			set
			{
				if (_logisticsType != value)
				{
					_logisticsType = value;
					OnPropertyChanged(nameof(LogisticsType));
				}
			}
		}
		/// <summary>
		/// 发货时间
		/// </summary>
		public DateTime? SendGoodsTime
		{
			get { return _sendGoodsTime; }
			set
			{
				// The stored DateTime never equals a null value, so assigning null notifies on
				// every assignment.
				if (_sendGoodsTime != value)
				{
					// Null is stored as default(DateTime), so after assigning null the getter
					// returns DateTime.MinValue rather than null.
					if (value != null)
						_sendGoodsTime = value.Value;
					else
						_sendGoodsTime = default(DateTime);
					OnPropertyChanged(nameof(SendGoodsTime));
				}
			}
		}

		/// <summary>
		/// Stored as given and independent of IssueExpiredDate, which is computed separately.
		/// </summary>
		public DateTime? ExpiredDate
		{
			get { return _expiredDate; }
			set
			{
				if (_expiredDate != value)
				{
					_expiredDate = value;
					OnPropertyChanged(nameof(ExpiredDate));
				}
			}
		}

		/// <summary>
		/// Compared by reference, so changes inside the same MarkCollection raise nothing here.
		/// </summary>
		public MarkCollection Marks
		{
			get { return _marks; }
			set
			{
				if (_marks != value)
				{
					_marks = value;
					OnPropertyChanged(nameof(Marks));
				}
			}
		}
		/// <summary>
		/// 客服备注
		/// </summary>
		public string LocalRemake
		{
			get { return _localRemake; }
			set
			{
				if (_localRemake != value)
				{
					_localRemake = value;
					OnPropertyChanged(nameof(LocalRemake));
				}
			}
		}

		/// <summary>
		/// Maps the platform status plus local facts to the local status. The three PROCESSING
		/// checks run in order and the first match wins: a return tracking number beats warranty,
		/// which beats an absent seller solution. Example: PROCESSING with tracking number LP1 and
		/// warranty true gives WAIT_SELLER_RECEIVE_GOODS; PROCESSING with no tracking number, no
		/// warranty and a null or empty SellerSolutionList gives WAIT_SELLER_CONFIRM_REFUND;
		/// PROCESSING with one seller solution falls through to the switch and stays PROCESSING. A
		/// null argument throws NullReferenceException.
		/// </summary>
		public static AliIssueLocalStatusEnum SetIssueLocalStatus(AliIssueInfo issueInfo)
		{
			if (issueInfo.IssueStatus == AliIssueStatusEnum.PROCESSING && !string.IsNullOrWhiteSpace(issueInfo.BuyerReturnLogisticsLpNo))
				return AliIssueLocalStatusEnum.WAIT_SELLER_RECEIVE_GOODS;
			if (issueInfo.IssueStatus == AliIssueStatusEnum.PROCESSING && issueInfo.AfterSaleWarranty)
				return AliIssueLocalStatusEnum.AFTER_SALE_WARRANTY;
			// The ?. and ?? false together treat both a null array and an empty array as no seller
			// solution.
			if (issueInfo.IssueStatus == AliIssueStatusEnum.PROCESSING &&
			     !(issueInfo.SellerSolutionList?.Any() ?? false))
				return AliIssueLocalStatusEnum.WAIT_SELLER_CONFIRM_REFUND;

			// Other platform statuses map to the local member of the same name; any status not
			// listed becomes OTHERISSUESTATUS.
			switch (issueInfo.IssueStatus)
			{
				case AliIssueStatusEnum.WAIT_SELLER_CONFIRM_REFUND:
					return AliIssueLocalStatusEnum.WAIT_SELLER_CONFIRM_REFUND;
				case AliIssueStatusEnum.WAIT_SELLER_RECEIVE_GOODS:
					return AliIssueLocalStatusEnum.WAIT_SELLER_RECEIVE_GOODS;
				case AliIssueStatusEnum.CANCELED_ISSUE:
					return AliIssueLocalStatusEnum.CANCELED_ISSUE;
				case AliIssueStatusEnum.PROCESSING:
					return AliIssueLocalStatusEnum.PROCESSING;
				case AliIssueStatusEnum.FINISH:
					return AliIssueLocalStatusEnum.FINISH;
				default:
					return AliIssueLocalStatusEnum.OTHERISSUESTATUS;
			}
		}

        /// <summary>
        /// With no subscribers the ?. call does nothing; handlers run synchronously inside the
        /// setter that changed the value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
