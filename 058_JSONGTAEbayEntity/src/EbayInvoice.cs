/*
 * Builds an invoice view-model from one or more eBay orders, rolling their figures, items,
 * payments and packages into one object that raises PropertyChanged for data binding. Assigning
 * ContainOrders drives everything: it picks single-order or multi-order aggregation, pushes the
 * results through UpdateStatisticsFromOrders into the notifying properties, and then recomputes
 * PaymentStatusDetails. The order constructor adds a tax mark, splits or reuses each item's
 * package, and assigns ContainPackage. It then derives ShippingStatus and LogisticsState from
 * those packages and finally picks LocalStatus. Each setter compares before storing, so events
 * fire only on a real change, and array properties compare by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
namespace JSON.GTA.Ebay.Entity
{
	/// <summary>
	/// Two kinds of state live side by side: figures derived from ContainOrders and ContainPackage,
	/// and local fields such as LocalRemark and Marks that only callers set.
	/// </summary>
	public class EbayInvoice : INotifyPropertyChanged
	{
		private long _seqID;
		private EbayOrderLoaclStatusCode _localStatus;
		private EbayOrder[] _containOrders;
		private int _productQuantity;
		private int _sellingManagerSalesRecordNumber;
		private EbayPackage[] _containPackage;
		private double _weight;
		private EbayPaymentStatusCodeType _paymentStatus;
		private string _localRemark;
		private MarkCollection _marks;
		private DateTime _updateTime;
		private int _orderNumber;
		private int _packageNumber;
		private int _itemNumber;
		private EbayItem[] _items;
		private EbayPayPalTransactionDetails[] _payPalDetails;
		private EbayCompleteStatusCodeType _checkOutStatus;
		private DateTime? _createTime;
		private string _currency;
		private DateTime? _lastTimeModified;
		private EbayOrderStatusCodeType _orderStatus;
		private DateTime? _paidTime;
		private DateTime? _shippingTime;
		private double _total;
		private double _shipCost;
		private double _subTotal;
		private string _buyerCheckoutMessage;
		private EbayPackageUploadStatus _shippingStatus;
		private LogisticsState logisticsState;
		private LocalPaymentStatus _PaymentStatusDetails;
		/// <summary>
		/// NonSerialized keeps subscribers out of any serialized form of the invoice; this is why
		/// the event below uses explicit add/remove over this field.
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;
		public long SeqID
		{
			get
			{
				return this._seqID;
			}
			set
			{
				if (this._seqID != value)
				{
					this._seqID = value;
					this.OnPropertyChanged("SeqID");
				}
			}
		}

		/// <summary>
		/// Created empty by the parameterless constructor and later filled in place by
		/// EbayAddress.Clone, so the instance is owned by this invoice.
		/// </summary>
		public EbayAddress Address
		{
			get;
			private set;
		}

		public EbayOrderLoaclStatusCode LocalStatus
		{
			get
			{
				return this._localStatus;
			}
			set
			{
				if (this._localStatus != value)
				{
					this._localStatus = value;
					this.OnPropertyChanged("LocalStatus");
				}
			}
		}

		/// <summary>
		/// Setting this recomputes every order-derived statistic and the payment summary; assigning
		/// the same array instance again does nothing, so callers who change the array's contents
		/// must assign a new array.
		/// </summary>
		public EbayOrder[] ContainOrders
		{
			get
			{
				return this._containOrders;
			}
			set
			{
				if (this._containOrders != value)
				{
					this._containOrders = value;
					if (value != null)
					{
						// A single order passes its own values and arrays straight through, with
						// no summing or copying.
						if (this._containOrders.Count<EbayOrder>() == 1)
						{
							this.UpdateStatisticsFromOrders(this._containOrders.Count<EbayOrder>(), this._containOrders[0].SellingManagerSalesRecordNumber, this._containOrders[0].ItemArray.Count<EbayItem>(), this._containOrders[0].PayPalDetails, this._containOrders[0].ItemArray, this._containOrders[0].CheckoutStatus, this._containOrders[0].PaymentStatus, this._containOrders[0].CreatedTime, this._containOrders[0].Address.Currency, this._containOrders[0].LastTimeModified, this._containOrders[0].OrderStatus, this._containOrders[0].PaidTime, this._containOrders[0].ShippedTime, this._containOrders[0].Total, this._containOrders[0].ShippingServiceCost, this._containOrders[0].Subtotal, this._containOrders[0].BuyerCheckoutMessage, EbayInvoice.GetContainProductQuantity(this._containOrders));
						}
						else
						{
							// Total item lines across all orders, e.g. orders with 2 and 3 items
							// give 5; also used as list capacity in GetContainProducts.
							int itemNumber = this._containOrders.Sum((EbayOrder p) => p.ItemArray.Length);
							// Orders with null PayPalDetails are filtered out so the Sum below
							// does not touch a null array.
							EbayOrder[] source = (from p in this._containOrders
							where p.PayPalDetails != null
							select p).ToArray<EbayOrder>();
							int paypalNumber = 0;
							if (source != null && source.Length > 0)
							{
								paypalNumber = source.Sum((EbayOrder p) => p.PayPalDetails.Length);
							}
							// Mixed rule for several orders: the record number, statuses, dates,
							// currency and message take the smallest value by the default
							// comparer, while Total, ShippingServiceCost and Subtotal are summed;
							// e.g. totals 10.5 and 4.5 give 15.0.
							this.UpdateStatisticsFromOrders(this._containOrders.Count<EbayOrder>(), this._containOrders.Min((EbayOrder o) => o.SellingManagerSalesRecordNumber), itemNumber, EbayInvoice.GetContainPayment(this._containOrders, paypalNumber), EbayInvoice.GetContainProducts(this._containOrders, itemNumber), _containOrders.Min((EbayOrder o) => o.CheckoutStatus), _containOrders.Min((EbayOrder o) => o.PaymentStatus), _containOrders.Min((EbayOrder o) => o.CreatedTime), _containOrders.Min((EbayOrder o) => o.Address.Currency), _containOrders.Min((EbayOrder o) => o.LastTimeModified), _containOrders.Min((EbayOrder o) => o.OrderStatus), _containOrders.Min((EbayOrder o) => o.PaidTime), _containOrders.Min((EbayOrder o) => o.ShippedTime), _containOrders.Sum((EbayOrder o) => o.Total), _containOrders.Sum((EbayOrder o) => o.ShippingServiceCost), _containOrders.Sum((EbayOrder o) => o.Subtotal), _containOrders.Min((EbayOrder o) => o.BuyerCheckoutMessage), EbayInvoice.GetContainProductQuantity(this._containOrders));
						}
					}
					else
					{
						// A null order array resets counts, money and dates to zero or null, puts
						// placeholder enum values in the status fields, and passes 1 as product
						// quantity.
						this.UpdateStatisticsFromOrders(0, 0, 0, null, null, EbayCompleteStatusCodeType.CustomCode, EbayPaymentStatusCodeType.BuyerFailedPaymentReportedBySeller, null, null, null, EbayOrderStatusCodeType.CustomCode, null, null, 0.0, 0.0, 0.0, null, 1);
					}
					this.OnPropertyChanged("ContainOrders");
					// Runs after the change notice so the payment summary always reflects the
					// newly assigned orders.
					this.RefreshPaymentStatus();
				}
			}
		}

		/// <summary>
		/// Sums QuantityPurchased over every item of every order, unlike ItemNumber which counts
		/// lines; e.g. quantities 1,2 and 1,1,4 give 9 against 5 lines.
		/// </summary>
		private static int GetContainProductQuantity(EbayOrder[] orders)
		{
			int number = 0;
			foreach (EbayOrder order in orders)
			{
				number += order.ItemArray.Sum((EbayItem i) => i.QuantityPurchased);
			}
			return number;
		}

		/// <summary>
		/// Flattens all orders' items into one array in order sequence; number only presizes the
		/// list.
		/// </summary>
		private static EbayItem[] GetContainProducts(EbayOrder[] orders, int number)
		{
			var list = new List<EbayItem>(number);
			foreach (EbayOrder order in orders)
			{
				list.AddRange(order.ItemArray);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Returns null, not an empty array, when there are no PayPal records, matching what a
		/// single order with null details would pass.
		/// </summary>
		private static EbayPayPalTransactionDetails[] GetContainPayment(EbayOrder[] orders, int number)
		{
			if (number > 0)
			{
				var list = new List<EbayPayPalTransactionDetails>(number);
				foreach (EbayOrder order in orders)
				{
					if (order.PayPalDetails != null && order.PayPalDetails.Any())
					{
						list.AddRange(order.PayPalDetails);
					}
				}
				return list.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Each assignment goes through its property setter, so one call raises a PropertyChanged
		/// only for the values that actually differ. Public, so callers can overwrite the
		/// statistics without changing ContainOrders.
		/// </summary>
		public void UpdateStatisticsFromOrders(int orderNumber, int sellingManagerSalesRecordNumber, int itemNumber, EbayPayPalTransactionDetails[] payPalDetails, EbayItem[] items, EbayCompleteStatusCodeType checkOutStatus, EbayPaymentStatusCodeType paymentStatus, DateTime? createTiem, string currency, DateTime? lastTimeModified, EbayOrderStatusCodeType orderStatus, DateTime? paidTime, DateTime? shippedTime, double total, double shipCost, double subtotal, string buyerCheckoutMessage, int productQuantity)
		{
			this.OrderNumber = orderNumber;
			this.SellingManagerSalesRecordNumber = sellingManagerSalesRecordNumber;
			this.ItemNumber = itemNumber;
			this.ProductQuantity = productQuantity;
			this.PayPalDetails = payPalDetails;
			this.Items = items;
			this.CheckOutStatus = checkOutStatus;
			this.PaymentStatus = paymentStatus;
			this.CreateTime = createTiem;
			this.Currency = currency;
			this.LastTimeModified = lastTimeModified;
			this.OrderStatus = orderStatus;
			this.PaidTime = paidTime;
			this.ShippingTime = shippedTime;
			this.Total = total;
			this.ShipCost = shipCost;
			this.Subtotal = subtotal;
			this.BuyerCheckoutMessage = buyerCheckoutMessage;
		}

		/// <summary>
		/// Total purchased units across all orders.
		/// </summary>
		public int ProductQuantity
		{
			get
			{
				return this._productQuantity;
			}
			set
			{
				if (this._productQuantity != value)
				{
					this._productQuantity = value;
					this.OnPropertyChanged("ProductQuantity");
				}
			}
		}

		public int SellingManagerSalesRecordNumber
		{
			get
			{
				return this._sellingManagerSalesRecordNumber;
			}
			set
			{
				if (this._sellingManagerSalesRecordNumber != value)
				{
					this._sellingManagerSalesRecordNumber = value;
					this.OnPropertyChanged("SellingManagerSalesRecordNumber");
				}
			}
		}
		/// <summary>
		/// Gives every invoice a non-null Address before any other constructor copies into it.
		/// </summary>
		public EbayInvoice()
		{
			this.Address = new EbayAddress();
		}
		/// <summary>
		/// Uses the order's own address and maps its eBay status to a local one via GetLoaclStatus.
		/// </summary>
		public EbayInvoice(EbayOrder order) : this(order, order.Address, EbayInvoice.GetLoaclStatus(order.OrderStatus))
		{
		}
		/// <summary>
		/// invoice, when given, supplies the ShippingType copied from its first package, so it must
		/// have at least one package.
		/// </summary>
		public EbayInvoice(EbayOrder order, EbayAddress address, EbayOrderLoaclStatusCode status, EbayInvoice invoice = null) : this()
		{
			// Copies into the invoice's own Address instead of sharing the caller's instance.
			EbayAddress.Clone(address, this.Address);
			// Assigning through the property runs the single-order statistics and the payment
			// refresh before packages are built.
			this.ContainOrders = new EbayOrder[]
			{
				order
			};
			MemberMark m = null;
			// The null-conditional makes a null tax reference compare unequal and fall to the else
			// branch; ToUpper makes the match case-insensitive.
			if (order.EBayTaxReferenceValueName?.ToUpper() == "IOSS")
			{
				m = MarkBLL.Instance.Items.FirstOrDefault((MemberMark o) => o.SeqId == 268362);
			}
			else
			{
				m = MarkBLL.Instance.Items.FirstOrDefault((MemberMark o) => o.SeqId == 268363);
			}
			// No mark is added if the looked-up mark is not in MarkBLL's list.
			if (m != null)
			{
				MarkCollection markCollection = this.Marks;
				// The collection goes by ref so the helper can return a different instance;
				// reassigning through Marks raises the change and recomputes IsException.
				if (MarkCollection.TryAddMark(ref markCollection, m))
				{
					this.Marks = markCollection;
				}
			}
			List<EbayPackage> source = new List<EbayPackage>();
			// Stamped with local time, not UTC.
			this.UpdateTime = DateTime.Now;
			EbayItem[] itemArray = order.ItemArray;
			for (int i = 0; i < itemArray.Length; i++)
			{
				EbayItem item = itemArray[i];
				if (item.Package != null)
				{
					if (source.Count != 0)
					{
						if (source.Select(p => p.PackageId == order.OrderID) != null)
						{
							continue;
						}
					}
					// The split path runs only when a comma appears after the first character; a
					// leading comma or a single tracking number takes the else branch.
					if (item.Package.TrackingNumber != null && item.Package.TrackingNumber.IndexOf(",") > 0)
					{
						var trackNumbers = item.Package.TrackingNumber.Split(new char[]
						{
							','
						});
						// The carrier string is split the same way and read by the same index, so
						// it needs at least as many comma-separated parts as the tracking string.
						var shipMethods = item.Package.ShippingCarrierUsed.Split(new char[]
						{
							','
						});
						for (int i2 = 0; i2 < trackNumbers.Length; i2++)
						{
							EbayPackage ip = new EbayPackage();
							// The first split package keeps the original id and later ones get a
							// suffix; e.g. id P with tracking "A,B" gives P and P_1.
							ip.PackageId = ((i2 > 0) ? (item.Package.PackageId + "_" + i2) : item.Package.PackageId);
							ip.TrackingNumber = trackNumbers[i2];
							ip.ShippingCarrierUsed = shipMethods[i2];
							ip.OwnerInvoice = this;
							source.Add(ip);
						}
						// All of the order's items are linked to source[0] only; the other split
						// packages get no PackageProduct, so RefreshShippingStatus skips them.
						EbayPackageProduct[] array = new EbayPackageProduct[order.ItemArray.Count<EbayItem>()];
						for (int i3 = 0; i3 < array.Length; i3++)
						{
							array[i3] = new EbayPackageProduct(source[0], order.ItemArray[i3]);
						}
						if (invoice != null)
						{
							source[0].ShippingType = invoice.ContainPackage[0].ShippingType;
						}
						source[0].PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(array.ToArray<EbayPackageProduct>());
						// Recomputes the package's own status now that its product list is set,
						// before the invoice rolls it up.
						source[0].RefreshShippingStatus();
					}
					else
					{
						// Without a split, the item's own package object is reused and rebound to
						// this invoice rather than copied.
						EbayPackage package = item.Package;
						EbayPackageProduct[] array2 = new EbayPackageProduct[order.ItemArray.Count<EbayItem>()];
						for (int i4 = 0; i4 < array2.Length; i4++)
						{
							array2[i4] = new EbayPackageProduct(package, order.ItemArray[i4]);
						}
						if (invoice != null)
						{
							package.ShippingType = invoice.ContainPackage[0].ShippingType;
						}
						package.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(array2.ToArray<EbayPackageProduct>());
						package.RefreshShippingStatus();
						package.OwnerInvoice = this;
						source.Add(package);
					}
				}
			}
			// Assigning ContainPackage sets PackageNumber and Weight and refreshes ShippingStatus;
			// HandLogisticsState then reads the same array.
			this.ContainPackage = source.ToArray<EbayPackage>();
			this.RefreshShippingStatus();
			this.HandLogisticsState();
			// Precedence: a shipped time wins outright, then a completed but unpaid order, and
			// only otherwise the status passed in.
			if (order.ShippedTime.HasValue)
			{
				this.LocalStatus = EbayOrderLoaclStatusCode.SendOff;
				return;
			}
			if (order.OrderStatus == EbayOrderStatusCodeType.Completed)
			{
				if (!order.PaidTime.HasValue)
				{
					this.LocalStatus = EbayOrderLoaclStatusCode.WaitPayment;
					return;
				}
			}
			this.LocalStatus = status;
		}
		/// <summary>
		/// Maps eBay order states onto local workflow states; any value not listed falls to Finish.
		/// </summary>
		public static EbayOrderLoaclStatusCode GetLoaclStatus(EbayOrderStatusCodeType status)
		{
			switch (status)
			{
				case EbayOrderStatusCodeType.Active:
					return EbayOrderLoaclStatusCode.Active;
				case EbayOrderStatusCodeType.Inactive:
				case EbayOrderStatusCodeType.Cancelled:
				case EbayOrderStatusCodeType.CancelPending:
				case EbayOrderStatusCodeType.Default:
				case EbayOrderStatusCodeType.Invalid:
					return EbayOrderLoaclStatusCode.Other;
				case EbayOrderStatusCodeType.Completed:
				case EbayOrderStatusCodeType.InProcess:
				case EbayOrderStatusCodeType.Authenticated:
					return EbayOrderLoaclStatusCode.WaitSend;
				case EbayOrderStatusCodeType.Shipped:
					return EbayOrderLoaclStatusCode.SendOff;
				default:
					return EbayOrderLoaclStatusCode.Finish;
			}
		}
		/// <summary>
		/// Only ContainPackage's setter changes this.
		/// </summary>
		public int PackageNumber
		{
			get
			{
				return this._packageNumber;
			}
			private set
			{
				if (this._packageNumber != value)
				{
					this._packageNumber = value;
					this.OnPropertyChanged("PackageNumber");
				}
			}
		}

		/// <summary>
		/// Weight is recomputed only for a non-null array, so assigning null leaves the previous
		/// weight in place while PackageNumber drops to 0.
		/// </summary>
		public EbayPackage[] ContainPackage
		{
			get
			{
				return this._containPackage;
			}
			set
			{
				if (this._containPackage != value)
				{
					this._containPackage = value;
					this.OnPropertyChanged("ContainPackage");
					if (value != null)
					{
						this.PackageNumber = value.Count<EbayPackage>();
						// Packages without a gross weight count as 0; e.g. weights 1.2, null and
						// 0.8 sum to 2.0.
						this.Weight = value.Sum((EbayPackage p) => Convert.ToDouble(p.GrossWeight ?? 0.0));
					}
					else
					{
						this.PackageNumber = 0;
					}
					this.RefreshShippingStatus();
				}
			}
		}
		public double Weight
		{
			get
			{
				return this._weight;
			}
			set
			{
				if (this._weight != value)
				{
					this._weight = value;
					this.OnPropertyChanged("Weight");
				}
			}
		}
		public EbayPaymentStatusCodeType PaymentStatus
		{
			get
			{
				return this._paymentStatus;
			}
			set
			{
				if (this._paymentStatus != value)
				{
					this._paymentStatus = value;
					this.OnPropertyChanged("PaymentStatus");
				}
			}
		}

		public string LocalRemark
		{
			get
			{
				return this._localRemark;
			}
			set
			{
				if (this._localRemark != value)
				{
					this._localRemark = value;
					this.OnPropertyChanged("LocalRemark");
				}
			}
		}

		/// <summary>
		/// IsException is recomputed on every real change of the collection instance, not when its
		/// contents change in place.
		/// </summary>
		public MarkCollection Marks
		{
			get
			{
				return this._marks;
			}
			set
			{
				if (this._marks != value)
				{
					this._marks = value;
					this.OnPropertyChanged("Marks");
					this.IsException = (value != null && this._marks.Contains((MemberMark m) => m.MType == MarkType.Exception));
				}
			}
		}

		/// <summary>
		/// True when any mark has type Exception; it has no change notice of its own.
		/// </summary>
		public bool IsException
		{
			get;
			private set;
		}

		public DateTime UpdateTime
		{
			get
			{
				return this._updateTime;
			}
			set
			{
				if (this._updateTime != value)
				{
					this._updateTime = value;
					this.OnPropertyChanged("UpdateTime");
				}
			}
		}
		public int OrderNumber
		{
			get
			{
				return this._orderNumber;
			}
			set
			{
				if (this._orderNumber != value)
				{
					this._orderNumber = value;
					this.OnPropertyChanged("OrderNumber");
				}
			}
		}

		public int ItemNumber
		{
			get
			{
				return this._itemNumber;
			}
			set
			{
				if (this._itemNumber != value)
				{
					this._itemNumber = value;
					this.OnPropertyChanged("ItemNumber");
				}
			}
		}

		public EbayItem[] Items
		{
			get
			{
				return this._items;
			}
			set
			{
				if (this._items != value)
				{
					this._items = value;
					this.OnPropertyChanged("Items");
				}
			}
		}

		public EbayPayPalTransactionDetails[] PayPalDetails
		{
			get
			{
				return this._payPalDetails;
			}
			set
			{
				if (this._payPalDetails != value)
				{
					this._payPalDetails = value;
					this.OnPropertyChanged("PayPalDetails");
				}
			}
		}

		public EbayCompleteStatusCodeType CheckOutStatus
		{
			get
			{
				return this._checkOutStatus;
			}
			set
			{
				if (this._checkOutStatus != value)
				{
					this._checkOutStatus = value;
					this.OnPropertyChanged("CheckOutStatus");
				}
			}
		}

		public DateTime? CreateTime
		{
			get
			{
				return this._createTime;
			}
			set
			{
				if (this._createTime != value)
				{
					this._createTime = value;
					this.OnPropertyChanged("CreateTime");
				}
			}
		}

		public string Currency
		{
			get
			{
				return this._currency;
			}
			set
			{
				if (this._currency != value)
				{
					this._currency = value;
					this.OnPropertyChanged("Currency");
				}
			}
		}

		public DateTime? LastTimeModified
		{
			get
			{
				return this._lastTimeModified;
			}
			set
			{
				if (this._lastTimeModified != value)
				{
					this._lastTimeModified = value;
					this.OnPropertyChanged("LastTimeModified");
				}
			}
		}

		public EbayOrderStatusCodeType OrderStatus
		{
			get
			{
				return this._orderStatus;
			}
			set
			{
				if (this._orderStatus != value)
				{
					this._orderStatus = value;
					this.OnPropertyChanged("OrderStatus");
				}
			}
		}

		public DateTime? PaidTime
		{
			get
			{
				return this._paidTime;
			}
			set
			{
				if (this._paidTime != value)
				{
					this._paidTime = value;
					this.OnPropertyChanged("PaidTime");
				}
			}
		}

		public DateTime? ShippingTime
		{
			get
			{
				return this._shippingTime;
			}
			set
			{
				if (this._shippingTime != value)
				{
					this._shippingTime = value;
					this.OnPropertyChanged("ShippingTime");
				}
			}
		}

		public double Total
		{
			get
			{
				return this._total;
			}
			set
			{
				if (this._total != value)
				{
					this._total = value;
					this.OnPropertyChanged("Total");
				}
			}
		}

		public double ShipCost
		{
			get
			{
				return this._shipCost;
			}
			set
			{
				if (this._shipCost != value)
				{
					this._shipCost = value;
					this.OnPropertyChanged("ShipCost");
				}
			}
		}

		public double Subtotal
		{
			get
			{
				return this._subTotal;
			}
			set
			{
				if (this._subTotal != value)
				{
					this._subTotal = value;
					this.OnPropertyChanged("Subtotal");
				}
			}
		}

		public string BuyerCheckoutMessage
		{
			get
			{
				return this._buyerCheckoutMessage;
			}
			set
			{
				if (this._buyerCheckoutMessage != value)
				{
					this._buyerCheckoutMessage = value;
					this.OnPropertyChanged("BuyerCheckoutMessage");
				}
			}
		}
		public EbayPackageUploadStatus ShippingStatus
		{
			get
			{
				return this._shippingStatus;
			}
			set
			{
				if (this._shippingStatus != value)
				{
					this._shippingStatus = value;
					this.OnPropertyChanged("ShippingStatus");
				}
			}
		}

		/// <summary>
		/// Packages whose PackageProduct is null do not count. With no packages, or none counted,
		/// the result is Shipped; a null ContainPackage leaves the status unchanged.
		/// </summary>
		public void RefreshShippingStatus()
		{
			bool hasUnship = false;
			bool hasShipped = false;
			bool hasError = false;
			bool hasPartShipped = false;
			if (this.ContainPackage != null)
			{
				EbayPackage[] containPackage = this.ContainPackage;
				for (int i = 0; i < containPackage.Length; i++)
				{
					EbayPackage p = containPackage[i];
					if (p.PackageProduct != null)
					{
						switch (p.ShippingStatus)
						{
							case EbayPackageUploadStatus.Shipped:
								hasShipped = true;
								break;
							case EbayPackageUploadStatus.Error:
								hasError = true;
								break;
							case EbayPackageUploadStatus.Unshipped:
								hasUnship = true;
								break;
							case EbayPackageUploadStatus.PartShipped:
								hasPartShipped = true;
								break;
						}
					}
				}
				// Error mixed with Shipped reports PartShipped; error alone reports Error. Error
				// outranks PartShipped and Unshipped.
				if (hasError)
				{
					if (hasShipped)
					{
						this.ShippingStatus = EbayPackageUploadStatus.PartShipped;
						return;
					}
					this.ShippingStatus = EbayPackageUploadStatus.Error;
					return;
				}
				else
				{
					// Without an error, any PartShipped package makes the whole invoice
					// PartShipped, before Unshipped is checked.
					if (hasPartShipped)
					{
						this.ShippingStatus = EbayPackageUploadStatus.PartShipped;
						return;
					}
					if (hasUnship)
					{
						if (hasPartShipped)
						{
							this.ShippingStatus = EbayPackageUploadStatus.PartShipped;
							return;
						}
						this.ShippingStatus = EbayPackageUploadStatus.Unshipped;
						return;
					}
					else
					{
						// Reached only when every counted package is Shipped or has a status
						// outside the four handled ones.
						this.ShippingStatus = EbayPackageUploadStatus.Shipped;
					}
				}
			}
		}

		/// <summary>
		/// Only HandLogisticsState sets this.
		/// </summary>
		public LogisticsState LogisticsState
		{
			get
			{
				return this.logisticsState;
			}
			private set
			{
				if (this.logisticsState != value)
				{
					this.logisticsState = value;
					this.OnPropertyChanged("LogisticsState");
				}
			}
		}

		/// <summary>
		/// Reads ContainPackage, so it has to run after the packages are assigned, as the
		/// constructor does.
		/// </summary>
		public void HandLogisticsState()
		{
			uint NotHavelosgisticsnumber = 0u;
			uint Havelosgisticsnumber = 0u;
			EbayPackage[] containPackage = this.ContainPackage;
			for (int i = 0; i < containPackage.Length; i++)
			{
				EbayPackage ep = containPackage[i];
				// A package counts as missing logistics data if its tracking number is null or
				// empty or its carrier is null.
				if (string.IsNullOrEmpty(ep.TrackingNumber) || ep.ShippingCarrierUsed == null)
				{
					NotHavelosgisticsnumber += 1u;
				}
				else
				{
					Havelosgisticsnumber += 1u;
				}
			}
			// None recorded gives NoInput, some gives PartInput, all gives All; e.g. 2 missing and
			// 1 present gives PartInput. An empty package array matches no branch and keeps the
			// old state.
			if (NotHavelosgisticsnumber > 0u && Havelosgisticsnumber == 0u)
			{
				this.LogisticsState = JSON.GTA.Ebay.Entity.LogisticsState.NoInput;
				return;
			}
			if (NotHavelosgisticsnumber > 0u && Havelosgisticsnumber > 0u)
			{
				this.LogisticsState = JSON.GTA.Ebay.Entity.LogisticsState.PartInput;
				return;
			}
			if (NotHavelosgisticsnumber == 0u && Havelosgisticsnumber > 0u)
			{
				this.LogisticsState = JSON.GTA.Ebay.Entity.LogisticsState.All;
			}
		}
		public LocalPaymentStatus PaymentStatusDetails
		{
			get
			{
				return this._PaymentStatusDetails;
			}
			set
			{
				if (this._PaymentStatusDetails != value)
				{
					this._PaymentStatusDetails = value;
					this.OnPropertyChanged("PaymentStatusDetails");
				}
			}
		}

		/// <summary>
		/// Rolls every PayPal transaction of every order into one local status; a null
		/// ContainOrders leaves the status unchanged.
		/// </summary>
		public void RefreshPaymentStatus()
		{
			bool hasSucccee = false;
			bool hasPending = false;
			bool hasFaild = false;
			if (this.ContainOrders != null)
			{
				EbayOrder[] containOrders = this.ContainOrders;
				for (int i = 0; i < containOrders.Length; i++)
				{
					EbayOrder oder = containOrders[i];
					if (oder.PayPalDetails != null)
					{
						EbayPayPalTransactionDetails[] payPalDetails = oder.PayPalDetails;
						for (int j = 0; j < payPalDetails.Length; j++)
						{
							EbayPayPalTransactionDetails p = payPalDetails[j];
							// Transaction statuses other than these three set no flag and so count
							// as unpaid.
							switch (p.ExternalTransactionStatus)
							{
								case EbayPaymentTransactionStatusCodeType.Failed:
									hasFaild = true;
									break;
								case EbayPaymentTransactionStatusCodeType.Pending:
									hasPending = true;
									break;
								case EbayPaymentTransactionStatusCodeType.Succeeded:
									hasSucccee = true;
									break;
							}
						}
					}
				}
				// Failure outranks pending: failed plus succeeded gives PaymentPart, failed alone
				// PaymentFailure, whatever else is pending.
				if (hasFaild)
				{
					if (hasSucccee)
					{
						this.PaymentStatusDetails = LocalPaymentStatus.PaymentPart;
						return;
					}
					this.PaymentStatusDetails = LocalPaymentStatus.PaymentFailure;
					return;
				}
				else
				{
					// Pending plus succeeded also gives PaymentPart; pending alone gives
					// PaymentPending.
					if (hasPending)
					{
						if (hasSucccee)
						{
							this.PaymentStatusDetails = LocalPaymentStatus.PaymentPart;
							return;
						}
						this.PaymentStatusDetails = LocalPaymentStatus.PaymentPending;
						return;
					}
					else
					{
						if (hasSucccee)
						{
							this.PaymentStatusDetails = LocalPaymentStatus.PaymentSuccess;
							return;
						}
						// No transactions, or none with a handled status, gives UnPayment.
						this.PaymentStatusDetails = LocalPaymentStatus.UnPayment;
					}
				}
			}
		}

		/// <summary>
		/// Explicit accessors route subscribers into the NonSerialized field above.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				this._propertyChanged += value;
			}
			remove
			{
				this._propertyChanged -= value;
			}
		}
		/// <summary>
		/// Does nothing when no handler is subscribed; handlers run on the setter's calling thread.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (this._propertyChanged != null)
			{
				this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
