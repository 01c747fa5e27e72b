/*
 * Holds the editable logistics details of one package for a data-bound form, and raises change
 * notifications and validation messages. Setting PackageId while not in edit mode looks the
 * invoice up through OrderBLL. Assigning Invoice copies its shipping fields into the bound
 * properties, or clears them when it is null. Scanned tracking numbers are normalized and
 * deduplicated into TrackingNumberCollection, whose change handler fills a blank TrackingNumber
 * from the first entry. The indexer checks PackageId and Invoice, and Error joins whatever
 * messages those checks return.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.ControlLibrary;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 物流信息
    /// </summary>
    public class LogisticsInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Handlers live in an explicit field so the attribute can exclude them from binary
        /// serialization of this object; the custom event accessors below only forward to it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Raises the event for the given name and does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Created once per instance for the shop current at construction time; the PackageId
        /// setter uses it to fetch the invoice.
        /// </summary>
        private readonly OrderBLL _orderBLL = OrderBLL.CreateInstance(AppContext.CurrentShop);
        /// <summary>
        /// 获取或设置当请修改物流时是否部分核实
        /// </summary>
        private bool _isPartVerify;
        public bool IsPartVerify
        {
            get { return this._isPartVerify; }
            set
            {
                if (this._isPartVerify != value)
                {
                    this._isPartVerify = value;
                    this.OnPropertyChanged("IsPartVerify");
                }
            }
        }
        /// <summary>
        /// Constructor for a new entry: IsEdit stays false, so PackageId may be set later, and the
        /// tracking collection is created and hooked before any scan can arrive.
        /// </summary>
        public LogisticsInfo(bool isParyVerify=false)
        {
            this.IsPartVerify=isParyVerify;
            this.TrackingNumberCollection = new ObservableCollection<String>();
            this.TrackingNumberCollection.CollectionChanged += TrackingNumberCollection_CollectionChanged;
        }

        /// <summary>
        /// Writes the backing field instead of PackageId, because the setter would query OrderBLL
        /// again and rejects changes once IsEdit is true; the Invoice setter then copies the
        /// invoice's fields.
        /// </summary>
        public LogisticsInfo(WishInvoice invoice,bool isPartVerify=false)
        {
            if (invoice != null)
            {
                this._packageId = invoice.PackageID;
                this.Invoice = invoice;
                this.DataLoadState = LoadState.Loaded;
                this.IsEdit = true;
            }
            else
            {
                // Without an invoice the object is left loading and editable, waiting for a
                // PackageId.
                this.DataLoadState = LoadState.Loading;
                this.IsEdit = false;
            }
        }

        /// <summary>
        /// 新增是填充
        /// </summary>
        /// <param name="val"></param>
        public void AddTrackingNumber(string val)
        {
            // Normalizes the scan first, so " ab12 " is stored as "AB12"; null or blank input
            // becomes "" and nothing is added.
            val = ProcessCode(val);
            if (val != "")
            {
                // Duplicates are compared after normalization, so "ab12" after "AB12" shows the
                // message and leaves the collection unchanged.
                if (TrackingNumberCollection.Contains(val))
                {
                    MessageBoxHelper.ShowMessage(Lang.ScannedPackageCodeMessage);
                    return;
                }
                TrackingNumberCollection.Add(val);
            }
        }

        /// <summary>
        /// Each collection change can alter IsMultiTrackingNumber, so it is re-announced; the first
        /// scanned number also becomes TrackingNumber when none is set yet.
        /// </summary>
        void TrackingNumberCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("IsMultiTrackingNumber");
            if (string.IsNullOrWhiteSpace(this.TrackingNumber))
            {
                this.TrackingNumber = this.TrackingNumberCollection.First();
            }
        }

        /// <summary>
        /// 判断物流单号是否多个
        /// </summary>
        public bool IsMultiTrackingNumber
        {
            get
            {
                // True for two or more numbers, or for a single number that differs from
                // TrackingNumber; for example ["A"] with TrackingNumber "A" gives false, and with
                // "B" gives true.
                return this.TrackingNumberCollection.Count > 1 || (this.TrackingNumberCollection.Count == 1&&this.TrackingNumberCollection[0]!=this.TrackingNumber);
            }
        }

        /// <summary>
        /// 物流单号集合
        /// </summary>
        public ObservableCollection<string> TrackingNumberCollection { get; private set; }

        /// <summary>
        /// 处理编号
        /// </summary>
        /// <returns></returns>
        public static string ProcessCode(string value)
            {
                // Trims and upper-cases using the current culture; null maps to "", which callers
                // treat as no value.
                if (value != null)
                {
                    return value.Trim().ToUpper();
                }
                return "";
            }


        public LoadState DataLoadState
        {
            get { return _dataLoadState; }
            set
            {
                if (this._dataLoadState != value)
                {
                    this._dataLoadState = value;
                    this.OnPropertyChanged("DataLoadState");
                }
            }
        }
        private LoadState _dataLoadState;


        /// <summary>
        /// 获取错误信息
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }
            set
            {
                this._errorMessage = value;
                this.OnPropertyChanged("ErrorMessage");
            }
        }
        private string _errorMessage;

        /// <summary>
        /// 包裹ID
        /// </summary>
        private String _packageId;
        public String PackageId
        {
            get { return this._packageId; }
            set
            {
                // A package loaded through the invoice constructor is locked; any assignment
                // throws, even the same value.
                if (this.IsEdit==true)
                {
                    throw new ArgumentOutOfRangeException("PackageId");
                }
                if (_packageId != value)
                {
                    this._packageId = value;
                    this.OnPropertyChanged("PackageId");
                    // A non-null id triggers a lookup; the Invoice setter then refills
                    // TrackingNumber, ShippingType and the other fields from the result.
                    if (this._packageId != null)
                    {
                        this.Invoice = _orderBLL.GetOneWishInvoice(this._packageId);

                        // A failed lookup leaves Invoice null (its fields cleared), records the
                        // message and ends in the Error state without reaching Loaded.
                        if (this.Invoice == null)
                        {
                            this.ErrorMessage = Lang.GetPackageErrorMessage;
                            this.DataLoadState = LoadState.Error;
                            return;
                        }
                        this.DataLoadState = LoadState.Loaded;
                    }
                    else
                    {
                        // Clearing the id clears the invoice and its copied fields but leaves
                        // DataLoadState as it was.
                        this.Invoice = null;
                    }
                }
            }

        }

        /// <summary>
        /// 获取或设置货件号
        /// </summary>
        private string _trackingNumber;
        public string TrackingNumber
        {

            get
            {
                return this._trackingNumber;
            }
            set
            {
                if (this._trackingNumber != value)
                {
                    this._trackingNumber = value;
                    this.OnPropertyChanged("TrackingNumber");
                    // IsMultiTrackingNumber compares against this value, so it is re-announced
                    // together with it.
                    this.OnPropertyChanged("IsMultiTrackingNumber");
                }
            }
        }


        /// <summary>
        /// 货物类型
        /// </summary>
        private string _shippingType;
        public string ShippingType
        {
            get { return this._shippingType; }
            set
            {
                if (this._shippingType != value)
                {
                    this._shippingType = value;
                    this.OnPropertyChanged("ShippingType");
                }
            }
        }

        /// <summary>
        /// 物流备注
        /// </summary>
        private string _shippingRemark;
        public string ShippingRemark
        {
            get { return this._shippingRemark; }
            set
            {
                if (this._shippingRemark != value)
                {
                    this._shippingRemark = value;
                    this.OnPropertyChanged("ShippingRemark");
                }
            }

        }

        /// <summary>
        /// 获取或设置重量
        /// </summary>
        private double? _grossWeight;
        public double? GrossWeight
        {
            get
            {
                return this._grossWeight;
            }
            set
            {
                if (this._grossWeight != value)
                {
                    this._grossWeight = value;
                    this.OnPropertyChanged("GrossWeight");
                }
            }
        }
        /// <summary>
        /// 获取或设置运费
        /// </summary>
        private double? _freight;
        public double? Freight
        {
            get
            {
                return this._freight;
            }
            set
            {
                if (this._freight != value)
                {
                    this._freight = value;
                    this.OnPropertyChanged("Freight");
                }
            }
        }

        /// <summary>
        /// 本地备注
        /// </summary>
        private String _localRemark;
        public String LocalRemark
        {
            get { return this._localRemark; }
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
        /// Overwrites LocalRemark only when the flag is true; otherwise the current remark is kept.
        /// </summary>
        public void SetLocalRemark(string localRemark, bool isCoverLocalRemark)
        {
            if (isCoverLocalRemark)
            {
                this.LocalRemark = localRemark;
            }
        }

        /// <summary>
        /// 运费
        /// </summary>
        private double _shipping;
        public double Shipping
        {
            get { return this._shipping; }
            set
            {
                if (this._shipping != value)
                {
                    this._shipping = value;
                    this.OnPropertyChanged("Shipping");
                }
            }
        }

        private WishInvoice _invoice;
        /// <summary>
        /// Only this class sets Invoice, from the constructor or the PackageId setter; the
        /// dependent properties are refreshed first and Invoice is announced last.
        /// </summary>
        public WishInvoice Invoice
        {
            get { return this._invoice; }
            private set
            {
                if (this._invoice != value)
                {
                    this._invoice = value;
                    if (_invoice != null)
                    {
                        this.TrackingNumber = Invoice.TrackingNumber;
                        this.ShippingType = Invoice.ShippingProvider;
                        this.ShippingRemark = Invoice.ShipNote;
                        this.GrossWeight = Invoice.Weight;
                        this.LocalRemark = Invoice.LocalRemark;
                        // A missing shipping amount is stored as 0, because Shipping is not
                        // nullable.
                        var shippingValue = Invoice.Shipping == null ? 0 : (double)Invoice.Shipping;
                        this.Shipping = shippingValue;
                    }
                    else
                    {
                        // Shipping is not reset here and keeps its previous value.
                        this.TrackingNumber = null;
                        this.ShippingType = null;
                        this.ShippingRemark = null;
                        this.GrossWeight = null;
                        this.LocalRemark = null;
                    }
                    this.OnPropertyChanged("Invoice");
                }
            }
        }

        /// <summary>
        /// 获取一个值，表示当前对象是否为编辑
        /// </summary>
        public bool IsEdit
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取一个值，表示是否可以继续操作
        /// </summary>
        public bool CanContinue
        {
            // Simply the inverse of IsEdit; no change notification is raised for it.
            get
            {
                var v1 = this.IsEdit;
                return !v1;
            }

        }

        #region 数据验证
        /// <summary>
        /// 验证
        /// </summary>
        public string Error
        {
            get
            {
                // Runs the indexer checks for both properties, drops empty results and joins the
                // rest with new lines, so it returns "" when both pass.
                return string.Join(Environment.NewLine,
                    new string[]
                    {
                        this["PackageId"],
                        this["Invoice"]
                    }.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }
        /// <summary>
        /// 列属性
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "PackageId":
                        // A blank id fails first, and only a non-blank id is passed to
                        // OrderBLL.VerifyForPackageCode for a format check.
                        if (string.IsNullOrWhiteSpace(this.PackageId))
                            return Lang.PleaseInputPackageID;
                        if (!OrderBLL.VerifyForPackageCode(this.PackageId))
                            return Lang.InputPackageIDError;
                        break;
                    case "Invoice":
                        if (this.Invoice == null)
                            return Lang.ErrorMessageForDataEmptyValue;
                        break;
                }
                // An empty string means no error, both for passing checks and for any other column
                // name.
                return string.Empty;
            }
        }

        #endregion

    }
}
